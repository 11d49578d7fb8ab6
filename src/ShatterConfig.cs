/*
 * Plain settings for a mesh split: messages before and after splitting, whether to fill the cut,
 * and UV target rectangle options.
 */
using UnityEngine;

public struct ShatterConfig
{
    public bool preSplitMsg;
    public bool postSplitMsg;
    public bool useFillCut;

    //UV Mapping
    public bool useUvTarget;
    public Vector2 uvTargetStart;
    public Vector2 uvTargetSize;
    public bool uvSquare;
    public bool uvCenterMeshOrigo;

    public ShatterConfig(bool preMsg, bool postMsg, bool useFillCut, bool useUvTarget, Vector2 start, Vector2 size, bool square, bool center)
    {
        this.preSplitMsg = preMsg;
        this.postSplitMsg = postMsg;
        this.useFillCut = useFillCut;
        this.useUvTarget = useUvTarget;
        uvTargetStart = start; uvTargetSize = size;
        uvSquare = square; uvCenterMeshOrigo = center;
    }

    public static ShatterConfig standard
    {
        get
        {
            // Turns off both messages and turns on fill cut, the UV target from (0,0) with size
            // (1,1), square UVs and centring on the mesh origin.
            return new ShatterConfig(false, false, true, true, Vector2.zero, Vector2.one, true, true);
        }
    }
}
