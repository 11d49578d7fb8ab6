// Stand-in for UnityEngine's GameObject: components, activity, messages (headless; see README).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeFlag = true, keep, asset;
        internal Transform _transform;

        /// <summary>
        /// Any int and any string are accepted here; Unity reports an error for a layer outside 0
        /// to 31 and for a tag that is not defined in its tag list.
        /// </summary>
        public int layer;
        public string tag = "Untagged";

        public GameObject() : this("New Game Object") {}
        public GameObject(string name) : this(name, false) {}
        public GameObject(string name, params Type[] components) : this(name, false)
        {
            foreach (Type t in components) AddComponent(t);
        }
        internal GameObject(string name, bool asset)
        {
            this.name = name;
            this.asset = asset;
            _transform = new Transform();
            Attach(_transform);
            Engine.objects.Add(this);
        }

        public Transform transform { get { return _transform; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return activeFlag; } }
        public bool activeInHierarchy {
            get {
                Transform p = _transform.parentT;
                return activeFlag && !destroyed && (p == null ? !asset : p.go.activeInHierarchy);
            }
        }
        public bool CompareTag(string t) { return tag == t; }

        public void SetActive(bool value)
        {
            if (activeFlag == value) return;
            activeFlag = value;
            Engine.Sync(this);
        }

        internal void Attach(Component c)
        {
            c.go = this;
            components.Add(c);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform)) return _transform;
            if (type.IsAbstract || !typeof(Component).IsAssignableFrom(type)) {
                Debug.LogError("Cannot add a component of type " + type.Name);
                return null;
            }
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type need in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
                    if (need != null && GetComponent(need) == null) AddComponent(need);
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            Cloner.ApplyDefaults(c);
            var b = c as MonoBehaviour;
            if (b != null) Engine.SyncBehaviour(b);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components) if (c is T) return (T)(object)c;
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public Component GetComponent(string type)
        {
            foreach (Component c in components) if (c.GetType().Name == type) return c;
            return null;
        }

        public T[] GetComponents<T>() { return Collect<T>(this, false, true, false).ToArray(); }
        public Component[] GetComponents(Type type) { return Collect<Component>(this, false, true, false).FindAll(type.IsInstanceOfType).ToArray(); }
        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return First(Collect<T>(this, true, includeInactive, true)); }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return Collect<T>(this, true, includeInactive, false).ToArray(); }

        public T GetComponentInParent<T>()
        {
            for (Transform t = _transform; t != null; t = t.parentT) {
                if (!t.go.activeInHierarchy) continue;
                T c = t.go.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        static T First<T>(List<T> list) { return list.Count > 0 ? list[0] : default(T); }

        static List<T> Collect<T>(GameObject go, bool deep, bool includeInactive, bool firstOnly)
        {
            var found = new List<T>();
            var stack = new Stack<GameObject>();
            stack.Push(go);
            while (stack.Count > 0) {
                GameObject g = stack.Pop();
                if (!includeInactive && !g.activeInHierarchy) continue;
                foreach (Component c in g.components) {
                    if (!(c is T)) continue;
                    found.Add((T)(object)c);
                    if (firstOnly) return found;
                }
                if (!deep) break;
                List<Transform> kids = g._transform.children;
                for (int i = kids.Count - 1; i >= 0; i--) stack.Push(kids[i].go);
            }
            return found;
        }

        public static GameObject Find(string name)
        {
            foreach (GameObject go in Engine.ActiveObjects()) {
                if (name.IndexOf('/') < 0) {
                    if (go.name == name) return go;
                    continue;
                }
                string path = Engine.PathOf(go);
                if (name.StartsWith("/") ? path == name.Substring(1) : path == name || path.EndsWith("/" + name, StringComparison.Ordinal))
                    return go;
            }
            return null;
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            Messages.Require(Messages.Send(this, methodName, value), this, methodName, options);
        }

        public void SendMessageUpwards(string methodName) { SendMessageUpwards(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessageUpwards(string methodName, object value) { SendMessageUpwards(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessageUpwards(string methodName, SendMessageOptions options) { SendMessageUpwards(methodName, null, options); }
        public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
        {
            bool got = false;
            for (Transform t = _transform; t != null; t = t.parentT) got |= Messages.Send(t.go, methodName, value);
            Messages.Require(got, this, methodName, options);
        }

        public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string methodName, object value) { BroadcastMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
        public void BroadcastMessage(string methodName, object value, SendMessageOptions options)
        {
            bool got = false;
            foreach (GameObject g in Engine.Tree(this, false)) got |= Messages.Send(g, methodName, value);
            Messages.Require(got, this, methodName, options);
        }
    }
}
