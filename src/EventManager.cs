/*
 * Static publish/subscribe hub in which each public static event is paired with a static raiser
 * method of nearly the same name. A raiser calls every subscribed handler synchronously, in the
 * order the handlers were added, and passes its arguments through unchanged. Because the events
 * are static, callers need no component instance, and a subscriber keeps being called until it
 * removes its handler, as MusicManager does in OnDisable and OnDestroy. Raising an event with no
 * subscribers does nothing. An exception thrown by a handler propagates back to whoever called the
 * raiser, and the handlers after it are not called.
 */
using UnityEngine;

/// <summary>
/// Derives from MonoBehaviour but declares only static members, so code everywhere calls
/// EventManager.X directly and no scene object is needed for the events to work.
/// </summary>
public class EventManager : MonoBehaviour
{
	////////////////////////////////////////
	///////////////// Game /////////////////
	////////////////////////////////////////

	public delegate void SimpleAction();
	/// <summary>
	/// SimpleAction carries no arguments, so handlers of these events must read whatever state they
	/// need from elsewhere at the moment they are called.
	/// </summary>
	public static event SimpleAction OnGameReady;
	public static event SimpleAction OnGameReset;
	public static event SimpleAction OnGameLateReset;

	/// <summary>
	/// The null check makes raising with no subscribers a no-op, because invoking a null event
	/// field throws NullReferenceException. Every raiser below follows this same check-then-invoke
	/// pattern.
	/// </summary>
	public static void GameReady()
	{
		if (OnGameReady != null)
			OnGameReady();
	}

	/// <summary>
	/// Nothing here ties GameLateReset to GameReset: callers decide whether and when each one is
	/// raised, so a handler on OnGameLateReset cannot assume OnGameReset handlers have already run.
	/// </summary>
	public static void GameLateReset()
	{
		if (OnGameLateReset != null)
			OnGameLateReset();
	}

	public static void GameReset()
	{
		if (OnGameReset != null)
			OnGameReset();
	}

	////////////////////////////////////////
	//////////////// Level /////////////////
	////////////////////////////////////////

	public delegate void LevelAction(string levelSetName, LevelMode levelMode, int level);
	/// <summary>
	/// All five level events share LevelAction's (levelSetName, levelMode, level) parameter order,
	/// so one handler method with that signature can be added to several of them. It can then tell
	/// them apart only by which event it was added to.
	/// </summary>
	public static event LevelAction OnLevelWillStart;
	public static event LevelAction OnLevelStart;
	public static event LevelAction OnLevelFailed;
	public static event LevelAction OnLevelCompleted;
	public static event LevelAction OnLevelRestarted;
	/// <summary>
	/// LevelQuitAction is the LevelAction signature plus a free-form reason string, which reaches
	/// handlers exactly as the caller passed it, null included.
	/// </summary>
	public delegate void LevelQuitAction(string levelSetName, LevelMode levelMode, int level, string reason);
	public static event LevelQuitAction OnLevelQuit;
	/// <summary>
	/// StageAction puts the stage number after the level number, so a handler for stage events
	/// receives the same first three values as a level handler.
	/// </summary>
	public delegate void StageAction(string levelSetName, LevelMode levelMode, int level, int stage);
	public static event StageAction OnStageReady;
	public static event StageAction OnStageStart;
	public static event StageAction OnStageFailed;
	public static event StageAction OnStageCompleted;
	/// <summary>
	/// Same parameter list as LevelAction but a distinct delegate type, so a variable typed
	/// LevelAction cannot be added to OnNewLevelUnlocked. A method group with the matching
	/// signature can be added to either.
	/// </summary>
	public delegate void NewLevelUnlockAction(string levelSetName, LevelMode levelMode, int level);
	public static event NewLevelUnlockAction OnNewLevelUnlocked;

	/// <summary>
	/// The raisers do no validation: a null set name or a negative level number reaches every
	/// handler unchanged.
	/// </summary>
	public static void LevelWillStart(string levelSetName, LevelMode levelMode, int level)
	{
		if (OnLevelWillStart != null)
			OnLevelWillStart(levelSetName, levelMode, level);
	}

