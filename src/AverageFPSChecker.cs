/*
 * Measures the mean frame rate while a level is actually being played. Level start and game resume
 * begin sampling; pause, fail, complete and quit stop it. Each sampled frame adds
 * 1/unscaledDeltaTime to a running mean. On a level quit, the mean is reported through the Init
 * callback once more than 7200 frames have been sampled.
 */
using UnityEngine;

public class AverageFPSChecker : MonoBehaviour
{
    private const int ticksForAccurateFPS = 7200; //In 2min ticks from Update() (assumed each tick per frame)
    /// <summary>
    /// The sample count and running mean are never cleared, so they span every sampled stretch
    /// since this object was created, across levels and scenes.
    /// </summary>
    private int qty;
    private float currentAvgFPS;
    private bool isRunning;
    private OnCheckCompleted onCheckMethods;

    public delegate void OnCheckCompleted(float avgFPS);

    public void Init(OnCheckCompleted onCompleteFunction)
    {
        // Kept alive across scene loads, so the count and mean carry over.
        DontDestroyOnLoad(gameObject);
        onCheckMethods = onCompleteFunction;
    }

    void Update()
    {
        if (!isRunning)
        {
            return;
        }

        float fps = 1f / Time.unscaledDeltaTime;
        // Incremental mean avg += (x - avg) / n: samples of 60 then 30 give 60, then 60 + (30 -
        // 60) / 2 = 45.
        currentAvgFPS += (fps - currentAvgFPS) / (++qty);
    }

    // need to restart for each level
    void StartCheck()
    {
        isRunning = true;
    }

    void PauseCheck()
    {
        isRunning = false;
    }

    #region Event Manager

    void OnLevelStart(string levelSetName, LevelMode levelMode, int level)
    {
        StartCheck();
    }

    void OnLevelFailed(string levelSetName, LevelMode levelMode, int level)
    {
        PauseCheck();
    }

    void OnLevelCompleted(string levelSetName, LevelMode levelMode, int level)
    {
        PauseCheck();
    }

    void OnLevelQuit(string levelSetName, LevelMode levelMode, int level, string reason)
    {
        PauseCheck();

        // Only a quit reports; completing or failing a level just pauses. The callback is called
        // without a null check, so Init must have run first.
        if (qty > ticksForAccurateFPS)
        {
            onCheckMethods(currentAvgFPS);
        }
    }

    void OnGameResume()
    {
        StartCheck();
    }

    void OnGamePause()
    {
        PauseCheck();
    }

    #endregion

    #region Handle Life cycle

    void OnEnable()
    {
        EventManager.OnLevelStart += OnLevelStart;
        EventManager.OnLevelCompleted += OnLevelCompleted;
        EventManager.OnLevelFailed += OnLevelFailed;
        EventManager.OnLevelQuit += OnLevelQuit;
        EventManager.OnGamePause += OnGamePause;
        EventManager.OnGameResume += OnGameResume;
    }

    void OnDisable()
    {
        UnregisterEvents();
    }

    void OnDestroy()
    {
        UnregisterEvents();
    }

    private void UnregisterEvents()
    {
        EventManager.OnLevelStart -= OnLevelStart;
        EventManager.OnLevelCompleted -= OnLevelCompleted;
        EventManager.OnLevelFailed -= OnLevelFailed;
        EventManager.OnLevelQuit -= OnLevelQuit;
        EventManager.OnGamePause -= OnGamePause;
        EventManager.OnGameResume -= OnGameResume;
    }

    #endregion
}
