/*
 * The daily challenge picture in the level mode popups, in the colours of the mode it is for.
 */
using UnityEngine;

public class DailyChallengeImage : MonoBehaviour
{
    [Header("Linked Objects")]
    public SpriteRenderer imageRenderer;

    [Header("Sprites")]
    public Sprite spriteCasual;
    public Sprite spriteNinja;

    public void Init(LevelMode levelMode)
    {
        imageRenderer.sprite = levelMode == LevelMode.Ninja ? spriteNinja : spriteCasual;
    }
}
