/*
 * Places a pair of stereo aiming reticles. Each LateUpdate hides both reticles when no weapon is
 * wielded, raycasts along the parent's forward to find the target distance, then moves each
 * reticle to the point where the target appears in its eye camera, drawn 0.2 units from that
 * camera.
 */
using UnityEngine;

public class occulusAimer : MonoBehaviour {
	public Camera occulusEyeLeft, occulusEyeRight;
    vp_FPPlayerEventHandler player;
    public GameObject aimerRight;
    vp_FPCamera standardFPCamera;
    bool hasEquiped = false;
    float startYSpeed;
    public float factor = 1f;
    // Use this for initialization
    void Start () {
        player = transform.root.GetComponentInChildren<vp_FPPlayerEventHandler>();
        standardFPCamera = GameObject.FindObjectOfType<vp_FPCamera>();
        startYSpeed = standardFPCamera.MouseSensitivity.y;
    }
	
	// Update is called once per frame
	void LateUpdate () {
        bool wielded = player.CurrentWeaponWielded.Get();
        if (!wielded)
        {
            GetComponent<Renderer>().enabled = false;
            aimerRight.GetComponent<Renderer>().enabled = false;
        }
    else
    {
        hasEquiped = true;
        GetComponent<Renderer>().enabled = true;
        aimerRight.GetComponent<Renderer>().enabled = true;
    }
        // The raycast ignores the player's own layer.
        int layerMask = Strafe_Utils.AllLayersExcept(new int[] { LayerNumber.Player });

        Ray ray;
        RaycastHit hit;

        // The ray starts factor units behind the parent, and factor is then subtracted from the
        // hit distance. With factor 1, a hit at 11 gives dist 10 from the parent; with no hit
        // within 50, dist is 50.
        Vector3 pos = base.transform.parent.position;
        pos -= base.transform.parent.forward * factor;


        float dist;
        ray = new Ray(pos, gameObject.transform.parent.forward);
        if (Physics.Raycast(ray, out hit, 50, layerMask))
            dist = (hit.distance - factor);
        else
            dist = 50;


        gameObject.transform.localPosition = new Vector3(0, 0, dist);

        // Projects the target point into the left eye's viewport and pulls it back to 0.2 units
        // along the same view ray, so the reticle covers the target on screen while being drawn
        // close to the camera.
        Vector3 pointOne = occulusEyeLeft.WorldToViewportPoint(gameObject.transform.position);
        gameObject.transform.position = occulusEyeLeft.ViewportToWorldPoint(new Vector3(pointOne.x,pointOne.y,0.2f));


        aimerRight.transform.localPosition = new Vector3(0, 0, dist);

        // Repeats the projection for the right eye with that eye's camera.
        Vector3 pointTwo = occulusEyeRight.WorldToViewportPoint(aimerRight.transform.position);
        aimerRight.transform.position = occulusEyeRight.ViewportToWorldPoint(new Vector3(pointTwo.x, pointTwo.y, 0.2f));
    }
}
