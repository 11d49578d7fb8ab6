/*
 * A Star that differs only by setting its type to StarType.DoomChild.
 */
using UnityEngine;

public class DoomChildStar : Star {
	// Runtime methods
    protected override void Awake()
    {
    	base.Awake();

        _type = StarType.DoomChild;
    }
}
