/*
 * Builds a bevelled strip mesh and its four outline points in one call. The top face is a quad of
 * the given length and width whose short ends are mitred by leftAngle and rightAngle. Each top
 * corner is copied down by height, then again by radiusHeight and moved inward by radiusWidth to
 * form a bevel ring. Ten quads join these rings into the top, walls, bevels and bottom.
 */
using UnityEngine;
using miraTo;
using Ixtefen;

internal static class ObstacleShapeTool
{
    public static void Make(float length, float width, float height, float radiusWidth, float radiusHeight, float leftAngle, float rightAngle, Vector3 pivot, out Mesh mesh, out ShapePoint[] shapePoints)
    {
        MeshBuilder mb = new MeshBuilder();

        // Negative angles fold into 0–180; for example, -60 becomes 120.
        if (leftAngle < 0)
            leftAngle = 180 + leftAngle;

        if (rightAngle < 0)
            rightAngle = 180 + rightAngle;

        var lA = leftAngle * Mathf.Deg2Rad;
        var rA = rightAngle * Mathf.Deg2Rad;
        // pivot is a fraction of the size: (0.5, 0.5, 0.5) centres the mesh on its origin in
        // length, width and total height.
        var center = new Vector3(-length * pivot.x, width * pivot.y, (height + radiusHeight) * pivot.z);

        var lU = center;
        var lB = new Vector3(center.x + length, center.y, center.z);
        // The far corners shift in x by width·cot(angle): at 45° the shift equals width, and at
        // 90° it is about zero.
        var rU = new Vector3(center.x + length - 1 / Mathf.Tan(rA) * width, center.y - width, center.z);
        var rB = new Vector3(center.x - 1 / Mathf.Tan(lA) * width, center.y - width, center.z);

        var lUC = new Vector3(lU.x, lU.y, lU.z - height);
        var lBC = new Vector3(lB.x, lB.y, lB.z - height);
        var rUC = new Vector3(rU.x, rU.y, rU.z - height);
        var rBC = new Vector3(rB.x, rB.y, rB.z - height);




        //BEVEL POINTS
        var lUBevelAngle = (180 - leftAngle) * 0.5f * Mathf.Deg2Rad;
        // Each bevel point moves radiusWidth in y and radiusWidth·cot(half corner angle) in x,
        // which places it on the corner's bisector, inset by radiusWidth from both sides.
        var lBBevelAngle = rA * 0.5f;
        var rUBevelAngle = (180 - rightAngle) * 0.5f * Mathf.Deg2Rad;
        var rBBevelAngle = lA * 0.5f;

        var lUBevel = new Vector3(lUC.x + 1 / Mathf.Tan(lUBevelAngle) * radiusWidth, lUC.y - radiusWidth, lUC.z - radiusHeight);
        var lBBevel = new Vector3(lBC.x - 1 / Mathf.Tan(lBBevelAngle) * radiusWidth, lBC.y - radiusWidth, lBC.z - radiusHeight);
        var rUBevel = new Vector3(rUC.x - 1 / Mathf.Tan(rUBevelAngle) * radiusWidth, rUC.y + radiusWidth, rUC.z - radiusHeight);
        var rBBevel = new Vector3(rBC.x + 1 / Mathf.Tan(rBBevelAngle) * radiusWidth, rBC.y + radiusWidth, rBC.z - radiusHeight);

        // Top face first, then for each of the four sides a wall and the bevel strip below it,
        // then the bottom face between the bevel points.
        MeshTools.BuildQuad(mb, rB, rU, lB, lU);
        MeshTools.BuildQuad(mb, lU, lB, lBC, lUC);
        MeshTools.BuildQuad(mb, lUC, lBC, lBBevel, lUBevel);
        MeshTools.BuildQuad(mb, lB, rU, rUC, lBC);
        MeshTools.BuildQuad(mb, lBC, rUC, rUBevel, lBBevel);
        MeshTools.BuildQuad(mb, rU, rB, rBC, rUC);
        MeshTools.BuildQuad(mb, rUC, rBC, rBBevel, rUBevel);
        MeshTools.BuildQuad(mb, rB, lU, lUC, rBC);
        MeshTools.BuildQuad(mb, rBC, lUC, lUBevel, rBBevel);
        MeshTools.BuildQuad(mb, lUBevel, lBBevel, rUBevel, rBBevel);

        // The outline is the four top corners in mesh order, all typed Iron.
        shapePoints = new ShapePoint[]
    {
      new ShapePoint(lU.x, lU.y, ShapePointType.Iron, 0),
        new ShapePoint(lB.x, lB.y, ShapePointType.Iron, 1),
        new ShapePoint(rU.x, rU.y, ShapePointType.Iron, 2),
        new ShapePoint(rB.x, rB.y, ShapePointType.Iron, 3),
    };

        mesh = mb.CreateMesh();
    }
}
