/*
 * Builds a thin obstacle strip along one edge of a BoundaryShape, running from the point at
 * pointIndex to the next point, and keeps the strip's squared length up to date. Init reads the
 * boundary's mesh settings and the neighbouring points to choose the strip's height and the mitre
 * of its two ends. It hands the four corner points to the base Init, then tilts the mesh when the
 * boundary has an upper inset. UpdateSizes recomputes the squared length from the current shape
 * points, and Detach turns back on the shadows that Init switched off.
 */
using System;
using UnityEngine;
using Holoville.HOTween;
using miraTo;
using Ixtefen;

public class IronEdge : BaseObstacle
{
    /// <summary>
    /// Squared length, set only by UpdateSizes in this class; it stays 0 until UpdateSizes runs.
    /// </summary>
    private float _lengthSqr;

    [NonSerialized]
    public bool isDebugMode = false;

    /// <summary>
    /// Strip height used when no upper inset applies at this point.
    /// </summary>
    private const float defaultWidth = 0.12f;

    public IronEdge()
    { }

    public float lengthSqr
    {
        get { return _lengthSqr; }
    }

    public void Init(GameController controller, BoundaryShape boundaryShape, Transform parent, int pointIndex)
    {
        ObstacleShape s = GetComponent<ObstacleShape>();
        
        var points = boundaryShape.shapePoints;
        var pointCount = points.Length;
        points[pointIndex].type = ShapePointType.Iron;

        // Wraps the previous index: for pointIndex 0 in a 5-point shape, befIndex becomes 4. The
        // next and after-next indices wrap the same way with modulo.
        int befIndex = pointIndex - 1;
        if (befIndex < 0)
            befIndex += pointCount;
        var bef = points[befIndex];
        var cur = points[pointIndex];
        var next = points[(pointIndex + 1) % pointCount];

        var bef_v = bef.ToVector2();
        var cur_v = cur.ToVector2();
        var next_v = next.ToVector2();
        var afterNext_v = points[(pointIndex + 2) % pointCount].ToVector2();
        var ms = s.meshSettings;
        var bms = boundaryShape.meshSettings;

        float bevelAngle = 0;
        var h = defaultWidth;
        float upperHeight = 0;
        float upperInset = 0;

        // The inset applies only when the point's cut is 0 or -1. Any other cut leaves upperInset
        // at 0 and falls into the flat case below.
        if (points[pointIndex].cut == 0 || points[pointIndex].cut == -1)
        {
            upperInset = bms.upperInset;

            if (upperInset > 0)
            {
                upperHeight = bms.upperHeight;
                // In the slanted case h is the hypotenuse of height and inset. Example:
                // upperHeight 0.3 and upperInset 0.4 give h 0.5; atan(0.4/0.3) is about 53.13°, so
                // bevelAngle is about 36.87°.
                h = Mathf.Sqrt(upperHeight * upperHeight + upperInset * upperInset);
                bevelAngle = 90 - Mathf.Atan(upperInset / upperHeight) * 180 / Mathf.PI;

                obstacleForObject = false;
            }
        }

        // In the flat case there is no inset, so the strip is an obstacle for objects and gets a
        // small corner bevel on its own mesh settings.
        if (upperInset == 0)
        {
            obstacleForObject = true;
            ms.cornerBevel = 0.025f;
        }

        // Half of each corner angle sets the mitre of the strip's ends: pAngle for the corner at
        // cur, fAngle for the corner at next. Negative results are folded into 0–180 by adding
        // 180.
        float pAngle = 180 - miraTo.Math.AngleBetweenTwoLines(bef_v, cur_v, next_v) * 0.5f;
        float fAngle = miraTo.Math.AngleBetweenTwoLines(cur_v, next_v, afterNext_v) * 0.5f;
        if (pAngle < 0) pAngle = 180 + pAngle;
        if (fAngle < 0) fAngle = 180 + fAngle;

        var pA = pAngle * Mathf.Deg2Rad;
        var fA = fAngle * Mathf.Deg2Rad;

        float dx = next_v.x - cur_v.x;
        float dy = next_v.y - cur_v.y;
        float ang = Mathf.Atan2(dy, dx) * Mathf.Rad2Deg;
        float length = Mathf.Sqrt(dx * dx + dy * dy);

        float shapeHeight = ms.upperHeight + ms.bevelHeight + ms.baseHeight;

        var plus = 1;

        // The local frame is centred on the edge: x runs from -length/2 to +length/2, the top edge
        // is at y = h/2, and z is at half the full mesh height.
        var center = new Vector3(-length * 0.5f, h * 0.5f, shapeHeight * 0.5f);

        var boundaryPivot = new Vector3(center.x, center.y, center.z);
        
        // Corners in order: top-start, top-end, bottom-end, bottom-start. The bottom lies h plus
        // 0.1 below the top, and each bottom corner shifts in x by h·cot(half angle). At 45° the
        // shift equals h; at 90° it is about zero.
        var edgePoints = new[]
        {
            new Vector3(boundaryPivot.x, boundaryPivot.y, boundaryPivot.z),
            new Vector3(boundaryPivot.x + length, boundaryPivot.y, boundaryPivot.z),
            new Vector3(boundaryPivot.x + length - 1 / Mathf.Tan(fA) * h, boundaryPivot.y - h - plus * 0.1f, boundaryPivot.z),
            new Vector3(boundaryPivot.x - 1 / Mathf.Tan(pA) * h, boundaryPivot.y - h - plus * 0.1f, boundaryPivot.z)
        };
        //OBSTACLE ICIN TEK YONLU BIR DUZLEM!!
        var aR = (ang + 90) * Mathf.Deg2Rad;
        // The strip's position is the edge midpoint moved h/2 against the ang+90 direction, so the
        // strip sits beside the edge line instead of being centred on it.
        var p = new Vector2((cur_v.x + next_v.x) * 0.5f - Mathf.Cos(aR) * h * 0.5f, (cur_v.y + next_v.y) * 0.5f - Mathf.Sin(aR) * h * 0.5f);
		// The base Init builds the obstacle from these local corners at that position and edge
		// angle, with rotation disabled.
		Init(controller, boundaryShape, parent, edgePoints, p, ang, MoveableRotateType.DoNotRotate);

        // Only the inset case can make bevelAngle non-zero. The mesh is raised by the bevel height
        // plus half the upper height, then tilted about x to match the slanted upper face.
        if (bevelAngle != 0)
        {
            _shape.shape.transform.localPosition = new Vector3(0, h * 0.5f - upperInset * 0.5f, bms.bevelHeight + upperHeight * 0.5f);
            _shape.shape.transform.localRotation = Quaternion.Euler(bevelAngle, 0, 0);
        }

        // Shadows stay off while the strip is attached; Detach turns them back on.
        _shape.meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
    }

