/*
 * Describes one stop in main menu navigation: a local rotation target, neighbors in four
 * directions, and hover, unhover and confirm events, all set in the inspector. It caches its
 * Collider in Start.
 */
using UnityEngine;

public class MainMenuNavTarget : MonoBehaviour {

	[SerializeField]
	public Vector3 LocalEulerTarget;
	[SerializeField]
	public MainMenuNavTarget UpNav;
	[SerializeField]
	public MainMenuNavTarget DownNav;
	[SerializeField]
	public MainMenuNavTarget LeftNav;
	[SerializeField]
	public MainMenuNavTarget RightNav;

	[SerializeField]
	public UnityEngine.Events.UnityEvent OnHovered;
	[SerializeField]
	public UnityEngine.Events.UnityEvent OnUnhovered;
	[SerializeField]
	public UnityEngine.Events.UnityEvent OnConfirm;

	// Use this for initialization
	void Start () {
		this.TargetCollider = this.GetComponent<Collider> ();
	}

	public Collider TargetCollider { get; private set; }

}
