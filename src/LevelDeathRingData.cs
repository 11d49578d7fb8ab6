/*
 * Holds the settings of a death ring level object and converts them to and from a compact dr XML
 * element. The XmlNodeList constructor reads the same short tags that GetXMLString writes, so the
 * two must agree on tag names. Clone builds a separate copy for editing.
 */
using System;
using System.Xml;
using System.Globalization;
using UnityEngine;

[System.Serializable]
public class LevelDeathRingData : LevelObjectData
{
	public float angle = 0;
	public float radius = 1.5f;
	public float speed = 2.5f;
	public LevelObjectActionSettings settings = new LevelObjectActionSettings();
	
	public LevelDeathRingData()
	{}
	
	public LevelDeathRingData(string name, Vector2 aPosition, float aRadius, float anAngle, float aSpeed)
		: base(name, aPosition)
	{
		radius = aRadius;
		angle = anAngle;
		speed = aSpeed;
	}
	
	public LevelDeathRingData(XmlNodeList xmlNodes)
		: base(xmlNodes)
	{
		// Elements with other names fall through the switch and are ignored. A malformed number
		// makes float.Parse throw.
		foreach (XmlNode node in xmlNodes)
		{
			switch (node.Name)
			{
				case "r":
					radius = float.Parse(node.InnerText, CultureInfo.InvariantCulture);
					break;
				case "a":
					angle = float.Parse(node.InnerText, CultureInfo.InvariantCulture);
					break;
				case "s":
					speed = float.Parse(node.InnerText, CultureInfo.InvariantCulture);
					break;
				case "set":
					settings = new LevelObjectActionSettings(node.ChildNodes);
					break;
			}
		}
	}
	
	public string GetXMLString(bool forLevelEditor)
	{
		string res = "<dr>";
		// The two-argument overload inherited from LevelObjectData writes the shared object fields
		// and is passed false as its first argument.
		res += GetXMLString(false, forLevelEditor);
		res += "<r>" + radius.ToString(CultureInfo.InvariantCulture) + "</r>";
		// The angle is left out when it is zero. The reading constructor then keeps its default of
		// 0, so the value still round-trips.
		if (angle != 0) { res += "<a>" + angle.ToString(CultureInfo.InvariantCulture) + "</a>"; }
		res += "<s>" + speed.ToString(CultureInfo.InvariantCulture) + "</s>";
		res += settings.GetXMLString(forLevelEditor);
		res += "</dr>";
		return res;
	}

	public LevelDeathRingData Clone()
	{
		LevelDeathRingData copy = new LevelDeathRingData();

		copy.name = _name;
		copy.position = _position;
		copy.unbinded = _unbinded;
		if (_pathData != null)
		{
			copy.pathData = _pathData.Clone();
		}
		copy.radius = radius;
		copy.angle = angle;
		copy.speed = speed;
		// Settings and path data go through their own Clone calls instead of having their
		// references assigned.
		copy.settings = settings.Clone();

		return copy;
	}
}
