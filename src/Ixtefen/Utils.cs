// Shared helpers: time, text measuring, string conversions and small game-object tools.
using System;
using System.Collections;
using System.Globalization;
using TMPro;
using UnityEngine;

namespace Ixtefen
{
    public static class Utils
    {
        /// <summary>
        /// The epoch is marked UTC, so subtracting it from a universal time gives Unix seconds.
        /// </summary>
        static readonly DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static long GetGMTInSeconds()
        {
            return GetTimeStampInSeconds(DateTime.UtcNow);
        }

        // Unix seconds; a time that is not marked UTC is taken as local time.
        public static long GetTimeStampInSeconds(DateTime time)
        {
            // The cast drops any fraction of a second.
            return (long)(time.ToUniversalTime() - epoch).TotalSeconds;
        }

        // Whole hours (not wrapped at a day), minutes and seconds.
        public static void GetTime(long seconds, out int hours, out int minutes, out int secs)
        {
            // A negative span counts as zero, so a countdown past its end shows 0:00:00.
            if (seconds < 0)
                seconds = 0;
            // Example: 3725 seconds gives 1 hour, 2 minutes and 5 seconds; 90000 seconds gives 25
            // hours.
            hours = (int)(seconds / 3600);
            minutes = (int)(seconds % 3600 / 60);
            secs = (int)(seconds % 60);
        }

        // Whole days, then the hours and minutes left over.
        public static void GetTimeWithDay(long seconds, out int days, out int hours, out int minutes)
        {
            if (seconds < 0)
                seconds = 0;
            // Example: 90061 seconds gives 1 day, 1 hour and 1 minute; leftover seconds are
            // dropped.
            days = (int)(seconds / 86400);
            hours = (int)(seconds % 86400 / 3600);
            minutes = (int)(seconds % 3600 / 60);
        }

        public static IEnumerator WaitForSecondsIgnoreTimeScale(float seconds)
        {
            // Unscaled time keeps the wait running while Time.timeScale is 0; the coroutine checks
            // once per frame.
            float end = Time.unscaledTime + seconds;
            while (Time.unscaledTime < end)
                yield return null;
        }

        // The text's width; with scaled, in world units (times the label's lossy scale).
        public static float GetTextWidth(TextMeshPro label, bool scaled = false)
        {
            // The preferred width of the current text, in the label's local units.
            float width = label.GetPreferredValues(label.text).x;
            if (scaled)
                width *= label.transform.lossyScale.x;
            return width;
        }

        // Shrinks the font so that the text is no wider than maxWidth.
        public static void FitTextToWidth(TextMeshPro label, float maxWidth)
        {
            float width = GetTextWidth(label, true);
            // maxWidth is in world units, because the width is scaled. The font only shrinks,
            // never grows, and the width > 0 check avoids dividing by zero. Example: width 4,
            // maxWidth 3, font size 40 gives 30.
            if (width > maxWidth && width > 0)
                label.fontSize = label.fontSize * maxWidth / width;
        }

        // The store's localized price, or "N/A" while the product or its price is unknown.
        public static void SetPriceString(PurchasableItem item, TextMeshPro label)
        {
            label.text = item != null && !string.IsNullOrEmpty(item.localizedPriceString) ? item.localizedPriceString : "N/A";
        }

        public static int[] ConvertToIntArray(string csv)
        {
            // Split trims each part and drops empty ones, so "1,,2" gives [1, 2]; a part that is
            // not a number makes int.Parse throw.
            string[] parts = Split(csv);
            int[] result = new int[parts.Length];
            for (int i = 0; i < parts.Length; i++)
                result[i] = int.Parse(parts[i], CultureInfo.InvariantCulture);
            return result;
        }

        // Reads "1,0" (or "true,false").
        public static bool[] ConvertToBoolArray(string csv)
        {
            string[] parts = Split(csv);
            bool[] result = new bool[parts.Length];
            for (int i = 0; i < parts.Length; i++)
                result[i] = parts[i] == "1" || string.Equals(parts[i], "true", StringComparison.OrdinalIgnoreCase);
            return result;
        }

        public static float[] ConvertToFloatArray(string csv)
        {
            string[] parts = Split(csv);
            float[] result = new float[parts.Length];
            for (int i = 0; i < parts.Length; i++)
                result[i] = float.Parse(parts[i], CultureInfo.InvariantCulture);
            return result;
        }

        public static string ConvertToString(int[] values)
        {
            // Null gives an empty string; [1, 2, 3] gives "1,2,3", which ConvertToIntArray reads
            // back.
            if (values == null)
                return string.Empty;
            string[] parts = new string[values.Length];
            for (int i = 0; i < values.Length; i++)
                parts[i] = values[i].ToString(CultureInfo.InvariantCulture);
            return string.Join(",", parts);
        }

        public static string ConvertToString(bool value)
        {
            return value ? "1" : "0";
        }

        // "x,y"
        public static Vector2 ParseVector2(string text)
        {
            float[] v = ConvertToFloatArray(text);
            // Missing components become 0: "3" gives (3, 0) and "" gives (0, 0).
            return new Vector2(v.Length > 0 ? v[0] : 0, v.Length > 1 ? v[1] : 0);
        }

        public static float PlusOrMinus()
        {
            // Random.value lies in 0..1, so each sign comes up about half the time.
            return UnityEngine.Random.value < 0.5f ? -1f : 1f;
        }

        public static void SetLayerRecursively(GameObject go, int layer)
        {
            // A null object is ignored; otherwise every child below it gets the layer, depth
            // first.
            if (go == null)
                return;
            go.layer = layer;
            Transform t = go.transform;
            for (int i = 0; i < t.childCount; i++)
                SetLayerRecursively(t.GetChild(i).gameObject, layer);
        }

        public static void Swap<T>(ref T a, ref T b)
        {
            T tmp = a;
            a = b;
            b = tmp;
        }

        static string[] Split(string csv)
        {
            // Null or empty input gives an empty array, so the conversions above return
            // zero-length arrays.
            if (string.IsNullOrEmpty(csv))
                return new string[0];
            string[] parts = csv.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < parts.Length; i++)
                parts[i] = parts[i].Trim();
            return parts;
        }
    }
}
