// Stand-in for UnityEngine's Animator (headless: stores its parameters and the state last played; nothing animates,
// but the events of the clip a trigger or a played state starts are sent to the object's scripts on the next fixed
// step; see README).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        // Replaced, never changed in place, so a copied animator never shares later changes.
        Dictionary<string, object> m_Parameters = new Dictionary<string, object>();
        string m_State = "";
        float m_Speed = 1f;
        Dictionary<string, string[]> m_Events = new Dictionary<string, string[]>();
        List<string> m_Pending = new List<string>();

        public float speed { get { return m_Speed; } set { m_Speed = value; } }

        void Set(string name, object value)
        {
            var copy = new Dictionary<string, object>(m_Parameters);
            copy[name] = value;
            m_Parameters = copy;
        }

        T Get<T>(string name)
        {
            object v;
            return m_Parameters.TryGetValue(name, out v) && v is T ? (T)v : default(T);
        }

        // Host API (not Unity's): the functions that the events of the clip started by the trigger or played as
        // a state call, as the scene's animator controller holds them.
        public void AddClipEvents(string trigger, params string[] functions)
        {
            var copy = new Dictionary<string, string[]>(m_Events);
            copy[trigger] = functions;
            m_Events = copy;
        }

        public void SetTrigger(string name)
        {
            Set(name, true);
            SendClipEvents(name);
        }

        void SendClipEvents(string name)
        {
            if (isActiveAndEnabled && m_Events.ContainsKey(name))
                m_Pending = new List<string>(m_Pending) { name };
        }

        internal override void EngineFixedUpdate(float dt)
        {
            List<string> pending = m_Pending;
            m_Pending = new List<string>();
            foreach (string name in pending)
                foreach (string f in m_Events[name]) SendMessage(f, SendMessageOptions.DontRequireReceiver);
        }
        public void ResetTrigger(string name) { Set(name, false); }
        public void SetBool(string name, bool value) { Set(name, value); }
        public bool GetBool(string name) { return Get<bool>(name); }
        public void SetFloat(string name, float value) { Set(name, value); }
        public float GetFloat(string name) { return Get<float>(name); }
        public void SetInteger(string name, int value) { Set(name, value); }
        public int GetInteger(string name) { return Get<int>(name); }

        public void Play(string stateName) { Play(stateName, -1); }
        public void Play(string stateName, int layer) { m_State = stateName ?? ""; SendClipEvents(m_State); }
        public void Play(string stateName, int layer, float normalizedTime) { Play(stateName, layer); }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(m_State); }
    }
}
