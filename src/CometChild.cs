/*
 * A comet link that, when Freeze reaches it as the tail, sets its freeze, explode and bamboo flags
 * to true.
 */
using UnityEngine;

public class CometChild : BaseChainStar {

    protected override void Awake()
    {
    	base.Awake();

        _type = StarType.CometChild;
    }

    public override void Freeze(float duration)
    {
    	base.Freeze(duration);

    	if (child == null) {
    		_freezable = true;
    		_explodable = true;
    		_changableToBamboo = true;
    	}
    }
}
