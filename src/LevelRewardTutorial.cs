/*
 * Shows how to slash the reward box: a hand swipes across it a few times, in unscaled time, and
 * then the tutorial sends OnTutorialAnimDidFinish to onAnimCompleteReceiverObject.
 */
using System.Collections;
using UnityEngine;

public class LevelRewardTutorial : MonoBehaviour {

	public GameObject onAnimCompleteReceiverObject;

	[Header("Linked Objects")]
	public Transform hand;

	public int swipeCount = 2;
	public float swipeTime = 0.8f;
	public Vector3 swipeStart = new Vector3(-1.2f, 0.6f, 0f);
	public Vector3 swipeEnd = new Vector3(1.2f, -0.6f, 0f);

	IEnumerator Start() {
		Transform t = hand != null ? hand : transform;
		Vector3 rest = t.localPosition;

		for (int i = 0; i < swipeCount; i++) {
			for (float time = 0f; time < swipeTime; time += Time.unscaledDeltaTime) {
				t.localPosition = rest + Vector3.Lerp(swipeStart, swipeEnd, time / swipeTime);
				yield return null;
			}
		}
		t.localPosition = rest;

		if (onAnimCompleteReceiverObject != null) {
			onAnimCompleteReceiverObject.SendMessage("OnTutorialAnimDidFinish", SendMessageOptions.DontRequireReceiver);
		}
	}
}
