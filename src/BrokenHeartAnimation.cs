/*
 * A heart that pops up and breaks in two, for the energy a failed level takes. Play reports the
 * moment it breaks, then the end of the animation, after which the object destroys itself. The
 * animation runs in unscaled time.
 */
using System;
using System.Collections;
using UnityEngine;

public class BrokenHeartAnimation : MonoBehaviour {

	const float popTime = 0.25f;
	const float holdTime = 0.35f;
	const float breakTime = 0.5f;

	[Header("Linked Objects")]
	public SpriteRenderer heart;
	public SpriteRenderer leftHalf;
	public SpriteRenderer rightHalf;

	public void Play(Action onChange, Action onFinish) {
		StopAllCoroutines();
		StartCoroutine(PlayRoutine(onChange, onFinish));
	}

	public void Destroy() {
		Destroy(gameObject);
	}

	IEnumerator PlayRoutine(Action onChange, Action onFinish) {
		Vector3 scale = transform.localScale;
		SetHalvesVisible(false);

		for (float t = 0f; t < popTime; t += Time.unscaledDeltaTime) {
			transform.localScale = scale * (t / popTime);
			yield return null;
		}
		transform.localScale = scale;

		for (float t = 0f; t < holdTime; t += Time.unscaledDeltaTime) {
			yield return null;
		}

		// The heart breaks: the halves replace it and drift apart while fading out.
		SetHalvesVisible(true);
		if (onChange != null) {
			onChange();
		}

		Vector3 left = leftHalf != null ? leftHalf.transform.localPosition : Vector3.zero;
		Vector3 right = rightHalf != null ? rightHalf.transform.localPosition : Vector3.zero;
		for (float t = 0f; t < breakTime; t += Time.unscaledDeltaTime) {
			float k = t / breakTime;
			MoveHalf(leftHalf, left + new Vector3(-0.3f * k, -0.5f * k, 0f), 1f - k);
			MoveHalf(rightHalf, right + new Vector3(0.3f * k, -0.5f * k, 0f), 1f - k);
			yield return null;
		}

		if (onFinish != null) {
			onFinish();
		}
		Destroy(gameObject);
	}

	void SetHalvesVisible(bool broken) {
		if (heart != null) {
			heart.enabled = !broken;
		}
		if (leftHalf != null) {
			leftHalf.enabled = broken;
		}
		if (rightHalf != null) {
			rightHalf.enabled = broken;
		}
	}

	static void MoveHalf(SpriteRenderer half, Vector3 position, float alpha) {
		if (half == null) {
			return;
		}
		half.transform.localPosition = position;
		Color c = half.color;
		c.a = alpha;
		half.color = c;
	}
}
