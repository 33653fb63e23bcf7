/*
 * Adds or shapes PlaygroundSpline components on every active object whose name contains
 * mustInclude, through two inspector toggles. PerformApply adds a spline, and PerformSet, which
 * expects one already there, sets its points.
 */
using UnityEngine;
using PlaygroundSplines;

[ExecuteInEditMode]
public class SplinePlacer : MonoBehaviour {
	public bool PerformApply;
	public bool PerformSet;
	public string mustInclude;
    // Update is called once per frame
    void Update () 
    {
        if(PerformApply)
        {
            PerformApply = false;
            GameObject[] goes = GameObject.FindObjectsOfType<GameObject>();
            foreach (GameObject go in goes)
            {
                // An empty mustInclude matches every object, and each press adds another spline.
                if (go.name.Contains(mustInclude))
                {
                    PlaygroundSpline spline = go.AddComponent<PlaygroundSpline>();
                }
            }
        }
        if (PerformSet)
        {
            PerformSet = false;
            GameObject[] goes = GameObject.FindObjectsOfType<GameObject>();
            foreach (GameObject go in goes)
            {
                if (go.name.Contains(mustInclude))
                {
                    PlaygroundSpline spline = go.GetComponent<PlaygroundSpline>();
                    // Points run from the object's origin to its first child's local position,
                    // with the middle two lifted one unit; the object needs at least one child.
                    spline.SetPoints(Vector3.zero,
                           Vector3.up,
                     go.transform.GetChild(0).localPosition + Vector3.up,
                    go.transform.GetChild(0).localPosition);
                }
            }
        }
	}
}
