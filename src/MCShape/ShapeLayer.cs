/*
 * Orders four shape layers by value, from SubLayer at zero up to SupperLayer at three.
 */
using UnityEngine;

namespace MCShape
{
    public enum ShapeLayer
    {
        SubLayer = 0,
        BaseLayer = 1,
        UpperLayer = 2,
        SupperLayer = 3,
    }
}
