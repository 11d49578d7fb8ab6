/*
 * Holds a stage's sliceable shape and converts it to and from the shp element of level XML. The
 * XML constructor reads every tag first and only then applies point types by index and pads
 * ironEdgeSettings, so tag order in the file does not matter. GetXMLString writes the same tags
 * back, and it leaves out ts and ies when every point is Normal. Clone copies each part through
 * that part's own Clone.
 */
using System.Collections.Generic;
using System.Xml;
using miraTo;
using UnityEngine;

// The sliceable shape of a stage: corners with their edge kinds, one action setting per iron edge,
// look preset, border and decals.
[System.Serializable]
public class LevelShapeData
{
	public int presetId;
	public List<LevelShapePointData> points = new List<LevelShapePointData>();
	public List<LevelObjectActionSettings> ironEdgeSettings = new List<LevelObjectActionSettings>();
	public LevelBorderData border = new LevelBorderData();
	public List<LevelDecalData> decals = new List<LevelDecalData>();
	/// <summary>
	/// Filled from a static method, so each instance gets its own settings object.
	/// </summary>
	public MeshCreatorSettings meshSettings = CreateMeshSettings();

	public LevelShapeData()
	{
		// A 4 by 4 square around the origin; the XML constructor does not call this constructor,
		// so it starts with no points.
		points.Add(new LevelShapePointData(new Vector2(-2f, -2f)));
		points.Add(new LevelShapePointData(new Vector2(-2f, 2f)));
		points.Add(new LevelShapePointData(new Vector2(2f, 2f)));
		points.Add(new LevelShapePointData(new Vector2(2f, -2f)));
	}

	public LevelShapeData(XmlNodeList xmlNodes)
	{
		// Kept aside until all tags are read, because ts may come before ps in the file.
		List<ShapePointType> types = null;

		foreach (XmlNode node in xmlNodes)
		{
			switch (node.Name)
			{
				case "pid":
					presetId = int.Parse(node.InnerText);
					break;
				case "ps":
					string[] xy = node.InnerText.Split(',');
					// A flat list x1,y1,x2,y2,...; "0,0,1,0,1,1" gives three points, and a lone
					// trailing value is dropped.
					for (int i = 0; i + 1 < xy.Length; i += 2)
					{
						points.Add(new LevelShapePointData(new Vector2(XmlConvert.ToSingle(xy[i]), XmlConvert.ToSingle(xy[i + 1]))));
					}
					break;
				case "ts":
					types = new List<ShapePointType>();
					foreach (string t in node.InnerText.Split(','))
					{
						types.Add((ShapePointType)int.Parse(t));
					}
					break;
				case "ies":
					foreach (XmlNode n in node.ChildNodes)
					{
						ironEdgeSettings.Add(new LevelObjectActionSettings(n.ChildNodes));
					}
					break;
				case "brd":
					border = new LevelBorderData(node.ChildNodes);
					break;
				case "dcls":
					int index = 0;
					foreach (XmlNode n in node.ChildNodes)
					{
						LevelDecalData decal = new LevelDecalData(n.ChildNodes);
						// Decals are numbered in file order, "Decal 1", "Decal 2" and so on, which
						// replaces any name the decal's own constructor set.
						decal.name = "Decal " + ++index;
						decals.Add(decal);
					}
					break;
			}
		}

		int ironCount = 0;
		// Types pair with points by index; surplus entries on either side are ignored, and points
		// with no matching type stay Normal.
		for (int i = 0; types != null && i < types.Count && i < points.Count; i++)
		{
			points[i].type = types[i];
			if (types[i] == ShapePointType.Iron)
			{
				ironCount++;
			}
		}

		// This guarantees at least one setting per Iron point: three Iron points with one ies
		// child get two default settings added, and surplus settings are kept.
		while (ironEdgeSettings.Count < ironCount)
		{
			ironEdgeSettings.Add(new LevelObjectActionSettings());
		}
	}

	public string GetXMLString(bool forLevelEditor)
	{
		string str = "<shp>";
		str += "<pid>" + presetId + "</pid>";

		string ps = string.Empty;
		string ts = string.Empty;
		bool hasIron = false;
		for (int i = 0; i < points.Count; i++)
		{
			if (i > 0)
			{
				ps += ",";
				ts += ",";
			}
			ps += XmlConvert.ToString(points[i].point.x) + "," + XmlConvert.ToString(points[i].point.y);
			ts += (int)points[i].type;
			// Set by any type other than Normal, not only by Iron, so ts and ies are written
			// whenever any point is not Normal.
			hasIron |= points[i].type != ShapePointType.Normal;
		}
		str += "<ps>" + ps + "</ps>";

		if (hasIron)
		{
			str += "<ts>" + ts + "</ts>";
			str += "<ies>";
			for (int i = 0; i < ironEdgeSettings.Count; i++)
			{
				str += ironEdgeSettings[i].GetXMLString(forLevelEditor);
			}
			str += "</ies>";
		}

		if (border != null)
		{
			str += border.GetXMLString(forLevelEditor);
		}

		if (decals != null && decals.Count > 0)
		{
			str += "<dcls>";
			for (int i = 0; i < decals.Count; i++)
			{
				str += decals[i].GetXMLString(forLevelEditor);
			}
			str += "</dcls>";
		}

		str += "</shp>";
		return str;
	}

	public LevelShapeData Clone()
	{
		LevelShapeData copy = new LevelShapeData();
		copy.presetId = presetId;

		// The new copy starts with the default square, so its points are cleared before the copies
		// go in.
		copy.points.Clear();
		foreach (LevelShapePointData p in points)
		{
			copy.points.Add(p.Clone());
		}

		foreach (LevelObjectActionSettings s in ironEdgeSettings)
		{
			copy.ironEdgeSettings.Add(s.Clone());
		}

		copy.border = border != null ? border.Clone() : null;

		if (decals != null)
		{
			foreach (LevelDecalData d in decals)
			{
				copy.decals.Add(d.Clone());
			}
		}

		return copy;
	}

	// Level files do not hold mesh settings; every shape gets these.
	static MeshCreatorSettings CreateMeshSettings()
	{
		return new MeshCreatorSettings(0.25f, 0.25f, 0.01f, 0.0175f, 0.2f, 0f);
	}
}
