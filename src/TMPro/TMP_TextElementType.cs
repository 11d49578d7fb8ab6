/*
 * Tells whether a text element is an ordinary character or a sprite.
 */
using UnityEngine;


namespace TMPro
{
    public enum TMP_TextElementType { Character, Sprite }
}
