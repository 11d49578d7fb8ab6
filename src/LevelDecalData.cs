/*
 * Extends the base level object data with a decal id, a 2D scale and a rotation. The XML
 * constructor lets the base class read its shared tags first, then picks out "id", "s" and "r"
 * from the same node list. GetXMLString writes a "dcl" element that wraps the base object's XML
 * between the id and the scale.
 */
using System.Globalization;
using UnityEngine;

[System.Serializable]
public class LevelDecalData : LevelObjectData
{
	public int id;
	public Vector2 scale;
	public float rotation;

	public LevelDecalData()
	{
	}

	public LevelDecalData(string aName, int anId, Vector3 aPosition, Vector2 aScale, float aRotation)
		: base(aName, aPosition)
	{
		id = anId;
		scale = aScale;
		rotation = aRotation;
	}

	public LevelDecalData(System.Xml.XmlNodeList xmlNodes)
		: base(xmlNodes)
	{
		foreach (System.Xml.XmlNode node in xmlNodes)
		{
			switch (node.Name)
			{
				case "id":
					id = int.Parse(node.InnerText);
					break;
				case "s":
					// The scale is stored as "x,y" and written back in the same form by
					// GetXMLString.
					scale = Ixtefen.Utils.ParseVector2(node.InnerText);
					break;
				case "r":
					rotation = float.Parse(node.InnerText, CultureInfo.InvariantCulture);
					break;
			}
		}
	}

	public string GetXMLString(bool forLevelEditor)
	{
		var str = "<dcl>";
		str += "<id>" + id + "</id>";
		// This is the base class overload. The base object's tags sit between "id" and "s" in the
		// output.
		str += GetXMLString(false, forLevelEditor);
		str += "<s>" + scale.x.ToString(CultureInfo.InvariantCulture) + "," + scale.y.ToString(CultureInfo.InvariantCulture) + "</s>";
		str += "<r>" + rotation.ToString(CultureInfo.InvariantCulture) + "</r>";
		str += "</dcl>";
		return str;
	}

	public LevelDecalData Clone()
	{
		// Builds the copy from the base fields name, position and unbinded plus the decal's own
		// fields. Vector2 is a value type, so the scale is copied.
		return new LevelDecalData()
		{
			name = _name,
			position = _position,
			unbinded = _unbinded,
			id = id,
			scale = scale,
			rotation = rotation,
		};
	}
}
