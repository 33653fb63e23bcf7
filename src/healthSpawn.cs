using UnityEngine;

public class healthSPawn : MonoBehaviour {

    HealthHandler hh;
    public GameObject activateWhenDead;

	// Use this for initialization
	void Start () {
        hh = gameObject.GetComponent<HealthHandler>();
    }
	
	// Update is called once per frame
	void Update () {
	    // The activeSelf check keeps SetActive from being called again every frame once the object
	    // is shown.
	    if(hh.health <= 0 && !activateWhenDead.activeSelf) {
            activateWhenDead.SetActive(true);
        }
	}
}
