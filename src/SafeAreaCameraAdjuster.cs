/*
 * Ties a Camera's viewport rect to UnscaledRect, whose setter writes both; Awake copies the
 * camera's starting rect in, or logs an error and removes itself when no Camera is present.
 */
using System;
using UnityEngine;

internal class SafeAreaCameraAdjuster : MonoBehaviour {
	public static event Action SafeAreaRatioChangedEvent;

	private static int ms_currentFrame;
	private static float ms_cachedSafeAreaRatio = 1f;

	private Camera m_camera;
	private Rect m_unscaledRect = new Rect(0f, 0f, 1f, 1f);
	private float m_safeAreaRatio = 1f;

	public Rect UnscaledRect {
		get { return m_unscaledRect; }
		set {
			m_unscaledRect = value;
			m_camera.rect = value;
		}
	}

	private void Awake() {
		m_camera = GetComponent<Camera>();
		if (m_camera == null) {
			Debug.LogError("Tried to use SafeAreaCameraAdjuster on object (" + gameObject + ") without a Camera component");
			Destroy(this);
			return;
		}
		UnscaledRect = m_camera.rect;
	}
}
