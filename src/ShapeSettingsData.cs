/*
 * Reads one preset from the child elements of an XML node, matched by element name. Unknown
 * elements are ignored, missing ones keep the defaults below, and a repeated element overwrites
 * the earlier one.
 */
using System.Xml;
using UnityEngine;

// The look of a shape preset (LevelShapeData.presetId): materials, face texture and decal colour.
public class ShapeSettingsData
{
	public int id;
	public string materialName = string.Empty;
	public string textureName = string.Empty;
	public string insideMaterialName = string.Empty;
	public string menuMaterialName = string.Empty;
	public Color decalColor = Color.white;

	public ShapeSettingsData(XmlNode xmlNode)
		: this(xmlNode.ChildNodes)
	{
	}

	public ShapeSettingsData(XmlNodeList xmlNodes)
	{
		foreach (XmlNode node in xmlNodes)
		{
			switch (node.Name)
			{
				case "id":
					// A non-numeric id throws, and the whole preset fails to load.
					id = int.Parse(node.InnerText);
					break;
				case "material":
					materialName = node.InnerText;
					break;
				case "texture":
					textureName = node.InnerText;
					break;
				case "insideMaterial":
					insideMaterialName = node.InnerText;
					break;
				case "menuMaterial":
					menuMaterialName = node.InnerText;
					break;
				case "decalColor":
					string[] rgba = node.InnerText.Split(',');
					// The value is comma-separated floats in XML number format, as in
					// "1,0.5,0,0.8". Alpha is optional and defaults to 1, and fewer than three
					// parts throws.
					decalColor = new Color(XmlConvert.ToSingle(rgba[0]), XmlConvert.ToSingle(rgba[1]), XmlConvert.ToSingle(rgba[2]),
						rgba.Length > 3 ? XmlConvert.ToSingle(rgba[3]) : 1f);
					break;
			}
		}
	}
}
