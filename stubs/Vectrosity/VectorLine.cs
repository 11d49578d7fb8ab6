// Stand-in for Vectrosity's VectorLine (headless: keeps the points and builds a flat strip mesh on Draw3D; see README).
using System.Collections.Generic;
using UnityEngine;

namespace Vectrosity
{
    public class VectorLine
    {
        static Camera lineCamera;
        static readonly Dictionary<string, Material> endCaps = new Dictionary<string, Material>();

        public List<Vector3> points3;
        public LineType lineType;
        public Joins joins;
        public float lineWidth;
        public bool continuousTexture;
        public float textureScale = 1f;
        public float textureOffset;
        public string endCap;
        public GameObject vectorObject;
        bool normals;

        public VectorLine(string name, Vector3[] points, Material material, float width, LineType lineType)
            : this(name, points, material, width, lineType, Joins.None)
        {
        }

        public VectorLine(string name, Vector3[] points, Material material, float width, LineType lineType, Joins joins)
        {
            points3 = new List<Vector3>(points);
            lineWidth = width;
            this.lineType = lineType;
            this.joins = joins;
            vectorObject = new GameObject(name);
            vectorObject.AddComponent<MeshFilter>().sharedMesh = new Mesh();
            vectorObject.AddComponent<MeshRenderer>().sharedMaterial = material;
        }

        public Mesh mesh { get { return vectorObject.GetComponent<MeshFilter>().sharedMesh; } }
        public int layer { get { return vectorObject.layer; } set { vectorObject.layer = value; } }
        public int sortingOrder {
            get { return vectorObject.GetComponent<MeshRenderer>().sortingOrder; }
            set { vectorObject.GetComponent<MeshRenderer>().sortingOrder = value; }
        }
        public int sortingLayerID {
            get { return vectorObject.GetComponent<MeshRenderer>().sortingLayerID; }
            set { vectorObject.GetComponent<MeshRenderer>().sortingLayerID = value; }
        }

        public static void SetCamera(Camera camera)
        {
            lineCamera = camera;
        }

        /// <summary>
        /// Only records the material under the name; capType and texture are ignored, whereas
        /// Vectrosity builds the cap from the texture.
        /// </summary>
        public static void SetEndCap(string name, EndCap capType, Material material, Texture2D texture)
        {
            endCaps[name] = material;
        }

        public void AddNormals()
        {
            normals = true;
        }

        // Fills the line's points with a Catmull-Rom curve through splinePoints, segments + 1 points.
        public void MakeSpline(Vector3[] splinePoints, int segments, bool loop)
        {
            int n = splinePoints.Length;
            int spans = loop ? n : n - 1;
            points3.Clear();
            for (int i = 0; i <= segments; i++) {
                float f = spans * (float)i / Mathf.Max(segments, 1);
                int s = Mathf.Min((int)f, spans - 1);
                float t = f - s;
                Vector3 p0 = splinePoints[Index(s - 1, n, loop)], p1 = splinePoints[Index(s, n, loop)];
                Vector3 p2 = splinePoints[Index(s + 1, n, loop)], p3 = splinePoints[Index(s + 2, n, loop)];
                points3.Add(0.5f * (2f * p1 + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * t * t
                    + (3f * p1 - p0 - 3f * p2 + p3) * t * t * t));
            }
        }

        static int Index(int i, int n, bool loop)
        {
            return loop ? (i % n + n) % n : Mathf.Clamp(i, 0, n - 1);
        }

        // Builds a flat strip in the xy plane around the points, lineWidth pixels wide as the line camera sees it.
        public void Draw3D()
        {
            Camera cam = lineCamera != null ? lineCamera : Camera.main;
            // With a perspective camera the half-width is a fixed 0.01 world units per pixel, not
            // measured from the camera as in Vectrosity.
            float half = lineWidth * 0.5f * (cam != null && cam.orthographic ? 2f * cam.orthographicSize / Screen.height : 0.01f);
            int n = points3.Count;
            var vertices = new Vector3[n * 2];
            var uv = new Vector2[n * 2];
            var triangles = new List<int>();
            // joins, endCap and continuousTexture are never read here, so unlike in Vectrosity
            // they leave the strip unchanged.
            for (int i = 0; i < n; i++) {
                Vector3 d = points3[Mathf.Min(i + 1, n - 1)] - points3[Mathf.Max(i - 1, 0)];
                Vector3 side = new Vector3(-d.y, d.x, 0f).normalized * half;
                vertices[i * 2] = points3[i] + side;
                vertices[i * 2 + 1] = points3[i] - side;
                float u = n > 1 ? textureOffset + textureScale * i / (n - 1) : 0f;
                uv[i * 2] = new Vector2(u, 1f);
                uv[i * 2 + 1] = new Vector2(u, 0f);
                if (i > 0 && (lineType == LineType.Continuous || i % 2 == 1))
                    triangles.AddRange(new[] { i * 2 - 2, i * 2, i * 2 - 1, i * 2, i * 2 + 1, i * 2 - 1 });
            }
            Mesh m = mesh;
            m.Clear();
            m.vertices = vertices;
            m.uv = uv;
            m.triangles = triangles.ToArray();
            if (normals) {
                var ns = new Vector3[n * 2];
                for (int i = 0; i < ns.Length; i++)
                    ns[i] = Vector3.back;
                m.normals = ns;
            }
            m.RecalculateBounds();
        }
    }
}
