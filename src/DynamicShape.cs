/*
 * Holds a polygon of ShapePoints and the mesh built from it on a child GameObject, and supplies
 * the geometry a cutter needs. Init creates the child and a MeshCreator, then builds the mesh,
 * either copied from another MeshCreator or built from the points. CutShape rebuilds the mesh from
 * the remaining points after a cut, and both paths end in UpdateMaterials, which matches the
 * renderer's materials to the mesh's material slots. The intersection methods walk every edge,
 * including the closing edge from the last point back to the first, and GetSlices splits the point
 * list in two at two crossings. One collider can be added on the root object, and UpdateCollider
 * refits it after the mesh changes.
 */
using UnityEngine;
using System.Collections.Generic;
using miraTo;
using Holoville.HOTween.Plugins;

public class DynamicShape : MonoBehaviour
{
    protected GameObject _shape;
    protected MeshRenderer _meshRenderer;
    protected MeshCreator _meshCreator;
    protected MeshFilter _meshFilter;
    protected Material[] _shapeMaterials;
    /// <summary>
    /// The object that receives the collider; Init sets it to the root, while the mesh lives on the
    /// child _shape.
    /// </summary>
    protected GameObject _shapeColliderHost;
    protected Collider _currentShapeCollider;

    protected ShapePoint[] _shapePoints;
    public GameObject shape { get { return _shape; } }
    public ShapePoint[] shapePoints { get { return _shapePoints; } }
    public Material[] shapeMaterials { get { return _shapeMaterials; } }

    public MeshFilter meshFilter { get { return _meshFilter; } }
    public MeshRenderer meshRenderer { get { return _meshRenderer; } }
    public MeshCreator meshCreator { get { return _meshCreator; } }

    /// <summary>
    /// Scratch lists reused across calls and cleared before the methods that use them return, so
    /// repeated cuts do not allocate new lists.
    /// </summary>
    protected List<float> _tmpDistances;
    protected List<ShapePoint> _tmpSlicePoints1;
    protected List<ShapePoint> _tmpSlicePoints2;
    

    /// <summary>
    /// The points array is stored by reference. Materials are expected in Bottom, Top, Cut order,
    /// because UpdateMaterials indexes them that way.
    /// </summary>
    public DynamicShape Init(ShapePoint[] points, Material[] materials, MeshCreatorSettings meshSettings, MeshCreator mainMeshCreator = null)
    {
        _shapePoints = points;
        _shapeMaterials = materials;

        _shape = new GameObject("Shape");
        _shape.layer = gameObject.layer;
        _shape.transform.parent = transform;
        _shape.transform.localPosition = Vector3.zero;

        // The collider goes on this root object, not on the child that holds the mesh.
        _shapeColliderHost = gameObject;

        _meshCreator = _shape.AddComponent<MeshCreator>();
        _meshCreator.settings = meshSettings;
        if(_meshCreator != null)
        {
            _meshFilter = _shape.GetComponent<MeshFilter>();
            _meshRenderer = _shape.GetComponent<MeshRenderer>();

            CreateShape(points, mainMeshCreator);
        }

        return this;
    }


    protected virtual void Awake()
    {
    }

	protected virtual void Start ()
    {
	}

    protected virtual void Update()
    {
    }

    protected void CreateShape(ShapePoint[] points, MeshCreator mainMeshCreator = null)
    {
        if (mainMeshCreator != null)
        {
            // Copies the other creator's mesh, so on this path the points are not used and no
            // random texture offset is chosen.
            _meshCreator.Create(mainMeshCreator);
        }
        else
        {
            // Points become vertices on the z = 0 plane.
            int len = points.Length;
            Vector3[] downVertices = new Vector3[len];
            for (int i = 0; i < len; i++)
                downVertices[i] = new Vector3(points[i].x, points[i].y, 0);

            _meshCreator.Create(downVertices);

            Vector2 minTextureOffset = _meshCreator.minTextureOffset;
            Vector2 maxTextureOffset = _meshCreator.maxTextureOffset;

            // One random factor scales the whole range, so the offset lies on the line from min to
            // max; e.g. min (0,0), max (2,4) and factor 0.25 give (0.5,1).
            Vector2 randTextureOffset = minTextureOffset + (maxTextureOffset - minTextureOffset) * UnityEngine.Random.Range(0f, 1f);
            _meshCreator.InitMainShapeExtraTextureOffset(randTextureOffset);
        }

        UpdateMaterials();
    }

