// Stand-in for TextMeshPro's font asset (headless: a named placeholder, nothing is rendered).
using UnityEngine;

namespace TMPro
{
    public class TMP_FontAsset : ScriptableObject
    {
    }
}
