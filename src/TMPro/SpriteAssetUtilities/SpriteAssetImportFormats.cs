/*
 * Editor-only list of sprite asset import formats, with None first as the default.
 */
using UnityEngine;
using UnityEditor;


namespace TMPro.SpriteAssetUtilities
{
    public enum SpriteAssetImportFormats { None, TexturePacker };
}