    protected void CutShape(ShapePoint[] remainingShapePoints, ShapePoint[] removedShapePoints, Vector2 p1, Vector2 p2,
                                                bool usingFirstShape, bool firstShapeIsToTheRightOfCut, MeshCreator mainMeshCreator = null)
    {
        int len = remainingShapePoints.Length;

        Vector3[] downVertices = new Vector3[len];
        int[] vertsType = new int[len];

        for (int i = 0; i < len; i++)
        {
            downVertices[i] = new Vector3(remainingShapePoints[i].x, remainingShapePoints[i].y, 0);
            // Each vertex carries its point's cut code, which the creator receives alongside the
            // positions.
            vertsType[i] = remainingShapePoints[i].cut;
        }

        _meshCreator.Cut(downVertices, removedShapePoints, vertsType, p1, p2, usingFirstShape, firstShapeIsToTheRightOfCut, null);

        UpdateMaterials();
    }

    protected void UpdateMaterials()
    {
        List<MeshCreator.MCMaterialType> materialTypes = _meshCreator.materialTypes;
        // Only the counts are compared, so a mesh whose slot count already matches keeps its
        // current materials.
        if (materialTypes.Count == _meshRenderer.sharedMaterials.Length)
            return;

        // Slots are filled in fixed Bottom, Top, Cut order from _shapeMaterials[0], [1] and [2];
        // e.g. a mesh with only Top and Cut gets _shapeMaterials[1] then _shapeMaterials[2].
        Material[] newMats = new Material[materialTypes.Count];

        int index = 0;
        if (materialTypes.Contains(MeshCreator.MCMaterialType.Bottom))
        {
            newMats[index] = _shapeMaterials[0];
            index++;
        }

        if (materialTypes.Contains(MeshCreator.MCMaterialType.Top))
        {
            newMats[index] = _shapeMaterials[1];
            index++;
        }

        if (materialTypes.Contains(MeshCreator.MCMaterialType.Cut))
        {
            newMats[index] = _shapeMaterials[2];
            index++;
        }

        _meshRenderer.materials = newMats;
    }

    ShapePoint[] CreateShapePointsFromDownVertices(Vector3[] downVertices)
    {
        int j = 0;
        int len = _shapePoints.Length;
        Vector3 v;
        ShapePoint p1;
        ShapePoint p2;
        ShapePointType prevType = ShapePointType.Normal;

        ShapePoint[] points = new ShapePoint[downVertices.Length];
        for (int i = 0; i < downVertices.Length; i++)
        {
            v = downVertices[i];
            points[i] = new ShapePoint(v.x, v.y, prevType, i, 0);
            i++;

            p1 = _shapePoints[j];
            p2 = _shapePoints[(j + 1) % len];

            v = downVertices[i];
            points[i] = new ShapePoint(v.x, v.y, p1.type, i, p1.cut);

            prevType = (p1.type == ShapePointType.Iron && p2.type == ShapePointType.Iron) ? ShapePointType.Iron : ShapePointType.Normal;

            j++;
        }

        return points;
    }

    /// <summary>
    /// Adds every edge crossing to intersections, ordered nearest first by squared distance from
    /// point1.
    /// </summary>
    public void GetSegmentIntersectionPoints(Vector2 point1, Vector2 point2, ref List<IntersectionPoint> intersections)
    {
        int pointsLen = _shapePoints.Length;
        float distSqr = 0;
        int i = 0;

        // _tmpDistances holds each added crossing's squared distance at the same index as in
        // intersections, so both lists are inserted into at i to keep them in step.
        if (_tmpDistances == null)
            _tmpDistances = new List<float>(pointsLen);
        
        for (int j = 0; j < pointsLen; j++)
        {
            ShapePoint p1 = _shapePoints[j];
            ShapePoint p2 = _shapePoints[(j + 1) % pointsLen];

            IntersectionPoint intersection;
            bool intersects = Math.SegmentsIntersection(point1, point2, p1, p2, out intersection, 0.1f);
            if (intersects)
            {
                distSqr = Math.DistanceSquared(point1, new Vector2(intersection.x, intersection.y));
                // Finds the first entry that is not nearer than the new hit, so a tie goes in
                // front of existing equal entries; e.g. distances [1, 9] and a new hit at 4 insert
                // at index 1, giving [1, 4, 9].
                for (i = 0; i < intersections.Count; i++)
                    if (distSqr <= _tmpDistances[i])
                        break;

                _tmpDistances.Insert(i, distSqr);
                intersections.Insert(i, intersection);
            }
        }

        _tmpDistances.Clear();
    }