	public static void LevelStart(string levelSetName, LevelMode levelMode, int level)
	{
		if (OnLevelStart != null)
			OnLevelStart(levelSetName, levelMode, level);
	}

	public static void LevelFailed(string levelSetName, LevelMode levelMode, int level)
	{
		if (OnLevelFailed != null)
			OnLevelFailed(levelSetName, levelMode, level);
	}

	public static void LevelComplete(string levelSetName, LevelMode levelMode, int level)
	{
		if (OnLevelCompleted != null)
			OnLevelCompleted(levelSetName, levelMode, level);
	}

	public static void LevelRestarted(string levelSetName, LevelMode levelMode, int level)
	{
		if (OnLevelRestarted != null)
			OnLevelRestarted(levelSetName, levelMode, level);
	}

	/// <summary>
	/// The reason is forwarded as the fourth argument with no processing, so handlers see the
	/// caller's exact string.
	/// </summary>
	public static void LevelQuit(string levelSetName, LevelMode levelMode, int level, string reason)
	{
		if (OnLevelQuit != null)
			OnLevelQuit(levelSetName, levelMode, level, reason);
	}

	/// <summary>
	/// Stage raisers forward all four values unchanged; nothing here checks that StageStart follows
	/// StageReady or that a stage ends only once.
	/// </summary>
	public static void StageReady(string levelSetName, LevelMode levelMode, int level, int stage)
	{
		if (OnStageReady != null)
			OnStageReady(levelSetName, levelMode, level, stage);
	}

	public static void StageStart(string levelSetName, LevelMode levelMode, int level, int stage)
	{
		if (OnStageStart != null)
			OnStageStart(levelSetName, levelMode, level, stage);
	}

	public static void StageFailed(string levelSetName, LevelMode levelMode, int level, int stage)
	{
		if (OnStageFailed != null)
			OnStageFailed(levelSetName, levelMode, level, stage);
	}

	public static void StageCompleted(string levelSetName, LevelMode levelMode, int level, int stage)
	{
		if (OnStageCompleted != null)
			OnStageCompleted(levelSetName, levelMode, level, stage);
	}

	////////////////////////////////////////
	//////////////// Gameplay //////////////
	////////////////////////////////////////

	public static event SimpleAction OnPlayerCollided;
	/// <summary>
	/// Nothing here records whether the game is already paused, so two GamePaused calls in a row
	/// notify the handlers twice.
	/// </summary>
	public static event SimpleAction OnGamePause;
	public static event SimpleAction OnGameResume;
	/// <summary>
	/// These count-changed events carry no count, so a handler must query the current count itself
	/// when it is called.
	/// </summary>
	public static event SimpleAction OnExplodableStarCountChanged;
	public static event SimpleAction OnSliceableIronObjectCountChanged;
	public static event SimpleAction OnRemoveableIronObjectCountChanged;

	/// <summary>
	/// The slice percentage is forwarded as given; this hub enforces no range on it.
	/// </summary>
	public delegate void ShapeSliceAction(float slicePercentage);
	public static event ShapeSliceAction OnShapeSliced;

	public delegate void BonusAction(Bonus bonus);
	public static event BonusAction OnBonusThrowed;
	public static event BonusAction OnBonusUsed;

	public delegate void BoosterAction(BoosterType boosterType);
	public static event BoosterAction OnBoosterUsed;

	/// <summary>
	/// Unlike the count events above, ShieldAction delivers the count itself, as the caller
	/// computed it.
	/// </summary>
	public delegate void ShieldAction(int count);
	public static event ShieldAction OnShieldCountChanged;

	/// <summary>
	/// The wind direction value is passed straight through to every handler.
	/// </summary>
	public delegate void DragonBreathBoosterAction(miraTo.Direction windDirection);
	public static event DragonBreathBoosterAction OnDragonBreathPowerUpUsed;

	/// <summary>
	/// Start and end are separate events; nothing here checks that every start is followed by an
	/// end, so handlers must cope with unmatched calls.
	/// </summary>
	public static event SimpleAction OnBossSmokeStart;
	public static event SimpleAction OnBossSmokeEnd;
	public static event SimpleAction OnPowerComboStart;
	public static event SimpleAction OnPowerComboEnd;

