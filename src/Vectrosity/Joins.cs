using System;
using UnityEngine;

namespace Vectrosity
{
    /// <summary>
    /// Type of joining that VectorLine should do when it is close to its own start
    /// <para>Fill: fill in the gap between the line start and end with a rectangle, matching the line width at those two points, Weld: weld the line start and
    /// end points together so none of the width points are shared, None: don't weld the line start and end points</para>
    /// </summary>
    public enum Joins { Fill, Weld, None }
}