    /// <summary>
    /// Returns the first crossing in point order, which need not be the one nearest to point1.
    /// </summary>
    public bool GetSegmentIntersectionPoint(Vector2 point1, Vector2 point2, out IntersectionPoint intersection)
    {
        int pointsLen = _shapePoints.Length;
        
        for (int j = 0; j < pointsLen; j++)
        {
            ShapePoint p1 = _shapePoints[j];
            ShapePoint p2 = _shapePoints[(j + 1) % pointsLen];

            bool intersects = Math.SegmentsIntersection(point1, point2, p1, p2, out intersection, 0.1f);
            if (intersects)
                return true;
        }

        // With no crossing it gives IntersectionPoint.zero and returns false.
        intersection = IntersectionPoint.zero;

        return false;
    }

    /// <summary>
    /// Splits the outline at two crossings into two point lists and reports whether point1's vertex
    /// comes before point2's in point order. It returns false with null slices when either crossing
    /// matches no vertex.
    /// </summary>
    public bool GetSlices(IntersectionPoint point1, IntersectionPoint point2, out ShapePoint[] slices1, out ShapePoint[] slices2, out bool shapeIsToTheRightOfCut)
    {
        slices1 = slices2 = null;
        shapeIsToTheRightOfCut = false;

        // Each crossing's index is replaced by that of the first vertex whose coordinates equal
        // either coordinate pair stored in the crossing.
        point1.index = GetRealPointIndex(point1);
        point2.index = GetRealPointIndex(point2);

        if (point1.index == -1 || point2.index == -1)
            return false;

        shapeIsToTheRightOfCut = point1.index < point2.index;

        IntersectionPoint p1, p2;
        // After the swap p1 always has the lower vertex index, so both loops below can walk
        // forward.
        if(shapeIsToTheRightOfCut)
        {
            p1 = point1;
            p2 = point2;
        }
        else
        {
            p1 = point2;
            p2 = point1;
        }
        
        int p1cut = _shapePoints[p1.index].cut;
        int p2cut = _shapePoints[p2.index].cut;

        // Cut code 1 or 2 on a crossing's starting vertex decides which code the new crossing
        // points get below.
        bool p1IsCut = p1cut == 1 || p1cut == 2;
        bool p2IsCut = p2cut == 1 || p2cut == 2;

        if (_tmpSlicePoints1 == null)
            _tmpSlicePoints1 = new List<ShapePoint>(_shapePoints.Length);

        if (_tmpSlicePoints2 == null)
            _tmpSlicePoints2 = new List<ShapePoint>(_shapePoints.Length);

        ShapePoint point;
        int j = 0;
        // Example with vertices v0..v5 and crossings after v1 and v4: this loop yields v0, v1, P1,
        // P2, v5, and the loop below yields P1, v2, v3, v4, P2.
        for (int i = 0; i < _shapePoints.Length; i++)
        {
            point = _shapePoints[i];
            // Indices are renumbered consecutively in each new list.
            point.index = j;
            j++;
            _tmpSlicePoints1.Add(point);

            if (p1.index == i)
            {
                _tmpSlicePoints1.Add(new ShapePoint(p1.x, p1.y, ShapePointType.Normal, j, p1IsCut ? 2 : 1));
                j++;

                _tmpSlicePoints1.Add(new ShapePoint(p2.x, p2.y, p2.type, j, p2IsCut ? 2 : -1));
                j++;

                // Jumping to p2.index makes the loop resume after p2's vertex, skipping the
                // vertices that belong to the other slice.
                i = p2.index;
            }
        }

        int k = 0;
        _tmpSlicePoints2.Add(new ShapePoint(p1.x, p1.y, p1.type, k, p1IsCut ? 2 : -1));
        k++;
        for (int i = p1.index + 1; i < _shapePoints.Length; i++)
        {
            point = _shapePoints[i];
            point.index = k;
            k++;
            _tmpSlicePoints2.Add(point);

            if (p2.index == i)
            {
                _tmpSlicePoints2.Add(new ShapePoint(p2.x, p2.y, ShapePointType.Normal, k, p2IsCut ? 2 : 1));
                k++;

                break;
            }
        }

        // A crossing that lands exactly on a vertex would otherwise sit next to an identical
        // point.
        ClearDuplicatePoints(ref _tmpSlicePoints1);
        ClearDuplicatePoints(ref _tmpSlicePoints2);

        slices1 = _tmpSlicePoints1.ToArray();
        slices2 = _tmpSlicePoints2.ToArray();

        // Cleared after copying so the next call starts from empty lists.
        _tmpSlicePoints1.Clear();
        _tmpSlicePoints2.Clear();

        return true;
    }

