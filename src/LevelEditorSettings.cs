/*
 * Gathers the static constants the level editor uses. These include handle and point sizes, button
 * colours, part colours for the daily challenge, display switches, sorting orders for each object
 * kind, and the default obstacle outline.
 */
using UnityEngine;

public class LevelEditorSettings
{
	public static readonly float defaultScoreDifficultyModifier = 1f;

	public static readonly float pointSize = 0.025f;
	public static readonly float pointAddSize = 0.05f;
	public static readonly float pointAddPadding = 0.1f;
	public static readonly float shapePointSize = 0.025f;
	public static readonly Vector3 shapePointNumberPadding = new Vector3(0.1f, 0.15f, 0f);
	public static readonly float obstacleHandlerSize = 0.05f;
	public static readonly float decalHandlerSize = 0.05f;

	/// <summary>
	/// This is the only colour here that is not readonly, so it can be assigned at runtime.
	/// </summary>
	public static Color defaultButtonColor;
	public static readonly Color defaultWinAddButtonColor = Color.green;
	public static readonly Color defaultWinDuplicateButtonColor = Color.white;
	public static readonly Color defaultWinDeleteButtonColor = new Color(0.97f, 0.43f, 0.43f);	// Pastel red
	public static readonly Color defaultInsDeleteButtonColor = Color.white;

	public static readonly Color defaultShapePointSelectButtonColorActive = Color.yellow;
	public static readonly Color defaultShapePointSelectButtonColorPassive = Color.yellow;
	public static readonly Color defaultShapePointModifyButtonColor = Color.green;
	/// <summary>
	/// All four components are zero, so this colour is fully transparent.
	/// </summary>
	public static readonly Color defaultStarSelectButtonColor = new Color(0, 0, 0, 0);
	public static readonly Color defaultObstacleSelectButtonColor = Color.yellow;
	public static readonly Color defaultDecalSelectButtonColor = Color.yellow;
	public static readonly Color defaultPathSelectButtonColorActive = Color.green;
	public static readonly Color defaultPathSelectButtonColorPassive = new Color(1f, 1f, 1f, 0.5f);
	public static readonly Color colorChangeOrder = new Color(0f, 1f, 1f);

	/// <summary>Background of Daily Challenge Part N button</summary>
	public static readonly Color[] dcPartColors = new Color[]{
		new Color(0.5f, 0.9f, 0.9f),	// Pastel blue
		new Color(0.97f, 0.64f, 0.64f),	// Pastel red
		new Color(0.96f, 0.64f, 0.97f)	// Pastel magenta
	};

	public static readonly bool showNames = true;
	public static readonly bool showObstacles = false;
	public static readonly bool showShape = false;

	/// <summary>
	/// With Unity sorting orders, higher values draw over lower ones. From back to front, the order
	/// is shape 1, decals 2, obstacles 3, pods and flamethrowers 4, stars and wind blades 5, and
	/// dragons 6.
	/// </summary>
	public static readonly int sortingOrderShape = 1;
	public static readonly int sortingOrderStar = 5;
	public static readonly int sortingOrderObstacle = 3;
	public static readonly int sortingOrderPod = 4;
	public static readonly int sortingOrderFlamethrower = 4;
	public static readonly int sortingOrderWindBlade = 5;
	public static readonly int sortingOrderDragon = 6;
	public static readonly int sortingOrderDecals = 2;

	/// <summary>
	/// This is how far a stick preset reaches behind the obstacle's pivot. With a width of 1,
	/// LevelObstacleData places the stick's x range from -0.2 to 0.8.
	/// </summary>
	public static readonly float obstacleShapePresetWidthPivotPoint = 0.2f;
	/// <summary>
	/// A 0.5 by 0.5 square centred on the pivot, listed clockwise from bottom-left.
	/// LevelObstacleData uses it when a shape preset is reset to None.
	/// </summary>
	public static readonly Vector3[] defaultObstacleShapePoints = new Vector3[]
	{
		new Vector3(-0.25f, -0.25f, 0f),
		new Vector3(-0.25f,  0.25f, 0f),
		new Vector3( 0.25f,  0.25f, 0f),
		new Vector3( 0.25f, -0.25f, 0f)
	};

	public static readonly float defaultShapeTargetPercent = 0.15f;
}
