// Stand-in for UnityEngine's AudioSource (headless: nothing is heard; a clip plays for its length of unscaled time; see README).
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        AudioClip m_Clip;
        float m_Volume = 1f;
        float m_Pitch = 1f;
        bool m_Loop, m_Mute;
        bool m_Playing;
        float m_Position;   // seconds into the clip when not playing, or when playing started
        float m_StartedAt;  // Time.realtimeSinceStartup when playing started

        public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
        public float pitch { get { return m_Pitch; } set { m_Pitch = value; } }
        public bool loop { get { return m_Loop; } set { m_Loop = value; } }
        public bool mute { get { return m_Mute; } set { m_Mute = value; } }

        float Length { get { return m_Clip != null ? m_Clip.length : 0f; } }
        float Elapsed { get { return m_Position + (Time.realtimeSinceStartup - m_StartedAt) * Mathf.Abs(m_Pitch); } }

        public bool isPlaying { get { return m_Playing && m_Clip != null && (m_Loop || Elapsed < Length); } }

        public float time
        {
            get {
                if (!m_Playing)
                    return m_Position;
                float e = Elapsed;
                return Length <= 0f ? 0f : m_Loop ? e % Length : Mathf.Min(e, Length);
            }
            set {
                m_Position = Mathf.Max(value, 0f);
                m_StartedAt = Time.realtimeSinceStartup;
            }
        }

        // Restarts a playing (or finished) clip; a paused one, or one whose time was set, goes on from there.
        public void Play()
        {
            if (m_Playing || m_Position >= Length)
                m_Position = 0f;
            m_Playing = true;
            m_StartedAt = Time.realtimeSinceStartup;
        }

        public void Stop()
        {
            m_Playing = false;
            m_Position = 0f;
        }

        public void Pause()
        {
            if (!m_Playing)
                return;
            m_Position = time;
            m_Playing = false;
        }

        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
    }
}
