using UnityEngine;

/// <summary>
/// Sits on the "QuickRestart" prefab, made just before scene 0 is loaded again; it outlives the load
/// so the new main menu can tell a restart from a fresh start, and the menu removes it.
/// </summary>
public class QuickRestartController : MonoBehaviour {

	public static QuickRestartController controller;

	void Awake() {
		if (controller != null && controller != this) {
			Destroy(controller.gameObject);
		}
		controller = this;
		DontDestroyOnLoad(gameObject);
	}

	void OnDestroy() {
		if (controller == this) {
			controller = null;
		}
	}
}
