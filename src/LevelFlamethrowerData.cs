/*
 * A flamethrower is made in code, from its stage XML or by Clone, and written back with
 * GetXMLString. The base class handles name, position, binding and path, and this class adds the
 * angle in degrees.
 */
using System.Xml;
using UnityEngine;

// A flamethrower of a stage, blowing toward angle (degrees).
[System.Serializable]
public class LevelFlamethrowerData : LevelObjectData
{
	public float angle = 0;

	public LevelFlamethrowerData()
	{
	}

	public LevelFlamethrowerData(string name, Vector2 aPosition, float anAngle)
		: base(name, aPosition)
	{
		angle = anAngle;
	}

	public LevelFlamethrowerData(XmlNodeList xmlNodes)
		: base(xmlNodes)
	{
		foreach (XmlNode node in xmlNodes)
		{
			switch (node.Name)
			{
				case "a":
					// XmlConvert reads the number the same way under every locale.
					angle = XmlConvert.ToSingle(node.InnerText);
					break;
			}
		}
	}

	public string GetXMLString(bool forLevelEditor)
	{
		string res = "<ft>";
		res += GetXMLString(false, forLevelEditor);
		// An angle of 0 is left out and reads back as 0 through the field's default.
		if (angle != 0) { res += "<a>" + XmlConvert.ToString(angle) + "</a>"; }
		res += "</ft>";
		return res;
	}

	public LevelFlamethrowerData Clone()
	{
		LevelFlamethrowerData copy = new LevelFlamethrowerData();

		copy.name = _name;
		copy.position = _position;
		copy.unbinded = _unbinded;
		if (_pathData != null)
		{
			// The path data is copied with its own Clone, so editing the copy leaves the original
			// unchanged.
			copy.pathData = _pathData.Clone();
		}
		copy.angle = angle;

		return copy;
	}
}
