/*
 * The effect of a collected energy flying into the energy cell. Init places it at the start, draws
 * its sprites at the given sorting order and moves it to the end in the given time; then it sends
 * the callback message, with its parameter, to the receiver and destroys itself.
 */
using System.Collections;
using UnityEngine;

public class CollectedEnergyUse : MonoBehaviour {

	public void Init(Vector3 startPosition, Vector3 endPosition, float time, int sortingOrder, GameObject receiver, object callbackParameter, string callbackMethod) {
		transform.position = startPosition;
		foreach (Renderer r in GetComponentsInChildren<Renderer>()) {
			r.sortingOrder = sortingOrder;
		}

		StartCoroutine(Fly(startPosition, endPosition, time, receiver, callbackParameter, callbackMethod));
	}

	IEnumerator Fly(Vector3 startPosition, Vector3 endPosition, float time, GameObject receiver, object callbackParameter, string callbackMethod) {
		for (float t = 0f; t < time; t += Time.unscaledDeltaTime) {
			// Eases in, so the energy speeds up towards the cell.
			float k = t / time;
			transform.position = Vector3.Lerp(startPosition, endPosition, k * k);
			yield return null;
		}
		transform.position = endPosition;

		if (receiver != null && !string.IsNullOrEmpty(callbackMethod)) {
			receiver.SendMessage(callbackMethod, callbackParameter, SendMessageOptions.DontRequireReceiver);
		}
		Destroy(gameObject);
	}
}
