/*
 * Drives the level-complete popup: Init collects the score, star count and coin reward, then
 * OnEnterScreen runs a score count-up and a star reveal side by side. The count-up walks one
 * labelled step per score part on a running total, shows the total, then counts coins up, credits
 * them to the player's balance bit by bit and saves. Many steps are chained through HOTween
 * completion callbacks named as strings, so renaming those methods silently breaks the chain.
 * FinishAnimations snaps everything to its final state and credits any coins not yet added; the
 * buttons call it before acting.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using TMPro;

using I2.Loc;
using Ixtefen;

public class LevelCompletePopupContent : PopupContent {
    /// <summary>
    /// These three fields are tweened through the property-name strings "scoreAnimScore",
    /// "starAnimRotation" and "rewardAnimCoinCount", so their names must match those strings.
    /// </summary>
    [System.NonSerialized] public int scoreAnimScore = 0;
    [System.NonSerialized] public float starAnimRotation = 0f;
    /// <summary>
    /// Starts at -1 so the SetRewards call in Init shows "0" and credits no coins, because -1 never
    /// exceeds oldTotalCoinRewards (0).
    /// </summary>
    [System.NonSerialized] public int rewardAnimCoinCount = -1;
    [Header("Sounds")]
    public AudioClip[] soundStars;
    [Header("Linked Objects")]
    public GameObject[] stars;
    public GameObject[] starBgs;
    public ParticleSystem[] starParticles;
    public SpriteRenderer masterSpriteRenderer;
    public TextMeshPro scoreTitleLabel;
    public TextMeshPro scoreLabel;
    public TextMeshPro rewardTitleLabel;
    public TextMeshPro coinRewardLabel;
    public Transform coinRewardIcon;
    public Transform coinRewardIconClone;
    public StandardButton btnRestart;
    public StandardButton btnNext;
    
    private GameController gameController;
    private DataManager dataManager;
    private SoundManager soundManager;
    private QualityManager.QualityLevel qualityLevel;
    
    private string levelSetName;
    private int level;
    
    /// <summary>
    /// One entry per labelled score part, in display order; PlayScoreAnim walks it by index through
    /// scoreAnimStep.
    /// </summary>
    private List<ScoreAnimItem> scoreAnimSteps = new List<ScoreAnimItem>();
    private int scoreAnimStep = 0;
    private int totalScore;
    
    private int totalStarCount;
    private int playingStarAnimIndex = -1;
    
    private int totalCoinRewards;
    /// <summary>
    /// Coins already added to the player's soft-coin balance; SetRewards credits only the gap above
    /// this value, so the total credited ends up equal to the final count.
    /// </summary>
    private int oldTotalCoinRewards;
    
    private bool isStarAnimPlaying = false;
    private bool isScoreAnimPlaying = false;
    private bool isRewardAnimDidFinish = false;
    
    private Tweener rewardAnim = null;
    
    /// <summary>
    /// Title fades last 1.5 times this value and count-ups last 1.2 times scoreAnimTime, so each
    /// step takes about 0.15 s to fade, 0.6 s to count and 0.15 s to fade out.
    /// </summary>
    private const float scoreTitleAnimTime = 0.1f;
    private const float scoreAnimTime = 0.5f;
    
    public void Init(GameController controller, NewScoreKeeper scoreKeeper) {
        gameController = controller;
        soundManager = controller.soundManager;
        dataManager = DataManager.Instance;
        
        qualityLevel = QualityManager.qualitySettings.gameQuality;
        
        levelSetName = gameController.levelSetName;
        LevelMode levelMode = gameController.levelMode;
        level = gameController.level;
        
        AssetManager assetManager = (AssetManager) FindObjectOfType(typeof(AssetManager));
                                                                                
        LevelStats levelStats = gameController.levelStats;
        NewScoreKeeper.NewScore score = scoreKeeper.score;
        
        popup.SetTitleText(string.Format(LocalizationManager.GetTermTranslation("GAMEPLAY/LEVEL_X"), level));
        rewardTitleLabel.text = LocalizationManager.GetTermTranslation("LEVEL_COMPLETE/REWARDS");
        btnNext.text = LocalizationManager.GetTermTranslation("BUTTON/NEXT").ToUpper();
        btnNext.SetAttractionAnimation(true, true);

        // The slice entry is always added, even when it is 0; the other parts are added only when
        // above zero. With slice 1200 and combo 300, the label counts 0 to 1,200 under the slash
        // title, then 1,200 to 1,500 under the combo title.
        AddScoreAnimation(LocalizationManager.GetTermTranslation("LEVEL_COMPLETE/SLASH"), score.sliceScore);
        if (score.bonusCatchScore > 0) AddScoreAnimation(LocalizationManager.GetTermTranslation("LEVEL_COMPLETE/BONUS_CATCH"), score.bonusCatchScore);
        if (score.comboScore > 0) AddScoreAnimation(string.Format(LocalizationManager.GetTermTranslation("LEVEL_COMPLETE/X_COMBO"), levelStats.GetMaxComboInLevel()), score.comboScore);
        if (score.lastSliceScore > 0) AddScoreAnimation(LocalizationManager.GetTermTranslation("LEVEL_COMPLETE/LAST_SLASH"), score.lastSliceScore);
        if (score.extraMoveScore > 0) AddScoreAnimation(LocalizationManager.GetTermTranslation("LEVEL_COMPLETE/EXTRA_MOVE"), score.extraMoveScore);
        
        foreach (GameObject star in stars) {
            star.SetActive(false);
        }
        
        totalScore = score.totalScore;
        
        totalStarCount = scoreKeeper.numStars;
        totalCoinRewards = levelStats.totalLevelCoinRewards;
        
        // Total Coin Rewards
        SetRewards(rewardAnimCoinCount);
        
        // Set Animal sprite
        string masterSpriteName = (levelMode == LevelMode.Casual ? "Master Success " : "Ninja Success ") + totalStarCount;
        masterSpriteRenderer.sprite = assetManager.GetSprite(masterSpriteName);
        
        // Play music
        gameController.musicManager.Play("Level Complete");
        
        // Achievements
        AchievementManager.LevelCompleted(level, gameController);

        // Analytics
        AnalyticsManager.LevelCompleted(levelSetName, levelMode, level, totalScore);
    }
    
#region Score Animation
    private void AddScoreAnimation(string title, int score) {
        // Negative parts are dropped, so the running count-up never goes down.
        if (score < 0) return;
        scoreAnimSteps.Add(new ScoreAnimItem(title, score));
    }
    
    private void PlayScoreAnimation() {
        isScoreAnimPlaying = true;
        scoreAnimScore = 0;
        PlayScoreAnim(0);
    }
    
    private void PlayScoreAnimNextStep() {
        PlayScoreAnim(scoreAnimStep + 1);
    }
    
    /// <summary>
    /// Step 0 starts counting at once with its title fully shown; later steps fade their title in
    /// first and start counting from the fade's completion callback. Past the last step,
    /// scoreAnimStep is reset and OnScoreAnimationDidFinish runs.
    /// </summary>
    private void PlayScoreAnim(int step) {
        if (scoreAnimSteps.Count > step) {
            scoreAnimStep = step;
            scoreTitleLabel.text = scoreAnimSteps[step].title;
            if (step > 0) {
                FadeScoreTitle(0f, 1f, "ShowScoreAnimation");
            } else {
                ShowScoreAnimation();
            }
        } else {
            scoreAnimStep = 0;
            OnScoreAnimationDidFinish();
        }
    }
    
    /// <summary>
    /// The start alpha is applied right away and only alpha is tweened. When fading in, the title
    /// also shrinks from 1.3 times to its current scale, and onCompleteFunction is called by name
    /// on this GameObject once the fade ends.
    /// </summary>
    private void FadeScoreTitle(float from, float to, string onCompleteFunction) {
        Color fromColor = scoreTitleLabel.color;
        fromColor.a = from;
        scoreTitleLabel.color = fromColor;
        
        Color toColor = fromColor;
        toColor.a = to;
        
        HOTween.To(scoreTitleLabel, scoreTitleAnimTime * 1.5f, new TweenParms().Prop("color", toColor).OnComplete(gameObject, onCompleteFunction));
        if (from < to) {
            HOTween.From(scoreTitleLabel.transform, scoreTitleAnimTime * 1.5f, new TweenParms().Prop("localScale", new Vector3(1.3f, 1.3f, 1f)));
        }
    }

    private void ShowScoreAnimation() {
        // Counts from the running total to the running total plus this step's score, so the label
        // keeps the sum of all steps shown so far.
        int score = scoreAnimSteps[scoreAnimStep].score;
        int from = scoreAnimScore;
        int to = scoreAnimScore + score;
        ShowScoreAnimation(from, to);
    }
    
    private void ShowScoreAnimation(int from, int to) {
        scoreAnimScore = from;
        OnScoreAnimationUpdate();
        HOTween.To(this, scoreAnimTime * 1.2f, new TweenParms().Prop("scoreAnimScore", to).OnUpdate(OnScoreAnimationUpdate).OnComplete(gameObject, "OnScoreAnimationDidFinish"));
    }
    
    private void OnScoreAnimationUpdate() {
        // The "n0" format adds group separators and no decimals, for example 12345 becomes
        // "12,345" in an English culture.
        scoreLabel.text = scoreAnimScore.ToString("n0");
    }
    
    private void OnScoreAnimationDidFinish() {
        // Fades the current title out, then moves on to the next step, or to the total title after
        // the last step.
        FadeScoreTitle(1f, 0f, scoreAnimSteps.Count > scoreAnimStep + 1 ? "PlayScoreAnimNextStep" : "ShowScoreTotalTitle");
    }

    private void ShowScoreTotalTitle() {
        scoreTitleLabel.text = GetScoreTotalTitle();
        // The label shows totalScore from the score keeper, not the running sum of the steps.
        scoreLabel.text = totalScore.ToString("n0");
        // The reward count-up starts only after the total title has faded in.
        FadeScoreTitle(0f, 1f, "PlayRewardAnimation");
        isScoreAnimPlaying = false;
    }
    
    private string GetScoreTotalTitle() {
        return LocalizationManager.GetTermTranslation("LEVEL_COMPLETE/TOTAL");
    }
#endregion
    
#region Star Animation
    /// <summary>
    /// Runs alongside the score count-up from OnEnterScreen. When there is at least one star it
    /// starts the chained reveal at star 0, with 0.65 s between stars.
    /// </summary>
    IEnumerator PlayScoreStarAnimation() {
        isStarAnimPlaying = true;
        
        float totalScoreAnimTime = scoreAnimSteps.Count * (scoreAnimTime + scoreTitleAnimTime * 2f);
        
        float delay = totalScoreAnimTime - 1.75f;
        delay = 0f;
        
        if (delay > 0) {
            yield return StartCoroutine(Utils.WaitForSecondsIgnoreTimeScale(delay));
        }
        
        if (totalStarCount > 0) {
            StartCoroutine(ShowScoreStar(0, 0.65f));
        }
    }

    /// <summary>
    /// Reveals one star, then after the given delay, which ignores time scale, starts the next
    /// until totalStarCount stars are shown. Clearing isStarAnimPlaying makes any pending call stop
    /// at the check below.
    /// </summary>
    IEnumerator ShowScoreStar(int index, float delay) {
        if (!isStarAnimPlaying) {
            yield break;
        }
        playingStarAnimIndex = index;
        
        stars[index].SetActive(true);
        
        Transform t = stars[index].transform;
        Transform bgT = starBgs[index].transform;
        
        
        float animTime = 0;
        Vector3 startScale;
        
        // High quality uses a bigger start scale, a longer flight and a larger spin than the other
        // quality levels.
        if (qualityLevel == QualityManager.QualityLevel.High) {
            animTime = 0.3f;
            startScale = new Vector3(7f, 7f, 1f);
        } else {
            animTime = 0.2f;
            startScale = new Vector3(2.5f, 2.5f, 1f);
        }
        
        // Pos
        Vector3 pos = t.localPosition;
        // The star moves in from one unit lower in z and shrinks from the start scale to its
        // background's scale; the scale tween's completion passes the index to
        // OnScoreStarAnimDidFinish.
        pos.z -= 1;
        HOTween.From(t, animTime, new TweenParms().Prop("localPosition", pos).Ease(EaseType.EaseOutSine));
        
        // Scale
        t.localScale = startScale;
        HOTween.To(t, animTime, new TweenParms().Prop("localScale", bgT.localScale).Ease(EaseType.EaseOutSine).OnComplete(OnScoreStarAnimDidFinish, index));
        
        // Rotation
        starAnimRotation = qualityLevel == QualityManager.QualityLevel.High ? 2000f : 70f;
        // starAnimRotation is tweened from 2000 or 70 down to the background's z angle, and each
        // update writes it to the star's rotation via OnScoreStarRotationAnimUpdate.
        HOTween.To(this, animTime, new TweenParms().Prop("starAnimRotation", bgT.localRotation.eulerAngles.z).Ease(EaseType.EaseInOutSine).OnUpdate(OnScoreStarRotationAnimUpdate, t));
        t.localRotation = Quaternion.Euler(0f, 0f, UnityEngine.Random.Range(4000f, 5000f));
        HOTween.To(t, animTime, new TweenParms().Prop("localRotation", bgT.localRotation).Ease(EaseType.EaseInOutSine));
        
        // Star color
        SpriteRenderer starSR = stars[index].GetComponent<SpriteRenderer>();
        // The star fades in from fully transparent over the first half of its flight.
        HOTween.From(starSR, animTime * 0.5f, new TweenParms().Prop("color", new Color(1f, 1f, 1f, 0f)).Ease(EaseType.EaseOutSine));
        
        
        // Show next star
        if (index < totalStarCount - 1) {
            yield return StartCoroutine(Utils.WaitForSecondsIgnoreTimeScale(delay));
            StartCoroutine(ShowScoreStar(index + 1, delay));
        }
    }
    
    void OnScoreStarRotationAnimUpdate(TweenEvent data) {
        Transform t = (Transform)data.parms[0];
        t.localRotation = Quaternion.Euler(0f, 0f, starAnimRotation);
    }
    
    /// <summary>
    /// Runs when a star lands. It bursts particles (150 at High quality, otherwise 50), parents the
    /// star under its background so later background pulses move it too, shakes the popup, and
    /// plays haptics and a sound chosen by the star's index.
    /// </summary>
    void OnScoreStarAnimDidFinish(TweenEvent data) {
        int index = (int)data.parms[0];
        
        // Play particle
        starParticles[index].gameObject.SetActive(true);
        starParticles[index].Emit(qualityLevel == QualityManager.QualityLevel.High ? 150 : 50);

        // Parent
        stars[index].transform.parent = starBgs[index].transform;
        
        // Shake
        popup.Shake(0.075f, 0.35f, 0f);
        
        // Sound and haptic feedback
        if (index == 0) {
            // Haptic strength rises with the star: light for the first, medium for the second,
            // heavy for any later one.
            HapticFeedback.Impact(HapticFeedback.ImpactType.Light, false);
        } else if (index == 1) {
            HapticFeedback.Impact(HapticFeedback.ImpactType.Medium, false);
        } else {
            HapticFeedback.Impact(HapticFeedback.ImpactType.Heavy, false);
        }
        soundManager.Play(soundStars[index], volume:1f);
        
        
        // Play Idle
        playingStarAnimIndex = -1;
        // Only the last star's landing ends the star phase and starts the idle pulse.
        if (index == totalStarCount - 1) {
            isStarAnimPlaying = false;
            PlayStarIdleAnimation();
        }
    }
    
    
    // Idle Animation
    void PlayStarIdleAnimation() {
        // Each cycle lasts the same 6.2 s (for example 2 + 0.3 + 0.2 + 0.3 + 3.4), so the 0.2 s
        // stagger between the three backgrounds stays fixed on every loop.
        PlayStarIdleAnimation(0, 2f, 3.4f);
        PlayStarIdleAnimation(1, 2.2f, 3.2f);
        PlayStarIdleAnimation(2, 2.4f, 3f);
    }
    
    /// <summary>
    /// Pulses one star background to 103% of its current scale and back inside a sequence that
    /// repeats forever (loops = -1), restarting from the initial delay each time.
    /// </summary>
    void PlayStarIdleAnimation(int starIndex, float startDelay, float endDelay) {
        Transform t = starBgs[starIndex].transform;
        Vector3 baseScale = t.localScale;
        
        Tweener scaleUpTween = HOTween.To(t, 0.3f, new TweenParms().Prop("localScale", baseScale * 1.03f).Ease(EaseType.EaseInOutSine));
        Tweener scaleDownTween = HOTween.To(t, 0.3f, new TweenParms().Prop("localScale", baseScale).Ease(EaseType.EaseInOutSine));
        
        Sequence sequenceTween = new Sequence(new SequenceParms());
        sequenceTween.AppendInterval(startDelay);
        sequenceTween.Append(scaleUpTween);
        sequenceTween.AppendInterval(0.2f);
        sequenceTween.Append(scaleDownTween);
        sequenceTween.AppendInterval(endDelay);
        
        sequenceTween.loops = -1;
        sequenceTween.loopType = LoopType.Restart;
        
        sequenceTween.Play();
    }
#endregion
    
    
#region Reward Animation
    private void PlayRewardAnimation() {
        // With no coins, a 0.01 s tween still runs so the start and complete callbacks fire and
        // the save happens.
        rewardAnim = HOTween.To(this, totalCoinRewards > 0 ? 0.3f : 0.01f, new TweenParms()
            .Prop("rewardAnimCoinCount", totalCoinRewards)
            .OnStart(OnCoinRewardAnimStart)
            .OnUpdate(OnRewardAnimationUpdate)
            .OnComplete(OnCoinRewardAnimDidFinish)
        );
    }
    
    void OnCoinRewardAnimStart() {
        // Counting restarts from 0 when the tween starts; coins credited earlier stay counted in
        // oldTotalCoinRewards.
        rewardAnimCoinCount = 0;
        SetRewards(rewardAnimCoinCount);
        if (totalCoinRewards > 0) {
            // A copy of the coin icon is placed 0.15 units right of the icon, then grows to 1.75
            // times while fading out, and is hidden when the fade ends.
            coinRewardIconClone.gameObject.SetActive(true);
            Vector3 pos = coinRewardIcon.localPosition;
            pos.x += 0.15f;
            coinRewardIconClone.localPosition = pos;
            HOTween.To(coinRewardIconClone, 0.6f, new TweenParms().Prop("localScale", new Vector3(1.75f, 1.75f, 1f)));
            HOTween.To(coinRewardIconClone.GetComponent<SpriteRenderer>(), 0.61f, new TweenParms()
                .Prop("color", new Color(1f, 1f, 1f, 0f))
                .OnComplete(OnCoinRewardIconAnimDidFinish)
            );
        }
    }
    
    void OnCoinRewardIconAnimDidFinish() {
        coinRewardIconClone.gameObject.SetActive(false);
    }
    
    void OnCoinRewardAnimDidFinish() {
        isRewardAnimDidFinish = true;
        rewardAnim = null;
        dataManager.userData.Save();
    }

    private void OnRewardAnimationUpdate() {
        SetRewards(rewardAnimCoinCount);
    }
    
    private void OnRewardAnimationDidFinish() {
        isRewardAnimDidFinish = true;
        rewardAnim = null;
        
        dataManager.userData.Save();
    }

    /// <summary>
    /// Credits the rise of the count since the last call, then rewrites the label and centres label
    /// plus icon as one row. With 30 coins and updates at 12 then 30, it adds 12 coins and then 18.
    /// </summary>
    private void SetRewards(int coinCount) {
        // Add coins gradually
        if (coinCount > oldTotalCoinRewards) {
            int coinDelta = coinCount - oldTotalCoinRewards;
            dataManager.SetSoftCoin(dataManager.softCoin + coinDelta, false);
            oldTotalCoinRewards = coinCount;
        }
        
        // Negative counts, such as the -1 start value, are shown as "0".
        coinRewardLabel.text = coinCount >= 0 ? coinCount.ToString() : "0";
        
        // Reposition icon
        float margin = 0.05f;
        float labelWidth = Utils.GetTextWidth(coinRewardLabel);
        float iconWidth = coinRewardIcon.GetComponent<Renderer>().bounds.size.x;
        float totalWidth = labelWidth + margin + iconWidth;
        
        // Label
        Transform t = coinRewardLabel.transform;
        Vector3 pos = t.localPosition;
        // With label width 0.4 and icon width 0.3, totalWidth is 0.75; the label centre is -0.375
        // + 0.2 = -0.175 and the icon centre is 0.375 - 0.15 = 0.225, so the row stays centred on
        // x = 0.
        pos.x = -(totalWidth * 0.5f) + (labelWidth * 0.5f);
        t.localPosition = pos;
        
        // Icon
        t = coinRewardIcon.transform;
        pos = t.localPosition;
        pos.x = -(totalWidth * 0.5f) + totalWidth - (iconWidth * 0.5f);
        t.localPosition = pos;
    }
    #endregion
    
    
    private int GetRewardAmount(int starCount) {
        return dataManager.basicSettings.levelCompleteReward * starCount;
    }
    
    /// <summary>
    /// Skips any running phase to its end state and returns true when anything was cut short, which
    /// callers use to wait 0.5 s before acting. The reward branch runs whenever the reward phase
    /// has not finished, so pending coins are always credited and saved.
    /// </summary>
    private bool FinishAnimations() {
        bool isFinishedScore = false;
        bool isFinishedStar = false;
        bool isFinishedReward = false;
        
        // Stars
        if (isStarAnimPlaying) {
            // Every earned star is snapped under its background with no scale or rotation and full
            // colour, and the sound of a star still in flight is played.
            for (int i = 0; i < totalStarCount; i++) {
                Transform t = stars[i].transform;
                Transform bgT = starBgs[i].transform;
                SpriteRenderer r = stars[i].GetComponent<SpriteRenderer>();
                
                HOTween.Kill(t);
                HOTween.Kill(r);
                
                t.parent = bgT;
                t.localPosition = new Vector3(0f, 0f, -0.1f);
                t.localScale = Vector3.one;
                t.localRotation = Quaternion.identity;
                r.color = Color.white;
                
                t.gameObject.SetActive(true);
            }
            
            if (playingStarAnimIndex >= 0) {
                soundManager.Play(soundStars[playingStarAnimIndex]);
            }
            
            isStarAnimPlaying = false;
            isFinishedStar = true;
        }
        
        // Score Text
        if (isFinishedStar || isScoreAnimPlaying) {
            // Killing the title tweens also drops a pending "PlayRewardAnimation" callback, so the
            // reward count-up cannot start after it has been skipped here.
            HOTween.Kill(scoreTitleLabel);
            HOTween.Kill(scoreTitleLabel.transform);
            Color c = scoreTitleLabel.color;
            c.a = 1f;
            scoreTitleLabel.color = c;
            scoreTitleLabel.transform.localScale = Vector3.one;
            scoreTitleLabel.text = GetScoreTotalTitle();
            scoreLabel.text = totalScore.ToString("n0");
            
            isScoreAnimPlaying = false;
            isFinishedScore = true;
        }
        
        // Reward
        if (isFinishedScore || isFinishedStar || !isRewardAnimDidFinish) {
            isRewardAnimDidFinish = true;
            
            isFinishedReward = true;
            if (rewardAnim != null) {
                HOTween.Kill(rewardAnim);
            }
            
            // Crediting up to totalCoinRewards adds only the coins not already added by the
            // count-up.
            SetRewards(totalCoinRewards);
            OnRewardAnimationDidFinish();
        }
        

        if (isFinishedScore || isFinishedStar || isFinishedReward) {
            // Removes any tweens still running on this component's fields, for example the score
            // count or star rotation.
            HOTween.Kill(this);
            return true;
        }
        return false;
    }
    
#region ButtonEvents
    /// <summary>
    /// On the Next path the wait is 0.5 s when FinishAnimations skipped something, so the final
    /// state is seen briefly before the map opens.
    /// </summary>
    void On_ButtonUp(Button button) {
        if (button == null) return;
        
        bool isFinished = FinishAnimations();
        string buttonName = button.buttonName;
        
        if (buttonName == "Restart") {
            RestartGameButtonPressed(isFinished);
        } else if (buttonName == "Next") {
            StartCoroutine(GotoTheNextLevel(isFinished ? 0.5f : 0f));
            LogEvent("Next");
        }
    }
    
    /// <summary>
    /// Restart is allowed only when the player has enough energy to start this level; otherwise the
    /// out-of-energy popup opens and the level-complete popup stays.
    /// </summary>
    void RestartGameButtonPressed(bool waitForAnimation) {
        if (dataManager.HasEnoughEnergyForStartLevel(levelSetName, level)) {
            StartCoroutine(RestartGame(waitForAnimation ? 0.5f : 0f));
            LogEvent("Restart");
        } else {
            ShowOutOfEnergyPopup();
        }
    }
    
    IEnumerator RestartGame(float delay = 0f) {
        yield return StartCoroutine(Utils.WaitForSecondsIgnoreTimeScale(delay));
        
        gameController.ResetLevel();
        // The popup close triggers "ReStartStage" on the game controller by name, after ResetLevel
        // has run.
        popup.SetCloseCallBack(gameController.gameObject, "ReStartStage");
        popup.Close();
    }
    
    
    IEnumerator GotoTheNextLevel(float delay = 0f) {
        yield return StartCoroutine(Utils.WaitForSecondsIgnoreTimeScale(delay));
        
        // The next level is capped at the set's level count, so on the last level (for example 50
        // of 50) Next returns to the map at level 50.
        int nextLevel = Mathf.Min(level + 1, dataManager.GetTotalLevelCount(gameController.levelSetName));
        gameController.GoBackToMap(nextLevel);
    }
#endregion
    
    private void ShowOutOfEnergyPopup() {
        Popup popup = PopupManager.CreateOutOfEnergyPopup(dataManager.EnergyCountForStartLevel(levelSetName, level), "LevelReStart");
        popup.Show();
    }
    
    private void LogEvent(string eventName) {
        AnalyticsManager.LogEvent("UI:LevelComplete:" + eventName);
    }

    #region PopupContentEvents
    public override void OnButtonStatusChanged(bool enabled) {
        btnRestart.isActive = enabled;
        btnNext.isActive = enabled;
    }
    
    public override void OnCloseButtonPressed() {
        FinishAnimations();
        gameController.GoBackToMap();
        LogEvent("Close");
    }
    
    /// <summary>
    /// The score count-up and the star reveal start together here, not in Init.
    /// </summary>
    public override void OnEnterScreen () {
        base.OnEnterScreen();
        PlayScoreAnimation();
        StartCoroutine(PlayScoreStarAnimation());
    }

    /// <summary>
    /// Stops this component's tweens; star tweens are killed only if the reveal has not finished.
    /// </summary>
    public override void OnWillExitScreen() {
        base.OnWillExitScreen();
        HOTween.Kill(this);
        
        if (isStarAnimPlaying) {
            foreach (GameObject star in stars) {
                HOTween.Kill(star.transform);
                HOTween.Kill(star.GetComponent<Renderer>());
            }
            
            isStarAnimPlaying = false;
        }
    }
    #endregion
}
