/*
 * Holds the size, angle, blade count and rotate type of a wind blade level object and serializes
 * them as a wnd XML element. The XML constructor reads the same tags that GetXMLString writes.
 * Clone yields a copy with its own cloned path data.
 */
using System.Xml;
using System.Globalization;
using UnityEngine;

[System.Serializable]
public class LevelWindBladeData : LevelObjectData
{
	public float angle = 0;
	public MoveableRotateType rotateType = MoveableRotateType.DoNotRotate;
	public float size = 1.5f;
	public int bladeCount = 5;
	
	public LevelWindBladeData()
	{}
	
	public LevelWindBladeData(string name, Vector2 aPosition, MoveableRotateType aRotateType, float aSize, float anAngle, int aBladeCount)
		: base(name, aPosition)
	{
		size = aSize;
		angle = anAngle;
		bladeCount = aBladeCount;
		rotateType = aRotateType;
	}
	
	
	public LevelWindBladeData(XmlNodeList xmlNodes)
		: base(xmlNodes)
	{
		foreach (XmlNode node in xmlNodes)
		{
			// Missing tags keep the defaults: size 1.5, angle 0, 5 blades and DoNotRotate. Unknown
			// tags are skipped.
			switch (node.Name)
			{
				case "s":
					size = float.Parse(node.InnerText, CultureInfo.InvariantCulture);
					break;
				case "a":
					angle = float.Parse(node.InnerText, CultureInfo.InvariantCulture);
					break;
				case "rt":
					rotateType = (MoveableRotateType)(int.Parse(node.InnerText));
					break;
				case "bc":
					// The blade count is parsed as a plain integer with no range check.
					bladeCount = int.Parse(node.InnerText);
					break;
			}
		}
	}
	
	public string GetXMLString(bool forLevelEditor)
	{
		string res = "<wnd>";
		res += GetXMLString(false, forLevelEditor);
		res += "<s>" + size.ToString(CultureInfo.InvariantCulture) + "</s>";
		if (angle != 0) { res += "<a>" + angle.ToString(CultureInfo.InvariantCulture) + "</a>"; }
		res += "<bc>" + bladeCount + "</bc>";
		// The rotate type is written only when it differs from DoNotRotate, the value the reader
		// falls back to. A blade that does not rotate therefore round-trips without an rt tag.
		if (rotateType != MoveableRotateType.DoNotRotate) { res += "<rt>" + (int)rotateType + "</rt>"; }
		res += "</wnd>";
		return res;
	}

	public LevelWindBladeData Clone()
	{
		LevelWindBladeData copy = new LevelWindBladeData();

		copy.name = _name;
		copy.position = _position;
		copy.unbinded = _unbinded;
		if (_pathData != null)
		{
			copy.pathData = _pathData.Clone();
		}
		copy.size = size;
		copy.angle = angle;
		copy.bladeCount = bladeCount;
		copy.rotateType = rotateType;

		return copy;
	}
}
