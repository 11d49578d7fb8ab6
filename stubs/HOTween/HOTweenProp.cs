// Stand-in helper for HOTween: one tweened field or property, found by reflection (headless; see README).
using System;
using System.Reflection;
using UnityEngine;

namespace Holoville.HOTween.Core
{
    internal sealed class HOTweenProp
    {
        private const BindingFlags Flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly;

        internal readonly string name;
        private readonly object value;
        private readonly bool relative;
        private FieldInfo field;
        private PropertyInfo property;
        private Type type;
        private float[] from, to;

        internal HOTweenProp(string name, object value, bool relative)
        {
            this.name = name;
            this.value = value;
            this.relative = relative;
        }

        internal HOTweenProp Bind(object target)
        {
            var p = new HOTweenProp(name, value, relative);
            for (Type t = target.GetType(); t != null; t = t.BaseType) {
                p.field = t.GetField(name, Flags);
                if (p.field != null) { p.type = p.field.FieldType; break; }
                p.property = t.GetProperty(name, Flags);
                if (p.property != null && p.property.CanRead && p.property.CanWrite) { p.type = p.property.PropertyType; break; }
                p.property = null;
            }
            if (p.type == null || Size(p.type) == 0) {
                Debug.LogWarning("HOTween: " + target.GetType().Name + " has no tweenable member \"" + name + "\"");
                return null;
            }
            return p;
        }

        // To: from the current value to the given one (or current + given).
        internal void CaptureTo(object target)
        {
            from = ToArray(Get(target));
            to = Fit(ToArray(value), from.Length);
            if (relative) to = Add(from, to, 1);
        }

        // From: from the given value (or current + given) back to the current one; applied at once.
        internal void CaptureFrom(object target)
        {
            to = ToArray(Get(target));
            from = Fit(ToArray(value), to.Length);
            if (relative) from = Add(to, from, 1);
            Set(target, FromArray(from));
        }

        internal void Render(object target, float e, int loop)
        {
            float[] a = from, b = to;
            if (loop != 0 && type != typeof(Quaternion)) {
                a = Add(a, Add(b, a, -1), loop);
                b = Add(b, Add(to, from, -1), loop);
            }
            float[] r = new float[a.Length];
            if (type == typeof(Quaternion)) Slerp(a, b, e, r);
            else for (int i = 0; i < r.Length; i++) r[i] = a[i] + (b[i] - a[i]) * e;
            Set(target, FromArray(r));
        }

        private object Get(object target) { return field != null ? field.GetValue(target) : property.GetValue(target, null); }

        private void Set(object target, object v)
        {
            if (field != null) field.SetValue(target, v);
            else property.SetValue(target, v, null);
        }

        /// <summary>
        /// Only these member types can be tweened here, and Bind refuses any other; HOTween's
        /// plugins also tween other types, such as Color32, Rect and string.
        /// </summary>
        private static int Size(Type t)
        {
            if (t == typeof(float) || t == typeof(int) || t == typeof(double) || t == typeof(long)) return 1;
            if (t == typeof(Vector2)) return 2;
            if (t == typeof(Vector3)) return 3;
            if (t == typeof(Vector4) || t == typeof(Color) || t == typeof(Quaternion)) return 4;
            return 0;
        }

        private static float[] ToArray(object v)
        {
            if (v is Vector2 v2) return new[] { v2.x, v2.y };
            if (v is Vector3 v3) return new[] { v3.x, v3.y, v3.z };
            if (v is Vector4 v4) return new[] { v4.x, v4.y, v4.z, v4.w };
            if (v is Color c) return new[] { c.r, c.g, c.b, c.a };
            if (v is Quaternion q) return new[] { q.x, q.y, q.z, q.w };
            return new[] { Convert.ToSingle(v) };
        }

        private object FromArray(float[] a)
        {
            if (type == typeof(float)) return a[0];
            if (type == typeof(int)) return (int)Math.Round(a[0]);
            if (type == typeof(double)) return (double)a[0];
            if (type == typeof(long)) return (long)Math.Round(a[0]);
            if (type == typeof(Vector2)) return new Vector2(a[0], a[1]);
            if (type == typeof(Vector3)) return new Vector3(a[0], a[1], a[2]);
            if (type == typeof(Vector4)) return new Vector4(a[0], a[1], a[2], a[3]);
            if (type == typeof(Color)) return new Color(a[0], a[1], a[2], a[3]);
            return new Quaternion(a[0], a[1], a[2], a[3]);
        }

        // A shorter value is padded with 0 (as Vector2 -> Vector3), a longer one cut.
        private static float[] Fit(float[] a, int n)
        {
            if (a.Length == n) return a;
            var r = new float[n];
            Array.Copy(a, r, Math.Min(n, a.Length));
            return r;
        }

        private static float[] Add(float[] a, float[] b, float k)
        {
            var r = new float[a.Length];
            for (int i = 0; i < r.Length; i++) r[i] = a[i] + b[i] * k;
            return r;
        }

        private static void Slerp(float[] a, float[] b, float t, float[] r)
        {
            float dot = a[0] * b[0] + a[1] * b[1] + a[2] * b[2] + a[3] * b[3];
            float sign = dot < 0f ? -1f : 1f;
            dot *= sign;
            float wa = 1f - t, wb = t * sign;
            if (dot < 0.9995f) {
                double th = Math.Acos(dot), s = Math.Sin(th);
                wa = (float)(Math.Sin((1f - t) * th) / s);
                wb = (float)(Math.Sin(t * th) / s) * sign;
            }
            float len = 0f;
            for (int i = 0; i < 4; i++) { r[i] = a[i] * wa + b[i] * wb; len += r[i] * r[i]; }
            len = (float)Math.Sqrt(len);
            if (len > 0f) for (int i = 0; i < 4; i++) r[i] /= len;
        }
    }
}
