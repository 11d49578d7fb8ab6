/*
 * Builds a three-star comet. Init creates two CometChild stars at the head's position, scaled 0.8
 * and 0.6, and links them as head, child1 on a 0.67 leash, then child2 on a 0.55 leash. The
 * motherless head moves freely while the children trail behind.
 */
using UnityEngine;

public class Comet : BaseChainStar {
    protected override void Awake()
    {
    	base.Awake();

        _type = StarType.Comet;
    }

	public override void Init(GameController controller, BoundaryShape shape, Transform parent, Vector2 pos, float angle, PathData pathData, bool changing, float scale)
	{
		base.Init(controller, shape, parent, pos, angle, pathData, changing, scale);

		var child1 = CreateChildStar(pos, angle, 0.8f);
		var child2 = CreateChildStar(pos, angle, 0.6f);

		child1.InitChild(this, child2, 0.67f);
		child2.InitChild(child1, null, 0.55f);

		child = child1;
	}

    private CometChild CreateChildStar(Vector2 position, float angle, float scale)
    {
    	var go_child = gameController.assetManager.GetStarPrefab(StarType.CometChild);
    	if (go_child == null) {
    		return null;
    	}

		var go = Instantiate<GameObject>(go_child);
		var star = go.GetComponent<CometChild>();

		// Each child goes into the boundary shape's star container with no path data.
		star.Init(gameController, _boundaryShape, _boundaryShape.starContainer, position, angle, null, false, scale);

		if (_isDebugMode) {
            star.isDebugMode = true;
        }

		go.name = this.name + " - Child";
    	return star;
    }
}