	/// <summary>
	/// One event reports both directions of the change: handlers receive the object and branch on
	/// the bool for visible or hidden, and for fire status on or off.
	/// </summary>
	public delegate void ObjectVisibleAction(MoveableObject moveableObject, bool visible);
	public static event ObjectVisibleAction OnObjectActionVisibilityChanged;
	public delegate void ObjectFireStatusAction(MoveableObject moveableObject, bool fireStatus);
	public static event ObjectFireStatusAction OnObjectActionFireStatusChanged;

	public static void PlayerCollided()
	{
		if (OnPlayerCollided != null)
			OnPlayerCollided();
	}

	/// <summary>
	/// Raises the event declared with the level events above, with the same (levelSetName,
	/// levelMode, level) order.
	/// </summary>
	public static void NewLevelUnlocked(string levelSetName, LevelMode levelMode, int level)
    {
		if (OnNewLevelUnlocked != null)
			OnNewLevelUnlocked(levelSetName, levelMode, level);
	}

	public static void GamePaused()
	{
		if (OnGamePause != null)
			OnGamePause();
	}

	public static void GameResumed()
	{
		if (OnGameResume != null)
			OnGameResume();
	}

	public static void ExplodableStarCountChanged()
	{
		if (OnExplodableStarCountChanged != null)
			OnExplodableStarCountChanged();
	}

	public static void SliceableIronObjectCountChanged()
	{
		if (OnSliceableIronObjectCountChanged != null)
			OnSliceableIronObjectCountChanged();
	}

	public static void RemoveableIronObjectCountChanged()
	{
		if (OnRemoveableIronObjectCountChanged != null)
			OnRemoveableIronObjectCountChanged();
	}

	/// <summary>
	/// Forwards the float exactly as the caller passed it.
	/// </summary>
	public static void ShapeSliced(float slicePercentage)
	{
		if (OnShapeSliced != null)
			OnShapeSliced(slicePercentage);
	}

	public static void BonusThrowed(Bonus bonus)
	{
		if (OnBonusThrowed != null)
			OnBonusThrowed(bonus);
	}

	public static void BonusUsed(Bonus bonus)
	{
		if (OnBonusUsed != null)
			OnBonusUsed(bonus);
	}

	/// <summary>
	/// The booster type is forwarded unchanged to every handler.
	/// </summary>
	public static void BoosterUsed(BoosterType boosterType)
	{
		if (OnBoosterUsed != null)
			OnBoosterUsed(boosterType);
	}

	/// <summary>
	/// Handlers receive whatever count the caller passes; no previous value is kept here to compare
	/// against.
	/// </summary>
	public static void ShieldCountChanged(int count)
	{
		if (OnShieldCountChanged != null)
			OnShieldCountChanged(count);
	}

	public static void DragonBreathPowerUpUsed(miraTo.Direction windDirection)
	{
		if (OnDragonBreathPowerUpUsed != null)
			OnDragonBreathPowerUpUsed(windDirection);
	}

	public static void BossSmokeStart()
	{
		if (OnBossSmokeStart != null)
			OnBossSmokeStart();
	}

	public static void BossSmokeEnd()
	{
		if (OnBossSmokeEnd != null)
			OnBossSmokeEnd();
	}

	public static void PowerComboStart()
	{
		if (OnPowerComboStart != null)
			OnPowerComboStart();
	}

	public static void PowerComboEnd()
	{
		if (OnPowerComboEnd != null)
			OnPowerComboEnd();
	}

	/// <summary>
	/// The same MoveableObject reference and flag reach every handler in turn.
	/// </summary>
	public static void ObjectActionVisibilityChanged(MoveableObject moveableObject, bool visible)
	{
		if (OnObjectActionVisibilityChanged != null)
			OnObjectActionVisibilityChanged(moveableObject, visible);
	}

	public static void ObjectActionFireStatusChanged(MoveableObject moveableObject, bool fireStatus)
	{
		if (OnObjectActionFireStatusChanged != null)
			OnObjectActionFireStatusChanged(moveableObject, fireStatus);
	}

