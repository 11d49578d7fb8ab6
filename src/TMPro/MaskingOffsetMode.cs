/*
 * Selects whether a masking offset is measured as a percentage or in pixels.
 */
using UnityEngine;


namespace TMPro
{
    public enum MaskingOffsetMode { Percentage = 0, Pixel = 1 }
}