    protected override void Update()
    {
        base.Update();

        // Draws the outline as a closed red loop at the object's z; the modulo joins the last
        // point back to the first.
        if (isDebugMode)
        {
            var i = 0;
            var length = _shape.shapePoints.Length;
            for (i = 0; i < length; i++)
            {
                int next = (i + 1) % length;
                Debug.DrawLine(new Vector3(_shape.shapePoints[i].x, _shape.shapePoints[i].y, transform.position.z),
                               new Vector3(_shape.shapePoints[next].x, _shape.shapePoints[next].y, transform.position.z), Color.red);
            }
        }

    }

    public override void UpdateSizes()
    {
        base.UpdateSizes();

        if (_shape != null)
        {
            var sp = _shape.shapePoints;
            if (sp.Length > 3)
            {
                // With four or more points this takes the mean of the squared lengths of sides 0–1
                // and 2–3; for example, 4 and 3.24 give 3.62. Otherwise it uses side 0–1 alone,
                // which needs at least two points.
                _lengthSqr = (ShapePoint.DistanceSquared(sp[0], sp[1]) + ShapePoint.DistanceSquared(sp[2], sp[3])) * 0.5f;
            }
            else
            {
                _lengthSqr = ShapePoint.DistanceSquared(sp[0], sp[1]);
            }
        }
    }

    public override void Detach()
    {
        // Shadow casting is restored before the base Detach runs.
        _shape.meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;
        base.Detach();
    }
}
