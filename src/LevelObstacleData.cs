/*
 * Describes an obstacle as a polygon of local points around the object's position, rotated by an
 * angle. The drawPoints property caches the world-space polygon, closed by repeating the first
 * point. Every change to points, angle or position either rebuilds that cache or asks the caller
 * whether to. Shape presets replace the points with a generated square or stick. The XML
 * constructor and GetXMLString store the points as a flat list of x,y pairs in an "ob" element,
 * along with the action settings and, in editor files, the preset.
 */
using System.Collections.Generic;
using System.Globalization;
using Ixtefen;
using UnityEngine;

[System.Serializable]
public class LevelObstacleData : LevelObjectData
{
	public enum ShapePresetType
	{
		None,
		Stick
	}

	public Obstacle.ObstacleType type;

	[SerializeField]
	private float _angle;

	public MoveableRotateType rotateType;
	/// <summary>
	/// These points are relative to the object's position and not yet rotated.
	/// </summary>
	public List<Vector3> points;
	/// <summary>
	/// The cache holds one entry per point plus a closing copy of the first. It is null when there
	/// are no points.
	/// </summary>
	private Vector3[] _drawPoints;
	public ShapePresetType shapePresetType;
	public LevelObjectActionSettings settings = new LevelObjectActionSettings();
	public Vector2 shapePresetSize = new Vector2(1f, 0.175f);

	public float angle { get { return _angle; } }
	public Vector3[] drawPoints
	{
		get
		{
			if (_drawPoints == null)
			{
				UpdateDrawPoints();
			}
			return _drawPoints;
		}
	}

	public LevelObstacleData()
	{
	}
	public LevelObstacleData(string aName, Obstacle.ObstacleType aType, Vector3 aPosition, Vector3[] aPoints, float anAngle)
		: base(aName, aPosition)
	{
		type = aType;
		_angle = anAngle;
		// A fresh instance has no list yet, so this takes the first branch.
		if (points == null)
		{
			points = new List<Vector3>();
		}
		else
		{
			points.Clear();
		}

		foreach (var p in aPoints)
		{
			points.Add(p);
		}
	}
	public LevelObstacleData(System.Xml.XmlNodeList nodeList)
		: base(nodeList)
	{
		foreach (System.Xml.XmlNode node in nodeList)
		{
			switch (node.Name)
			{
				case "t":
					type = (Obstacle.ObstacleType)int.Parse(node.InnerText);
					break;
				case "a":
					_angle = float.Parse(node.InnerText, CultureInfo.InvariantCulture);
					break;
				case "rt":
					rotateType = (MoveableRotateType)int.Parse(node.InnerText);
					break;
				// The list is flat and comma-separated. For example, "0,0,1,0.5" gives the points
				// (0,0) and (1,0.5). An empty value leaves points null.
				case "ps":
					var ps = node.InnerText;
					if (ps != string.Empty)
					{
						points = new List<Vector3>();
						var psArr = ps.Split(',');
						for (var i = 0; i < psArr.Length; i += 2)
						{
							points.Add(new Vector3(float.Parse(psArr[i], CultureInfo.InvariantCulture), float.Parse(psArr[i + 1], CultureInfo.InvariantCulture), 0f));
						}
					}
					else
					{
						points = null;
					}
					break;
				case "set":
					settings = new LevelObjectActionSettings(node.ChildNodes);
					break;
				case "pst":
					foreach (System.Xml.XmlNode leaf in node.ChildNodes)
					{
						switch (leaf.Name)
						{
							case "t":
								shapePresetType = (ShapePresetType)int.Parse(leaf.InnerText);
								break;
							case "s":
								var s = leaf.InnerText;
								if (!string.IsNullOrEmpty(s))
								{
									var sArr = s.Split(',');
									// The Vector3 built here is converted to the Vector2 field,
									// dropping its zero z.
									shapePresetSize = new Vector3(float.Parse(sArr[0], CultureInfo.InvariantCulture), float.Parse(sArr[1], CultureInfo.InvariantCulture));
								}
								break;
						}
					}
					break;
			}
		}
	}

