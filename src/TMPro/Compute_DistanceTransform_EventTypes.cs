/*
 * Reports the two stages of a distance transform, still processing or completed.
 */
using UnityEngine;

namespace TMPro
{
    public enum Compute_DistanceTransform_EventTypes { Processing, Completed }
}
