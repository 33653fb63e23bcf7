/*
 * Activates scientists in list order as elapsed time passes each matching entry in times. Both
 * lists are consumed from the front, at most one per frame.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScientistController : MonoBehaviour {
    [SerializeField]
    private List<Animator> ScientistsMove;
    [SerializeField]
    private List<float> times;
    protected float time;

    void Update () {
    	time += Time.deltaTime;
    	if(times.Count > 0 && time > times[0]) {
        	ScientistsMove[0].gameObject.SetActive(true);
        	ScientistsMove.RemoveAt(0);
        	times.RemoveAt(0);
    	}
	}
}
