/*
 * Plays one clip at a time, looping or not, on the attached AudioSource, choosing it by name from
 * the musics array set in the inspector. The current volume lives in _volume and is copied to the
 * source unless muted, so tweens, Mute and UnMute stay in step. While the music setting is off,
 * Play and Stop only record the current name, and OnMusicStatusChanged then starts or stops that
 * clip.
 */
using UnityEngine;

public class MusicManager : MonoBehaviour
{
	private AudioSource source;
	private float defaultVolume;
	private bool isMuted;
	/// <summary>
	/// Public so that HOTween can tween it by its field name; UpdateVolume copies each tween step
	/// to the source.
	/// </summary>
	[System.NonSerialized] public float _volume;

	private string playingMusicName;

	public MusicItem[] musics;

	[System.Serializable] public struct MusicItem {
		public string name;
		public AudioClip sound;
	}

	private static MusicManager _instance;
	public static MusicManager Instance {
		get {
			return _instance;
		}
	}
	
	private bool isEnabled = true;

	void Awake()
	{
		// Only the first instance becomes Instance and runs Init.
		if(_instance == null)
		{
			_instance = this;
			Init();
		}
	}

	private void Init()
	{
		source = GetComponent<AudioSource>();
		defaultVolume = source.volume;
        isEnabled = DataManager.Instance.isMusicEnabled;
	}

	public void Play(string name, float volume = -1f, float fadeInDuration = 0f, bool loop = true)
	{
        // Asking for the track already recorded returns here, so the request does not restart it.
        if(name == null || playingMusicName == name)
			return;

		playingMusicName = name;

		AudioClip clip = GetMusic(name);
		if(clip == null)
			return;

		// A fade-out of the track before would otherwise go on lowering and then stop this one.
		Holoville.HOTween.HOTween.Kill(this);
		source.clip = clip;
		source.loop = loop;
		
		// A volume of -1 means the inspector volume: with a source volume of 0.8, Play("x")
		// targets 0.8 and Play("x", 0.5f) targets 0.5.
		float targetVolume = volume == -1f ? defaultVolume : volume;
		
		if (!isEnabled) {
			SetVolume(targetVolume);
			return;
		}

		if(fadeInDuration == 0f)
		{
			SetVolume(targetVolume);
			source.Play();
		}
		else
		{
			SetVolume(0f);
			Holoville.HOTween.HOTween.To(this, fadeInDuration,
				new Holoville.HOTween.TweenParms().Prop("_volume", targetVolume).OnUpdate(UpdateVolume));
			source.Play();
		}
	}

    public void Stop(float fadeOutDuration = 0f)
    {
        if (playingMusicName == null)
            return;
			
		if (!isEnabled) {
			playingMusicName = null;
			return;
		}

        if (fadeOutDuration == 0f)
        {
            source.Stop();
            playingMusicName = null;
        }
        else
        {
            Holoville.HOTween.HOTween.To(this, fadeOutDuration,
                new Holoville.HOTween.TweenParms().Prop("_volume", 0).OnUpdate(UpdateVolume).OnComplete(OnFadeOutDidFinish));
        }
    }

	private void UpdateVolume() {
		SetVolume(_volume);
	}

	private void SetVolume(float volume)
	{
		_volume = volume;

		// While muted only _volume changes, so UnMute restores the latest value.
		if(!isMuted)
			source.volume = volume;
	}

	public void Mute()
	{
		if(isMuted)
			return;

		isMuted = true;
		source.volume = 0;
	}

	public void UnMute()
	{
		if(!isMuted)
			return;

		isMuted = false;
		source.volume = _volume;
	}

    private void OnFadeOutDidFinish()
    {
        source.Stop();
        playingMusicName = null;
	}

	private AudioClip GetMusic(string name) {
		MusicItem[] items = musics;
		for (int i = 0; i < items.Length; i++)
		{
			MusicItem item = items[i];
			if(item.name == name) {
				return item.sound;
			}
		}
		return null;
    }

	public void SetPitch(float value, float fadeDuration = 0f)
	{
		if (fadeDuration == 0f)
		{
			source.pitch = value;
		} else {
			Holoville.HOTween.HOTween.To(source, fadeDuration, 
				new Holoville.HOTween.TweenParms().Prop("pitch", value));
		}
	}

    #region EventHandlers

    private void OnMusicStatusChanged(bool enabled)
    {
        if (enabled && playingMusicName != null)
        {
            source.Play();
        }
        else if (!enabled && playingMusicName != null)
        {
            source.Stop();
        }
        // Updated after the checks, which rely on the track name recorded while music was off.
        isEnabled = enabled;
    }

    #endregion

    #region UnityEvents

    void OnEnable()
    {
        EventManager.OnMusicStatusChanged += OnMusicStatusChanged;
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
        EventManager.OnMusicStatusChanged -= OnMusicStatusChanged;
	}

    #endregion
}
