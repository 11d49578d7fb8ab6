/*
 * Pairs a regular and an italic font asset; Serializable lets Unity save it with the asset.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;


namespace TMPro
{
    [Serializable]
    public struct TMP_FontWeights
    {
        public TMP_FontAsset regularTypeface;
        public TMP_FontAsset italicTypeface;
    }
}
