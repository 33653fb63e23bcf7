/*
 * Ticking Perform replaces each shared-material slot equal to toFind with replaceWith on every
 * scene MeshRenderer, logs each switch, then logs Accept.
 */
using UnityEngine;

[ExecuteInEditMode]
public class switchdefaultmat : MonoBehaviour {

    public bool Perform;
    public Material toFind;
    public Material replaceWith;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	    if(Perform) {
            // This is false, which clears the flag so each tick makes one pass.
            Perform = !true;

            MeshRenderer[] render = FindObjectsOfType<MeshRenderer>();
            foreach(Renderer r in render) {
                // sharedMaterials gives back an array copy, so changes are made in mats and must
                // be assigned back to take effect.
                Material[] mats = r.sharedMaterials;
                for (int i = 0; i < r.sharedMaterials.Length; i++) {
                    if(r.sharedMaterials[i] == toFind) {
                        mats[i] = replaceWith;
                        Debug.Log("Switched Material");
                        r.sharedMaterials = mats;    
                    }
                }
            }

            Debug.Log("Accept");
		}
	}
}
