/*
 * Names the caret side as Left or Right, with None as zero and default.
 */
using UnityEngine;


namespace TMPro
{
    public enum CaretPosition { None = 0, Left = 1, Right = 2 }
}
