/*
 * Two brightness modes, Fog or None; Fog is first, so it is the default.
 */
using UnityEngine;

namespace Vectrosity
{
    public enum Brightness
    {
        Fog,
        None
    }
}
