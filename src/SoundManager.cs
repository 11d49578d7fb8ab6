/*
 * Plays the game's sound effects on the AudioSources of its object, several at once. A sound is
 * found by name in the sounds array set in the inspector; a name not listed there is loaded from
 * Resources/Sounds. Nothing plays while the sound setting is off. The first instance becomes
 * Instance.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class SoundManager : MonoBehaviour
{
	[System.Serializable] public struct SoundItem {
		public string name;
		public AudioClip sound;
	}

	const int maxSources = 8;

	private static SoundManager _instance;
	public static SoundManager Instance {
		get {
			return _instance;
		}
	}

	public SoundItem[] sounds;

	protected virtual void Awake()
	{
		if (_instance == null)
		{
			_instance = this;
		}
	}

	protected virtual void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}

	/// <summary>
	/// An empty name plays nothing, as for a button without an up sound.
	/// </summary>
	public void Play(string name, float volume)
	{
		if (string.IsNullOrEmpty(name))
			return;

		Play(GetSound(name), volume);
	}

	public void Play(AudioClip clip, float volume = 1f)
	{
		if (clip == null || !isSoundEnabled)
			return;

		AudioSource source = GetFreeSource();
		source.clip = clip;
		source.volume = volume;
		source.loop = false;
		source.Play();
	}

	private bool isSoundEnabled
	{
		get { return DataManager.Instance == null || DataManager.Instance.isSoundEnabled; }
	}

	private AudioClip GetSound(string name)
	{
		foreach (SoundItem item in sounds)
		{
			if (item.name == name && item.sound != null)
				return item.sound;
		}

		// Resources keeps what it has loaded, so a sound is loaded once.
		return Resources.Load<AudioClip>("Sounds/" + name);
	}

	/// <summary>
	/// A source that is not playing, or a new one while there are fewer than maxSources, else the
	/// first source, cutting its sound.
	/// </summary>
	private AudioSource GetFreeSource()
	{
		AudioSource[] sources = GetComponents<AudioSource>();
		foreach (AudioSource s in sources)
		{
			if (!s.isPlaying)
				return s;
		}
		return sources.Length < maxSources ? gameObject.AddComponent<AudioSource>() : sources[0];
	}
}