	////////////////////////////////////////
	///////////////// Coin /////////////////
	////////////////////////////////////////

	public static event SimpleAction OnHardCoinCountChanged;
	/// <summary>
	/// Like the other count events, the coin events carry no amount, so listeners must read the
	/// current balance themselves.
	/// </summary>
	public static event SimpleAction OnSoftCoinCountChanged;

	public static void HardCoinCountChanged()
	{
		if (OnHardCoinCountChanged != null)
			OnHardCoinCountChanged();
	}

	public static void SoftCoinCountChanged()
	{
		if (OnSoftCoinCountChanged != null)
			OnSoftCoinCountChanged();
	}

	////////////////////////////////////////
	///////////////// Item /////////////////
	////////////////////////////////////////

	public delegate void InGameItemAction(InGameItem item);
	/// <summary>
	/// Every handler receives the same InGameItem reference that the caller passed in.
	/// </summary>
	public static event InGameItemAction OnInGameItemChanged;

	public static void InGameItemChanged(InGameItem item)
	{
		if (OnInGameItemChanged != null)
			OnInGameItemChanged(item);
	}

	////////////////////////////////////////
	//////////////// VGoods ////////////////
	////////////////////////////////////////

	public delegate void VGoodsChangeAction(string[] vGoods);
	public static event VGoodsChangeAction OnVGoodsChanged;

	/// <summary>
	/// Every handler receives the same array instance, so a handler that writes into it changes
	/// what the later handlers and the caller see.
	/// </summary>
	public static void VGoodsChanged(string[] vGoods)
	{
		if (OnVGoodsChanged != null)
			OnVGoodsChanged(vGoods);
	}

	////////////////////////////////////////
	/////////////// UI/ Popup //////////////
	////////////////////////////////////////

	public delegate void PopupAction(Popup popup);
	/// <summary>
	/// Per-popup events carry the Popup; the layer events below carry nothing and are raised
	/// separately, so the two kinds are not tied to each other here.
	/// </summary>
	public static event PopupAction OnPopupVisible;
	public static event PopupAction OnPopupInvisible;
	public static event SimpleAction OnPopupLayerVisible;
	public static event SimpleAction OnPopupLayerInvisible;

	public static void PopupVisible(Popup popup)
	{
		if (OnPopupVisible != null)
			OnPopupVisible(popup);
	}

	public static void PopupInvisible(Popup popup)
	{
		if (OnPopupInvisible != null)
			OnPopupInvisible(popup);
	}

	public static void PopupLayerVisible()
	{
		if (OnPopupLayerVisible != null)
			OnPopupLayerVisible();
	}

	public static void PopupLayerInvisible()
	{
		if (OnPopupLayerInvisible != null)
			OnPopupLayerInvisible();
	}


	/// <summary>
	/// FadeToBlackAction takes an amount plus timing, while FadeToWhiteAction below takes timing
	/// only.
	/// </summary>
	public delegate void FadeToBlackAction(float amount, float time, float delay);
	public static event FadeToBlackAction OnFadeToBlack;

	public delegate void FadeToWhiteAction(float time, float delay);
	public static event FadeToWhiteAction OnFadeToWhite;

	/// <summary>
	/// The default delay is filled in at the call site, so handlers always receive three values:
	/// FadeToBlack(0.5f, 1f) reaches them as (0.5, 1, 0).
	/// </summary>
	public static void FadeToBlack(float amount, float time, float delay = 0)
	{
		if (OnFadeToBlack != null)
			OnFadeToBlack(amount, time, delay);
	}

	/// <summary>
	/// As with FadeToBlack, FadeToWhite(2f) reaches handlers as (2, 0).
	/// </summary>
	public static void FadeToWhite(float time, float delay = 0)
	{
		if (OnFadeToWhite != null)
			OnFadeToWhite(time, delay);
	}

	////////////////////////////////////////
	//////////// Music / Sound  ////////////
	////////////////////////////////////////

