/*
 * The row of level set and mode tabs at the top right of the map. Tabs are made from buttonPrefab
 * and placed right to left in the order they were added. A tab added without "immediate" waits
 * hidden until ShowButtons lets the row in. A tap on a tab goes to MapMenu.OnLevelModeButtonUp.
 */
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;

public class LevelModeButtonController : MonoBehaviour
{
    [Header("Linked Objects")]
    public MapMenu mapMenu;

    [Header("Prefab")]
    public GameObject buttonPrefab;
    public float buttonSpacing = 0.1f;

    public List<LevelModeButton> buttons = new List<LevelModeButton>();

    public LevelModeButton GetButton(string levelSetName, LevelMode levelMode)
    {
        return buttons.Find(b => b.levelSetName == levelSetName && b.levelMode == levelMode);
    }

    public LevelModeButton AddButton(string levelSetName, LevelMode levelMode, bool unlocked, bool immediate, Sprite spriteOn, Sprite spriteOff)
    {
        var button = Instantiate(buttonPrefab).GetComponent<LevelModeButton>();
        button.transform.parent = transform;
        button.transform.localScale = Vector3.one;
        button.Init(levelSetName, levelMode, unlocked, spriteOn, spriteOff);
        button.useBroadcast = true;
        button.receiverGameObject = gameObject;
        button.gameObject.SetActive(immediate);

        buttons.Add(button);
        Layout();

        return button;
    }

    public void RemoveButton(string levelSetName, LevelMode levelMode)
    {
        var button = GetButton(levelSetName, levelMode);

        if (button != null)
        {
            buttons.Remove(button);
            Destroy(button.gameObject);
            Layout();
        }
    }

    /// <summary>
    /// Selects the one tab and deselects the others. withAnimation is the row's animation switch;
    /// bounce asks for the little hop that answers a tap. A rebuild passes false and stays still.
    /// </summary>
    public void SetButtonSelected(string levelSetName, LevelMode levelMode, bool withAnimation, bool bounce)
    {
        foreach (var button in buttons)
        {
            var selected = button.levelSetName == levelSetName && button.levelMode == levelMode;

            if (selected && !button.isSelected && withAnimation && bounce && button.gameObject.activeInHierarchy)
            {
                var hop = button.transform.localPosition + new Vector3(0f, 0.15f, 0f);
                HOTween.To(button.transform, 0.1f, new TweenParms().Prop("localPosition", hop).Loops(2, LoopType.Yoyo));
            }

            button.Selected(selected);
        }
    }

    /// <summary>
    /// Lets the hidden tabs in; with animation they drop in from above, one after another.
    /// </summary>
    public void ShowButtons(bool withAnimation)
    {
        var delay = 0f;

        foreach (var button in buttons)
        {
            if (button.gameObject.activeSelf)
                continue;

            button.gameObject.SetActive(true);

            if (withAnimation)
            {
                var from = button.transform.localPosition + new Vector3(0f, 2f, 0f);
                HOTween.From(button.transform, 0.3f, new TweenParms().Prop("localPosition", from).Delay(delay).Ease(EaseType.EaseOutBack));
                delay += 0.1f;
            }
        }
    }

    public void SetButtonActive(string levelSetName, LevelMode levelMode, bool active)
    {
        var button = GetButton(levelSetName, levelMode);

        if (button != null)
            button.isActive = active;
    }

    public void UnlockButton(string levelSetName, LevelMode levelMode)
    {
        var button = GetButton(levelSetName, levelMode);

        if (button != null && !button.isUnlocked)
            button.UnlockWithAnimation(0f);
    }

    public void SetAllButtonsActive(bool active)
    {
        foreach (var button in buttons)
        {
            button.isActive = active;
        }
    }

    void Layout()
    {
        var x = -buttonSpacing;

        foreach (var button in buttons)
        {
            var width = button.size.x > 0f ? button.size.x : 1f;
            button.transform.localPosition = new Vector3(x - width * 0.5f, 0f, 0f);
            x -= width + buttonSpacing;
        }
    }

    void On_ButtonUp(Button button)
    {
        var tab = button as LevelModeButton;

        if (tab != null)
            mapMenu.OnLevelModeButtonUp(tab.levelSetName, tab.levelMode);
    }
}
