/*
 * Chooses whether vertices are kept in normal order or in reverse order.
 */
using UnityEngine;


namespace TMPro
{
    public enum VertexSortingOrder { Normal = 0x0, Reverse = 0x1 }
}
