/*
 * An editor shape for an obstacle that picks its material from the obstacle type. Init stores the
 * type before handing the material name to the base initialisation. The type setter swaps the
 * material only when the value actually changes.
 */
using UnityEngine;

public class LevelEditorObstacleShape : LevelEditorShape
{
	private Obstacle.ObstacleType _type;
	public Obstacle.ObstacleType type
	{
		get
		{
			return _type;
		}

		set
		{
			if (_type != value)
			{
				_type = value;
				ChangeMaterial(GetMaterialName(value));
			}
		}
	}

	public void Init(Obstacle.ObstacleType type, int sortingOrder)
	{
		_type = type;
		base.Init(sortingOrder, GetMaterialName(type));
	}

	/// <summary>
	/// The lookup reads the stored _type, so _type is assigned before each call. Types other than
	/// Iron, FlatIron and Wood give null.
	/// </summary>
	private string GetMaterialName(Obstacle.ObstacleType aType)
	{
		string materialName = null;
		if (_type == Obstacle.ObstacleType.Iron)
		{
			materialName = "Obstacle_Iron";
		}
		else if (_type == Obstacle.ObstacleType.FlatIron)
		{
			materialName = "Obstacle_FlatIron";
		}
		else if (_type == Obstacle.ObstacleType.Wood)
		{
			materialName = "Obstacle_Wood";
		}
		return materialName;
	}
}
