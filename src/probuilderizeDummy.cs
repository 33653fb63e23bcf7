/*
 * Exposes a Perform toggle, but Start and Update are empty, so the component does nothing when
 * run.
 */
using UnityEngine;
using ProBuilder2.Common;
using ProBuilder2.MeshOperations;

[ExecuteInEditMode]
public class probuilderizeDummy : MonoBehaviour {

    public bool Perform;

	// Use this for initialization
	void Start () {
	}

    void Update() {
    }
}
