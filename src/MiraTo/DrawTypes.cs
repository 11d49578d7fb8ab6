/*
 * Defines shape point kinds, Normal or Iron, and a forward or reverse direction.
 */
using System;
using UnityEngine;

namespace miraTo
{
    /// <summary>
    /// Type of shape which draw
    /// </summary>
    public enum ShapePointType
    {
        Normal = 0,
        Iron = 1
    }

    public enum Direction
    {
        Forward,
        Reverse,
        right,
        left
    }
}
