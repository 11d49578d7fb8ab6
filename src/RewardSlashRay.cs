/*
 * Places, rotates and stretches a ray between two points, then hides its object when the slash
 * animation reports it has finished.
 */
using System;
using UnityEngine;

public class RewardSlashRay : MonoBehaviour
{
	protected float angle = 0.0f;
	[NonSerialized] public float z = 0.0f;

	protected Vector2 scale = Vector2.one;
	public Vector2 minScale = new Vector2(0.5f, 0.5f);
	public Vector2 maxScale = new Vector2(0.0f, 0.0f);
	public Vector2 scaleFactor = new Vector2(0.25f, 0.25f);

	public virtual void Init(Vector2 point1, Vector2 point2)
	{
		float length = Vector2.Distance(point1, point2);

		angle = GetAngle(point1, point2);

		// Scale grows with the distance between the points, with minScale as the floor. A max of 0
		// or less on an axis leaves that axis uncapped. For example, a length of 10 with factor
		// 0.25 gives 2.5; the default max of 0 keeps it.
		scale.x = Mathf.Max(minScale.x, length * scaleFactor.x);
		scale.y = Mathf.Max(minScale.y, length * scaleFactor.y);

		if (maxScale.x>0.0f)
		{
			scale.x = Mathf.Min(scale.x, maxScale.x);
		}

		if (maxScale.y>0.0f)
		{
			scale.y = Mathf.Min(scale.y, maxScale.y);
		}

		transform.localPosition = GetPosition(point1, point2);
		// Rotation is set in world angles, while position and scale are local.
		transform.eulerAngles = new Vector3(0.0f, 0.0f, angle);
		transform.localScale = new Vector3(scale.x, scale.y, 1.0f);
	}

	protected Vector3 GetPosition(Vector2 point1, Vector2 point2)
	{
		// Midpoint of the two points, at the depth held in the public z field.
		return new Vector3((point1.x + point2.x) * 0.5f, (point1.y + point2.y) * 0.5f, z);
	}

	protected static float GetAngle(Vector2 point1, Vector2 point2)
	{
		// The angle comes from Angle2D, comparing the x axis with the direction from point2 to
		// point1.
		return miraTo.Math.Angle2D(1, 0, point1.x - point2.x, point1.y - point2.y);
	}

	private void Discard()
	{
		gameObject.SetActive(false);
	}

	public virtual void OnSlashAnimDidFinish()
	{
		Discard();
	}
}
