using UnityEngine;
using ProBuilder2.Common;

public class testmesh : MonoBehaviour {

    pb_Object myPB;

	// Use this for initialization
	void Start () {
        myPB = GetComponent<pb_Object>();
	}
	
	// Update is called once per frame
	void Update () {
        // Lifts vertex 3 by 0.001 units every frame, about 0.06 units per second at 60 fps.
        // Refresh rebuilds the mesh after the move.
        pb_Object_Utility.TranslateVertices(myPB, new int[] { 3 }, new Vector3(0, 0.001f, 0));
        myPB.Refresh();
	}
}
