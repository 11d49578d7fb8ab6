/*
 * Three masking modes, off, hard or soft, with off as zero and default.
 */
using UnityEngine;


namespace TMPro
{
    public enum MaskingTypes { MaskOff = 0, MaskHard = 1, MaskSoft = 2 }
}