	/// <summary>
	/// Switching to None restores the default square. Any other preset builds the stick rectangle
	/// from the current shapePresetSize. Setting the same preset changes nothing.
	/// </summary>
	public void SetShapePreset(ShapePresetType type)
	{
		if (shapePresetType == type)
		{
			return;
		}
		shapePresetType = type;
		if (type == ShapePresetType.None)
		{
			SetPoints(LevelEditorSettings.defaultObstacleShapePoints);
		}
		else
		{
			UpdatePointsByShapePresetSize();
		}
	}

	/// <summary>
	/// A new size applies only while the Stick preset is active and only if it differs from the
	/// stored size.
	/// </summary>
	public void ChangeShapePresetSettings(Vector2 size)
	{
		if (shapePresetType != ShapePresetType.Stick ||
			shapePresetSize == size)
		{
			return;
		}
		shapePresetSize = size;
		UpdatePointsByShapePresetSize();
	}

	/// <summary>
	/// The x extent is the full width and the y extent half the height on each side. For example,
	/// the default size (1, 0.175) gives corners at x -0.2 and 0.8 and y ±0.0875.
	/// </summary>
	private void UpdatePointsByShapePresetSize()
	{
		var width = shapePresetSize.x;
		var height = shapePresetSize.y * 0.5f;
		SetPoints(new Vector3[]
		{
			new Vector3(-LevelEditorSettings.obstacleShapePresetWidthPivotPoint, -height, 0f),
			new Vector3(-LevelEditorSettings.obstacleShapePresetWidthPivotPoint,  height, 0f),
			new Vector3(width - LevelEditorSettings.obstacleShapePresetWidthPivotPoint,  height, 0f),
			new Vector3(width - LevelEditorSettings.obstacleShapePresetWidthPivotPoint, -height, 0f)
		});
	}

	public void InsertPoint(int index, Vector3 point)
	{
		points.Insert(index, point);
		UpdateDrawPoints();
	}
	public void RemovePoint(int index)
	{
		points.RemoveAt(index);
		UpdateDrawPoints();
	}
	public void SetPoints(Vector3[] newPoints)
	{
		// Null or empty input leaves the current points and cache untouched.
		if (newPoints == null || newPoints.Length == 0)
		{
			return;
		}

		points = new List<Vector3>(newPoints.Length);
		foreach (var p in newPoints)
		{
			points.Add(p);
		}
		UpdateDrawPoints();
	}

	private void UpdateDrawPoints()
	{
		if (points == null || points.Count == 0)
		{
			_drawPoints = null;
			return;
		}

		int count = points.Count;
		_drawPoints = new Vector3[count + 1];
		// This is a rotation about the z axis by _angle degrees. For example, at 90° the local
		// point (1,0) with position (2,3) becomes (0,1)+(2,3), which is (2,4).
		Quaternion rotation = Quaternion.AngleAxis(_angle, Vector3.forward);
		for (var i = 0; i < points.Count; i++)
		{
			_drawPoints[i] = rotation * points[i] + (Vector3)_position;
		}
		// The closing entry lets the array be drawn as a closed line strip.
		_drawPoints[count] = _drawPoints[0];
	}
	/// <summary>
	/// The world point is written into the cache, and index 0 is mirrored into the closing slot.
	/// The point is then turned back into a local point by undoing the position offset and the
	/// rotation. Reading drawPoints builds the cache first if needed.
	/// </summary>
	public void SetDrawPoint(int index, Vector2 newPoint)
	{
		drawPoints[index] = newPoint;
		if (index == 0)
		{
			drawPoints[drawPoints.Length - 1] = newPoint;
		}
		Quaternion rotationBack = Quaternion.AngleAxis(-_angle, Vector3.forward);
		points[index] = rotationBack * (Vector3)(newPoint - _position);
	}

	private void _SetDrawPoints(Vector3[] drawPoints)
	{
		_drawPoints = drawPoints;
	}