	public delegate void AudioAction(bool enabled);
	/// <summary>
	/// Both audio events pass the new on/off state as a bool; MusicManager adds a handler only to
	/// the music one.
	/// </summary>
	public static event AudioAction OnMusicStatusChanged;
	public static event AudioAction OnSoundStatusChanged;

	/// <summary>
	/// MusicManager's handler starts or stops its current track according to this flag, so raising
	/// it while a track name is recorded changes playback at once.
	/// </summary>
	public static void MusicStatusChanged(bool enabled)
	{
		if (OnMusicStatusChanged != null)
			OnMusicStatusChanged(enabled);
	}

	public static void SoundStatusChanged(bool enabled)
	{
		if (OnSoundStatusChanged != null)
			OnSoundStatusChanged(enabled);
	}

	////////////////////////////////////////
	//////////////// Tutorial //////////////
	////////////////////////////////////////

	public delegate void TutorialEventAction(string tutorialName);
	/// <summary>
	/// Tutorial start and complete identify the tutorial only by its name string; the per-step
	/// events below pass the TutorialAction object instead.
	/// </summary>
	public static event TutorialEventAction OnTutorialStart;
	public static event TutorialEventAction OnTutorialComplete;

	public delegate void TutorialActionAction(TutorialAction action);
	public static event TutorialActionAction OnTutorialActionReady;
	public static event TutorialActionAction OnTutorialActionStart;
	public static event TutorialActionAction OnTutorialActionEnd;

	/// <summary>
	/// The name is forwarded unchanged, so handlers compare it against their own names to decide
	/// whether the call concerns them.
	/// </summary>
	public static void TutorialStart(string tutorialName)
	{
		if (OnTutorialStart != null)
			OnTutorialStart(tutorialName);
	}

	public static void TutorialComplete(string tutorialName)
	{
		if (OnTutorialComplete != null)
			OnTutorialComplete(tutorialName);
	}

	public static void TutorialActionReady(TutorialAction action)
	{
		if (OnTutorialActionReady != null)
			OnTutorialActionReady(action);
	}

	public static void TutorialActionStart(TutorialAction action)
	{
		if (OnTutorialActionStart != null)
			OnTutorialActionStart(action);
	}

	public static void TutorialActionEnd(TutorialAction action)
	{
		if (OnTutorialActionEnd != null)
			OnTutorialActionEnd(action);
	}

	////////////////////////////////////////
	///////////////// Map //////////////////
	////////////////////////////////////////

	public delegate void EnergyReceivedAction(int count);
	/// <summary>
	/// The count is forwarded as given; this hub neither adds it to anything nor limits it.
	/// </summary>
	public static event EnergyReceivedAction OnEnergyReceivedFromFriend;

	public static void EnergyReceivedFromFriend(int count)
	{
		if (OnEnergyReceivedFromFriend != null)
			OnEnergyReceivedFromFriend(count);
	}

	////////////////////////////////////////
	/////////////// Roadblock //////////////
	////////////////////////////////////////

	public delegate void RoadblockAction(LevelMode levelMode, string roadblockId);
	/// <summary>
	/// Roadblock events pass the mode first and the roadblock id second, the reverse of the
	/// string-first order used by the level events.
	/// </summary>
	public static event RoadblockAction OnRoadblockUnlocked;
	public static event RoadblockAction OnRoadblockFriendPassReceived;

	public static void RoadblockUnlocked(LevelMode levelMode, string roadblockId)
	{
		if (OnRoadblockUnlocked != null)
			OnRoadblockUnlocked(levelMode, roadblockId);
	}

	public static void RoadblockFriendPassReceived(LevelMode levelMode, string roadblockId)
	{
		if (OnRoadblockFriendPassReceived != null)
			OnRoadblockFriendPassReceived(levelMode, roadblockId);
	}

	////////////////////////////////////////
	//////////////// User //////////////////
	////////////////////////////////////////

	public delegate void UserChangeAction(string playerId, UserData userData);
	/// <summary>
	/// Handlers receive the player id and the UserData together, in that order.
	/// </summary>
	public static event UserChangeAction OnUserChanged;

	public delegate void UserDataAction(UserData userData);
	public static event UserDataAction OnUserDataChanged;

