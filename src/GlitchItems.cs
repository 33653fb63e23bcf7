using UnityEngine;

public class GlitchItems : MonoBehaviour {

    public GameObject[] Positions;                  // Where will each clone reside
    public GameObject ContextItem;                  // What's in it for us?

    protected GameObject Spawned;                    // This will be the spawn of the context item
    protected ContextStoreItem MyContextItem;        // Owns the generation of context item

    /// <summary>
    /// Positions[0] holds the store item; the clones go to the rest.
    /// </summary>
    public void Start() {

        GameObject  Temp = Instantiate(ContextItem, Positions[0].transform.position, Quaternion.identity) as GameObject;         // Spawn it somewhere

        MyContextItem = Temp.GetComponent<ContextStoreItem>();

    }

    public void Update() {

        // Polls each frame because the store item fills Spawned later than this Start.
        if (Spawned == null) {
            Spawned = MyContextItem.Spawned;                                                            // What the result of Start? (one frame later...)

            if (Spawned != null) {

                // Made kinematic before cloning, so every clone copies the kinematic state and
                // stays put.
                Spawned.GetComponentInChildren<Rigidbody>().isKinematic = true;                         // Let the clones know when to stop...

                for (int i = 1; i < Positions.Length; i++) {

                    GameObject Temp = Instantiate(Spawned, Positions[i].transform.position, Quaternion.identity) as GameObject;
                    
                }

                // Disabled after one cloning pass so Update stops polling.
                this.enabled = false;
            }

        }

	}
}
