using UnityEngine;

public class RestDoomWipe : MonoBehaviour {
    public DoomStyleWipe dwipe;
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        if (Input.GetKeyDown(KeyCode.U))
        {
            dwipe.Reset();
        }

        if (Input.GetKeyDown(KeyCode.I))
        {
            dwipe.DoIt(-1);
        }
	}
}
