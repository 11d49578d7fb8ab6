/*
 * Static list and array helpers for closed polygons and small meshes, treating a list as a ring so
 * that ranges may wrap past the last element back to index 0. Each inclusive wrapped range is
 * split into a tail part from start to the end and a head part from 0 to end. The rest converts
 * between MCVertex, Vector3 and ShapePoint point sets, builds flat-shaded quads and triangles, and
 * concatenates Meshling values by offsetting the second mesh's indices.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using miraTo;


namespace MCShape
{
    public class MCHelper : MonoBehaviour
    {
		//helper..
        public static void CircularRemoveRange<T>(List<T> target, int start, int end)
        {
            // A negative start or end leaves the list unchanged.
            if ((start < 0) || (end < 0)) return;
            if (start <= end) target.RemoveRange(start, end - start + 1);
			else
			{
				// The tail is removed first so the head indices 0..end stay valid for the second
				// removal.
				target.RemoveRange(start, target.Count - start);
				target.RemoveRange(0, end + 1);
			}
        }

        public static int CircularIndexLength<T>(List<T> target, int start, int end)
        {
            if (end >= start) return (end - start + 1);
            // Wrapped case, e.g. Count 8, start 6, end 1: 8 - 6 + 1 + 1 = 4, covering indices 6,
            // 7, 0 and 1.
            return (target.Count - start + end + 1);
        }

        public static List<T> CircularCopyRange<T>(List<T> target, int start, int end )
		{
			if (start <= end) return target.GetRange(start, end - start + 1);
			// The copy keeps ring order, so elements from start to the end come before the head
			// elements 0..end.
			var range1 = target.GetRange(start, target.Count-start);
			var range2 = target.GetRange(0, end + 1);
			range1.AddRange(range2);
			return range1;
		}
		//note: assumes the added range will be added before the start
		public static void CircularRemoveRangeAndAdd<T>(List<T> target, int start, int end, T add1, T add2)
		{
			if ((start < 0) || (end < 0)) return;
			if (start <= end)
			{
				target.RemoveRange(start, end - start + 1);
				target.Insert(start, add1); target.Insert(start+1, add2);
			}
			else
			{
				// In the wrapped case the elements left over, originally end+1 .. start-1, slide
				// down to 0 .. start-end-2.
				target.RemoveRange(start, target.Count - start);
				target.RemoveRange(0, end + 1);
				// start - (end + 1) equals the remaining count, so both items are appended after
				// the remaining elements. For example, with Count 8, start 6 and end 1, indices
				// 2..5 remain as four items, and add1 and add2 land at 4 and 5.
				target.Insert(start - (end + 1), add1);
				target.Insert(start - (end + 1) + 1, add2);
			}
		}

		//helper..
		public static bool CircularContainedInRange(int index, int start, int end)
		{
			if (start <= end) return ((start <= index) && (index <= end));
			// When start > end, the range wraps, so an index matches if it lies on either side of
			// the gap.
			return (index >= start || index <= end);
		}

        public static int CircularIndexMove<T>(List<T> target, int index, int move)
        {
			int new_index = index + move;
			// Overshoot is reduced with modulo, e.g. Count 5, index 3, move 4: 7 % 5 = 2.
			if (new_index >= target.Count) new_index %= target.Count;
			else if (new_index < 0)
			{
				// Adds Count until the result is non-negative, e.g. Count 5, index 3, move -9: -6,
				// then -1, then 4.
				for (; new_index < 0; new_index += target.Count) ;
			}
			return new_index;
		}


        public static void Indexify(List<MCVertex> vertices)
        {
            for (int i = 0; i < vertices.Count; i++)
            {
                // Stores each vertex's list position on the vertex itself, so it must be rerun
                // after the list is reordered or resized.
                vertices[i].index = i;
            }
        }

        public static Vector3[] ConvertToVectorArray(List<MCVertex> vertices)
        {
            Vector3[] newVertices = new Vector3[vertices.Count];
            for (int i = 0; i < newVertices.Length ; i++)
            {
                newVertices[i] = vertices[i].pos;
            }
            return newVertices;
        }

        public static List<Vector3> ConvertToVectorList(List<MCVertex> vertices)
        {
            List<Vector3> all = new List<Vector3>(vertices.Count);
            for (int i = 0; i < vertices.Count; i++)
            {
                all.Add(vertices[i].pos);
            }
            return all;
        }


        public static List<MCVertex> ConvertToMCVertexList(List<Vector3> vertices)
        {
            List<MCVertex> all = new List<MCVertex>(vertices.Count);
            for (int i = 0; i < vertices.Count; i++)
            {
                all.Add(new MCVertex(vertices[i]));
            }
            return all;
        }

        public static List<MCVertex> ConvertToMCVertexList(Vector3[] vertices)
        {
            List<MCVertex> all = new List<MCVertex>(vertices.Length);
            for (int i = 0; i < vertices.Length; i++)
            {
                all.Add(new MCVertex(vertices[i]));
            }
            return all;
        }

        public static ShapePoint[] ShapePointsFromMCVertexList(List<MCVertex> vertices, bool removeDuplicates)
        {
            List<ShapePoint> all = new List<ShapePoint>();
            for (int i = 0; i < vertices.Count; i++)
            {
                MCVertex v = vertices[i];
                Vector3 p = v.pos;
                // The first point is compared with the last, which closes the ring.
                Vector3 pPrev = i == 0 ? vertices[vertices.Count - 1].pos : vertices[i - 1].pos;
                // Unity's Vector3 equality is approximate, so near-coincident consecutive points
                // are dropped too. A one-point list yields nothing when removeDuplicates is set,
                // because the point is compared with itself.
                if (!(p != pPrev) && removeDuplicates) continue;
                // The ShapePoint keeps the original list index i, not its position in the filtered
                // output, so skipped points leave gaps in the numbering.
                ShapePoint sp = new ShapePoint(p.x, p.y, ShapePointType.Normal, i);
                all.Add(sp);
            }
            return all.ToArray();
        }


        public static ShapePoint[] ShapePointsFromVectorPoints(Vector3[] points, bool removeDuplicates)
        {
            List<ShapePoint> all = new List<ShapePoint>();
            for (int i = 0; i < points.Length; i++)
            {
                Vector3 p = points[i];
                // Same wrap-around duplicate check as the MCVertex version, and input indices are
                // kept as they are.
                Vector3 pPrev = i == 0 ? points[points.Length - 1] : points[i - 1];
                if (!(p != pPrev) && removeDuplicates) continue;
                all.Add(new ShapePoint(p.x, p.y, ShapePointType.Normal, i));
            }
            return all.ToArray();
        }

        public static Vector3[] VectorPointsFromShapePoints(ShapePoint[] points, float z = 0)
        {
            Vector3[] all = new Vector3[points.Length];
            for (int i = 0; i < points.Length; i++)
            {
                ShapePoint p = points[i];
                // Only x and y are read back, and every point gets the same z.
                all[i] = new Vector3(p.x, p.y, z);
            }
            return all;
        }

        public static int NextIndex<T>(T[] array, int i)
        {
            int next = i + 1;
            // Wraps only one step, so i is expected to lie within 0..Length-1.
            if (next >= array.Length) next = 0;
            return next;
        }
        public static int PrevIndex<T>(T[] array, int i)
        {
            int prev = i - 1;
            if (prev < 0) prev = array.Length - 1;
            return prev;
        }

        public static T Next<T>(T[] array, int i)
        {
            int next = i + 1;
            if (next >= array.Length) next = 0;
            return array[next];
        }
        public static T Prev<T>(T[] array, int i)
        {
            int prev = i - 1;
            if (prev < 0) prev = array.Length - 1;
            return array[prev];
        }

        public static T[] Reverse<T>(T[] array)
		{
			int count = array.Length;
            T[] all = new T[count];
            for (int i = 0; i < count; i++)
            {
                all[i] = array[count - i - 1];
            }
            return all;
        }

        public static void MakeQuad(out int[] triangles, out Vector3[] normals, Vector3[] vertices)
        {
            triangles = new int[6];
            int v = 0;
            triangles[0] = v++;
            triangles[1] = v++;
            triangles[2] = v++;
            // After three increments v is 3, so the second triangle is 0, 2, 3, and the quad
            // splits along its 0–2 diagonal.
            triangles[3] = v - 3;
            triangles[4] = v - 1;
            triangles[5] = v++;
            // A single face normal from the first three vertices is copied to all four corners,
            // which gives flat shading.
            Vector3 normal = Vector3.Cross(vertices[2] - vertices[0], vertices[1] - vertices[0]);
            normal = normal.normalized;
            normals = new Vector3[4];
            int n = 0;
            normals[n++] = normal;
            normals[n++] = normal;
            normals[n++] = normal;
            normals[n++] = normal;
        }

        public static void MakeTriangle(out int[] triangles, out Vector3[] normals, Vector3[] vertices)
        {
            triangles = new int[3];
            int v = 0;
            triangles[0] = v++;
            triangles[1] = v++;
            triangles[2] = v++;
            Vector3 normal = Vector3.Cross(vertices[2] - vertices[0], vertices[1] - vertices[0]);
            normal = normal.normalized;
            normals = new Vector3[3];
            int n = 0;
            normals[n++] = normal;
            normals[n++] = normal;
            normals[n++] = normal;
        }

        public static Meshling AppendMeshling(Meshling m1, Meshling m2)
        {
            Vector3[] vertices;
            Vector3[] normals;
            int[] triangles;
            int[] subMeshTriangles = null;

            Vector3[] vertices1 = m1.vertices;
            Vector3[] vertices2 = m2.vertices;
            int[] triangles1 = m1.triangles;
            int[] triangles2 = m2.triangles;
            // Missing triangle arrays are treated as empty, so a mesh with vertices only can still
            // be appended.
            if (triangles1 == null) triangles1 = new int[0];
            if (triangles2 == null) triangles2 = new int[0];
            Vector3[] normals1 = m1.normals;
            Vector3[] normals2 = m2.normals;
            int v1 = vertices1.Length;
            int v2 = vertices2.Length;
            int t1 = triangles1.Length;
            int t2 = triangles2.Length;

            vertices = new Vector3[v1 + v2];
            vertices1.CopyTo(vertices, 0);
            vertices2.CopyTo(vertices, v1);

            normals = new Vector3[v1 + v2];
            // Normals are laid out like vertices, with m2's normals starting at offset v1.
            normals1.CopyTo(normals, 0);
            normals2.CopyTo(normals, v1);

            triangles = new int[t1 + t2];
            triangles1.CopyTo(triangles, 0);
            triangles2.CopyTo(triangles, t1);
            for (int i = t1; i < t1 + t2; i++)
            {
                // m2's triangle indices are shifted by m1's vertex count so that they still point
                // at m2's vertices in the combined array, e.g. with v1 = 4, index 0 becomes 4.
                triangles[i] = triangles[i] + v1;
            }

            int[] subTriangles1 = m1.subMeshTriangles;
            int[] subTriangles2 = m2.subMeshTriangles;
            int st1 = subTriangles1 == null ? 0 : subTriangles1.Length;
            int st2 = subTriangles2 == null ? 0 : subTriangles2.Length;
            if (st1 > 0 || st2 > 0)
            {
                // subMeshTriangles stays null unless at least one input has entries.
                subMeshTriangles = new int[st1 + st2];
            }
            if (st1 > 0) subTriangles1.CopyTo(subMeshTriangles, 0);
            if (st2 > 0) subTriangles2.CopyTo(subMeshTriangles, st1);
            for (int i = st1; i < st1 + st2; i++)
            {
                // m2's submesh indices receive the same v1 offset as its main triangles.
                subMeshTriangles[i] = subMeshTriangles[i] + v1;
            }

            // Meshling is a value type here, since its fields are assigned without construction.
            Meshling m;
            m.triangles = triangles;
            m.vertices = vertices;
            m.normals = normals;
            m.subMeshTriangles = subMeshTriangles;
            return m;
        }


    }
}
