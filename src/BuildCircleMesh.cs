/*
 * Keeps the values of the last build and compares them in LateUpdate, so the mesh is rebuilt only
 * in frames where the inner radius, the width or the end angle changed; changing segments alone
 * does not rebuild it.
 */
using UnityEngine;

// Builds a flat ring from angle 0 to endAngle (degrees, clockwise from the top) into its MeshFilter,
// again whenever a value changes; the power-up timer grows it as time runs.
[RequireComponent(typeof(MeshFilter))]
public class BuildCircleMesh : MonoBehaviour
{
	public float innerRadius = 0.3f;
	public float circleWidth = 0.1f;
	public float endAngle = 360f;
	public int segments = 60;

	private MeshFilter meshFilter;
	private MeshBuilder meshBuilder = new MeshBuilder();
	private float builtInnerRadius = -1f, builtWidth = -1f, builtEndAngle = -1f;

	private void LateUpdate()
	{
		if (builtInnerRadius != innerRadius || builtWidth != circleWidth || builtEndAngle != endAngle)
			Build();
	}

	private void Build()
	{
		if (meshFilter == null)
			meshFilter = GetComponent<MeshFilter>();

		builtInnerRadius = innerRadius;
		builtWidth = circleWidth;
		builtEndAngle = endAngle;

		float angle = Mathf.Clamp(endAngle, 0f, 360f);
		// The number of segments scales with the arc: 60 over 90 degrees gives 15. It is at least
		// 1, so the divisions by count below never divide by zero.
		int count = Mathf.Max(1, Mathf.CeilToInt(segments * angle / 360f));
		float outerRadius = innerRadius + circleWidth;

		meshBuilder.Clear();
		for (int i = 0; i <= count; i++) {
			// Starts at 90 degrees, the top, and subtracts, so the ring grows clockwise.
			float a = (90f - angle * i / count) * Mathf.Deg2Rad;
			Vector3 dir = new Vector3(Mathf.Cos(a), Mathf.Sin(a), 0f);
			meshBuilder.Vertices.Add(dir * innerRadius);
			meshBuilder.Vertices.Add(dir * outerRadius);
			meshBuilder.UVs.Add(new Vector2((float)i / count, 0f));
			meshBuilder.UVs.Add(new Vector2((float)i / count, 1f));
			if (i > 0 && angle > 0f) {
				int v = i * 2;
				meshBuilder.AddTriangle(v - 2, v - 1, v + 1);
				meshBuilder.AddTriangle(v - 2, v + 1, v);
			}
		}
		meshFilter.sharedMesh = meshBuilder.CreateMesh();
	}
}