    /// <summary>
    /// Removes consecutive points with equal x and y in place, keeping the first of each run; the
    /// last point is not compared with the first. E.g. [A, A, B, B, C] becomes [A, B, C].
    /// </summary>
    void ClearDuplicatePoints(ref List<ShapePoint> array)
    {
        if (array.Count <= 1)
            return;

        ShapePoint curr;
        ShapePoint last;
        int length = 0;

        for (int i = 1; i < array.Count; i++)
        {
            curr = array[i];
            last = array[length];
            if (last.x != curr.x || last.y != curr.y)
            {
                // length is the index of the last kept point; a point is copied down only after
                // earlier points have been dropped.
                if (length != i)
                    array[++length] = array[i];
                else
                    length ++;
            }
        }

        // Turns the last kept index into a count before trimming the tail.
        length ++;
        if (length < array.Count)
            array.RemoveRange(length, array.Count - length);
    }    

    int GetRealPointIndex(IntersectionPoint intersectionPoint)
    {
        ShapePoint realSp;
        for (int j = 0; j < _shapePoints.Length; j++)
        {
            realSp = _shapePoints[j];
            // Uses exact float equality, so a crossing matches only a vertex identical to one of
            // its two coordinate pairs.
            if ((realSp.x == intersectionPoint.ox && realSp.y == intersectionPoint.oy) || (realSp.x == intersectionPoint.x && realSp.y == intersectionPoint.y))
                return j;
        }

        return -1;
    }

    public bool PointIsInside(Vector2 point)
    {
        return Math.PointInPolygon(point, _shapePoints);
    }


    public void AddCollider(ShapeColliderType colliderType, Mesh mesh = null, bool isTrigger = false)
    {
        // A shape gets at most one collider; later calls, and None, do nothing.
        if (_currentShapeCollider != null || colliderType == ShapeColliderType.None)
            return;

        if (colliderType == ShapeColliderType.BoxCollider)
            AddBoxCollider(isTrigger);
        else if (colliderType == ShapeColliderType.MeshCollider)
            AddMeshCollider(mesh, isTrigger);
    }

    void AddBoxCollider(bool isTrigger = false)
    {
        BoxCollider boxCollider = _shapeColliderHost.AddComponent<BoxCollider>();
        // The box is sized from the mesh bounds only when the collider sits on another object than
        // the mesh, as it does after Init.
        if(_shapeColliderHost != _shape)
        {
            boxCollider.center = _meshFilter.mesh.bounds.center;
            boxCollider.size = _meshFilter.mesh.bounds.size;
        }
        boxCollider.isTrigger = isTrigger;

        _currentShapeCollider = boxCollider;        
    }

    void AddMeshCollider(Mesh mesh, bool isTrigger = false, bool convex = true)
    {
        MeshCollider meshCollider = _shapeColliderHost.AddComponent<MeshCollider>();
        meshCollider.sharedMesh = mesh;
        // Convex defaults to true, which the engine requires for a mesh collider on a
        // non-kinematic rigidbody.
        meshCollider.convex = convex;
        meshCollider.isTrigger = isTrigger;

        _currentShapeCollider = meshCollider;
    }

    public void UpdateCollider()
    {
        // Call after the mesh changes: a mesh collider is pointed at the current mesh, a box
        // collider is refitted to its bounds, and with no collider nothing happens.
        if(_currentShapeCollider is MeshCollider)
        {
            ((MeshCollider)_currentShapeCollider).sharedMesh = _meshFilter.sharedMesh;
        }
        else if(_currentShapeCollider is BoxCollider)
        {
            BoxCollider boxCollider = (BoxCollider)_currentShapeCollider;
            Bounds bounds = _meshFilter.sharedMesh.bounds;

            boxCollider.center = bounds.center;
            boxCollider.size = bounds.size;
        }
    }
}
