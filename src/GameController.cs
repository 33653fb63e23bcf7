/*
 * Registers a single GameController in Start and exposes its GameObject statically; a second
 * instance throws.
 */
using UnityEngine;
using System;

public class GameController : MonoBehaviour {

	protected static GameController instance;
	public static GameObject ControllerGameObject
	{
		// Reading this before Start has run throws a NullReferenceException, because instance is
		// still null.
		get { return instance.gameObject; }
	}

	// ┌──────────────────────────────────────────────────────────────────────────────┐
	// │ MonoBehaviour methods                                                        │
	// └──────────────────────────────────────────────────────────────────────────────┘
	private void Start () {
		if(instance == null) { instance = this;
		} else { throw new InvalidOperationException ( "We can't have more than one GameController instance!" ); }
	}
}
