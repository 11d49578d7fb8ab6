// A mesh vertex with its place in a vertex list.
using UnityEngine;

namespace MCShape
{
    public class MCVertex
    {
        public Vector3 pos;
        public int index;

        public MCVertex(Vector3 pos)
        {
            this.pos = pos;
        }
    }
}
