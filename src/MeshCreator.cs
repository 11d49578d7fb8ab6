// Builds the solid mesh of a flat shape from its outline (the "down vertices", z = 0): back face, walls and
// front face toward negative z, shaped by MeshCreatorSettings. Walls of cut edges are straight and use the
// Cut material. Cutting keeps the outline of the piece cut off, from which a second MeshCreator builds it.
using System.Collections.Generic;
using UnityEngine;
using miraTo;

/// <summary>
/// Holds the outline of the current piece and of the piece last cut off. Create, Cut,
/// InitMainShapeExtraTextureOffset and LoadSnapShot each set that state and then rebuild the mesh
/// through Build, which writes into the MeshFilter's shared mesh. The piece cut off is built by
/// calling Create(main) on a second MeshCreator, after main's Cut and before main is cut again,
/// created anew or loaded from a snapshot, since those replace or clear that outline.
/// </summary>
[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
public class MeshCreator : MonoBehaviour
{
    /// <summary>
    /// Build adds submeshes in the order Bottom, Top, Cut and skips empty ones, so materialTypes[i]
    /// names the material of submesh i. Bottom holds the back face and the walls of edges that are
    /// not cuts. Top holds the front face. Cut holds the walls of cut edges.
    /// </summary>
    public enum MCMaterialType
    {
        Bottom,
        Top,
        Cut
    }

    // The state a mesh is rebuilt from.
    public class MeshSnapShot
    {
        public Vector3[] outline;
        public bool[] cutEdges;
        public float textureScale;
        public Vector2 textureOffset;
        public Vector2 extraTextureOffset;
    }

    // World size that one texture covers (1024 px at 100 px a unit).
    const float TEXTURE_WORLD_SIZE = 10.24f;
    // A cut must leave both pieces at least this wide (twice area over perimeter).
    const float MIN_PIECE_WIDTH = 0.02f;
    // Insets take at most this share of a piece's width.
    const float MAX_INSET_SHARE = 0.4f;
    /// <summary>
    /// Used squared for same-point tests, and unsquared for collinear turns in Triangulate and for
    /// a zero inset.
    /// </summary>
    const float EPSILON = 0.00001f;
    /// <summary>
    /// A looser match than EPSILON, used only by SharedPointCount to compare points of different
    /// outlines.
    /// </summary>
    const float SAME_POINT = 0.001f;

    /// <summary>
    /// When null, Build uses a new default MeshCreatorSettings each time.
    /// </summary>
    MeshCreatorSettings _settings;
    /// <summary>
    /// Cleared and refilled by every Build; empty after a build of fewer than three points.
    /// </summary>
    List<MCMaterialType> _materialTypes = new List<MCMaterialType>(3);

    // Outline of the current piece; cutEdges[i] tells if the edge from point i to point i + 1 is a cut.
    Vector3[] _outline;
    bool[] _cutEdges;
    /// <summary>
    /// Written by Cut and cleared by Create and LoadSnapShot; read only by Create(MeshCreator
    /// main).
    /// </summary>
    Vector3[] _removedOutline;
    bool[] _removedCutEdges;

    /// <summary>
    /// 1 / 10.24 ≈ 0.0977 uv per world unit until InitTextureMapping or CopyTextureMapping sets it.
    /// </summary>
    float _textureScale = 1f / TEXTURE_WORLD_SIZE;
    Vector2 _textureOffset;
    Vector2 _extraTextureOffset;
    /// <summary>
    /// Set only by InitTextureMapping or copied from a main creator; snapshots neither save nor
    /// restore them.
    /// </summary>
    Vector2 _minTextureOffset;
    Vector2 _maxTextureOffset;

    public MeshCreatorSettings settings
    {
        get { return _settings; }
        set { _settings = value; }
    }

    /// <summary>
    /// The live list from the last Build, not a copy.
    /// </summary>
    public List<MCMaterialType> materialTypes { get { return _materialTypes; } }

    public float textureScale { get { return _textureScale; } }
    public Vector2 minTextureOffset { get { return _minTextureOffset; } }
    public Vector2 maxTextureOffset { get { return _maxTextureOffset; } }
    public Vector2 totalTextureOffset { get { return _textureOffset + _extraTextureOffset; } }

    #region Build and cut
    /// <summary>
    /// Clones the array, so later changes to the caller's vertices leave the outline alone; no edge
    /// starts as a cut.
    /// </summary>
    public void Create(Vector3[] downVertices)
    {
        _outline = (Vector3[])downVertices.Clone();
        _cutEdges = new bool[downVertices.Length];
        _removedOutline = null;
        _removedCutEdges = null;

        InitTextureMapping();
        Build();
    }

    // Builds the piece that main cut off last.
    public void Create(MeshCreator main)
    {
        // When main has cut nothing, the outline is empty and Build leaves the mesh cleared with
        // no material types.
        _outline = main._removedOutline != null ? (Vector3[])main._removedOutline.Clone() : new Vector3[0];
        _cutEdges = main._removedCutEdges != null ? (bool[])main._removedCutEdges.Clone() : new bool[0];
        _removedOutline = null;
        _removedCutEdges = null;

        // Shares main's scale and offsets, so the texture of the cut-off piece lines up with
        // main's.
        CopyTextureMapping(main);
        Build();
    }

    /// <summary>
    /// The offset is stored as given and the mesh is rebuilt; only the two faces use it, since wall
    /// uvs ignore offsets.
    /// </summary>
    public void InitMainShapeExtraTextureOffset(Vector2 offset)
    {
        _extraTextureOffset = offset;
        Build();
    }

    // downVertices: the remaining piece; vertsType: ShapePoint.cut of its points (1 and 2 start a cut edge).
    // removedPoints: the piece cut off; when null it is what the line p1-p2 cuts from the outline held before.
    public void Cut(Vector3[] downVertices, ShapePoint[] removedPoints, int[] vertsType, Vector2 p1, Vector2 p2,
                    bool usingFirstShape, bool firstShapeIsToTheRightOfCut, MeshCreator mainMeshCreator)
    {
        // The previous outline is kept for the case where no removed points are passed.
        Vector3[] before = _outline;
        bool[] beforeCutEdges = _cutEdges;

        int len = downVertices.Length;
        _outline = (Vector3[])downVertices.Clone();
        _cutEdges = new bool[len];
        // With vertsType null or shorter than the outline, the remaining edges stay uncut. For
        // example, vertsType {0, 1, 0} marks only the edge from point 1 to point 2.
        for (int i = 0; i < len && vertsType != null && i < vertsType.Length; i++)
            _cutEdges[i] = IsCutType(vertsType[i]);

        // The removed points are taken at z = 0 with their own cut flags.
        if (removedPoints != null)
        {
            _removedOutline = new Vector3[removedPoints.Length];
            _removedCutEdges = new bool[removedPoints.Length];
            for (int i = 0; i < removedPoints.Length; i++)
            {
                _removedOutline[i] = new Vector3(removedPoints[i].x, removedPoints[i].y, 0);
                _removedCutEdges[i] = IsCutType(removedPoints[i].cut);
            }
        }
        else
        {
            Vector3[] pieceA, pieceB;
            bool[] cutA, cutB;
            _removedOutline = null;
            _removedCutEdges = null;
            // Split yields two pieces, and the one sharing more points with the new outline is the
            // one that remains; on a tie piece A remains. For example, if A shares 5 points and B
            // shares 2, B is the piece cut off. If Split fails, nothing is recorded as cut off.
            if (before != null && Split(before, beforeCutEdges, p1, p2, out pieceA, out cutA, out pieceB, out cutB))
            {
                bool aRemains = SharedPointCount(pieceA, _outline) >= SharedPointCount(pieceB, _outline);
                _removedOutline = aRemains ? pieceB : pieceA;
                _removedCutEdges = aRemains ? cutB : cutA;
            }
        }

        // Without a main creator the piece keeps its own texture mapping.
        if (mainMeshCreator != null)
            CopyTextureMapping(mainMeshCreator);

        Build();
    }

    // True when the line through the slash points cuts the outline into two pieces that are not slivers.
    public bool DoesAllowCut(Vector3 slashPoint1, Vector3 slashPoint2, bool usingFirstShape, bool firstShapeIsToTheRightOfCut)
    {
        // No outline yet means no cut.
        if (_outline == null)
            return false;

        Vector3[] pieceA, pieceB;
        bool[] cutA, cutB;
        if (!Split(_outline, _cutEdges, slashPoint1, slashPoint2, out pieceA, out cutA, out pieceB, out cutB))
            return false;

        // For example, a 1 × 0.01 sliver has width 2 × 0.01 / 2.02 ≈ 0.0099, which is below 0.02,
        // so the cut is refused.
        return PieceWidth(pieceA) >= MIN_PIECE_WIDTH && PieceWidth(pieceB) >= MIN_PIECE_WIDTH;
    }
    #endregion

    #region Snapshots
    public MeshSnapShot GetSnapShot()
    {
        MeshSnapShot snapShot = new MeshSnapShot();
        // Clones, so later cuts do not change a stored snapshot.
        snapShot.outline = _outline != null ? (Vector3[])_outline.Clone() : null;
        snapShot.cutEdges = _cutEdges != null ? (bool[])_cutEdges.Clone() : null;
        snapShot.textureScale = _textureScale;
        snapShot.textureOffset = _textureOffset;
        snapShot.extraTextureOffset = _extraTextureOffset;
        return snapShot;
    }

    // With updateMesh false only the outline is restored (a following Cut rebuilds the mesh).
    public void LoadSnapShot(MeshSnapShot snapShot, bool updateMesh = true)
    {
        if (snapShot == null)
            return;

        _outline = snapShot.outline != null ? (Vector3[])snapShot.outline.Clone() : null;
        _cutEdges = snapShot.cutEdges != null ? (bool[])snapShot.cutEdges.Clone() : null;
        _textureScale = snapShot.textureScale;
        _textureOffset = snapShot.textureOffset;
        _extraTextureOffset = snapShot.extraTextureOffset;
        // The removed outline is dropped, so a Create(main) after this builds an empty piece.
        _removedOutline = null;
        _removedCutEdges = null;

        if (updateMesh)
            Build();
    }
    #endregion

    #region Texture mapping
    // Faces map (x, y) to uv = (x, y) * textureScale + totalTextureOffset; the extra offset may move the
    // shape anywhere between min and max and keep it inside the texture.
    void InitTextureMapping()
    {
        Vector2 min, max;
        Bounds2D(_outline, out min, out max);
        Vector2 size = max - min;

        // The larger of 10.24 and the shape's width or height maps to one uv unit, and the offset
        // puts the bounds' minimum at uv 0. For example, a 20 × 5 shape gets a scale of 0.05 and a
        // max offset of (0, 0.75). A 4 × 3 shape keeps a scale of 1/10.24 and gets about (0.61,
        // 0.71).
        _textureScale = 1f / Mathf.Max(TEXTURE_WORLD_SIZE, size.x, size.y);
        _textureOffset = -min * _textureScale;
        _minTextureOffset = Vector2.zero;
        _maxTextureOffset = new Vector2(Mathf.Max(0f, 1f - size.x * _textureScale), Mathf.Max(0f, 1f - size.y * _textureScale));
        _extraTextureOffset = Vector2.zero;
    }

    void CopyTextureMapping(MeshCreator main)
    {
        _textureScale = main._textureScale;
        _textureOffset = main._textureOffset;
        _extraTextureOffset = main._extraTextureOffset;
        _minTextureOffset = main._minTextureOffset;
        _maxTextureOffset = main._maxTextureOffset;
    }
    #endregion

    #region Mesh
    /// <summary>
    /// Reuses the shared mesh when there is one. With fewer than three distinct points it returns
    /// after clearing the mesh, so the piece shows nothing.
    /// </summary>
    void Build()
    {
        MeshFilter meshFilter = GetComponent<MeshFilter>();
        Mesh mesh = meshFilter.sharedMesh;
        if (mesh == null)
        {
            mesh = new Mesh();
            mesh.name = "Shape";
            meshFilter.sharedMesh = mesh;
        }
        mesh.Clear();
        _materialTypes.Clear();

        List<Vector2> points;
        List<bool> cuts;
        Prepare(_outline, _cutEdges, out points, out cuts);
        int n = points.Count;
        if (n < 3)
            return;

        MeshCreatorSettings s = _settings ?? new MeshCreatorSettings();
        // The four rings run from back to front: the back ring at z = 0, inset by baseInset; an
        // un-inset ring at -baseHeight; a ring inset by upperInset after upperHeight; and a front
        // ring inset by a further cornerBevel after bevelHeight.
        float[] ringInsets = { s.baseInset, 0f, s.upperInset, s.upperInset + s.cornerBevel };
        float[] ringZ = { 0f, -s.baseHeight, -(s.baseHeight + s.upperHeight), -(s.baseHeight + s.upperHeight + s.bevelHeight) };
        int ringCount = ringZ.Length;

        // Ring 1 has no inset, so it is left out.
        float maxInset = Mathf.Max(Mathf.Max(ringInsets[0], ringInsets[3]), ringInsets[2]);
        // All insets are scaled together so the largest is at most 40% of the piece's width. For
        // example, with a width of 0.5 and a largest inset of 0.3, the factor is 0.4 × 0.5 / 0.3 ≈
        // 0.67 and that inset becomes 0.2.
        float insetFactor = maxInset > EPSILON ? Mathf.Min(1f, MAX_INSET_SHARE * Width(points) / maxInset) : 1f;

        Vector3[][] rings = new Vector3[ringCount][];
        for (int r = 0; r < ringCount; r++)
            rings[r] = InsetRing(points, cuts, Mathf.Max(0f, ringInsets[r] * insetFactor), ringZ[r]);

        List<Vector3> vertices = new List<Vector3>();
        List<Vector3> normals = new List<Vector3>();
        List<Vector2> uvs = new List<Vector2>();
        List<int> bottom = new List<int>();
        List<int> top = new List<int>();
        List<int> cut = new List<int>();
        // Every ring has the same n points in the same order, so one triangulation serves both
        // faces, offset by each face's first vertex.
        List<int> faceTriangles = Triangulate(points);
        Vector2 offset = totalTextureOffset;

        // Back face (z = 0) faces +z, front face faces the camera at -z.
        int backStart = AddFace(rings[0], Vector3.forward, offset, vertices, normals, uvs);
        // The front face's triangles swap their last two indices, so it winds the other way from
        // the back face and shows toward -z.
        int frontStart = AddFace(rings[ringCount - 1], Vector3.back, offset, vertices, normals, uvs);
        for (int i = 0; i < faceTriangles.Count; i += 3)
        {
            bottom.Add(backStart + faceTriangles[i]);
            bottom.Add(backStart + faceTriangles[i + 1]);
            bottom.Add(backStart + faceTriangles[i + 2]);
            top.Add(frontStart + faceTriangles[i]);
            top.Add(frontStart + faceTriangles[i + 2]);
            top.Add(frontStart + faceTriangles[i + 1]);
        }

        // Walls, one flat quad per edge and ring step.
        float perimeter = 0f;
        // perimeter accumulates so that wall u runs on without a jump from one edge to the next
        // around the outline.
        for (int i = 0; i < n; i++)
        {
            int j = (i + 1) % n;
            float edgeLength = Vector2.Distance(points[i], points[j]);
            // Walls of cut edges go to the Cut submesh; all other walls share the back face's
            // Bottom material.
            List<int> target = cuts[i] ? cut : bottom;
            for (int r = 0; r + 1 < ringCount; r++)
            {
                // These are the quad's corners between ring r and ring r + 1 for the edge from
                // point i to point j.
                Vector3 a0 = rings[r][i], b0 = rings[r][j], b1 = rings[r + 1][j], a1 = rings[r + 1][i];
                Vector3 normal = Vector3.Cross(a1 - a0, b1 - a0);
                // When a0, a1 and b1 nearly coincide, for example with zero height and zero inset,
                // the other triangle of the quad gives the normal. It is negated because its edges
                // turn the other way.
                if (normal.sqrMagnitude < EPSILON * EPSILON)
                    normal = Vector3.Cross(b0 - a0, b1 - a0) * -1f;
                normal = normal.normalized;

                int k = vertices.Count;
                vertices.Add(a0);
                vertices.Add(b0);
                vertices.Add(b1);
                vertices.Add(a1);
                for (int q = 0; q < 4; q++)
                    normals.Add(normal);
                // Wall u is the distance along the perimeter and v is the depth, both times the
                // scale; no offset is applied.
                uvs.Add(new Vector2(perimeter * _textureScale, -a0.z * _textureScale));
                uvs.Add(new Vector2((perimeter + edgeLength) * _textureScale, -b0.z * _textureScale));
                uvs.Add(new Vector2((perimeter + edgeLength) * _textureScale, -b1.z * _textureScale));
                uvs.Add(new Vector2(perimeter * _textureScale, -a1.z * _textureScale));

                // The quad becomes two triangles, (k, k+2, k+1) and (k, k+3, k+2).
                target.Add(k);
                target.Add(k + 2);
                target.Add(k + 1);
                target.Add(k);
                target.Add(k + 3);
                target.Add(k + 2);
            }
            perimeter += edgeLength;
        }

        // For example, a piece with no cut edges ends up with two submeshes, Bottom and Top.
        List<List<int>> subMeshes = new List<List<int>>(3);
        if (bottom.Count > 0)
        {
            _materialTypes.Add(MCMaterialType.Bottom);
            subMeshes.Add(bottom);
        }
        if (top.Count > 0)
        {
            _materialTypes.Add(MCMaterialType.Top);
            subMeshes.Add(top);
        }
        if (cut.Count > 0)
        {
            _materialTypes.Add(MCMaterialType.Cut);
            subMeshes.Add(cut);
        }

        // Vertices are set before triangles, since SetTriangles checks the indices against the
        // current vertex count.
        mesh.vertices = vertices.ToArray();
        mesh.normals = normals.ToArray();
        mesh.uv = uvs.ToArray();
        mesh.subMeshCount = subMeshes.Count;
        for (int i = 0; i < subMeshes.Count; i++)
            mesh.SetTriangles(subMeshes[i], i);
        mesh.RecalculateBounds();
    }

    /// <summary>
    /// Returns the index of the face's first vertex; uv = position × scale + offset.
    /// </summary>
    int AddFace(Vector3[] ring, Vector3 normal, Vector2 offset, List<Vector3> vertices, List<Vector3> normals, List<Vector2> uvs)
    {
        int start = vertices.Count;
        for (int i = 0; i < ring.Length; i++)
        {
            vertices.Add(ring[i]);
            normals.Add(normal);
            uvs.Add(new Vector2(ring[i].x * _textureScale + offset.x, ring[i].y * _textureScale + offset.y));
        }
        return start;
    }

    // Outline without repeated points, turned counterclockwise, with its edge cut flags.
    static void Prepare(Vector3[] outline, bool[] cutEdges, out List<Vector2> points, out List<bool> cuts)
    {
        points = new List<Vector2>();
        cuts = new List<bool>();
        if (outline == null)
            return;

        for (int i = 0; i < outline.Length; i++)
        {
            Vector2 p = outline[i];
            bool c = cutEdges != null && i < cutEdges.Length && cutEdges[i];
            // A repeated point is dropped, and its flag replaces the previous one, because the
            // edge onward now starts at the kept point.
            if (points.Count > 0 && (points[points.Count - 1] - p).sqrMagnitude < EPSILON * EPSILON)
            {
                cuts[cuts.Count - 1] = c;
                continue;
            }
            points.Add(p);
            cuts.Add(c);
        }
        // A closing point equal to the first one is removed so the polygon has no zero-length
        // edge.
        while (points.Count > 1 && (points[points.Count - 1] - points[0]).sqrMagnitude < EPSILON * EPSILON)
        {
            points.RemoveAt(points.Count - 1);
            cuts.RemoveAt(cuts.Count - 1);
        }

        // A clockwise outline is reversed. New edge j runs from original point n-1-j to n-2-j,
        // which is original edge n-2-j taken mod n. For example, with n = 4, new edge 3 (p0 to p3)
        // takes the flag of edge 3 (p3 to p0).
        if (SignedArea(points) < 0f)
        {
            int n = points.Count;
            List<Vector2> reversedPoints = new List<Vector2>(n);
            List<bool> reversedCuts = new List<bool>(n);
            for (int j = 0; j < n; j++)
            {
                reversedPoints.Add(points[n - 1 - j]);
                reversedCuts.Add(cuts[(2 * n - 2 - j) % n]);
            }
            points = reversedPoints;
            cuts = reversedCuts;
        }
    }

    // Each point moved so that every non-cut edge lies inset further inside (the polygon is counterclockwise).
    static Vector3[] InsetRing(List<Vector2> points, List<bool> cuts, float inset, float z)
    {
        int n = points.Count;
        Vector3[] ring = new Vector3[n];
        for (int i = 0; i < n; i++)
        {
            // The left normal (-y, x) of each edge points inward on a counterclockwise polygon. A
            // cut edge gets zero inset, so its wall stays straight.
            int prev = (i + n - 1) % n;
            Vector2 v = points[i];
            Vector2 e1 = (points[i] - points[prev]).normalized;
            Vector2 e2 = (points[(i + 1) % n] - points[i]).normalized;
            float d1 = cuts[prev] ? 0f : inset;
            float d2 = cuts[i] ? 0f : inset;

            Vector2 delta = Vector2.zero;
            if (d1 > 0f || d2 > 0f)
            {
                Vector2 n1 = new Vector2(-e1.y, e1.x);
                Vector2 n2 = new Vector2(-e2.y, e2.x);
                float cross = Cross(e1, e2);
                // Nearly parallel edges have no useful intersection, so the two normal offsets are
                // averaged.
                if (Mathf.Abs(cross) < 0.001f)
                {
                    delta = (n1 * d1 + n2 * d2) * 0.5f;
                }
                else
                {
                    // This is the intersection of the two offset edge lines. For example, at the
                    // corner (1, 0) of a unit square, with e1 = (1, 0), e2 = (0, 1) and inset 0.1,
                    // delta is (-0.1, 0.1), so the point moves to (0.9, 0.1).
                    Vector2 w = n2 * d2 - n1 * d1;
                    delta = n1 * d1 + e1 * (Cross(w, e2) / cross);
                }
                // At very sharp corners the intersection runs far away, so the move is capped at
                // four times the larger inset.
                float limit = 4f * Mathf.Max(d1, d2);
                if (delta.magnitude > limit)
                    delta = delta.normalized * limit;
            }
            ring[i] = new Vector3(v.x + delta.x, v.y + delta.y, z);
        }
        return ring;
    }

    // Ear clipping of a counterclockwise polygon; the triangles come out counterclockwise.
    static List<int> Triangulate(List<Vector2> points)
    {
        List<int> triangles = new List<int>();
        List<int> left = new List<int>(points.Count);
        for (int i = 0; i < points.Count; i++)
            left.Add(i);

        while (left.Count > 3)
        {
            int count = left.Count;
            int ear = -1;
            int flat = -1;
            for (int i = 0; i < count && ear == -1; i++)
            {
                Vector2 a = points[left[(i + count - 1) % count]], b = points[left[i]], c = points[left[(i + 1) % count]];
                // A positive turn is a convex corner of the counterclockwise polygon. A collinear
                // corner is noted as flat but not clipped yet.
                float turn = Cross(b - a, c - b);
                if (Mathf.Abs(turn) <= EPSILON)
                {
                    if (flat == -1)
                        flat = i;
                    continue;
                }
                if (turn < 0f)
                    continue;

                bool empty = true;
                // An ear must have no other remaining point inside or on its triangle. Points
                // equal to a corner by value are skipped.
                for (int k = 0; k < count && empty; k++)
                {
                    Vector2 p = points[left[k]];
                    if (p == a || p == b || p == c)
                        continue;
                    if (Cross(b - a, p - a) >= -EPSILON && Cross(c - b, p - b) >= -EPSILON && Cross(a - c, p - c) >= -EPSILON)
                        empty = false;
                }
                if (empty)
                    ear = i;
            }

            // With no ear, a flat vertex is dropped without a triangle, since that triangle would
            // have zero area.
            if (ear == -1 && flat != -1)
            {
                left.RemoveAt(flat);
                continue;
            }
            if (ear == -1)
            {
                // Not a simple polygon: close it with a fan.
                for (int i = 1; i + 1 < count; i++)
                {
                    triangles.Add(left[0]);
                    triangles.Add(left[i]);
                    triangles.Add(left[i + 1]);
                }
                return triangles;
            }

            // The ear's triangle keeps the polygon's counterclockwise order.
            triangles.Add(left[(ear + count - 1) % count]);
            triangles.Add(left[ear]);
            triangles.Add(left[(ear + 1) % count]);
            left.RemoveAt(ear);
        }

        if (left.Count == 3)
        {
            triangles.Add(left[0]);
            triangles.Add(left[1]);
            triangles.Add(left[2]);
        }
        return triangles;
    }
    #endregion

    #region Geometry
    static bool IsCutType(int type)
    {
        // ShapePoint.cut values 1 and 2 mark the edge starting at that point as a cut; any other
        // value does not.
        return type == 1 || type == 2;
    }

    static float Cross(Vector2 a, Vector2 b)
    {
        return a.x * b.y - a.y * b.x;
    }

    static float SignedArea(List<Vector2> points)
    {
        // The shoelace sum is positive for a counterclockwise polygon.
        float area = 0f;
        for (int i = 0; i < points.Count; i++)
            area += Cross(points[i], points[(i + 1) % points.Count]);
        return area * 0.5f;
    }

    // Twice the area over the perimeter: the width of a strip, about the diameter of a round piece.
    static float Width(List<Vector2> points)
    {
        float perimeter = 0f;
        for (int i = 0; i < points.Count; i++)
            perimeter += Vector2.Distance(points[i], points[(i + 1) % points.Count]);
        // For a strip of width w and length L this is wL / (L + w), close to w. For example, a 2 ×
        // 1 rectangle gives 4 / 6 ≈ 0.67.
        return perimeter > EPSILON ? 2f * Mathf.Abs(SignedArea(points)) / perimeter : 0f;
    }

    static float PieceWidth(Vector3[] piece)
    {
        List<Vector2> points;
        List<bool> cuts;
        Prepare(piece, null, out points, out cuts);
        // Fewer than three distinct points give a width of 0, which DoesAllowCut always refuses.
        return points.Count < 3 ? 0f : Width(points);
    }

    static void Bounds2D(Vector3[] points, out Vector2 min, out Vector2 max)
    {
        // An empty array gives zero bounds.
        min = max = points.Length > 0 ? (Vector2)points[0] : Vector2.zero;
        for (int i = 1; i < points.Length; i++)
        {
            min = Vector2.Min(min, points[i]);
            max = Vector2.Max(max, points[i]);
        }
    }

    static int SharedPointCount(Vector3[] piece, Vector3[] outline)
    {
        int count = 0;
        // Each point of the piece counts at most once, however many outline points it matches.
        for (int i = 0; i < piece.Length; i++)
            for (int j = 0; j < outline.Length; j++)
                if (((Vector2)piece[i] - (Vector2)outline[j]).sqrMagnitude < SAME_POINT * SAME_POINT)
                {
                    count++;
                    break;
                }
        return count;
    }

    /// <summary>
    /// edge is the index of the crossed edge, point is where it is crossed, and along is its
    /// position on a-b (0 at a, 1 at b).
    /// </summary>
    struct Crossing
    {
        public int edge;
        public Vector2 point;
        public float along;
    }

    // Cuts a polygon along the line a-b at the first two edges it crosses from a (inside the segment when it
    // crosses two there). pieceA keeps the polygon's first point; the new edge between the pieces is a cut edge.
    static bool Split(Vector3[] polygon, bool[] cutEdges, Vector2 a, Vector2 b,
                      out Vector3[] pieceA, out bool[] cutA, out Vector3[] pieceB, out bool[] cutB)
    {
        pieceA = pieceB = null;
        cutA = cutB = null;

        int n = polygon.Length;
        Vector2 d = b - a;
        float dd = d.sqrMagnitude;
        if (n < 3 || dd < EPSILON * EPSILON)
            return false;

        List<Crossing> all = new List<Crossing>();
        List<Crossing> inside = new List<Crossing>();
        for (int i = 0; i < n; i++)
        {
            Vector2 p = polygon[i], q = polygon[(i + 1) % n];
            // sp and sq tell which side of the line each end of the edge lies on. An end exactly
            // on the line counts as the non-positive side.
            float sp = Cross(d, p - a), sq = Cross(d, q - a);
            if ((sp > 0f) == (sq > 0f))
                continue;

            Crossing crossing;
            crossing.edge = i;
            // For example, sp = 2 and sq = -1 put the crossing 2/3 of the way from p to q.
            crossing.point = p + (q - p) * (sp / (sp - sq));
            crossing.along = Vector2.Dot(crossing.point - a, d) / dd;
            all.Add(crossing);
            if (crossing.along >= -0.0001f && crossing.along <= 1.0001f)
                inside.Add(crossing);
        }

        // Crossings within the segment, with a small tolerance, are preferred when there are two;
        // otherwise any crossings of the whole line are used.
        List<Crossing> crossings = inside.Count >= 2 ? inside : all;
        if (crossings.Count < 2)
            return false;
        crossings.Sort((x, y) => x.along.CompareTo(y.along));

        Crossing c1 = crossings[0], c2 = crossings[1];
        // The two crossings nearest a are reordered by edge index, so c1 comes first when walking
        // the polygon.
        if (c1.edge > c2.edge)
        {
            Crossing t = c1;
            c1 = c2;
            c2 = t;
        }

        List<Vector3> pointsA = new List<Vector3>();
        List<bool> flagsA = new List<bool>();
        // For a square p0..p3 with c1 on edge 0 and c2 on edge 2, A is p0, c1, c2, p3 and B is c1,
        // p1, p2, c2. A's c1 carries the cut flag for the new edge c1 to c2, and c2 takes the flag
        // of the edge it splits.
        for (int i = 0; i <= c1.edge; i++)
            AddPoint(pointsA, flagsA, polygon[i], EdgeIsCut(cutEdges, i));
        AddPoint(pointsA, flagsA, c1.point, true);
        AddPoint(pointsA, flagsA, c2.point, EdgeIsCut(cutEdges, c2.edge));
        for (int i = c2.edge + 1; i < n; i++)
            AddPoint(pointsA, flagsA, polygon[i], EdgeIsCut(cutEdges, i));

        List<Vector3> pointsB = new List<Vector3>();
        List<bool> flagsB = new List<bool>();
        // c1 starts the second half of its split edge, so it keeps that edge's flag. The closing
        // edge from c2 back to c1 is the cut.
        AddPoint(pointsB, flagsB, c1.point, EdgeIsCut(cutEdges, c1.edge));
        for (int i = c1.edge + 1; i <= c2.edge; i++)
            AddPoint(pointsB, flagsB, polygon[i], EdgeIsCut(cutEdges, i));
        AddPoint(pointsB, flagsB, c2.point, true);

        // Merged duplicates can leave a piece with fewer than three points; such a split is
        // refused.
        if (pointsA.Count < 3 || pointsB.Count < 3)
            return false;

        pieceA = pointsA.ToArray();
        cutA = flagsA.ToArray();
        pieceB = pointsB.ToArray();
        cutB = flagsB.ToArray();
        return true;
    }

    static bool EdgeIsCut(bool[] cutEdges, int edge)
    {
        return cutEdges != null && edge < cutEdges.Length && cutEdges[edge];
    }

    // A point equal to the last one only passes its edge flag on.
    static void AddPoint(List<Vector3> points, List<bool> flags, Vector2 point, bool edgeIsCut)
    {
        if (points.Count > 0 && ((Vector2)points[points.Count - 1] - point).sqrMagnitude < EPSILON * EPSILON)
        {
            flags[flags.Count - 1] = edgeIsCut;
            return;
        }
        points.Add(new Vector3(point.x, point.y, 0f));
        flags.Add(edgeIsCut);
    }
    #endregion
}
