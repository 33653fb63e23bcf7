/*
 * Edit-mode toggle: setting Do reassigns every active EscapePodSpawnable's BenchPosition and
 * FoodPosition to its child Bench and FoodDispenser transforms.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ResetBenchHealth : MonoBehaviour {

    public bool Do;
	
	// Update is called once per frame
	void Update () {
	    if(Do)
        {
            Do = false;
            EscapePodSpawnable[] pods = FindObjectsOfType<EscapePodSpawnable>();
            foreach (EscapePodSpawnable pod in pods)
            {
                pod.BenchPosition = pod.GetComponentInChildren<Bench>().transform;
                pod.FoodPosition = pod.GetComponentInChildren<FoodDispenser>().transform;
                Debug.Log("reset");
            }
        }
        
	}
}
