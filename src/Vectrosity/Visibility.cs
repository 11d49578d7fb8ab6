using UnityEngine;

namespace Vectrosity
{
    /// <summary>
    /// Line visibility
    /// <para>Dynamic: visibility is based on whether any part of the line is within the camera's view frustum, and since this must be checked every frame, Dynamic is
    /// the run-time slowest type of visibility, Static: visiblity is based on the position of center point of the line (using line.SetWidths to set the bounds when
    /// needed), Always: the line will always be drawn unless it is set with VectorLine.SetVisibility, so the line must deal with clipping itself if this is used, None:
    /// the line will not draw at all except for the Draw3DAuto and DrawLine3DAuto methods</para>
    /// </summary>
    public enum Visibility { Dynamic, Static, Always, None}
}
