using miraTo;
using UnityEngine;

// A corner of a stage's shape; the edge to the next corner is iron when type is Iron.
[System.Serializable]
public class LevelShapePointData
{
	public Vector2 point;
	public ShapePointType type = ShapePointType.Normal;

	public LevelShapePointData()
	{
	}

	public LevelShapePointData(Vector2 aPoint, ShapePointType aType = ShapePointType.Normal)
	{
		point = aPoint;
		type = aType;
	}

	public LevelShapePointData Clone()
	{
		return new LevelShapePointData(point, type);
	}
}
