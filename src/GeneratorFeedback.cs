/*
 * Shows Materials[0] while KeyCardIcons.caveGenerator is false and Materials[1] while it is true,
 * reassigning only when the current main texture differs.
 */
using UnityEngine;

public class GeneratorFeedback : MonoBehaviour {

    public Material[] Materials;
    protected MeshRenderer MR;

    void Start () {
        MR = GetComponent<MeshRenderer>();
	}
	
	void Update () {

        if (!KeyCardIcons.caveGenerator) {
            if (MR.material.mainTexture != Materials[0].mainTexture) {
                MR.material = Materials[0];
            }
        } else {
            if (MR.material.mainTexture != Materials[1].mainTexture) {
                MR.material = Materials[1];
            }
        }
	}
}
