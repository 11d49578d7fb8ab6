using UnityEngine;

namespace Vectrosity
{
    /// <summary>
    /// End cap type to use when VectorLine.SetColor is called.
    /// <para>Front: for the first point in the line, Back: for the last point in the line, Both: front and back, Mirror: if the first
    /// and last points are in the same place, then use the color of the second point for the start color, and the color of the second-last
    /// point for the last color, None: don't set the endcap colors</para>
    /// </summary>
    public enum EndCap { Front, Both, Mirror, Back, None }
}
