// Stand-in for iTween: path math, Hash and the camera fade (headless; see README).
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    private static GameObject cameraFade;

    private float fadeFrom, fadeTo, fadeTime, fadeDelay, fadeElapsed;
    private bool fading, fadeBegun, fadeUnscaled;
    private Hashtable fadeArgs;

    public static Hashtable Hash(params object[] args)
    {
        var table = new Hashtable(args.Length / 2);
        if (args.Length % 2 != 0) {
            Debug.LogError("iTween.Hash: arguments must come in name, value pairs");
            return null;
        }
        for (int i = 0; i < args.Length; i += 2) table[args[i]] = args[i + 1];
        return table;
    }

    public static float PathLength(Vector3[] path)
    {
        if (path == null || path.Length < 2) return 0f;
        Vector3[] pts = ControlPoints(path);
        int steps = path.Length * 20;
        float length = 0f;
        Vector3 prev = Interp(pts, 0f);
        for (int i = 1; i <= steps; i++) {
            Vector3 p = Interp(pts, (float)i / steps);
            length += Vector3.Distance(prev, p);
            prev = p;
        }
        return length;
    }

    public static Vector3 PointOnPath(Vector3[] path, float percent)
    {
        if (path.Length < 2) return path[0];
        return Interp(ControlPoints(path), percent);
    }

    /// <summary>
    /// Draws nothing in this stub, unlike iTween, whose DrawPath draws the curve with Gizmos lines
    /// for use in OnDrawGizmos.
    /// </summary>
    public static void DrawPath(Vector3[] path, Color color) { }

    /// <summary>
    /// Draws nothing here, unlike iTween, which draws the straight segments with Gizmos.
    /// </summary>
    public static void DrawLine(Vector3[] line, Color color) { }

    public static Texture2D CameraTexture(Color color)
    {
        var texture = new Texture2D(1, 1);
        texture.SetPixel(0, 0, color);
        texture.Apply();
        return texture;
    }

    public static GameObject CameraFadeAdd(Texture2D texture)
    {
        if (cameraFade != null) return cameraFade;
        cameraFade = new GameObject("iTween Camera Fade");
        cameraFade.transform.position = new Vector3(0.5f, 0.5f, 1000f);
        GUITexture gui = cameraFade.AddComponent<GUITexture>();
        gui.texture = texture;
        gui.color = new Color(0.5f, 0.5f, 0.5f, 0f);
        return cameraFade;
    }

    public static void CameraFadeTo(float amount, float time) { CameraFadeTo(Hash("amount", amount, "time", time)); }

    public static void CameraFadeTo(Hashtable args) { StartFade(args, false); }

    public static void CameraFadeFrom(float amount, float time) { CameraFadeFrom(Hash("amount", amount, "time", time)); }

    public static void CameraFadeFrom(Hashtable args) { StartFade(args, true); }

    // Fades the overlay's alpha to "amount" (To) or from "amount" back to its current alpha (From).
    private static void StartFade(Hashtable args, bool from)
    {
        if (cameraFade == null) {
            Debug.LogError("iTween: no camera fade object; call CameraFadeAdd first");
            return;
        }
        iTween fader = cameraFade.GetComponent<iTween>();
        if (fader == null) fader = cameraFade.AddComponent<iTween>();
        float amount = Arg(args, "amount", 0f);
        fader.fadeArgs = args;
        fader.fadeTime = Arg(args, "time", 1f);
        fader.fadeDelay = Arg(args, "delay", 0f);
        fader.fadeUnscaled = args["ignoretimescale"] is bool b && b;
        fader.fadeElapsed = 0f;
        fader.fading = true;
        fader.fadeBegun = from;
        if (from) {
            fader.fadeTo = fader.Alpha;
            fader.fadeFrom = amount;
            fader.Alpha = amount;
        } else {
            fader.fadeTo = amount;
        }
    }

    private void Update()
    {
        if (!fading) return;
        float dt = fadeUnscaled ? Time.unscaledDeltaTime : Time.deltaTime;
        if (fadeDelay > 0f) {
            fadeDelay -= dt;
            if (fadeDelay > 0f) return;
            dt = -fadeDelay;
            fadeDelay = 0f;
        }
        if (!fadeBegun) {
            fadeBegun = true;
            fadeFrom = Alpha;
        }
        fadeElapsed += dt;
        // The fade here is always linear and any "easetype" entry is ignored, unlike iTween, which
        // eases the camera fade by that argument.
        float p = fadeTime > 0f ? Math.Min(1f, fadeElapsed / fadeTime) : 1f;
        Alpha = fadeFrom + (fadeTo - fadeFrom) * p;
        if (p < 1f) return;
        fading = false;
        var method = fadeArgs["oncomplete"] as string;
        if (string.IsNullOrEmpty(method)) return;
        var receiver = fadeArgs["oncompletetarget"] as GameObject;
        if (receiver == null) receiver = gameObject;
        object parms = fadeArgs["oncompleteparams"];
        if (parms == null) receiver.SendMessage(method);
        else receiver.SendMessage(method, parms);
    }

    private float Alpha
    {
        get { return GetComponent<GUITexture>().color.a; }
        set {
            GUITexture gui = GetComponent<GUITexture>();
            Color c = gui.color;
            c.a = value;
            gui.color = c;
        }
    }

    private static float Arg(Hashtable args, string name, float fallback)
    {
        object v = args[name];
        return v == null ? fallback : Convert.ToSingle(v);
    }

    // The path with one extra control point at each end (mirrored, or wrapped for a closed loop).
    private static Vector3[] ControlPoints(Vector3[] path)
    {
        int n = path.Length;
        var pts = new Vector3[n + 2];
        Array.Copy(path, 0, pts, 1, n);
        if (n > 2 && path[0] == path[n - 1]) {
            pts[0] = path[n - 2];
            pts[n + 1] = path[1];
        } else {
            pts[0] = path[0] + (path[0] - path[1]);
            pts[n + 1] = path[n - 1] + (path[n - 1] - path[n - 2]);
        }
        return pts;
    }

    // Catmull-Rom through the points; t in 0..1 spread evenly over the segments.
    private static Vector3 Interp(Vector3[] pts, float t)
    {
        int sections = pts.Length - 3;
        int cur = Math.Max(0, Math.Min((int)Math.Floor(t * sections), sections - 1));
        float u = t * sections - cur;
        Vector3 a = pts[cur], b = pts[cur + 1], c = pts[cur + 2], d = pts[cur + 3];
        return 0.5f * ((-a + 3f * b - 3f * c + d) * (u * u * u)
                     + (2f * a - 5f * b + 4f * c - d) * (u * u)
                     + (-a + c) * u
                     + 2f * b);
    }
}
