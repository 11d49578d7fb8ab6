/*
 * A dragon segment with no path and a given scale; when frozen, only the childless last segment
 * becomes freezable, explodable and changeable to bamboo.
 */
using UnityEngine;

public class DragonChild : BaseChainStar
{
	public void Init(GameController controller, BoundaryShape shape, Transform parent, Vector2 position, float velocityAngle, float scale)
	{
		base.Init(controller, shape, parent, position, velocityAngle, null, false, scale);
	}

	public override void Freeze(float duration)
	{
		base.Freeze(duration);

		if (this.child == null)
		{
			_freezable = true;
			_explodable = true;
			_changableToBamboo = true;
		}
	}
}
