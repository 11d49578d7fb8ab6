/*
 * A tab of the map's level set and mode row. Its icon shows the "on" sprite while the set is
 * unlocked and the "off" sprite while it is locked; an event tab also counts down to the event's
 * end. LevelModeButtonController makes, places and selects the tabs.
 */
using System.Collections;
using UnityEngine;
using Holoville.HOTween;
using Ixtefen;
using I2.Loc;

public class LevelModeButton : TabButton
{
    [Header("Level Mode")]
    public SpriteRenderer iconRenderer;
    [Tooltip("Optional: the time left of an event")]
    public TMPro.TextMeshPro timerLabel;

    private string _levelSetName;
    private LevelMode _levelMode;
    private bool _isUnlocked;
    private Sprite spriteOn, spriteOff;
    /// <summary>
    /// The event's end in Unix seconds; 0 or less starts no countdown.
    /// </summary>
    private long endTime;

    public string levelSetName { get { return _levelSetName; } }
    public LevelMode levelMode { get { return _levelMode; } }
    public bool isUnlocked { get { return _isUnlocked; } }

    public void Init(string levelSetName, LevelMode levelMode, bool unlocked, Sprite on, Sprite off)
    {
        _levelSetName = levelSetName;
        _levelMode = levelMode;
        spriteOn = on;
        spriteOff = off;
        // The object name, e.g. "Tab Main Ninja".
        name = "Tab " + levelSetName + " " + levelMode;
        Unlocked(unlocked);
    }

    public void Unlocked(bool unlocked)
    {
        _isUnlocked = unlocked;
        iconRenderer.sprite = unlocked ? spriteOn : spriteOff;
    }

    public void UnlockWithAnimation(float delay)
    {
        StartCoroutine(_UnlockWithAnimation(delay));
    }

    IEnumerator _UnlockWithAnimation(float delay)
    {
        // WaitForSeconds uses scaled time, so a time scale of 0 holds the unlock back.
        yield return new WaitForSeconds(delay);

        Unlocked(true);

        var sq = new Sequence();
        // Grows to 1.25 times oScale and back, 0.3 seconds in all.
        sq.Append(HOTween.To(transform, 0.15f, new TweenParms().Prop("localScale", oScale * 1.25f)));
        sq.Append(HOTween.To(transform, 0.15f, new TweenParms().Prop("localScale", oScale)));
        sq.Play();

        var assetManager = AssetManager.Instance;
        // Without an AssetManager or the asset, the unlock shows only the scale bounce.
        var unlockAnim = assetManager != null ? assetManager.GetGameObject("Level Mode Unlock Anim") : null;

        if (unlockAnim != null)
        {
            var anim = Instantiate(unlockAnim);
            anim.transform.position = transform.position;
        }
    }

    public void SetEndTime(long endTime)
    {
        this.endTime = endTime;

        if (timerLabel != null && endTime > 0)
        {
            // Cancelled first so repeated calls run a single countdown; the first update runs at
            // once, then one follows each second.
            CancelInvoke("UpdateTimer");
            InvokeRepeating("UpdateTimer", 0f, 1f);
        }
    }

    void UpdateTimer()
    {
        int days, hours, minutes;
        // Past the end the span clamps to zero. Example: 2 days 5 hours left shows only the day
        // text, and 59 minutes left shows minutes.
        Utils.GetTimeWithDay(endTime - Utils.GetGMTInSeconds(), out days, out hours, out minutes);

        if (days > 0)
            timerLabel.text = string.Format(LocalizationManager.GetTermTranslation("GENERAL/X_DAYS"), days);
        else if (hours > 0)
            timerLabel.text = string.Format(LocalizationManager.GetTermTranslation("GENERAL/X_HOURS"), hours);
        else
            timerLabel.text = string.Format(LocalizationManager.GetTermTranslation("GENERAL/X_MINUTES"), minutes);
    }
}
