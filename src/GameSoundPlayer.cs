/*
 * Plays one sound at a time on the AudioSource of its own object, so the sound can be stopped
 * early. Nothing plays while the sound setting is off.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class GameSoundPlayer : MonoBehaviour
{
	private AudioSource source;

	void Awake()
	{
		source = GetComponent<AudioSource>();
	}

	public void Play(AudioClip clip)
	{
		if (clip == null || (DataManager.Instance != null && !DataManager.Instance.isSoundEnabled))
			return;

		source.Stop();
		source.clip = clip;
		source.Play();
	}

	public void Stop()
	{
		source.Stop();
	}
}
