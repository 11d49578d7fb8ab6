/*
 * Lists three pivot placements; Botttom is first, so a default-initialized value is Botttom.
 */
using UnityEngine;

namespace PrimitivesPro.Primitives
{
    public enum PivotPosition
    {
        Botttom,
        Center,
        Top
    }
}