	public static event SimpleAction OnUserDataSaved;
	public static event SimpleAction OnUserDataSaveFailed;

	/// <summary>
	/// Per-set status change carrying the set name and mode; AnyOfUserLevelStatusChanged below is a
	/// separate argument-free event that callers raise on their own.
	/// </summary>
	public delegate void LevelDataAction(string levelSetName, LevelMode levelMode, UserData userData);
	public static event LevelDataAction OnUserLevelStatusChanged;

	public static event SimpleAction OnAnyOfUserLevelStatusChanged;
	public static event SimpleAction OnUserRewardsChanged;
	public static event SimpleAction OnUserSegmentChanged;

	public static event SimpleAction OnFriendListForFriendRewardUpdated;

	/// <summary>
	/// A status change passes the timer and a bool; reaching the end of a timer is a separate event
	/// that passes only the timer.
	/// </summary>
	public delegate void TimerStatusAction(Timer timer, bool status);
	public static event TimerStatusAction OnTimerStatusChanged;
	public delegate void TimerIsUpAction(Timer timer);
	public static event TimerIsUpAction OnTimerIsUp;

	public static void UserChanged(string playerId, UserData userData)
	{
		if (OnUserChanged != null)
			OnUserChanged(playerId, userData);
	}

	public static void UserDataChanged(UserData userData)
	{
		if (OnUserDataChanged != null)
			OnUserDataChanged(userData);
	}

	public static void UserDataSaved()
	{
		if (OnUserDataSaved != null)
			OnUserDataSaved();
	}

	public static void UserDataSaveFailed()
	{
		if (OnUserDataSaveFailed != null)
			OnUserDataSaveFailed();
	}

	/// <summary>
	/// Forwards the set name, mode and UserData unchanged.
	/// </summary>
	public static void UserLevelStatusChanged(string levelSetName, LevelMode levelMode, UserData userData)
	{
		if (OnUserLevelStatusChanged != null)
			OnUserLevelStatusChanged(levelSetName, levelMode, userData);
	}

	public static void AnyOfUserLevelStatusChanged()
	{
		if (OnAnyOfUserLevelStatusChanged != null)
			OnAnyOfUserLevelStatusChanged();
	}

	public static void UserRewardsChanged()
	{
		if (OnUserRewardsChanged != null)
			OnUserRewardsChanged();
	}

	public static void UserSegmentChanged()
	{
		if (OnUserSegmentChanged != null)
			OnUserSegmentChanged();
	}

	public static void FriendListForFriendRewardUpdated()
	{
		if (OnFriendListForFriendRewardUpdated != null)
			OnFriendListForFriendRewardUpdated();
	}

	/// <summary>
	/// The same Timer reference and status flag go to every handler.
	/// </summary>
	public static void TimerStatusChanged(Timer timer, bool status)
	{
		if (OnTimerStatusChanged != null)
			OnTimerStatusChanged(timer, status);
	}

	public static void TimerIsUp(Timer timer)
	{
		if (OnTimerIsUp != null)
			OnTimerIsUp(timer);
	}

	////////////////////////////////////////
	////////////////// App /////////////////
	////////////////////////////////////////

	public delegate void AppVersionAction();
	/// <summary>
	/// Both version events take no arguments, so handlers cannot learn from the call which version
	/// triggered it.
	/// </summary>
	public static event AppVersionAction OnAppUpdateRequired;
	public static event AppVersionAction OnAppUpdateRecommended;

	public static void AppUpdateRequired()
	{
		if (OnAppUpdateRequired != null)
			OnAppUpdateRequired();
	}

	public static void AppUpdateRecommended()
	{
		if (OnAppUpdateRecommended != null)
			OnAppUpdateRecommended();
	}

	////////////////////////////////////////
	//////////////// GameData //////////////
	////////////////////////////////////////

	public delegate void GameDataAction();
	/// <summary>
	/// The Ready and Changed events are independent: raising NewLevelDataReady does not raise
	/// LevelDataChanged, so callers must raise each one they need.
	/// </summary>
	public static event GameDataAction OnNewLevelDataReady;
	public static event GameDataAction OnNewGameSettingsReady;
	public static event GameDataAction OnNewDailyChallengeDataReady;
	public static event GameDataAction OnLevelDataChanged;
	public static event GameDataAction OnGameSettingsChanged;
	public static event GameDataAction OnDailyChallengeDataChanged;

