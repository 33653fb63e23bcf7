using UnityEngine;
using System.Collections;

internal class SafeAreaBackgroundCamera : MonoBehaviour {
	private void Start() {
		SafeAreaCameraAdjuster.SafeAreaRatioChangedEvent += OnSafeAreaRatioChanged;
		// The camera stays hidden until a safe area change and is shown for one second after each
		// one.
		gameObject.SetActive(false);
	}

	private void OnDestroy() {
		SafeAreaCameraAdjuster.SafeAreaRatioChangedEvent -= OnSafeAreaRatioChanged;
	}

	private void OnSafeAreaRatioChanged() {
		gameObject.SetActive(true);
		// A new change while still visible replaces the running timer, so the camera stays shown
		// one second after the latest change.
		StopAllCoroutines();
		StartCoroutine(DelayedDisable());
	}

	private IEnumerator DelayedDisable() {
		yield return new WaitForSeconds(1f);
		gameObject.SetActive(false);
	}
}
