/*
 * Keeps the angle of a dragon level object and converts it to and from a drg XML element. Clone
 * also copies the base fields and path data.
 */
using System.Xml;
using System.Globalization;
using UnityEngine;

[System.Serializable]
public class LevelDragonData : LevelObjectData
{
	public float angle = 0;
	
	public LevelDragonData()
	{}
	
	public LevelDragonData(string name, Vector2 aPosition, float anAngle)
		: base(name, aPosition)
	{
		angle = anAngle;
	}
	
	public LevelDragonData(XmlNodeList xmlNodes)
		: base(xmlNodes)
	{
		foreach (XmlNode node in xmlNodes)
		{
			switch (node.Name)
			{
				case "a":
					angle = float.Parse(node.InnerText, CultureInfo.InvariantCulture);
					break;
			}
		}
	}
	
	public string GetXMLString(bool forLevelEditor)
	{
		string res = "<drg>";
		res += GetXMLString(false, forLevelEditor);
		// A zero angle is left out of the XML, and the reading constructor then keeps its default
		// of 0.
		if (angle != 0) { res += "<a>" + angle.ToString(CultureInfo.InvariantCulture) + "</a>"; }
		res += "</drg>";
		return res;
	}
	
	public LevelDragonData Clone()
	{
		LevelDragonData copy = new LevelDragonData();

		copy.name = _name;
		copy.position = _position;
		copy.unbinded = _unbinded;
		if (_pathData != null)
		{
			copy.pathData = _pathData.Clone();
		}
		copy.angle = angle;

		return copy;
	}
}
