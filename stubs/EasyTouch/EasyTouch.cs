// Stand-in for EasyTouch's static touch events (headless: the host feeds one finger through HostTouch*; see README).
using UnityEngine;

public static class EasyTouch
{
    public delegate void TouchHandler(Gesture gesture);

    public static event TouchHandler On_TouchStart;
    public static event TouchHandler On_TouchDown;
    public static event TouchHandler On_TouchUp;

    static Gesture finger;
    static float startTime, lastTime;

    public static GameObject GetCurrentPickedObject(int fingerIndex)
    {
        return finger != null && finger.fingerIndex == fingerIndex ? Pick(finger.position) : null;
    }

    // Host API (not EasyTouch's own): the start program's touches.
    public static void HostTouchStart(Vector2 screenPos)
    {
        startTime = lastTime = Time.realtimeSinceStartup;
        finger = new Gesture();
        finger.fingerIndex = 0;
        finger.touchCount = 1;
        finger.startPosition = finger.position = screenPos;
        finger.pickedObject = Pick(screenPos);
        Raise(On_TouchStart);
    }

    public static void HostTouchMove(Vector2 screenPos)
    {
        if (finger == null) {
            HostTouchStart(screenPos);
            return;
        }
        MoveTo(screenPos);
        Raise(On_TouchDown);
    }

    public static void HostTouchEnd(Vector2 screenPos)
    {
        if (finger == null)
            return;
        MoveTo(screenPos);
        Raise(On_TouchUp);
        finger = null;
    }

    static void MoveTo(Vector2 screenPos)
    {
        float now = Time.realtimeSinceStartup;
        finger.deltaPosition = screenPos - finger.position;
        finger.position = screenPos;
        finger.deltaTime = now - lastTime;
        finger.actionTime = now - startTime;
        lastTime = now;
    }

    static void Raise(TouchHandler handler)
    {
        if (handler != null)
            handler(finger.Clone());
    }

    // The topmost active object whose enabled collider holds the screen point, seen by the main camera (on a layer of its culling mask):
    // 3D colliders by their world bounds, 2D box colliders on their object's plane; nearest hit wins,
    // on a tie the later object (a child, or one made later) wins.
    public static GameObject Pick(Vector2 screenPos)
    {
        Camera cam = Camera.main;
        if (cam == null)
            return null;
        Ray ray = cam.ScreenPointToRay(screenPos);
        GameObject best = null;
        float bestDist = float.MaxValue;
        foreach (GameObject go in Engine.ActiveObjects()) {
            float dist;
            if ((cam.cullingMask & (1 << go.layer)) == 0)
                continue;
            foreach (Collider c in go.GetComponents<Collider>()) {
                Bounds b = c.bounds;
                if (c.enabled && !b.Contains(ray.origin) && b.IntersectRay(ray, out dist) && dist <= bestDist) {
                    best = go;
                    bestDist = dist;
                }
            }
            foreach (BoxCollider2D c in go.GetComponents<BoxCollider2D>()) {
                if (c.enabled && Hit2D(c, ray, out dist) && dist <= bestDist) {
                    best = go;
                    bestDist = dist;
                }
            }
        }
        return best;
    }

    static bool Hit2D(BoxCollider2D c, Ray ray, out float dist)
    {
        Transform t = c.transform;
        if (!new Plane(t.forward, t.position).Raycast(ray, out dist))
            return false;
        Vector3 local = t.InverseTransformPoint(ray.GetPoint(dist));
        return Mathf.Abs(local.x - c.offset.x) <= c.size.x * 0.5f && Mathf.Abs(local.y - c.offset.y) <= c.size.y * 0.5f;
    }
}
