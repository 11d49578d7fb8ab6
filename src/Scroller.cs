/*
 * A list that scrolls by dragging inside its mask. The items are children of this object, which
 * moves along the scroll direction from its rest place at the origin of its parent; the mask is a
 * rectangle of maskSize around that origin, as ScrollerItem expects. A vertical list may move up
 * and a horizontal one left, until its last item is in the mask. The static events tell the items
 * when a drag starts and stops, so they check their visibility meanwhile.
 */
using UnityEngine;

public class Scroller : MonoBehaviour {

	public delegate void ScrollAction(Scroller scroller);
	public static event ScrollAction OnScrollStart;
	public static event ScrollAction OnScrollStop;

	public Vector2 maskSize = new Vector2(4f, 5f);
	public bool isVertical = true;

	int fingerIndex = -1;
	bool isScrolling;
	Vector3 lastTouch;

	void OnEnable() {
		EasyTouch.On_TouchStart += On_TouchStart;
		EasyTouch.On_TouchDown += On_TouchDown;
		EasyTouch.On_TouchUp += On_TouchUp;
	}

	void OnDisable() {
		EasyTouch.On_TouchStart -= On_TouchStart;
		EasyTouch.On_TouchDown -= On_TouchDown;
		EasyTouch.On_TouchUp -= On_TouchUp;
		fingerIndex = -1;
		StopScroll();
	}

	/// <summary>
	/// Moves the list by a distance along the scroll direction, within its limits.
	/// </summary>
	public void ScrollBy(float distance) {
		float maxOffset = Mathf.Max(0f, ContentLength() - (isVertical ? maskSize.y : maskSize.x));
		Vector3 p = transform.localPosition;
		if (isVertical) {
			p.y = Mathf.Clamp(p.y + distance, 0f, maxOffset);
		} else {
			p.x = Mathf.Clamp(p.x + distance, -maxOffset, 0f);
		}
		transform.localPosition = p;
	}

	/// <summary>
	/// The span of the items along the scroll direction, from the first one's far edge to the
	/// last one's.
	/// </summary>
	float ContentLength() {
		float min = float.MaxValue, max = float.MinValue;
		foreach (ScrollerItem item in GetComponentsInChildren<ScrollerItem>()) {
			float p = isVertical ? item.position.y : item.position.x;
			float half = (isVertical ? item.size.y : item.size.x) * 0.5f;
			min = Mathf.Min(min, p - half);
			max = Mathf.Max(max, p + half);
		}
		return max > min ? max - min : 0f;
	}

	void On_TouchStart(Gesture gesture) {
		Vector3 p = ToMask(gesture.position);
		if (Mathf.Abs(p.x) <= maskSize.x * 0.5f && Mathf.Abs(p.y) <= maskSize.y * 0.5f) {
			fingerIndex = gesture.fingerIndex;
			lastTouch = p;
		}
	}

	void On_TouchDown(Gesture gesture) {
		if (gesture.fingerIndex != fingerIndex) {
			return;
		}
		Vector3 p = ToMask(gesture.position);
		float distance = isVertical ? p.y - lastTouch.y : p.x - lastTouch.x;
		lastTouch = p;
		if (distance == 0f) {
			return;
		}
		if (!isScrolling) {
			isScrolling = true;
			if (OnScrollStart != null) {
				OnScrollStart(this);
			}
		}
		ScrollBy(distance);
	}

	void On_TouchUp(Gesture gesture) {
		if (gesture.fingerIndex != fingerIndex) {
			return;
		}
		fingerIndex = -1;
		StopScroll();
	}

	void StopScroll() {
		if (!isScrolling) {
			return;
		}
		isScrolling = false;
		if (OnScrollStop != null) {
			OnScrollStop(this);
		}
	}

	/// <summary>
	/// A screen point in the space of the mask, that is of the parent.
	/// </summary>
	Vector3 ToMask(Vector2 screenPosition) {
		Camera cam = Camera.main;
		if (cam == null) {
			return new Vector3(float.MaxValue, float.MaxValue, 0f);
		}
		float distance = Vector3.Dot(transform.position - cam.transform.position, cam.transform.forward);
		Vector3 world = cam.ScreenToWorldPoint(new Vector3(screenPosition.x, screenPosition.y, distance));
		return transform.parent != null ? transform.parent.InverseTransformPoint(world) : world;
	}
}
