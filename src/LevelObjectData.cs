/*
 * Holds the fields every stage object shares and moves them to and from level XML. The XmlNodeList
 * constructor reads the tags n, p, u and pth, which are the tags GetXMLString writes, so the two
 * must change together. GetXMLString returns bare tags that a subclass wraps in its own element.
 * UpdatePositionOnPath overwrites position from pathData, so once it runs with a path set, any
 * position read from XML is replaced.
 */
using System.Xml;
using UnityEngine;

// Common part of the objects placed on a stage: name, position, unbound flag and path.
[System.Serializable]
public class LevelObjectData
{
	[SerializeField]
	protected string _name;
	[SerializeField]
	protected Vector2 _position;
	[SerializeField]
	protected bool _unbinded;
	[SerializeField]
	protected PathData _pathData;

	public string name { get { return _name; } set { _name = value; } }
	public Vector2 position { get { return _position; } set { _position = value; } }
	public bool unbinded { get { return _unbinded; } set { _unbinded = value; } }
	public PathData pathData { get { return _pathData; } set { _pathData = value; } }

	public LevelObjectData()
	{
	}

	public LevelObjectData(string aName, Vector2 aPosition)
	{
		_name = aName;
		_position = aPosition;
	}

	public LevelObjectData(XmlNodeList xmlNodes)
	{
		foreach (XmlNode node in xmlNodes)
		{
			switch (node.Name)
			{
				case "n":
					_name = node.InnerText;
					break;
				case "p":
					// The p tag holds "x,y" in invariant format, the same form GetXMLString
					// writes; "1.5,-2" gives (1.5, -2), and any parts after the second are
					// ignored.
					string[] xy = node.InnerText.Split(',');
					_position = new Vector2(XmlConvert.ToSingle(xy[0]), XmlConvert.ToSingle(xy[1]));
					break;
				case "u":
					// Only the exact text "1" counts as true, and GetXMLString writes u only in
					// that case.
					_unbinded = node.InnerText == "1";
					break;
				case "pth":
					_pathData = new PathData(node.ChildNodes);
					break;
			}
		}
	}

	// The common tags, written inside the subclass's element.
	public string GetXMLString(bool withName, bool forLevelEditor)
	{
		string str = string.Empty;
		if (withName && !string.IsNullOrEmpty(_name))
		{
			str += "<n>" + System.Security.SecurityElement.Escape(_name) + "</n>";
		}
		str += "<p>" + XmlConvert.ToString(_position.x) + "," + XmlConvert.ToString(_position.y) + "</p>";
		if (_unbinded) { str += "<u>1</u>"; }
		if (_pathData != null) { str += _pathData.GetXMLString(forLevelEditor); }
		return str;
	}

	// Puts the object where pathData.positionOnPath (0..1) says.
	public virtual void UpdatePositionOnPath()
	{
		// A segment needs at least two points, so with fewer points or no path the position is
		// left as it is.
		if (_pathData == null || _pathData.points.Count < 2)
		{
			return;
		}

		Vector3[] path = _pathData.points.ToArray();
		float percent = Mathf.Clamp01(_pathData.positionOnPath);
		// The spline is used only with three or more points, so a two-point path always moves in a
		// straight line; the z of the Vector3 result is dropped when it is stored in the Vector2.
		if (_pathData.spline && path.Length > 2)
		{
			_position = iTween.PointOnPath(path, percent);
		}
		else
		{
			_position = miraTo.Math.PointOnLine(path, miraTo.Math.LineLength(path), percent);
		}
	}
}
