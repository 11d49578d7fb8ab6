/*
 * Pods are built from code, from their stage XML or by Clone. Id and connectId use -1 for none,
 * and GetXMLString writes ci only when a connection exists. Find looks a pod up by id in a stage's
 * list.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

// An electric pod of a stage; a pod whose connectId names another pod's id is wired to it.
[System.Serializable]
public class LevelElectricPodData : LevelObjectData
{
	public int id = -1;
	public int connectId = -1;

	public LevelElectricPodData()
	{
	}

	public LevelElectricPodData(string name, Vector2 aPosition, int anId, int aConnectId)
		: base(name, aPosition)
	{
		id = anId;
		connectId = aConnectId;
	}

	/// <summary>
	/// The base constructor reads the shared fields first; this loop reads only id and ci from the
	/// same nodes.
	/// </summary>
	public LevelElectricPodData(XmlNodeList xmlNodes)
		: base(xmlNodes)
	{
		foreach (XmlNode node in xmlNodes)
		{
			switch (node.Name)
			{
				case "id":
					id = int.Parse(node.InnerText);
					break;
				case "ci":
					connectId = int.Parse(node.InnerText);
					break;
			}
		}
	}

	public static LevelElectricPodData Find(List<LevelElectricPodData> pods, int podId)
	{
		// A negative id, such as an unset connectId of -1, gives null without searching.
		if (pods == null || podId < 0)
		{
			return null;
		}
		// With duplicate ids, the first match in list order wins.
		return pods.Find(x => x.id == podId);
	}

	public string GetXMLString(bool forLevelEditor)
	{
		string res = "<ep>";
		res += "<id>" + id + "</id>";
		res += GetXMLString(false, forLevelEditor);
		// A connectId of -1 is left out and reads back as -1 through the field's default.
		if (connectId >= 0) { res += "<ci>" + connectId + "</ci>"; }
		res += "</ep>";
		return res;
	}

	public LevelElectricPodData Clone()
	{
		LevelElectricPodData copy = new LevelElectricPodData();

		copy.name = _name;
		copy.position = _position;
		copy.unbinded = _unbinded;
		if (_pathData != null)
		{
			// The path data is copied with its own Clone, not shared with the original.
			copy.pathData = _pathData.Clone();
		}
		copy.id = id;
		copy.connectId = connectId;

		return copy;
	}
}
