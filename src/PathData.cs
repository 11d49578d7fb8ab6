/*
 * Holds a movement path and converts it to and from level XML. The constructor reads the child
 * nodes of a path element, GetXMLString writes a <pth> element back, and Clone copies it. Points
 * are written as a flat comma-separated list of x,y pairs, and z is always 0 on reading. Flags
 * left at their defaults are not written, and a missing node keeps its default on reading.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

// A path an object of a level moves on; a closed path ends on its first point.
[System.Serializable]
public class PathData
{
	public List<Vector3> points = new List<Vector3>();
	public bool spline;
	public bool reverseDir;
	public float positionOnPath;

	public bool closed
	{
		get
		{
			int count = points.Count;
			// It needs at least three points, so two equal points do not make a loop; only x and y
			// are compared, with exact float equality.
			return count > 2 && points[0].x == points[count - 1].x && points[0].y == points[count - 1].y;
		}
	}

	public PathData()
	{
	}

	public PathData(XmlNodeList xmlNodes)
	{
		foreach (XmlNode node in xmlNodes)
		{
			switch (node.Name)
			{
				case "ps":
					points = new List<Vector3>();
					if (node.InnerText.Trim() != string.Empty)
					{
						// Values are read as x,y pairs, and an odd trailing value is dropped; for
						// example, "1,2,3" gives one point (1, 2).
						string[] values = node.InnerText.Split(',');
						for (int i = 0; i + 1 < values.Length; i += 2)
						{
							points.Add(new Vector3(XmlConvert.ToSingle(values[i]), XmlConvert.ToSingle(values[i + 1]), 0f));
						}
					}
					break;
				case "sp":
					spline = node.InnerText == "1";
					break;
				case "rd":
					reverseDir = node.InnerText == "1";
					break;
				case "pp":
					positionOnPath = XmlConvert.ToSingle(node.InnerText);
					break;
			}
		}
	}

	public string GetXMLString(bool forLevelEditor)
	{
		string str = "<pth><ps>";
		for (int i = 0; i < points.Count; i++)
		{
			if (i > 0)
			{
				str += ",";
			}
			str += XmlConvert.ToString(points[i].x) + "," + XmlConvert.ToString(points[i].y);
		}
		str += "</ps>";
		if (spline) { str += "<sp>1</sp>"; }
		if (reverseDir) { str += "<rd>1</rd>"; }
		if (positionOnPath != 0) { str += "<pp>" + XmlConvert.ToString(positionOnPath) + "</pp>"; }
		str += "</pth>";
		return str;
	}

	public PathData Clone()
	{
		PathData copy = new PathData();
		copy.points = new List<Vector3>(points);
		copy.spline = spline;
		copy.reverseDir = reverseDir;
		copy.positionOnPath = positionOnPath;
		return copy;
	}
}
