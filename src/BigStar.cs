/*
 * A Star that differs only by setting its type to StarType.Big.
 */
using UnityEngine;

public class BigStar : Star {
    protected override void Awake()
    {
    	base.Awake();

        _type = StarType.Big;
    }
}