	/// <summary>
	/// Carries the difficulty data object itself, unlike the argument-free game data events above.
	/// </summary>
	public delegate void UserLevelDifficultyDataAction(UserLevelDifficultyData userLevelDifficultyData);
	public static event UserLevelDifficultyDataAction OnUserLevelDifficultyChanged;

	public static void NewLevelDataReady()
	{
		if (OnNewLevelDataReady != null)
			OnNewLevelDataReady();
	}

	public static void NewGameSettingsReady()
	{
		if (OnNewGameSettingsReady != null)
			OnNewGameSettingsReady();
	}

    public static void NewDailyChallengeDataReady()
    {
        if (OnNewDailyChallengeDataReady != null)
            OnNewDailyChallengeDataReady();
    }

	public static void LevelDataChanged()
	{
		if (OnLevelDataChanged != null)
			OnLevelDataChanged();
	}

    public static void GameSettingsChanged()
    {
        if (OnGameSettingsChanged != null)
            OnGameSettingsChanged();
    }

    public static void DailyChallengeDataChanged()
    {
        if (OnDailyChallengeDataChanged != null)
            OnDailyChallengeDataChanged();
    }

    /// <summary>
    /// The difficulty data reference is forwarded unchanged to every handler.
    /// </summary>
    public static void UserLevelDifficultyChanged(UserLevelDifficultyData userLevelDifficultyData)
	{
		if (OnUserLevelDifficultyChanged != null)
			OnUserLevelDifficultyChanged(userLevelDifficultyData);
	}

	////////////////////////////////////////
	///////////// QualitySettings //////////
	////////////////////////////////////////

	public delegate void QualitySettingsAction(QualityManager.QualityLevelSettings settings);
	/// <summary>
	/// The settings value is of the QualityLevelSettings type nested in QualityManager, passed
	/// through as given.
	/// </summary>
	public static event QualitySettingsAction OnQualitySettingsChanged;

	public static void QualitySettingsChanged(QualityManager.QualityLevelSettings settings)
	{
		if (OnQualitySettingsChanged != null)
			OnQualitySettingsChanged(settings);
	}

	////////////////////////////////////////
	//////////////// MISC //////////////
	////////////////////////////////////////

	public delegate void AndroidButtonAction();
	/// <summary>
	/// Declared here, with its raiser placed at the end of the class.
	/// </summary>
	public static event AndroidButtonAction OnPhysicalBackButtonPressed;

	public delegate void SceneAction(string sceneName);
	/// <summary>
	/// The scene name is forwarded as a plain string with no check that such a scene exists.
	/// </summary>
	public static event SceneAction OnSceneChanged;

	public static event SimpleAction OnLanguageChanged;

	public static void SceneChanged(string sceneName)
	{
		if (OnSceneChanged != null)
			OnSceneChanged(sceneName);
	}

	public static void LanguageChanged()
	{
		if (OnLanguageChanged != null)
			OnLanguageChanged();
	}


	////////////////////////////////////////
	//////////// Specil Events  ////////////
	////////////////////////////////////////
	public static event SimpleAction OnSpecialEventsUserDataUpdated;
	/// <summary>
	/// Most special-event notifications carry no data; only the asset event below names which event
	/// changed.
	/// </summary>
	public static event SimpleAction OnSpecialEventsChanged;
	public delegate void SpecialEventAssetAction(string eventName);
	public static event SpecialEventAssetAction OnSpecialEventAssetChanged;
	public static event SimpleAction OnSpecialOffersChanged;
	// The same news under the name the offer manager uses: the server's offer data changed.
	public static event SimpleAction OnOfferDataChanged { add { OnSpecialOffersChanged += value; } remove { OnSpecialOffersChanged -= value; } }
	public static event SimpleAction OnNewsDataUpdated;
	public static event SimpleAction OnOfferManagerReady;
	public static event SimpleAction OnStarterPackStatusChanged;
	public delegate void StarterPackAction(int starterPackId);
	public static event StarterPackAction OnStarterPackExpired;

