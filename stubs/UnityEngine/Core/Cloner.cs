// Stand-in helper for UnityEngine's serialization: Instantiate's deep copy and the defaults of new components (headless; see README).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        const int MaxDepth = 10;

        sealed class Identity : IEqualityComparer<object>
        {
            bool IEqualityComparer<object>.Equals(object a, object b) { return ReferenceEquals(a, b); }
            int IEqualityComparer<object>.GetHashCode(object o) { return RuntimeHelpers.GetHashCode(o); }
        }

        internal static Object Instantiate(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            var comp = original as Component;
            GameObject source = comp != null ? comp.gameObject : original as GameObject;
            var map = new Dictionary<object, object>(new Identity());
            if (source == null) {
                var copy = (Object)NewInstance(original.GetType());
                map[original] = copy;
                CopyFields(original, copy, map);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            GameObject root;
            Engine.hold++;
            try {
                var pairs = new List<KeyValuePair<Component, Component>>();
                root = CopyTree(source, map, pairs);
                foreach (var p in pairs) CopyFields(p.Key, p.Value, map);
                root.name = source.name + "(Clone)";
                Transform rt = root.transform, st = source.transform;
                if (position.HasValue) {
                    rt.SetParent(parent, false);
                    rt.position = position.Value;
                    rt.rotation = rotation.Value;
                } else if (parent == null || worldStays) {
                    rt.localPosition = st.position;
                    rt.localRotation = st.rotation;
                    rt.SetParent(parent, true);
                } else {
                    rt.SetParent(parent, false);
                }
            } finally {
                Engine.hold--;
            }
            if (Engine.hold == 0) Engine.Sync(root);
            return comp != null ? (Object)map[comp] : root;
        }

        static GameObject CopyTree(GameObject src, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var g = new GameObject(src.name);
            g.activeFlag = src.activeFlag;
            g.layer = src.layer;
            g.tag = src.tag;
            Transform t = g.transform, st = src.transform;
            map[src] = g;
            map[st] = t;
            t.localPosition = st.localPosition;
            t.localRotation = st.localRotation;
            t.localScale = st.localScale;
            pairs.Add(new KeyValuePair<Component, Component>(st, t));
            foreach (Component c in src.components) {
                if (c is Transform || c.destroyed) continue;
                var copy = (Component)NewInstance(c.GetType());
                g.Attach(copy);
                var b = c as Behaviour;
                if (b != null) ((Behaviour)copy).enabledFlag = b.enabledFlag;
                map[c] = copy;
                pairs.Add(new KeyValuePair<Component, Component>(c, copy));
            }
            foreach (Transform child in st.children) {
                GameObject cg = CopyTree(child.go, map, pairs);
                cg.transform.parentT = t;
                t.children.Add(cg.transform);
            }
            return g;
        }

        static bool Core(Type t)
        {
            return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(Transform) || t == typeof(object);
        }

        static bool StandIn(Type t) { return t.Namespace != null && t.Namespace.StartsWith("UnityEngine", StringComparison.Ordinal); }

        static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

        static object NewInstance(Type t)
        {
            try {
                return Activator.CreateInstance(t, true);
            } catch (MissingMethodException) {
                return FormatterServices.GetUninitializedObject(t);
            }
        }

        static bool SerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray || IsList(t)) {
                Type e = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                return (!t.IsArray || t.GetArrayRank() == 1) && !e.IsArray && !IsList(e) && SerializableType(e);
            }
            if (t.Assembly == typeof(object).Assembly || t.IsAbstract || t.IsInterface || t.ContainsGenericParameters) return false;
            if (typeof(Delegate).IsAssignableFrom(t)) return false;
            return StandIn(t) || t.IsDefined(typeof(SerializableAttribute), false);
        }

        static bool Serialized(FieldInfo f)
        {
            return !f.IsStatic && !f.IsInitOnly && !f.IsNotSerialized
                && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && SerializableType(f.FieldType);
        }

        // Stand-in levels copy every field; the game's levels copy what Unity would serialize.
        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            for (Type t = from.GetType(); !Core(t); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Fields)) {
                    if (StandIn(t)) f.SetValue(to, Deep(f.GetValue(from), map));
                    else if (Serialized(f)) f.SetValue(to, Ser(f.GetValue(from), map, 0));
                }
        }

        static object MapObject(object o, Dictionary<object, object> map)
        {
            object copy;
            return map.TryGetValue(o, out copy) ? copy : o;
        }

        static object Ser(object v, Dictionary<object, object> map, int depth)
        {
            // Null strings, arrays, lists and serializable class objects stay null in the copy,
            // where Unity's serializer turns them into empty or new ones.
            if (v == null) return null;
            if (v is Object) return MapObject(v, map);
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string) return v;
            if (StandIn(t)) return Deep(v, map);
            if (t.IsArray) {
                var a = (Array)v;
                Array r = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) r.SetValue(Ser(a.GetValue(i), map, depth), i);
                return r;
            }
            if (IsList(t)) {
                var r = (IList)Activator.CreateInstance(t);
                foreach (object x in (IList)v) r.Add(Ser(x, map, depth));
                return r;
            }
            if (depth >= MaxDepth) return t.IsValueType ? v : null;
            object copy = t.IsValueType ? Activator.CreateInstance(t) : NewInstance(t);
            for (Type b = t; b != null && b != typeof(object) && b != typeof(ValueType); b = b.BaseType)
                foreach (FieldInfo f in b.GetFields(Fields))
                    if (Serialized(f)) f.SetValue(copy, Ser(f.GetValue(v), map, depth + 1));
            return copy;
        }

        // A full copy of a stand-in's value: engine objects of the copied hierarchy are remapped, others shared.
        static object Deep(object v, Dictionary<object, object> map)
        {
            if (v == null) return null;
            if (v is Object) return MapObject(v, map);
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || v is Delegate || v is MemberInfo || t.IsPointer) return v;
            if (Plain(t)) return v;
            object copy;
            if (!t.IsValueType && map.TryGetValue(v, out copy)) return copy;
            if (t.IsArray) {
                var a = (Array)v;
                var r = (Array)a.Clone();
                map[v] = r;
                if (!Plain(t.GetElementType()))
                    for (int i = 0; i < a.Length && a.Rank == 1; i++) r.SetValue(Deep(a.GetValue(i), map), i);
                return r;
            }
            copy = t.IsValueType ? v : FormatterServices.GetUninitializedObject(t);
            if (!t.IsValueType) map[v] = copy;
            for (Type b = t; b != null && b != typeof(object) && b != typeof(ValueType); b = b.BaseType)
                foreach (FieldInfo f in b.GetFields(Fields)) f.SetValue(copy, Deep(f.GetValue(v), map));
            return copy;
        }

        static readonly Dictionary<Type, bool> plain = new Dictionary<Type, bool>();

        // A type whose values hold no references (copying the bits is a full copy).
        static bool Plain(Type t)
        {
            if (t.IsPrimitive || t.IsEnum) return true;
            if (!t.IsValueType) return false;
            bool p;
            if (plain.TryGetValue(t, out p)) return p;
            plain[t] = false;
            p = true;
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if (!Plain(f.FieldType)) p = false;
            return plain[t] = p;
        }

        // Serialization defaults of a new component: null strings, arrays, lists and serializable classes become empty.
        internal static void ApplyDefaults(Component c)
        {
            for (Type t = c.GetType(); !Core(t); t = t.BaseType) Defaults(c, t, 0);
        }

        static void Defaults(object obj, Type t, int depth)
        {
            foreach (FieldInfo f in t.GetFields(Fields)) {
                if (!Serialized(f)) continue;
                Type ft = f.FieldType;
                object v = f.GetValue(obj);
                if (v == null) {
                    if (ft == typeof(string)) v = "";
                    else if (ft.IsArray) v = Array.CreateInstance(ft.GetElementType(), 0);
                    else if (IsList(ft)) v = Activator.CreateInstance(ft);
                    else if (ft.IsClass && !typeof(Object).IsAssignableFrom(ft) && !StandIn(ft) && depth < MaxDepth) v = NewInstance(ft);
                    else continue;
                    f.SetValue(obj, v);
                }
                if (ft.IsClass && !ft.IsArray && !IsList(ft) && ft != typeof(string) && !typeof(Object).IsAssignableFrom(ft) && !StandIn(ft) && depth < MaxDepth)
                    for (Type b = ft; b != null && b != typeof(object); b = b.BaseType) Defaults(v, b, depth + 1);
            }
        }
    }
}
