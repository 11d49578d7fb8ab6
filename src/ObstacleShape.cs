/*
 * A sliceable polygon obstacle shape. It keeps two copies of its outline: oShapePoints in local
 * space, and _shapePoints in world space, made by rotating the local points by the stored angle
 * and adding the stored position. Init builds the mesh from local points and materials chosen by
 * quality, and records the starting area. UpdateShapePointsByPositionAndAngle refreshes the world
 * outline when the obstacle moves. Each Slice cuts the world outline with a segment, keeps one
 * side, rebuilds the local template from it, and returns the other side as a new object: a
 * RemovedObstacle, or a plain mesh object produced through ShatterTool planes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Ixtefen;
using miraTo;

[RequireComponent(typeof(MeshCreator))]
public class ObstacleShape : DynamicShape
{
    /// <summary>
    /// Local-space template that UpdateShapePointsByPositionAndAngle transforms into _shapePoints;
    /// each Slice rebuilds it from the kept world outline.
    /// </summary>
    ShapePoint[] oShapePoints;

    Vector3 _position;
    float _angle;
    float _originalArea;
    float _currentArea;
    protected ShatterTool _shatter;

    [Header("Shape Settings")]
    public MeshCreatorSettings meshSettings;

    [Header("Materials")]
    public Material frontMaterial;
    public Material backMaterial;
    public Material insideMaterial;
    [Space(5)]
    public Material frontMaterialMid;
    public Material backMaterialMid;
    public Material insideMaterialMid;
    [Space(5)]
    public Material frontMaterialLow;
    public Material backMaterialLow;
    public Material insideMaterialLow;

    public Vector3 position { get { return _position; } }
    public float originalArea { get { return _originalArea; } }
    public float currentArea { get { return _currentArea; } }
    /// <summary>
    /// Fraction of the starting area left after slicing; for example, 3 of 4 gives 0.75. A zero
    /// original area gives Infinity or NaN.
    /// </summary>
    public float areaPercentage { get { return _currentArea / _originalArea; } }
    public ShatterTool shatter { get { return _shatter; } }

    public ObstacleShape Init(Vector3[] points, Vector2 position, float angle)
    {
        int i, c = points.Length;
        var sPoints = new ShapePoint[c];

        for (i = 0; i < c; i++)
        {
            // Points become ShapePoints of type Normal, indexed in order, with z dropped.
            sPoints[i] = new ShapePoint(points[i].x, points[i].y, ShapePointType.Normal, i);
        }

        Material[] materials = null;

        // Medium quality uses the mid set when all three mid materials exist. Any quality other
        // than High then falls back to the low set when all three exist, so Medium without a full
        // mid set can still get the low set. Otherwise the full set is used. Arrays are ordered
        // back, front, inside.
        if (QualityManager.qualitySettings.materialQuality == QualityManager.QualityLevel.Medium && frontMaterialMid != null && backMaterialMid != null && insideMaterialMid != null)
        {
            materials = new Material[] { backMaterialMid, frontMaterialMid, insideMaterialMid };
        }
        else if (QualityManager.qualitySettings.materialQuality != QualityManager.QualityLevel.High && frontMaterialLow != null && backMaterialLow != null && insideMaterialLow != null)
        {
            materials = new Material[] { backMaterialLow, frontMaterialLow, insideMaterialLow };
        }
        else
        {
            materials = new Material[] { backMaterial, frontMaterial, insideMaterial };
        }

        Init(sPoints, materials, meshSettings);
        // The template is cloned before the outline is moved, so both start in local space. On
        // this first call, the early return for position (0,0) and angle 0 is harmless because the
        // two still match.
        oShapePoints = (ShapePoint[])_shapePoints.Clone();
        UpdateShapePointsByPositionAndAngle(position, angle);

        _originalArea = _currentArea = Math.ShapeArea(_shapePoints);

        return this;
    }

    public void InitShatterToolkit()
    {
        // Calling this again does nothing once the tool exists; the plane-based Slice needs it to
        // have run.
        if (_shatter != null)
            return;

        _shatter = _shape.AddComponent<ShatterTool>();
        _shatter.FillCut = true;
        _shatter.SendPreSplitMessage = true;
        _shatter.SendPostSplitMessage = true;

        _shape.AddComponent<TargetUvMapper>();
        _shape.AddComponent<HierarchyHandler>();
    }

    public void UpdateShapePointsByPositionAndAngle(Vector3 position, float angle)
    {
        // Skips the work when x, y and angle are unchanged; z is ignored.
        if (_position.x == position.x && _position.y == position.y && _angle == angle)
            return;

        _position = position;
        _angle = angle;

        var c = oShapePoints.Length;
        for (int i = 0; i < c; i++)
        {
            // Each world point is its local point rotated by angle and then offset by position;
            // the template itself is not changed here.
            _shapePoints[i] = ShapePoint.Rotate(oShapePoints[i], angle) + (Vector2)position;
        }
    }

    /// <summary>
    /// Shared scratch list for intersection results; every return path of both Slice methods clears
    /// it.
    /// </summary>
    List<IntersectionPoint> tmpIntersections = new List<IntersectionPoint>(3);

    /// <summary>
    /// Cuts along the segment's first two intersections with the outline. With no shapePoints,
    /// polygon1 is kept. Otherwise polygon1 is kept when its centre is inside shapePoints, or when
    /// it is outside and isRemovedShapePoints is true. Returns false with a null removedObstacle on
    /// fewer than two intersections or a failed split.
    /// </summary>
    public bool Slice(Vector2 point1, Vector2 point2, ShapePoint[] shapePoints, bool isRemovedShapePoints, out RemovedObstacle removedObstacle)
    {
        GetSegmentIntersectionPoints(point1, point2, ref tmpIntersections);

        if (tmpIntersections.Count > 1)
        {
            var p1 = tmpIntersections[0];
            var p2 = tmpIntersections[1];

            ShapePoint[] newPolygon1 = null;
            ShapePoint[] newPolygon2 = null;
            bool isCircular;
            GetSlices(p1, p2, out newPolygon1, out newPolygon2, out isCircular);

            if (newPolygon1 == null)
            {
                Debug.Log("--- ERROR");
                removedObstacle = null;
                tmpIntersections.Clear();
                return false;
            }

            bool p1SideFirst;

            if (shapePoints != null)
            {
                p1SideFirst = isRemovedShapePoints ? !Math.PointInPolygon(Math.GetShapeCenter(newPolygon1), shapePoints) : Math.PointInPolygon(Math.GetShapeCenter(newPolygon1), shapePoints);
            }
            else
            {
                p1SideFirst = true;
            }

            ShapePoint[] removedPoints = null;

            if (p1SideFirst)
            {
                _shapePoints = newPolygon1;
                removedPoints = newPolygon2;
            }
            else
            {
                _shapePoints = newPolygon2;
                removedPoints = newPolygon1;
            }

            _currentArea = Math.ShapeArea(_shapePoints);

            // Converts back to local space with the inverse transform: subtract the position, then
            // rotate by -angle.
            Vector2 start = _position;

            int c1 = _shapePoints.Length;

            // The template array is reallocated only when the point count changes; otherwise it is
            // overwritten in place.
            if (c1 != oShapePoints.Length)
            {
                oShapePoints = new ShapePoint[c1];
            }

            for (int i = 0; i < c1; i++)
            {
                oShapePoints[i] = ShapePoint.Rotate(_shapePoints[i] - start, -_angle);
            }

            int c2 = removedPoints.Length;
            for (int i = 0; i < c2; i++)
            {
                // The removed half is converted in place, so its local points line up once the new
                // object copies this transform's position and rotation.
                removedPoints[i] = ShapePoint.Rotate(removedPoints[i] - start, -_angle);
            }

            // The cut segment is moved into the same local space before it is passed to CutShape.
            Vector2 point3 = Math.RotateVector(point1 - start, -_angle);
            Vector2 point4 = Math.RotateVector(point2 - start, -_angle);

            CutShape(oShapePoints, removedPoints, point3, point4, p1SideFirst, isCircular);

            var removed = new GameObject("_Removed_Piece");
            removed.layer = gameObject.layer;

            removedObstacle = removed.AddComponent<RemovedObstacle>();
            removedObstacle.Init(removedPoints, _shapeMaterials, meshSettings, _meshCreator);

            removedObstacle.gameObject.layer = gameObject.layer;

            Transform rT = removed.transform;
            rT.position = transform.position;
            rT.rotation = transform.rotation;

            tmpIntersections.Clear();

            return true;
        }

        removedObstacle = null;
        tmpIntersections.Clear();
        return false;
    }

    /// <summary>
    /// Plane-based cut that needs InitShatterToolkit first so that _shatter exists. It still needs
    /// two outline intersections, and ShatterTool must return at least two pieces. The polygon
    /// whose centre lies outside removedShapePoints is kept.
    /// </summary>
    public bool Slice(Vector2 point1, Vector2 point2, Plane[] slicePlanes, ShapePoint[] removedShapePoints, out GameObject removedShape)
    {
        GetSegmentIntersectionPoints(point1, point2, ref tmpIntersections);

        if (tmpIntersections.Count > 1)
        {
            IList<IHull> pieces;
            _shatter.Split(slicePlanes, out pieces);

            if (pieces.Count > 1)
            {
                var p1 = tmpIntersections[0];
                var p2 = tmpIntersections[1];

                ShapePoint[] newPolygon1 = null;
                ShapePoint[] newPolygon2 = null;

                bool isCircular;
                GetSlices(p1, p2, out newPolygon1, out newPolygon2, out isCircular);

                bool p1SideFirst = !Math.PointInPolygon(Math.GetShapeCenter(newPolygon1), removedShapePoints);

                if (p1SideFirst)
                {
                    _shapePoints = newPolygon1;
                }
                else
                {
                    _shapePoints = newPolygon2;
                }

                int c = _shapePoints.Length;
                // Unlike the other Slice, this one always reallocates the template.
                oShapePoints = new ShapePoint[c];
                for (int i = 0; i < c; i++)
                {
                    oShapePoints[i] = ShapePoint.Rotate(_shapePoints[i] - (Vector2)_position, -_angle);
                }

                _currentArea = Math.ShapeArea(_shapePoints);

                var pieceA = pieces[0];
                var pieceB = pieces[1];

                var meshA = pieceA.GetMesh();

                Mesh normalMesh;

                // pieces[0] is kept by default. The pieces are swapped when polygon1 is kept with
                // p1 before p2, or polygon2 is kept with p1 after p2. On a swap, normalMesh takes
                // the mesh already read from the original first piece.
                if ((p1SideFirst && p1.index < p2.index) || (!p1SideFirst && p1.index > p2.index))
                {
                    Utils.Swap<IHull>(ref pieceA, ref pieceB);
                    normalMesh = meshA;
                    meshA = pieceA.GetMesh();
                }
                else
                {
                    normalMesh = pieceB.GetMesh();
                }

                // The kept piece becomes this object's mesh and the shatter tool's hull, so a
                // later split starts from it.
                _meshFilter.sharedMesh = meshA;

                shatter.SetNewHull(pieceA);

                // The removed half gets only a MeshFilter and a MeshRenderer with the same
                // materials, and copies position, scale and local rotation.
                removedShape = new GameObject("Obstacle_Removed");
                removedShape.layer = gameObject.layer;

                Transform rT = removedShape.transform;
                rT.position = transform.position;

                rT.localScale = transform.localScale;
                rT.localRotation = transform.localRotation;

                var fil = removedShape.AddComponent<MeshFilter>();
                fil.sharedMesh = normalMesh;

                var ren = removedShape.AddComponent<MeshRenderer>();
                ren.sharedMaterials = _shapeMaterials;

                tmpIntersections.Clear();

                return true;
            }
        }

        removedShape = null;
        tmpIntersections.Clear();
        return false;
    }
}
