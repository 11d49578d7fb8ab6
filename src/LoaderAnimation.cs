/*
 * A spinning loader. Show makes it appear and turn after a delay; Hide stops it, shrinking it
 * away first when animated. It runs in unscaled time, so it also turns while the game is paused.
 */
using System.Collections;
using UnityEngine;

public class LoaderAnimation : MonoBehaviour {

	const float hideTime = 0.15f;

	[Header("Linked Objects")]
	public Transform spinner;

	public float degreesPerSecond = 360f;

	bool isTurning;
	Vector3 restScale;

	void Awake() {
		if (spinner == null) {
			spinner = transform;
		}
		restScale = spinner.localScale;
		SetVisible(false);
	}

	public void Show(float delay) {
		StopAllCoroutines();
		StartCoroutine(ShowRoutine(delay));
	}

	public void Hide(bool animated) {
		StopAllCoroutines();
		if (animated && gameObject.activeInHierarchy) {
			StartCoroutine(HideRoutine());
		} else {
			isTurning = false;
			SetVisible(false);
		}
	}

	IEnumerator ShowRoutine(float delay) {
		yield return StartCoroutine(Ixtefen.Utils.WaitForSecondsIgnoreTimeScale(delay));
		spinner.localScale = restScale;
		SetVisible(true);
		isTurning = true;
	}

	IEnumerator HideRoutine() {
		for (float t = 0f; t < hideTime; t += Time.unscaledDeltaTime) {
			spinner.localScale = restScale * (1f - t / hideTime);
			yield return null;
		}
		isTurning = false;
		SetVisible(false);
		spinner.localScale = restScale;
	}

	void Update() {
		if (isTurning) {
			spinner.Rotate(0f, 0f, -degreesPerSecond * Time.unscaledDeltaTime);
		}
	}

	void SetVisible(bool visible) {
		foreach (Renderer r in GetComponentsInChildren<Renderer>(true)) {
			r.enabled = visible;
		}
	}
}
