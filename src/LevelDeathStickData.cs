/*
 * Stores the settings of a death stick level object and converts them to and from XML: length,
 * angle, rotation start angle, rotate direction, speed and action settings. The XmlNodeList
 * constructor reads the tags that GetXMLString emits. Clone builds a copy that includes cloned
 * action settings and path data.
 */
using System.Xml;
using System.Globalization;
using UnityEngine;

[System.Serializable]
public class LevelDeathStickData : LevelObjectData
{
	public float angle = 0;
	public float rotationStartAngle = 0;
	public float length = 1.5f;
	public float speed = 2.5f;
	public MoveableRotateType rotateType = MoveableRotateType.CW;
	public LevelObjectActionSettings settings = new LevelObjectActionSettings();
	
	public LevelDeathStickData()
	{}
	
	public LevelDeathStickData(string name, Vector2 aPosition, float aLength, float anAngle, float aRotationStartAngle, MoveableRotateType aRotateType, float aSpeed)
		: base(name, aPosition)
	{
		length = aLength;
		angle = anAngle;
		rotationStartAngle = aRotationStartAngle;
		rotateType = aRotateType;
		speed = aSpeed;
	}
	
	public LevelDeathStickData(XmlNodeList xmlNodes)
		: base(xmlNodes)
	{
		// Unknown element names are ignored. Any element left out keeps its field initializer, so
		// for example length stays 1.5 and rotateType stays CW.
		foreach (XmlNode node in xmlNodes)
		{
			switch (node.Name)
			{
				case "l":
					length = float.Parse(node.InnerText, CultureInfo.InvariantCulture);
					break;
				case "a":
					angle = float.Parse(node.InnerText, CultureInfo.InvariantCulture);
					break;
				case "ra":
					rotationStartAngle = float.Parse(node.InnerText, CultureInfo.InvariantCulture);
					break;
				case "r":
					// The rotate type is stored as its integer value, and the cast does not check
					// that the number matches a defined MoveableRotateType member.
					rotateType = (MoveableRotateType)(int.Parse(node.InnerText));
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
		// The inherited two-argument overload writes the shared object fields and is passed false
		// as its first argument.
		res += GetXMLString(false, forLevelEditor);
		res += "<l>" + length.ToString(CultureInfo.InvariantCulture) + "</l>";
		// Both angles are omitted when zero, and the reader restores them from their defaults of
		// 0. Length, rotate type and speed are always written.
		if (angle != 0) { res += "<a>" + angle.ToString(CultureInfo.InvariantCulture) + "</a>"; }
	    if (rotationStartAngle != 0) { res += "<ra>" + rotationStartAngle.ToString(CultureInfo.InvariantCulture) + "</ra>"; }
		// The rotate type is written as the enum's integer, matching the int.Parse in the XML
		// constructor.
		res += "<r>" + (int)rotateType + "</r>";
		res += "<s>" + speed.ToString(CultureInfo.InvariantCulture) + "</s>";
		res += settings.GetXMLString(forLevelEditor);
		res += "</dr>";
		return res;
	}
	
	public LevelDeathStickData Clone()
	{
		LevelDeathStickData copy = new LevelDeathStickData();

		copy.name = _name;
		copy.position = _position;
		copy.unbinded = _unbinded;
		if (_pathData != null)
		{
			// Path data is copied only when present, so a copy of an object without a path keeps a
			// null pathData.
			copy.pathData = _pathData.Clone();
		}
		copy.length = length;
		copy.angle = angle;
		copy.rotationStartAngle = rotationStartAngle;
		copy.rotateType = rotateType;
		copy.speed = speed;
		copy.settings = settings.Clone();

		return copy;
	}
}
