/*
 * Handles a melee swing hitbox on the player's weapon. Collisions count only during the named
 * swing clip and never with the player's own hierarchy. Non-enemy hits interrupt the animation, a
 * flying enemy has its core hit and gets the hitbox stuck into it, and any other health handler
 * takes 1000 damage. LateUpdate pins the rigidbody in place and records the position used for the
 * recoil direction.
 */
using UnityEngine;

public class BreakAnim : MonoBehaviour {

    public Animator AnimatorToInterupt;
    Rigidbody myRB;
    Vector3 v3;
    vp_FPWeapon weapon;
    public AudioClip Impact;
    public Vector3 rot;
    public Transform toStick;
    
	// Use this for initialization
    void Start () {
        myRB = gameObject.GetComponent<Rigidbody>();
        weapon = gameObject.GetComponentInParent<vp_FPWeapon>();
	}
    void OnCollisionEnter(Collision c)
    {
        if (c.collider.transform.root == StrafeMan_Controller.playerGameObject.transform)
        {
            return;
        }
        if (AnimatorToInterupt.GetCurrentAnimatorClipInfo(0)[0].clip.name != "rig|bazooka_swing_1")
            return;
        if(c.gameObject.layer != LayerNumber.EnemiesFlying
            &&c.gameObject.layer != LayerNumber.Enemies)
            AnimatorToInterupt.SetTrigger("Interupt");
        if (c.gameObject.layer == LayerNumber.EnemiesFlying)
        {
            StrafeMan_Controller.playerComponent.myEventHandler.RemoveAllGunsAmmo.Try();
            HealthHandler hh = HealthHandler.getHandler(c.gameObject);
            Enemy_Controller ec = Enemy_Controller.enemies[c.transform.root.gameObject];
            GameObject Core = ec.getBodyPartById("Core");
            if(Core != null)
			{
				RaycastHit hit = new RaycastHit();
				hit.point = c.contacts[0].point;
				hit.normal = -StrafeMan_Controller.playerGameObject.transform.forward;
				ec.rocketHit(hit);
				Strafe_Utils.PlayAudioAt(Impact, this.transform.position, 1, 5, 5, null, true, 1, 1.01f);
				Transform parent = Core.transform;
	            BoxCollider bc = parent.GetComponent<BoxCollider>();
	            // Snaps the hitbox to the nearest point on the core's box collider bounds, then
	            // 0.2 units lower, before parenting toStick to the core.
	            Vector3 ClosestMe = bc.ClosestPointOnBounds(transform.position);
	            Vector3 Delta = ClosestMe - transform.position;
	            transform.position += Delta;
	            transform.position += Vector3.down * 0.2f;
	            toStick.parent = parent;
            	// Once the rigidbody is removed, LateUpdate's myRB check fails and the pinning
            	// stops.
            	Destroy(transform.GetComponent<Rigidbody>());
	            if (hh != null)
	            {
	                hh.sendDamage(gameObject, hh, "BeepBoop", 50);
	            }
	            // Collisions between the stuck hitbox and every enemy rigidbody collider are
	            // turned off.
	            foreach (var rb in ec.myRBs)
	            {
	                if (rb != null)
	                    Physics.IgnoreCollision(rb.GetComponent<Collider>(), myRB.GetComponent<Collider>());
	            }
			}
        }


        HealthHandler hh2 = HealthHandler.getHandler(c.gameObject);
        if (hh2 != HealthHandler.getHandler(StrafeMan_Controller.playerGameObject)&& hh2!=null)
        {
            hh2.sendDamage(gameObject, hh2, "Swing", 1000);
        }
        // Pushes the weapon along the hitbox's movement since v3 was stored in the last
        // LateUpdate.
        weapon.AddForce2((transform.position - v3).normalized * 0.1f, rot);
    }
	
	// Update is called once per frame
	void LateUpdate () {
        if (myRB != null)
        {
            myRB.velocity = Vector3.zero;
            myRB.transform.position = transform.position;
            v3 = gameObject.transform.position;
            AnimatorToInterupt.ResetTrigger("Interupt");
        }
	}
}
