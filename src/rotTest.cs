/*
 * Ticking Do draws a debug ray for each Euler rotation on a grid that steps down from 360 by
 * DegreeIncrement, then logs the elapsed milliseconds.
 */
using UnityEngine;
using System.Collections;

[ExecuteInEditMode]
public class rotTest : MonoBehaviour {

    public bool Do;
    Vector3 RotTest = new Vector3(360f, 360f, 360f);
    public float DegreeIncrement = 1f;

	// Update is called once per frame
	void Update () {
        if(Do) {
            Do = false;
            StartCoroutine(doing());
        }
	}

    IEnumerator doing() {


        System.Diagnostics.Stopwatch watch = new System.Diagnostics.Stopwatch();

        watch.Start();

        int count = 0;
        // With an increment of 1, each loop runs 360 times, which gives 46,656,000 rays. All of
        // them are drawn before the first yield, so the whole pass runs in one frame.
        for (float x = 360; x > 0; x-= DegreeIncrement) {
            for (float y = 360; y > 0; y -= DegreeIncrement)
            {
                for (float z = 360; z > 0; z -= DegreeIncrement)
                {
                    count++;
                    Vector3 c = new Vector3(x, y, z);
                    // Each ray's color encodes its angles, and each channel is an angle divided by
                    // 360, in the range (0,1].
                    Debug.DrawRay(this.transform.position, Quaternion.Euler(c) * Vector3.forward, new Color(x / 360f, y / 360f, z / 360f), 5);
                }
            }
        }

        Debug.Log(watch.ElapsedMilliseconds);

        yield return new WaitForSeconds(0.0001f);
    }
}
