/*
 * Collects gameplay statistics for the level held by a GameController: slices, slashes, combos,
 * bonus and booster counts, collisions, boss attacks and play timers, kept per stage and summed
 * per level. The per-stage arrays are sized from the level's stage list when the object is built,
 * and game code fills them through the public report methods. Handlers subscribed to EventManager
 * run the timers and, when a stage fails, completes or the level restarts, add that stage's counts
 * into running analytics totals before zeroing them. SendStatistics logs every nonzero analytics
 * total through AnalyticsManager and resets it. Update must be called each frame for the timers to
 * advance, and Dispose removes the event handlers.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class LevelStats
{

	/// <summary>
	/// Supplies the level data used to size the stage arrays and the power-up shield count checked
	/// on player collisions.
	/// </summary>
	private GameController gameController;
	/// <summary>
	/// Update advances all four timers only while isTimerRunning is set. The play times restart at
	/// every level or stage start. The complete times restart only at the first start after a
	/// completion, so they keep growing across failed attempts.
	/// </summary>
	public float levelPlayTime, levelCompleteTime, stagePlayTime, stageCompleteTime;
	/// <summary>
	/// Set by LevelComplete and zeroed by ClearAllData. The totalLevelCoinRewards property reads
	/// the same value.
	/// </summary>
	public int _totalLevelCoinRewards;
	/// <summary>
	/// Set by the level and stage start handlers, and cleared on level completion, stage completion
	/// or stage failure.
	/// </summary>
	private bool isTimerRunning;
    private int _saveMeAppearCountBeforeLevelStageFailOrComplete;
	/// <summary>
	/// Deferred reset flags: completion handlers set them, and the next start handler zeroes the
	/// matching complete timer and clears the flag.
	/// </summary>
	private bool clearLevelVariablesAfterLevelStart, clearStageVariablesAfterLevelStart;

	/// <summary>
	/// Totals keyed by object name that span all stages since the last ClearCommonData. Clearing
	/// zeroes the values but keeps the keys.
	/// </summary>
	public Dictionary<string, int> slicedObjects = new Dictionary<string, int>(5);
	/// <summary>
	/// collidedObjects is zeroed after every stage fail or completion, while collidedObjectsInLevel
	/// is zeroed only by ClearAllData on a level restart.
	/// </summary>
	public Dictionary<string, int> collidedObjects = new Dictionary<string, int>(5);
    public Dictionary<string, int> collidedObjectsInLevel = new Dictionary<string, int>(5);
    private Dictionary<BossType, int> bossAttackCount = new Dictionary<BossType, int>(2);

    /// <summary>
    /// Per-stage arrays indexed by stage number, with length equal to the level's stage count. A
    /// stage index outside 0..count-1 throws.
    /// </summary>
    private int[] _sliceCounts, _slashCounts, _maxCombos, _stageFailCounts;
	private float[] _remainingShapePercentages;
	private int[] _remainingSlashCounts;
    private BonusType[] _activeBonusesWhenStageComplete;
    private BoosterType[] _activeBoostersWhenStageComplete;
    /// <summary>
    /// Each element is a dictionary prefilled with every enum value set to 0 by the constructor, so
    /// the increments and the [type] reads always find their key.
    /// </summary>
    private Dictionary<BoosterType, int>[] _boosterUseCount;
	private Dictionary<BonusType, int>[] _bonusThrowCounts, _bonusUseCounts, _bonusMissCounts;

    /// <summary>
    /// -1 means no stage is in progress. OnStageStart sets it and OnStageCompleted resets it.
    /// </summary>
    private int _currentStage = -1;

    /// <summary>
    /// Guards Dispose so the handlers are removed only once.
    /// </summary>
    private bool _isDisposed;


    private string energyItemKey;

    /// <summary>
    /// Last energy count seen. OnInGameItemChanged compares each new count with it to measure
    /// energy lost.
    /// </summary>
    private int energyCount;

    /// <summary>
    /// Running analytics totals fed by UpdateAnalyticsData and energy changes. SendStatistics
    /// empties them.
    /// </summary>
    private int _analEnergyLoseCount, _analSliceCount, _analSlashCount;
    private Dictionary<string, int> _analSlicedObjects = new Dictionary<string, int>(5);
    private Dictionary<string, int> _analCollidedObjects = new Dictionary<string, int>(5);
    private Dictionary<BoosterType, int> _analBoosterUseCount = new Dictionary<BoosterType, int>(10);
    private Dictionary<BonusType, int> _analBonusThrowCounts = new Dictionary<BonusType, int>(10);
    private Dictionary<BonusType, int> _analBonusUseCounts = new Dictionary<BonusType, int>(10);
    private Dictionary<BonusType, int> _analBonusMissCounts = new Dictionary<BonusType, int>(10);
    

    /// <summary>
    /// Sizes and prefills every per-stage structure, snapshots the energy count and subscribes the
    /// event handlers.
    /// </summary>
    public LevelStats(GameController controller)
    {
		
		gameController = controller;
		// stageCount stays 0 when there is no level data or stage list, which gives empty arrays:
		// level-wide sums return 0 and any per-stage call throws.
		int stageCount = 0;
		LevelData data = gameController.levelData;
		if (data != null) {
			List<LevelStageData> stageDatas = data.stages;
			if (stageDatas != null) {
				stageCount = stageDatas.Count;
			}
		}

		_sliceCounts = new int[stageCount];
		_slashCounts = new int[stageCount];
		_maxCombos = new int[stageCount];
		_stageFailCounts = new int[stageCount];
		_remainingSlashCounts = new int[stageCount];
		_remainingShapePercentages = new float[stageCount];
		_boosterUseCount = new Dictionary<BoosterType, int>[stageCount];
		_bonusThrowCounts = new Dictionary<BonusType, int>[stageCount];
		_bonusUseCounts = new Dictionary<BonusType, int>[stageCount];
		_bonusMissCounts = new Dictionary<BonusType, int>[stageCount];
        _activeBonusesWhenStageComplete = new BonusType[stageCount];
        _activeBoostersWhenStageComplete = new BoosterType[stageCount];

		for (int i = 0; i < stageCount; i++) {
			_sliceCounts [i] = 0;
			_slashCounts [i] = 0;
			_maxCombos [i] = 0;
			// 1 stands for the whole shape remaining until StageComplete records the real value.
			_remainingShapePercentages [i] = 1;
			_remainingSlashCounts [i] = 0;
			_stageFailCounts [i] = 0;

			_boosterUseCount [i] = new Dictionary<BoosterType, int> ();
			_bonusThrowCounts [i] = new Dictionary<BonusType, int> ();
			_bonusUseCounts [i] = new Dictionary<BonusType, int> ();
			_bonusMissCounts [i] = new Dictionary<BonusType, int> ();
            _activeBonusesWhenStageComplete[i] = BonusType.None;
            _activeBoostersWhenStageComplete[i] = BoosterType.None;
        }

        // Baseline for detecting energy loss in OnInGameItemChanged.
        energyCount = DataManager.Instance.energyItem.count;
        energyItemKey = InGameItemKeys.GetEnergyKey();

        // Every bonus type gets a zero entry in each stage and in the analytics totals, so later
        // code can index by any type without a key check.
        foreach (BonusType type in Enum.GetValues(typeof(BonusType)))
        {
            for (int i = 0; i < stageCount; i++)
            {
                _bonusThrowCounts[i].Add(type, 0);
                _bonusUseCounts[i].Add(type, 0);
                _bonusMissCounts[i].Add(type, 0);
            }

            _analBonusThrowCounts.Add(type, 0);
            _analBonusUseCounts.Add(type, 0);
            _analBonusMissCounts.Add(type, 0);
        }

        foreach(BoosterType type in Enum.GetValues(typeof(BoosterType)))
        {
            for (int i = 0; i < stageCount; i++)
            {
                _boosterUseCount[i].Add(type, 0);
            }

            _analBoosterUseCount.Add(type, 0);
        }

        // Dispose removes each handler added here.
        EventManager.OnStageStart += OnStageStart;
        EventManager.OnStageFailed += OnStageFailed;
        EventManager.OnStageCompleted += OnStageCompleted;
        EventManager.OnLevelStart += OnLevelStarted;
        EventManager.OnLevelCompleted += OnLevelCompleted;
        EventManager.OnLevelRestarted += OnLevelRestarted;
        EventManager.OnInGameItemChanged += OnInGameItemChanged;

        EventManager.OnPlayerCollided += OnPlayerCollided;
    }

    /// <summary>
    /// Fallback that runs Dispose when the object is finalized.
    /// </summary>
    ~LevelStats()
    {
        Dispose();
    }

    public void Dispose()
    {
        // Repeated calls return here, so unsubscribing happens only once.
        if (_isDisposed) return;

        _isDisposed = true;
        EventManager.OnStageStart -= OnStageStart;
        EventManager.OnStageFailed -= OnStageFailed;
        EventManager.OnStageCompleted -= OnStageCompleted;
        EventManager.OnLevelStart -= OnLevelStarted;
        EventManager.OnLevelCompleted -= OnLevelCompleted;
        EventManager.OnLevelRestarted -= OnLevelRestarted;
        EventManager.OnInGameItemChanged -= OnInGameItemChanged;

        EventManager.OnPlayerCollided -= OnPlayerCollided;
    }

    /// <summary>
    /// Adds delta to all four timers while they run. For example, three frames of 0.02 add 0.06 to
    /// each.
    /// </summary>
    public void Update(float delta)
	{
		//timer
		if (!isTimerRunning) {
			return;
		}
		//timer for level
		levelPlayTime += delta;
		levelCompleteTime += delta;
		//timer for stage
		stagePlayTime += delta;
		stageCompleteTime += delta;
	}

	/// <summary>
	/// Each call counts one slash for the stage and adds slice to that stage's slice count.
	/// </summary>
	public void ShapeSliced (int stage, int slice, float slicePercent) {
		_slashCounts [stage]++;
		_sliceCounts [stage] += slice;
	}

	/// <summary>
	/// The first call for a name adds the key, and later calls add to it.
	/// </summary>
	public void ObjectSliced (string objectName, int slice) {
		if (slicedObjects.ContainsKey (objectName)) {
			slicedObjects [objectName] += slice;
		} else {
			slicedObjects.Add (objectName, slice);
		}
	}

	public int GetSliceCount (int stage) {
		return _sliceCounts [stage];
	}

	/// <summary>
	/// Sums every stage, for example slice counts [3, 0, 5] give 8.
	/// </summary>
	public int GetTotalSliceCountInLevel () {
		int sum = 0;
		for (int i = 0; i < _sliceCounts.Length; i++) {
			sum += _sliceCounts [i];
		}
		return sum;
	}

	public int GetSlashCount (int stage) {
		return _slashCounts [stage];
	}

	public int GetTotalSlashCountInLevel () {
		int sum = 0;
		for (int i = 0; i < _slashCounts.Length; i++) {
			sum += _slashCounts [i];
		}
		return sum;
	}

	public int GetRemainingSlashCountWhenStageComplete (int stage) {
		return _remainingSlashCounts [stage];
	}
		
	public float GetRemainingShapePercentage (int stage) {
		return _remainingShapePercentages [stage];
	}

	/// <summary>
	/// Overwrites the stored value, so the caller must pass the stage's highest combo.
	/// </summary>
	public void SetMaxCombo (int stage, int combo) {
		_maxCombos [stage] = combo;
	}

	public int GetMaxCombo (int stage) {
		return _maxCombos [stage];
	}

	/// <summary>
	/// Highest combo across stages, starting from 0: [2, 7, 4] gives 7.
	/// </summary>
	public int GetMaxComboInLevel () {
		int max = 0;
		for (int i = 0; i < _maxCombos.Length; i++) {
			int combo = _maxCombos [i];
			if (max < combo) {
				max = combo;
			}
		}
		return max;
	}

    public int GetStageFailCount (int stage) {
		return _stageFailCounts [stage];
	}

	/// <summary>
	/// Adds the same count to both the stage-scope and level-scope tallies.
	/// </summary>
	public void CollidedWithObject(string objectName, int collideCount) {
		if (collidedObjects.ContainsKey (objectName)) {
			collidedObjects[objectName] += collideCount;
		}else{
			collidedObjects.Add (objectName, collideCount);
		}

        if (collidedObjectsInLevel.ContainsKey(objectName))
        {
            collidedObjectsInLevel[objectName] += collideCount;
        }
        else
        {
            collidedObjectsInLevel.Add(objectName, collideCount);
        }
    }

    /// <summary>
    /// Counts a stage failure for the current stage only when no shield is left. It indexes by
    /// _currentStage, so it relies on OnStageStart having set a stage.
    /// </summary>
    private void OnPlayerCollided()
    {
        if(gameController.powerUpController.shieldCount <= 0)
        {
            _stageFailCounts[_currentStage]++;
        }
    }

    /// <summary>
    /// The key is always present from the constructor's prefill, so the increment cannot miss.
    /// </summary>
    public void BonusThrowed (int stage, BonusType type) {
		_bonusThrowCounts [stage] [type]++;
	}

	/// <summary>
	/// Sums every bonus type thrown in one stage.
	/// </summary>
	public int GetTotalBonusThrowCount (int stage) {
		int sum = 0;
		foreach(int count in _bonusThrowCounts[stage].Values) {
			sum += count;
		}
		return sum;
	}

	/// <summary>
	/// Sums every bonus type across every stage.
	/// </summary>
	public int GetTotalBonusThrowCountInLevel () {
		int sum = 0;
		foreach(Dictionary<BonusType, int> grouping in _bonusThrowCounts) {
			foreach(int count in grouping.Values) {
				sum += count;
			}
		}
		return sum;
	}

	public int GetBonusThrowCount (int stage, BonusType type) {
		return _bonusThrowCounts [stage] [type];
	}

	/// <summary>
	/// Sums one bonus type across all stages.
	/// </summary>
	public int GetBonusThrowCountInLevel (BonusType type) {
		int sum = 0;
		foreach(Dictionary<BonusType, int> grouping in _bonusThrowCounts) {
			sum += grouping[type];
		}
		return sum;
	}

	/// <summary>
	/// Uses follow the same per-stage layout and getters as throws.
	/// </summary>
	public void BonusUsed (int stage, BonusType type) {
		_bonusUseCounts [stage] [type]++;
	}

	public int GetTotalBonusUseCount (int stage) {
		int sum = 0;
		foreach(int count in _bonusUseCounts[stage].Values) {
			sum += count;
		}
		return sum;
	}

	public int GetTotalBonusUseCountInLevel () {
		int sum = 0;
		foreach(Dictionary<BonusType, int> grouping in _bonusUseCounts) {
			foreach(int count in grouping.Values) {
				sum += count;
			}
		}
		return sum;
	}

	public int GetBonusUseCount (int stage, BonusType type) {
		return _bonusUseCounts [stage] [type];
	}

	public int GetBonusUseCountInLevel (BonusType type) {
		int sum = 0;
		foreach(Dictionary<BonusType, int> grouping in _bonusUseCounts) {
			sum += grouping[type];
		}
		return sum;
	}

	/// <summary>
	/// Misses follow the same per-stage layout and getters as throws.
	/// </summary>
	public void BonusMissed (int stage, BonusType type) {
		_bonusMissCounts [stage] [type]++;
	}

	public int GetTotalBonusMissCount (int stage) {
		int sum = 0;
		foreach(int count in _bonusMissCounts[stage].Values) {
			sum += count;
		}
		return sum;
	}

	public int GetTotalBonusMissCountInLevel () {
		int sum = 0;
		foreach(Dictionary<BonusType, int> grouping in _bonusMissCounts) {
			foreach(int count in grouping.Values) {
				sum += count;
			}
		}
		return sum;
	}

	public int GetBonusMissCount (int stage, BonusType type) {
		return _bonusMissCounts [stage] [type];
	}

	public int GetBonusMissCountInLevel (BonusType type) {
		int sum = 0;
		foreach(Dictionary<BonusType, int> grouping in _bonusMissCounts) {
			sum += grouping[type];
		}
		return sum;
	}

	/// <summary>
	/// Booster uses are kept per stage like bonuses, with their own sum getters.
	/// </summary>
	public void BoosterUsed (int stage, BoosterType type) {
		_boosterUseCount [stage] [type]++;
	}

	public int GetTotalBoosterUseCount (int stage) {
		int sum = 0;
		foreach(int count in _boosterUseCount[stage].Values) {
			sum += count;
		}
		return sum;
	}

	public int GetTotalBoosterUseCountInLevel () {
		int sum = 0;
		foreach(Dictionary<BoosterType, int> grouping in _boosterUseCount) {
			foreach(int count in grouping.Values) {
				sum += count;
			}
		}
		return sum;
	}

	public int GetBoosterUseCount (int stage, BoosterType type) {
		return _boosterUseCount [stage] [type];
	}

	/// <summary>
	/// Sums one booster type across all stages of the level.
	/// </summary>
	public int GetBoosterUseCountInTotal (BoosterType type) {
		int sum = 0;
		foreach(Dictionary<BoosterType, int> grouping in _boosterUseCount) {
			sum += grouping[type];
		}
		return sum;
	}

    public BonusType GetActiveBonusTypeWhenStageComplete(int stage)
    {
        return _activeBonusesWhenStageComplete[stage];
    }

    public BoosterType GetActiveBoosterTypeWhenStageComplete(int stage)
    {
        return _activeBoostersWhenStageComplete[stage];
    }

    /// <summary>
    /// The first attack by a type adds an entry of 1, and later attacks increment it.
    /// </summary>
    public void BossAttacked(BossType type)
    {
        if(bossAttackCount.ContainsKey(type))
        {
            bossAttackCount[type]++;
        }else
        {
            bossAttackCount.Add(type, 1);
        }
    }

    /// <summary>
    /// Returns 0 for a boss type that has not attacked.
    /// </summary>
    public int GetBossAttackCount(BossType type)
    {
        return bossAttackCount.ContainsKey(type) ? bossAttackCount[type] : 0;
    }

    public void LevelComplete(int totalCoinRewards){
		_totalLevelCoinRewards = totalCoinRewards;
	}

	/// <summary>
	/// Records the stage's final state, overwriting any earlier call for the same stage.
	/// ClearStageData leaves these values in place.
	/// </summary>
	public void StageComplete (int stage, int remainingSlashCount, float remainingShapePercent, BonusType activeBonus, BoosterType activeBooster) {
		_remainingSlashCounts [stage] = remainingSlashCount;
		_remainingShapePercentages [stage] = remainingShapePercent;
        _activeBonusesWhenStageComplete[stage] = activeBonus;
        _activeBoostersWhenStageComplete[stage] = activeBooster;
    }

	public int totalLevelCoinRewards {
		get {
			return _totalLevelCoinRewards;
		}
	}

    /// <summary>
    /// Logs each nonzero total and then zeroes it, so totals of zero send nothing and a second call
    /// sends nothing new.
    /// </summary>
    public void SendStatistics()
    {
        if (_analSlashCount > 0)
        {
            AnalyticsManager.LogEvent("Gameplay:SlashCount", _analSlashCount);
            _analSlashCount = 0;
        }

        if (_analSliceCount > 0)
        {
            AnalyticsManager.LogEvent("Gameplay:SliceCount", _analSliceCount);
            _analSliceCount = 0;
        }

        if(_analEnergyLoseCount > 0)
        {
            // Energy lost is reported as a resource loss labelled LevelFail.
            AnalyticsManager.LoseResource(AnalyticsManager.ResourceCurrency.Energy, _analEnergyLoseCount, AnalyticsManager.ResourceItemType.Continuity, "LevelFail");
            _analEnergyLoseCount = 0;
        }

        if(_analSlicedObjects.Count > 0)
        {
            // Iterates over a copy of the keys so values can be reset inside the loop.
            List<string> keys = new List<string>(_analSlicedObjects.Keys);

            foreach(string key in keys)
            {
                int count = _analSlicedObjects[key];
                if(count > 0)
                {
                    // The event name carries the object name, for example "Gameplay:Slice:" + key.
                    AnalyticsManager.LogEvent("Gameplay:Slice:" + key, count);
                    _analSlicedObjects[key] = 0;
                }
            }
        }

        if (_analCollidedObjects.Count > 0)
        {
            List<string> keys = new List<string>(_analCollidedObjects.Keys);

            foreach (string key in keys)
            {
                int count = _analCollidedObjects[key];
                if (count > 0)
                {
                    AnalyticsManager.LogEvent("Gameplay:Collide:" + key, count);
                    _analCollidedObjects[key] = 0;
                }
            }
        }

        // Every bonus type is checked, giving up to three events per type: Used, Throw and Missed.
        foreach(BonusType type in Enum.GetValues(typeof(BonusType)))
        {
            int count = _analBonusUseCounts[type];

            if(count > 0)
            {
                AnalyticsManager.LogEvent("Gameplay:Bonus:" + type.ToString() + ":Used", count);
                _analBonusUseCounts[type] = 0;
            }

            count = _analBonusThrowCounts[type];
            if (count > 0)
            {
                AnalyticsManager.LogEvent("Gameplay:Bonus:" + type.ToString() + ":Throw", count);
                _analBonusThrowCounts[type] = 0;
            }

            count = _analBonusMissCounts[type];
            if (count > 0)
            {
                AnalyticsManager.LogEvent("Gameplay:Bonus:" + type.ToString() + ":Missed", count);
                _analBonusMissCounts[type] = 0;
            }
        }

        List<BoosterType> boosters = new List<BoosterType>(_analBoosterUseCount.Keys);

        foreach (BoosterType type in boosters)
        {
            int count = _analBoosterUseCount[type];

            if (count > 0)
            {
                AnalyticsManager.LogEvent("Gameplay:Booster:" + type.ToString() + ":Used", count);
                _analBoosterUseCount[type] = 0;
            }
        }
    }

    /// <summary>
    /// Starts the timers, resets the level play time and the save-me popup count, and resets the
    /// level complete time only after a completed level.
    /// </summary>
    private void OnLevelStarted (string levelSetName, LevelMode levelMode, int level) {
        isTimerRunning = true;
        levelPlayTime = 0;
        if (clearLevelVariablesAfterLevelStart) {
            levelCompleteTime = 0;
            clearLevelVariablesAfterLevelStart = false;
        }
        //reset
        _saveMeAppearCountBeforeLevelStageFailOrComplete = 0;
    }

    /// <summary>
    /// Stops the timers and marks the level complete time for reset at the next level start.
    /// </summary>
    private void OnLevelCompleted (string levelSetName, LevelMode levelMode, int level) {
        //timer for level
        isTimerRunning = false;
        clearLevelVariablesAfterLevelStart = true;
    }

    /// <summary>
    /// Adds the running stage's counts to the analytics totals before wiping everything, so a
    /// restart does not drop them. This is skipped when no stage is active.
    /// </summary>
    private void OnLevelRestarted(string levelSetName, LevelMode levelMode, int level)
    {
        if(_currentStage != -1)
        {
            UpdateAnalyticsData(_currentStage);
        }
        ClearAllData();
    }

    /// <summary>
    /// Records the active stage that OnPlayerCollided uses and that OnLevelRestarted checks.
    /// </summary>
    private void OnStageStart (string levelSetName, LevelMode levelMode, int level, int stage) {
        isTimerRunning = true;
        stagePlayTime = 0;
        if (clearStageVariablesAfterLevelStart) {
            stageCompleteTime = 0;
            clearStageVariablesAfterLevelStart = false;
        }
        //reset
        _saveMeAppearCountBeforeLevelStageFailOrComplete = 0;
        _currentStage = stage;
    }

    /// <summary>
    /// Adds this stage's counts to the analytics totals, then zeroes its counters. _currentStage
    /// keeps its value, and the stage's fail count stays.
    /// </summary>
    private void OnStageFailed (string levelSetName, LevelMode levelMode, int level, int stage) {
        //timer
        isTimerRunning = false;

        UpdateAnalyticsData(stage);
        ClearStageData(stage);
    }

    /// <summary>
    /// Adds this stage's counts to the analytics totals and clears only the common data, so the
    /// stage's arrays still answer the per-stage getters after completion.
    /// </summary>
    private void OnStageCompleted (string levelSetName, LevelMode levelMode, int level, int stage) {

        isTimerRunning = false;
        clearStageVariablesAfterLevelStart = true;


        UpdateAnalyticsData(stage);
        ClearCommonData();
        _currentStage = -1;
    }

    /// <summary>
    /// Adds one stage's counts to the analytics totals, for example 4 slashes added to a total of
    /// 10 gives 14. Sliced and collided objects are not per stage; they hold counts since the last
    /// ClearCommonData.
    /// </summary>
    private void UpdateAnalyticsData(int stage)
    {
        _analSlashCount += _slashCounts[stage];
        _analSliceCount += _sliceCounts[stage];

        foreach(BonusType type in Enum.GetValues(typeof(BonusType)))
        {
            _analBonusUseCounts[type] += _bonusUseCounts[stage][type];
            _analBonusThrowCounts[type] += _bonusThrowCounts[stage][type];
            _analBonusMissCounts[type] += _bonusMissCounts[stage][type];
        }

        foreach (BoosterType type in Enum.GetValues(typeof(BoosterType)))
        {
            _analBoosterUseCount[type] += _boosterUseCount[stage][type];
        }

        foreach (string key in slicedObjects.Keys)
        {
            if(_analSlicedObjects.ContainsKey(key))
            {
                _analSlicedObjects[key] += slicedObjects[key];
            }else
            {
                _analSlicedObjects.Add(key, slicedObjects[key]);
            }
        }

        foreach (string key in collidedObjects.Keys)
        {
            if (_analCollidedObjects.ContainsKey(key))
            {
                _analCollidedObjects[key] += collidedObjects[key];
            }
            else
            {
                _analCollidedObjects.Add(key, collidedObjects[key]);
            }
        }
    }



    /// <summary>
    /// Zeroes one stage's slice, slash, combo, booster and bonus counts, then the common data.
    /// Remaining values, fail counts and active types are kept.
    /// </summary>
    private void ClearStageData(int stage)
    {
        _sliceCounts[stage] = 0;
        _slashCounts[stage] = 0;
        _maxCombos[stage] = 0;

        List<BoosterType> boosters = new List<BoosterType>(_boosterUseCount[stage].Keys);

        foreach (BoosterType type in boosters)
        {
            _boosterUseCount[stage][type] = 0;
        }

        foreach (BonusType type in Enum.GetValues(typeof(BonusType)))
        {
            _bonusUseCounts[stage][type] = 0;
            _bonusThrowCounts[stage][type] = 0;
            _bonusMissCounts[stage][type] = 0;
        }

        ClearCommonData();
    }

    /// <summary>
    /// Returns every stage to its constructor defaults and zeroes the coin reward, the level
    /// collision tally and the common data.
    /// </summary>
    private void ClearAllData()
    {
        _totalLevelCoinRewards = 0;

        for (int i = 0; i < _sliceCounts.Length; i++)
        {
            _sliceCounts[i] = 0;
            _slashCounts[i] = 0;
            _maxCombos[i] = 0;
            _remainingShapePercentages[i] = 1;
            _remainingSlashCounts[i] = 0;
            _stageFailCounts[i] = 0;
            _activeBonusesWhenStageComplete[i] = BonusType.None;
            _activeBoostersWhenStageComplete[i] = BoosterType.None;
        }

        for(int i = 0; i < _boosterUseCount.Length; i++)
        {
            List<BoosterType> boosters = new List<BoosterType>(_boosterUseCount[i].Keys);

            foreach(BoosterType type in boosters)
            {
                _boosterUseCount[i][type] = 0;
            }
        }

        for (int i = 0; i < _bonusUseCounts.Length; i++)
        {
            foreach (BonusType type in Enum.GetValues(typeof(BonusType)))
            {
                _bonusUseCounts[i][type] = 0;
                _bonusThrowCounts[i][type] = 0;
                _bonusMissCounts[i][type] = 0;
            }
        }


        // Zeroes the values but keeps the names as keys.
        List<string> objectNames = new List<string>(collidedObjectsInLevel.Keys);

        foreach(string key in objectNames)
        {
            collidedObjectsInLevel[key] = 0;
        }

        ClearCommonData();
    }

    /// <summary>
    /// Zeroes the values in the sliced, collided and boss tallies without removing any keys.
    /// </summary>
    private void ClearCommonData()
    {
        List<string> objectNames = new List<string>(slicedObjects.Keys);

        foreach (string key in objectNames)
        {
            slicedObjects[key] = 0;
        }

        objectNames = new List<string>(collidedObjects.Keys);

        foreach (string key in objectNames)
        {
            collidedObjects[key] = 0;
        }

        List<BossType> bosses = new List<BossType>(bossAttackCount.Keys);

        foreach (BossType type in bosses)
        {
            bossAttackCount[type] = 0;
        }
    }

    /// <summary>
    /// Only drops in energy count toward analytics. Going from 5 to 3 adds 2, while going from 5 to
    /// 8 adds nothing but moves the baseline to 8.
    /// </summary>
    private void OnInGameItemChanged(InGameItem item)
    {
        if(item.settings.key == energyItemKey)
        {
            int currentCount = item.count;

            int analCount = energyCount - currentCount;

            if(analCount > 0)
            {
                _analEnergyLoseCount += analCount;
            }

            energyCount = currentCount;
        }
    }

    /// <summary>
    /// The count is reset at each level or stage start, so it covers only the current attempt.
    /// </summary>
    public void SaveMePopupOpened()
    {
        _saveMeAppearCountBeforeLevelStageFailOrComplete++;
    }

    public int saveMeAppearCountBeforeLevelFailOrComplete {
        get {
            return _saveMeAppearCountBeforeLevelStageFailOrComplete;
        }
    }
}
