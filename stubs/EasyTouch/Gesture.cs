// Stand-in for EasyTouch's Gesture: one finger's touch as passed to the touch events (headless; see README).
using UnityEngine;

public class Gesture
{
    public int fingerIndex;
    public int touchCount;
    public Vector2 startPosition;
    public Vector2 position;
    public Vector2 deltaPosition;
    public float actionTime;
    public float deltaTime;
    public GameObject pickedObject;

    // The object under the finger now (pickedObject stays the one picked at touch start).
    public GameObject GetCurrentPickedObject()
    {
        return EasyTouch.Pick(position);
    }

    internal Gesture Clone()
    {
        return (Gesture)MemberwiseClone();
    }
}