	public static void OfferDataChanged()
	{
		SpecialOffersChanged();
	}

	public static void OfferManagerReady()
	{
		if (OnOfferManagerReady != null)
			OnOfferManagerReady();
	}

	public static void StarterPackStatusChanged()
	{
		if (OnStarterPackStatusChanged != null)
			OnStarterPackStatusChanged();
	}

	public static void StarterPackExpired(int starterPackId)
	{
		if (OnStarterPackExpired != null)
			OnStarterPackExpired(starterPackId);
	}

	public static void SpecialEventsUserDataUpdated()
	{
		if (OnSpecialEventsUserDataUpdated != null)
			OnSpecialEventsUserDataUpdated();
	}

	public static void SpecialEventsChanged()
	{
		if (OnSpecialEventsChanged != null)
			OnSpecialEventsChanged();
	}

	/// <summary>
	/// The event name is forwarded unchanged, so handlers filter by it.
	/// </summary>
	public static void SpecialEventAssetChanged(string eventName)
	{
		if (OnSpecialEventAssetChanged != null)
			OnSpecialEventAssetChanged(eventName);
	}

	public static void SpecialOffersChanged()
	{
		if (OnSpecialOffersChanged != null)
			OnSpecialOffersChanged();
	}

	public static void NewsDataUpdated()
	{
		if (OnNewsDataUpdated != null)
			OnNewsDataUpdated();
	}

	////////////////////////////////////////
	////////// Daily Challenge  ////////////
	////////////////////////////////////////

	public delegate void DailyChallengeAction(int id, LevelMode levelMode);
	/// <summary>
	/// The completion event passes the challenge id first and the mode second.
	/// </summary>
	public static event DailyChallengeAction OnDailyChallengeCompleted;
	public static event SimpleAction OnDailyChallengeChanged;
	public static event SimpleAction OnDailyChallengeUserDataChanged;

	public static void DailyChallengeChanged()
	{
		if (OnDailyChallengeChanged != null)
			OnDailyChallengeChanged();
	}

	/// <summary>
	/// Forwards id and mode in that order, so handlers must not reuse a (LevelMode, ...) signature
	/// here.
	/// </summary>
	public static void DailyChallengeCompleted(int id, LevelMode levelMode)
	{
		if (OnDailyChallengeCompleted != null)
			OnDailyChallengeCompleted(id, levelMode);
	}

	public static void DailyChallengeUserDataChanged()
	{
		if (OnDailyChallengeUserDataChanged != null)
			OnDailyChallengeUserDataChanged();
	}

	/// <summary>
	/// Purchases carry the coin type used; use and in-app purchase events carry only name and
	/// count. The last two share a parameter list but are distinct delegate types.
	/// </summary>
	public delegate void VGoodPurchaseAction(string name, int count, CoinType coinType);
	public static event VGoodPurchaseAction OnVGoodPurchased;
	public delegate void VGoodUseAction(string name, int count);
	public static event VGoodUseAction OnVGoodUsed;
	public delegate void IAPAction(string name, int count);
	public static event IAPAction OnIAPMade;

	/// <summary>
	/// The name, count and coin type are forwarded exactly as the caller passed them.
	/// </summary>
	public static void VGoodPurchased(string name, int count, CoinType coinType)
	{
		if (OnVGoodPurchased != null)
			OnVGoodPurchased(name, count, coinType);
	}

	public static void VGoodUsed(string name, int count)
	{
		if (OnVGoodUsed != null)
			OnVGoodUsed(name, count);
	}

	public static void IAPMade(string name, int count)
	{
		if (OnIAPMade != null)
			OnIAPMade(name, count);
	}
	/// <summary>
	/// Raiser for the back button event declared in the MISC section; like the others, it does
	/// nothing when no handler is subscribed.
	/// </summary>
	public static void PhysicalBackButtonPressed()
	{
		if (OnPhysicalBackButtonPressed != null)
			OnPhysicalBackButtonPressed();
	}
}
