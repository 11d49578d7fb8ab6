/*
 * Advances a particle system by real elapsed time instead of scaled time, so it keeps playing when
 * the time scale changes. It stops advancing while EventManager reports the game as paused. The
 * configured start delay is counted down by hand before simulation begins. With autoDestruct set,
 * the object destroys itself once particles have appeared and then all died.
 */
using System;
using UnityEngine;

public class ParticleUnscaledUpdater : MonoBehaviour
{
    private ParticleSystem particleSystem;
    private double lastTime;
    private float delayTime;

    public bool pauseWhenGamePaused = true;
    public bool autoDestruct;
    private bool emissionStarted;
    private bool paused;

    private void Awake()
    {
        this.particleSystem = base.GetComponent<ParticleSystem>();
    }

    private void Start()
    {
        // Seeds the clock so the first Update measures from here.
        this.lastTime = Time.realtimeSinceStartup;
        this.delayTime = this.particleSystem.main.startDelay.constant;
    }

    private void Update()
    {
        float realtimeSinceStartup = Time.realtimeSinceStartup;
        // lastTime still advances while paused, so resuming does not jump ahead by the paused
        // time.
        float elapsed = realtimeSinceStartup - (float)this.lastTime;
        this.lastTime = realtimeSinceStartup;
        if (this.paused)
        {
            return;
        }
        if (this.delayTime <= 0f)
        {
            // With restart false, each call adds elapsed seconds to the current state.
            this.particleSystem.Simulate(elapsed, true, false);
        }
        else
        {
            this.delayTime -= elapsed;
        }
    }

    private void LateUpdate()
    {
        if (this.autoDestruct)
        {
            if (this.delayTime > 0f)
            {
                return;
            }
            int particleCount = this.particleSystem.particleCount;
            if (particleCount > 0)
            {
                this.emissionStarted = true;
            }
            else if (this.emissionStarted && particleCount == 0)
            {
                UnityEngine.Object.Destroy(base.gameObject);
            }
        }
    }

    private void OnGamePause()
    {
        if (this.pauseWhenGamePaused)
        {
            this.paused = true;
        }
    }

    private void OnGameResume()
    {
        this.paused = false;
    }

    private void OnEnable()
    {
        EventManager.OnGamePause += OnGamePause;
        EventManager.OnGameResume += OnGameResume;
    }

    private void OnDisable()
    {
        UnregisterEvents();
    }

    private void OnDestroy()
    {
        UnregisterEvents();
    }

    private void UnregisterEvents()
    {
        EventManager.OnGamePause -= OnGamePause;
        EventManager.OnGameResume -= OnGameResume;
    }
}