	public void SetPosition(Vector2 position, bool pivotLocked, bool updateDrawPoints)
	{
		if (_position == position)
		{
			return;
		}

		// This reads the cached array directly, so draw points must already exist. Each point is
		// re-expressed against the new pivot, so after a rebuild the polygon keeps its world
		// placement and only the pivot moves. For example, moving the pivot from (0,0) to (1,0) at
		// angle 0 turns local (2,0) into (1,0). It still draws at (2,0).
		if (!pivotLocked)
		{
			Vector3 diff = position - _position;
			// The loop stops before the closing duplicate, which SetDrawPoint keeps in step with
			// index 0.
			for (var i = 0; i < _drawPoints.Length - 1; i++)
			{
				SetDrawPoint(i, _drawPoints[i] - diff);
			}
		}
		_position = position;
		if (updateDrawPoints)
		{
			UpdateDrawPoints();
		}
	}

	public override void UpdatePositionOnPath()
	{
		// The base class updates the position along the path, and the cache is rebuilt so the
		// world polygon follows it.
		base.UpdatePositionOnPath();
		UpdateDrawPoints();
	}

	/// <summary>
	/// When updateDrawPoints is false, the cache keeps the old rotation until the next rebuild.
	/// </summary>
	public void SetAngle(float angle, bool updateDrawPoints)
	{
		if (_angle == angle)
		{
			return;
		}
		_angle = angle;
		if (updateDrawPoints)
		{
			UpdateDrawPoints();
		}
	}

	public string GetXMLString(bool forLevelEditor)
	{
		var str = "<ob>";
		str += "<t>" + (int)type + "</t>";
		str += GetXMLString(false, forLevelEditor);
		str += "<a>" + _angle.ToString(CultureInfo.InvariantCulture) + "</a>";
		str += "<rt>" + (int)rotateType + "</rt>";
		str += "<ps>";
		for (var i = 0; points != null && i < points.Count; i++)
		{
			if (i > 0)
			{
				str += ",";
			}
			Vector3 p = points[i];
			str += p.x.ToString(CultureInfo.InvariantCulture) + "," + p.y.ToString(CultureInfo.InvariantCulture);
		}
		str += "</ps>";
		// The preset is written only to editor files. For the game, the points already hold the
		// generated shape.
		if (forLevelEditor &&
			shapePresetType != ShapePresetType.None)
		{
			str += "<pst>";
			str += "<t>" + (int)shapePresetType + "</t>";
			if (shapePresetType == ShapePresetType.Stick)
			{
				str += "<s>" + shapePresetSize.x.ToString(CultureInfo.InvariantCulture) + "," + shapePresetSize.y.ToString(CultureInfo.InvariantCulture) + "</s>";
			}
			str += "</pst>";
		}
		str += settings.GetXMLString(forLevelEditor);
		str += "</ob>";
		return str;
	}

	/// <summary>
	/// The path data and points are cloned, not shared, so editing the copy leaves this obstacle
	/// unchanged. Reading drawPoints here builds this object's cache first if it was empty.
	/// </summary>
	public LevelObstacleData Clone()
	{
		var data = new LevelObstacleData();
		data.name = _name;
		data.position = _position;
		data.unbinded = _unbinded;
		if (_pathData != null)
		{
			data.pathData = _pathData.Clone();
		}
		data.type = type;
		data._angle = _angle;
		data.rotateType = rotateType;
		if (points != null)
		{
			data.points = new List<Vector3>(points.Count);
			for (var i = 0; i < points.Count; i++)
			{
				data.points.Add(points[i]);
			}
		}
		if (drawPoints != null)
		{
			var drawPs = new Vector3[drawPoints.Length];
			for (var i = 0; i < drawPoints.Length; i++)
			{
				drawPs[i] = drawPoints[i];
			}
			data._SetDrawPoints(drawPs);
		}
		data.shapePresetType = shapePresetType;
		data.shapePresetSize = shapePresetSize;
		if (settings != null)
		{
			data.settings = settings.Clone();
		}
		return data;
	}
}
