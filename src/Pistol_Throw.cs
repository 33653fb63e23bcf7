/*
 * Gives a thrown pistol its flight and impact behaviour. On enable it pushes the rigidbody
 * forward, turns to the camera's rotation, spins about its right axis and shifts sideways, keeping
 * its mesh collider off. Update stops the twirl sound once the spin slows below 4 rad/s. Each
 * collision halves the spin and deals 50 damage. Once the spin has dropped under a third of its
 * start, the mesh collider turns on. Striking a flying enemy that has a "Core" body part embeds
 * the pistol in it and reports the hit.
 */
using UnityEngine;

public class Pistol_Throw : MonoBehaviour {

    public float ThrowForce = 10;
    public Vector3 Offset = Vector3.zero;
    public AudioSource twirl;
    public AudioClip impact;

    private Rigidbody myRB;
    private Collider myCol;
    private MeshCollider myMeshCollider;
    private Vector3 startingAngularVelocity;

    void OnEnable(){
        if (twirl == null){
            twirl = GetComponent<AudioSource>();
        }
        if (myRB == null){
            myRB = GetComponent<Rigidbody>();
            if (myRB == null){
                myRB = gameObject.GetComponent<Rigidbody>();
            }
        }
        // The force is applied before the rotation is set to the camera's, so it follows the
        // object's orientation at enable time.
        myRB.AddForce(transform.forward * ThrowForce);
        if (myCol == null){
            myCol = GetComponent<Collider>();
        }
        vp_FPCamera c =  StrafeMan_Controller.playerComponent.myCamera;

        transform.rotation = c.transform.rotation;
        transform.Rotate(new Vector3(0, 0, 0));

        // Unity's default angular speed cap of 7 rad/s would clamp this spin, so it is raised to
        // 100.
        myRB.maxAngularVelocity = 100;
        myRB.angularVelocity = myRB.transform.right * 100;
        transform.position = transform.position + Offset.x * transform.right;

        // Kept for OnCollisionEnter: the mesh collider is switched on once the spin falls below
        // 100/3, about 33.3 rad/s.
        startingAngularVelocity = myRB.transform.right * 100;

        myMeshCollider = GetComponentInChildren<MeshCollider>();

        myMeshCollider.enabled = false;
    }
    void Update(){

        if (myRB != null){
            // Comparing sqrMagnitude with 16 means a spin below 4 rad/s, without taking a square
            // root.
            if (myRB.angularVelocity.sqrMagnitude < 16){
                twirl.Stop();
            }
        }else{
            twirl.Stop();
        }
    }
    void OnCollisionEnter(Collision c){

        // The test uses the spin from before this collision's halving; starting from 100 with
        // nothing else slowing it, the checks see 100, then 50, then 25, so the third hit enables
        // the collider.
        if (myRB != null && myRB.angularVelocity.magnitude < (startingAngularVelocity/3).magnitude ){
            myMeshCollider.enabled = true;
            myMeshCollider.gameObject.layer = LayerNumber.Static;
        }
        if (myRB != null){
            myRB.angularVelocity = myRB.angularVelocity/2;
        }

        var success = HealthHandler.getHandler(c.gameObject);

        if (success != null){
            success.sendDamage(gameObject, success, "Thrown Pistol", 50);
        }
        if (c.gameObject.layer == LayerNumber.EnemiesFlying){ // Enemy
            Enemy_Controller ec = Enemy_Controller.GetEnemyController(c.gameObject);
            GameObject bp = ec != null ? ec.getBodyPartById("Core") : null;
            if (bp != null){
                Transform t = bp.transform;

                var bc = t.GetComponent<BoxCollider>();
                // The core must have a BoxCollider; the pistol moves onto the closest point of its
                // bounds and then 0.3 further in that direction, sinking into the part.
                Vector3 closestP = bc.ClosestPointOnBounds(transform.position);
                Vector3 diffv = closestP - transform.position;

                transform.position += diffv;
                transform.position += diffv.normalized * 0.3f;

                transform.parent = t;

                AudioSource.PlayClipAtPoint(impact, transform.position);
                // Removing the rigidbody lets the pistol follow its new parent instead of being
                // simulated.
                Destroy(transform.GetComponent<Rigidbody>());
                // Turn off collisions, we don't need them
                foreach (var rb in ec.myRBs){
                    if (rb != null){
                        Physics.IgnoreCollision(rb.GetComponent<Collider>(), myCol);
                    }
                }
                // A collision has contacts rather than a ray hit, so a RaycastHit is built by hand
                // from the averaged contact normal and the embedded position.
                RaycastHit hit = new RaycastHit();
                hit.normal = AverageNormal(c);
                hit.point = transform.position;
                ec.pickupHit(hit);



            }
        }
    }
    /// <summary>
    /// The result is the plain mean of the contact normals and is not normalized, so normals
    /// pointing in different directions give a shorter vector.
    /// </summary>
    private Vector3 AverageNormal(Collision c){

        Vector3 sum = Vector3.zero;
        
        for (int i = 0 ; i < c.contacts.Length; ++i){
            sum += c.contacts[i].normal;
        }
        return sum/c.contacts.Length;
    }
}
