/*
 * Throws a stick from the "muzzle" object along the camera's aim and spins it until its first
 * non-player collision. There it embeds, parents itself to the hit object and shows its effect. A
 * stick embedded in a wall falls after maxLifetime seconds, or once the player has stood on it for
 * 0.25 s; sticks on enemies or steep surfaces skip the standing check. Fall swaps to the off
 * material, removes the light and hands the stick back to physics on the Static layer.
 */
using UnityEngine;
using System;

public class AggroStickControl : MonoBehaviour {

    public Vector3 angularVelocity = Vector3.zero;
    public float velocity;

    bool hasStuck;

    Rigidbody rb;
    BoxCollider box;

    bool fallen;
    float standTimer;
    float lifeTimer;

    public float maxLifetime;

    public MeshRenderer baseMesh;
    public Material on;
    public Material off;
    public Light theLight;

    public GameObject effect;
    public GameObject fizzleSmoke;

    bool onFloor;
    Enemy_Controller onEnemy;

    public bool isStuck
    {
        get { return hasStuck; }
    }

    public bool hasFallen
    {
        get { return fallen; }
    }

	// Use this for initialization
	void Start () {
        box = GetComponent<BoxCollider>();
        Transform spawnPos = GameObject.Find("muzzle").transform;
        transform.parent.position = spawnPos.position;
        Quaternion aimTowards = Quaternion.LookRotation(StrafeMan_Controller.playerComponent.myCamera.mainCamera.transform.forward);
        transform.parent.rotation = Quaternion.Euler(aimTowards.eulerAngles.x, aimTowards.eulerAngles.y, 0);
        // Random pitch of 50 to 70 degrees upward relative to the parent, which carries the aim,
        // so the throw arcs.
        transform.localRotation = Quaternion.Euler(UnityEngine.Random.Range(-50f, -70f), 0, 0);
        rb = GetComponent<Rigidbody>();
        rb.velocity = transform.parent.forward * velocity;
	}

	// Update is called once per frame
	void Update () {

        if (!hasStuck)
        {
            // Scaled by 60 so that angularVelocity reads as degrees per 60 Hz frame at any frame
            // rate.
            transform.Rotate(angularVelocity * Time.deltaTime * 60);
        }
        else
        {
            if (!fallen)
            {
                lifeTimer += Time.deltaTime;
                if (lifeTimer > maxLifetime)
                    Fall();
            }

            // Only wall sticks (onFloor false) are checked, and only while the player is no more
            // than half a unit below the stick and within 7 units of it.
            if (!onFloor && !fallen && StrafeMan_Controller.playerComponent.transform.position.y >= transform.position.y - 0.5f &&
                    Vector3.Distance(StrafeMan_Controller.playerComponent.transform.position, transform.position) < 7 )
            {
                Collider[] colliders = Physics.OverlapSphere(transform.position + Vector3.up*0.25f, 0.75f);
                bool onPlayer = false;
                for (int i = 0; i < colliders.Length; i++)
                {
                    if (colliders[i].transform.root.gameObject.name == "StrafeMan")
                    {
                        standTimer += Time.deltaTime;
                        onPlayer = true;
                        break;
                    }
                }

                // Standing must be continuous: any frame without contact restarts the 0.25 s
                // count.
                if (!onPlayer)
                    standTimer = 0;
            }
            else
                standTimer = 0;
         
            if(!fallen && standTimer >= 0.25f)
            {
                Fall();
            }
        }
	}

    void OnCollisionEnter(Collision col)
    {
        // Player-layer hits pass through without sticking, and a stick can stick at most once.
        if (col.gameObject.layer == LayerNumber.Player || hasStuck || fallen) return;
        hasStuck = true;

        onEnemy = col.transform.root.GetComponentInChildren<Enemy_Controller>();
       
        Destroy(rb);
        // Facing into the surface, then backing 0.3 units out along forward, embeds the stick at
        // the contact point.
        transform.rotation = Quaternion.LookRotation(-col.contacts[0].normal);
        transform.position = col.contacts[0].point + transform.forward * -0.3f;

        //fall off a wall
        if (onEnemy != null || Mathf.Abs(Mathf.DeltaAngle(0f, transform.rotation.eulerAngles.x)) > 20)
        {
            // Reached for enemy hits or surfaces more than 20 degrees off vertical. DeltaAngle
            // maps a pitch of 350 to -10, so a wall hit stays below 20, while a floor hit faces
            // down near 90.
            box.enabled = false;
            onFloor = true;
        }
        transform.parent = col.transform;

        if (onEnemy != null)
            transform.position = col.collider.bounds.center + transform.forward*-0.4f;

        effect.SetActive(true);
        
    }

    public void Fall()
    {
        fallen = true;

        baseMesh.material = off;
        if (effect != null)
            effect.SetActive(false);
        Destroy(theLight);

        if (fizzleSmoke != null)
            fizzleSmoke.SetActive(true);

        Rigidbody fallRb = gameObject.AddComponent<Rigidbody>();
        fallRb.angularVelocity = Quaternion.LookRotation(-transform.up, Vector3.up).eulerAngles * 0.75f;
        fallRb.velocity = -transform.right * 0.2f;   
        fallRb.mass = 100;
        box.enabled = true;
        gameObject.layer = LayerNumber.Static;
        for (int i = 0; i < transform.childCount; i++)
            transform.GetChild(i).gameObject.layer = LayerNumber.Static;

        transform.parent = null;

    }
}
