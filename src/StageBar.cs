/*
 * Lays out one sprite point per stage in a row centered on this object and marks progress along
 * it. Init sums the sprite widths plus fixed margins to center the row, then calls
 * SetCurrentStage. For standard stages that call swaps sprites between past, active and passive.
 * Other stages keep their boss sprite and only change color.
 */
using UnityEngine;
using System.Collections.Generic;


public class StageBar : MonoBehaviour
{
    [Header("Sprites")]
    public Sprite activeSprite;
    public Sprite passiveSprite;
    public Sprite pastSprite;
    public PointBossSprite[] bossPointSprites;
    
    [Header("Prefabs")]
    public GameObject pointPrefab;        // Active Point Prefab

    [System.Serializable]
    public struct PointBossSprite
    {
        public BossType bossType;
        public Sprite sprite;
    }

    /// <summary>
    /// Starts at -1 so the first SetCurrentStage call always applies.
    /// </summary>
    private int currentPoint = -1;

    // Point Groups
    private SpriteRenderer[] points;
    private List<LevelStageData> stages;
    
    public void Init(List<LevelStageData> aStages, int aCurrentStage)
    {
        stages = aStages;

        int count = stages.Count;

        // With fewer than two stages no points are made; points stays null and SetCurrentStage
        // returns at once.
        if (count < 2)
            return;
        
        points = new SpriteRenderer[count];
        float margin = 0.075f;
        float width = 0f;

        for (int i = 0; i < count; i++)
        {          
            Transform point = Object.Instantiate(pointPrefab).transform;
            point.parent = transform;
            point.transform.localScale = Vector3.one;
            
            points[i] = point.GetComponent<SpriteRenderer>();
            points[i].sprite = stages[i].gameMode == GameMode.Standard ? passiveSprite : GetBossSprite(stages[i].boss.type);

            width += points[i].sprite.bounds.size.x;

            if (i > 0) width += margin;
        }
        
        // Example: two 0.2-wide sprites give a width of 0.475. The first point is centered at
        // -0.1375 and the second at 0.1375.
        float left = -width * 0.5f;

        for (int i = 0; i < count; i++)
        {
            float pointWidth = points[i].bounds.size.x;
            points[i].transform.localPosition = new Vector3(left + (pointWidth * 0.5f), 0, 0);
            
            left += pointWidth + margin;
        }
        
        SetCurrentStage(aCurrentStage);
    }

    public void SetCurrentStage(int number)
    {
        if (currentPoint == number || points == null)
            return;
        
        currentPoint = number;

        for (int i = 0; i < stages.Count; i++)
        {
            SpriteRenderer p = points[i];
            
            // Standard points change sprite only. Other points change color only: gold for the
            // current stage, half-transparent white otherwise.
            if (stages[i].gameMode == GameMode.Standard)
            {
                if (i < number)
                {
                    p.sprite = pastSprite;
                }
                else if (i == number)
                {
                    p.sprite = activeSprite;
                }
                else
                {
                    p.sprite = passiveSprite;
                }
            }
            else
            {
                p.color = (i == number) ? new Color(0.980f, 0.811f, 0.168f) : new Color(1, 1, 1, 0.5f); //#FACF2BFF
            }
        }
    }
    
    /// <summary>
    /// Returns the sprite of the first entry whose type matches, or null if none does.
    /// </summary>
    private Sprite GetBossSprite(BossType bossType)
    {
        foreach (PointBossSprite sItem in bossPointSprites)
        {
            if (sItem.bossType == bossType)
                return sItem.sprite;
        }

        return null;
    }
}
