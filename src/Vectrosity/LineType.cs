using UnityEngine;

namespace Vectrosity {
    /// <summary>
    /// The type of VectorLine
    /// <para>Continuous: the points define a continuous series of line segments, Discrete: the points define a series of discrete line segments, so
    /// there are an even number of points with none shared between the segments</para>
    /// </summary>
    public enum LineType { Continuous, Discrete }
}
