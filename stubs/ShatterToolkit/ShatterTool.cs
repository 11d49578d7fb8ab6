// Stand-in for the shatter toolkit's ShatterTool (headless: a split yields two whole copies, no real cutting; see README).
using System.Collections.Generic;
using UnityEngine;

public class ShatterTool : MonoBehaviour
{
    public int Cuts = 1;
    public bool FillCut = true;
    public bool SendPreSplitMessage;
    public bool SendPostSplitMessage;
    [System.NonSerialized] IHull hull;

    // The hull set by SetNewHull, else the object's current mesh.
    public IHull GetHull()
    {
        if (hull != null)
            return hull;
        MeshFilter filter = GetComponent<MeshFilter>();
        return new MeshHull(filter != null && filter.sharedMesh != null ? filter.sharedMesh : new Mesh());
    }

    public void SetNewHull(IHull newHull)
    {
        hull = newHull;
    }

    // The hulls on each side of the planes, without touching any object: here two copies of the current mesh.
    public void Split(Plane[] planes, out IList<IHull> newHulls)
    {
        Mesh mesh = GetHull().GetMesh();
        newHulls = new List<IHull> { new MeshHull(CopyMesh(mesh)), new MeshHull(CopyMesh(mesh)) };
    }

    // Cuts planes through the point in random directions of the xy plane, then splits the object.
    public void Shatter(Vector3 point)
    {
        var planes = new Plane[Mathf.Max(Cuts, 1)];
        for (int i = 0; i < planes.Length; i++) {
            float a = Random.Range(0f, 2f * Mathf.PI);
            planes[i] = new Plane(new Vector3(Mathf.Cos(a), Mathf.Sin(a), 0f), point);
        }
        Split(planes);
    }

    // Replaces the object by two root-level copies, one each side of the first plane, with the PreSplit and
    // PostSplit messages to its components when asked; the original is destroyed.
    public void Split(Plane[] planes)
    {
        if (SendPreSplitMessage)
            gameObject.SendMessage("PreSplit", planes, SendMessageOptions.DontRequireReceiver);
        Mesh mesh = GetHull().GetMesh();
        Transform t = transform;
        var pieces = new GameObject[2];
        for (int i = 0; i < 2; i++) {
            GameObject piece = Instantiate(gameObject);
            piece.name = gameObject.name;
            Transform pt = piece.transform;
            pt.parent = null;
            pt.position = t.position + planes[0].normal * (i == 0 ? 0.01f : -0.01f);
            pt.rotation = t.rotation;
            pt.localScale = t.lossyScale;
            MeshFilter filter = piece.GetComponent<MeshFilter>();
            if (filter != null)
                filter.sharedMesh = CopyMesh(mesh);
            pieces[i] = piece;
        }
        if (SendPostSplitMessage)
            gameObject.SendMessage("PostSplit", pieces, SendMessageOptions.DontRequireReceiver);
        Destroy(gameObject);
    }

    static Mesh CopyMesh(Mesh mesh)
    {
        Mesh copy = new Mesh();
        copy.name = mesh.name;
        copy.vertices = mesh.vertices;
        copy.normals = mesh.normals;
        copy.uv = mesh.uv;
        copy.subMeshCount = mesh.subMeshCount;
        for (int i = 0; i < mesh.subMeshCount; i++)
            copy.SetTriangles(mesh.GetTriangles(i), i);
        return copy;
    }

    class MeshHull : IHull
    {
        readonly Mesh mesh;
        public MeshHull(Mesh mesh) { this.mesh = mesh; }
        public Mesh GetMesh() { return mesh; }
    }
}
