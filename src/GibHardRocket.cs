using UnityEngine;

public class GibHardRocket : MonoBehaviour {

    private Exploder MyExploder;
    private Transform MuzzlePosition;
    public float Speed = 5;

	void OnEnable () {

        // Assumes an object named muzzle exists when the rocket is enabled.
        MuzzlePosition = GameObject.Find("muzzle").transform;

        transform.position = MuzzlePosition.position;       // Rocket starts at muzzle position
        transform.rotation = MuzzlePosition.rotation;

        // The same -90 degree y turn is applied after every LookAt so the mesh faces its flight
        // path.
        transform.Rotate(new Vector3(0, -90, 0));           // Correction

        MyExploder = GetComponent<Exploder>();              // Owner of explosion behavior
    }

    void Update() {
        // Steps at most Speed times deltaTime toward the shared LightPosition, so retargeting the
        // laser steers the rocket.
        transform.position = Vector3.MoveTowards(transform.position, GibHardController.LightPosition, Speed * Time.deltaTime); // Fly towards the light
        transform.LookAt(GibHardController.LightPosition);
        transform.Rotate(new Vector3(0, -90, 0));
    }

    private void OnTriggerEnter(Collider col) {

        // Triggers, layer 18 and anything under the StrafeMan root never set it off.
        if (col.isTrigger || col.gameObject.layer == LayerNumber.IgnorePlayerWeapons || col.transform.root.gameObject.name == "StrafeMan") {    // Nope to these conditions
            return;
        }

        if(MyExploder == null) {
            MyExploder = GetComponent<Exploder>();
        }

        MyExploder.Explode();
    }

    private void OnDestroy() {
        // Unparents the first child so it outlives the rocket; a rocket with no children throws
        // here.
        transform.GetChild(0).parent = null;                                                                // Cleans it up so that you can see where it hit
    }
}
