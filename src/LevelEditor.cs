/*
 * An edit-mode component that holds the loaded level list, the file's format and version, and the
 * index of each selected item. When its object is selected, OnDrawGizmosSelected draws the chosen
 * stage. The shape's edges are coloured by point type, or by the action mode of iron edges. The
 * movement path of each stage object is drawn, with the selected one highlighted, and each
 * connected electric pod gets a line to its partner.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class LevelEditor : MonoBehaviour
{
	public enum FileFormatType
	{
		Standard,
		DailyChallenge
	}

	/// <summary>
	/// This is the file extension used for level data files.
	/// </summary>
	public static readonly string levelDataSuffix = "led";

	[System.NonSerialized]
	public int version = 0;
	[System.NonSerialized]
	public int levelModeIdx;
	[System.NonSerialized]
	public string levelFilePath;
	[System.NonSerialized]
	public FileFormatType fileFormat;
	[System.NonSerialized]
	public List<LevelData> levels = new List<LevelData>();
	
	/// <summary>
	/// Each selected index uses -1 for "nothing selected". The selected index in each object list
	/// is drawn in the active path colour.
	/// </summary>
	[System.NonSerialized]
	public int selectedLevelIdx = -1;
	[System.NonSerialized]
	public int selectedStageIdx = -1;
	[System.NonSerialized]
	public int selectedStar = -1;
	[System.NonSerialized]
	public int selectedPod = -1;
	[System.NonSerialized]
	public int selectedObstacle = -1;
	[System.NonSerialized]
	public int selectedFlamethrower = -1;
	[System.NonSerialized]
	public int selectedWindBlade = -1;
	[System.NonSerialized]
	public int selectedDeathRing = -1;
	[System.NonSerialized]
	public int selectedDeathStick = -1;
	[System.NonSerialized]
	public int selectedDragon = -1;
	[System.NonSerialized]
	public int biggestLevelId = -1;

	private Color defaultPathColorActive = Color.cyan;
	private Color defaultPathColorPassive = new Color(1f, 1f, 1f, 0.5f);
	private Color electricityColor = new Color(0.38f, 0.77f, 1f);

	private void OnDrawGizmosSelected()
	{
		// debugging
		if (selectedLevelIdx != -1 && selectedStageIdx != -1)
		{
			// Drawing only happens when both a level and a stage are selected. The indices are
			// used directly, so they must be in range for the levels list and that level's stages.
			LevelStageData stage = levels[selectedLevelIdx].stages[selectedStageIdx];

			LevelShapeData shape = stage.shape;
			List<LevelShapePointData> shapePoints = shape.points;
			int nextIdx, lenPoints = shapePoints.Count;
			// This counter advances once per non-Normal point. The ironEdgeSettings list is
			// therefore consumed in point order, one entry per such point.
			int ironEdgeIndex = 0;
			for (int i = 0; i < lenPoints; i++)
			{
				// The modulo closes the polygon. With 4 points, index 3 connects back to index 0.
				nextIdx = (i + 1) % lenPoints;
				if (shapePoints[i].type == miraTo.ShapePointType.Normal)
				{
					Gizmos.color = Color.green;
				}
				else
				{
					// debug for iron action type
					LevelObjectActionSettings.ActionMode actionMode = shape.ironEdgeSettings[ironEdgeIndex++].actionMode;
					if (actionMode == LevelObjectActionSettings.ActionMode.None)
					{
						Gizmos.color = new Color(0.8f, 0.8f, 0.8f);
					}
					else if (actionMode == LevelObjectActionSettings.ActionMode.Fire)
					{
						Gizmos.color = Color.red;
					}
					else if (actionMode == LevelObjectActionSettings.ActionMode.Invisible)
					{
						Gizmos.color = Color.yellow;
					}
				}
				Gizmos.DrawLine(shapePoints[i].point, shapePoints[nextIdx].point);
			}

			// Stars are kept per level mode, and only the list for levelModeIdx is drawn.
			List<LevelStarData> stars = stage.stars[levelModeIdx];
			if (stars != null)
			{
				for (int i = 0; i < stars.Count; i++)
				{
					DrawPathPoints(stars[i].pathData, i == selectedStar);
				}
			}

			List<LevelObstacleData> obstacles = stage.obstacles;
			if (obstacles != null)
			{
				for (int i = 0; i < obstacles.Count; i++)
				{
					DrawPathPoints(obstacles[i].pathData, i == selectedObstacle);
				}
			}

			List<LevelFlamethrowerData> flamethrowers = stage.flamethrowers;
			if (flamethrowers != null)
			{
				for (int i = 0; i < flamethrowers.Count; i++)
				{
					DrawPathPoints(flamethrowers[i].pathData, i == selectedFlamethrower);
				}
			}

			List<LevelWindBladeData> windBlades = stage.windBlades;
			if (windBlades != null)
			{
				for (int i = 0; i < windBlades.Count; i++)
				{
					DrawPathPoints(windBlades[i].pathData, i == selectedWindBlade);
				}
			}

			List<LevelDeathRingData> deathRings = stage.deathRings;
			if (deathRings != null)
			{
				for (int i = 0; i < deathRings.Count; i++)
				{
					DrawPathPoints(deathRings[i].pathData, i == selectedDeathRing);
				}
			}

			List<LevelDeathStickData> deathSticks = stage.deathSticks;
			if (deathSticks != null)
			{
				for (int i = 0; i < deathSticks.Count; i++)
				{
					DrawPathPoints(deathSticks[i].pathData, i == selectedDeathStick);
				}
			}

			List<LevelDragonData> dragons = stage.dragons;
			if (dragons != null)
			{
				for (int i = 0; i < dragons.Count; i++)
				{
					DrawPathPoints(dragons[i].pathData, i == selectedDragon);
				}
			}

			List<LevelElectricPodData> pods = stage.electricPods;
			if (pods != null)
			{
				for (int i = 0; i < pods.Count; i++)
				{
					var pod = pods[i];
					DrawPathPoints(pod.pathData, i == selectedPod);

					// A negative connectId means the pod has no partner. A positive id whose pod
					// is not found draws no line.
					if (pod.connectId >= 0)
					{
						Gizmos.color = electricityColor;
						var connectPod = LevelElectricPodData.Find(pods, pod.connectId);
						if (connectPod != null)
						{
							Gizmos.DrawLine(pod.position, connectPod.position);
						}
					}
				}
			}
		}
	}


	private void DrawPathPoints(PathData path, bool drawWithActiveColor)
	{
		if (path != null)
		{
			var points = path.points;
			var color = drawWithActiveColor ? defaultPathColorActive : defaultPathColorPassive;
			// A path needs at least two points to draw a segment.
			if (points.Count > 1)
			{
				// Spline paths are drawn as a curve through the points. Other paths are drawn as
				// straight segments.
				if (path.spline)
				{
					iTween.DrawPath(points.ToArray(), color);
				}
				else
				{
					iTween.DrawLine(points.ToArray(), color);
				}
			}
		}
	}
}
