/*
 * A coroutine started in Start toggles the Renderer every blinkSpeed seconds for as long as doIt
 * stays true.
 */
using UnityEngine;
using System.Collections;

public class pkBlink : MonoBehaviour {

    Renderer r;
    public float blinkSpeed = 0.4f;
    bool doIt = true;

	// Use this for initialization
	void Start () {
        r = this.gameObject.GetComponent<Renderer>();
        StartCoroutine(Blink());
	}

    IEnumerator Blink() {
        while (doIt) {
            // blinkSpeed is read on each loop, so a change applies from the next wait.
            yield return new WaitForSeconds(blinkSpeed);
            r.enabled = !r.enabled;
        }
    }
}
