using UnityEngine;
using Pathfinding;

/// <summary>
/// Blob enemy that wanders until the player comes within visionDistance, then seeks, and bursts
/// when its health reaches zero. Bursting by player contact pops only itself; any other death pops
/// every BloodBag_Controller inside its radius.
/// </summary>
public class BloodBag_Controller : MonoBehaviour {

    public float minSize;
    public float maxSize;
    public float minForce;
    public float maxForce;
    public int FOV;
    public int FOVChecks;
    public int visionDistance;
    public bool woken = false;
    public GameObject[] gibSpawn;

    Enemy_EventHandler EHandler;
    HealthHandler myHealth;
    AlternativePath altPath;
    RigidBody_Pather myRBPather;
    vp_FPPlayerEventHandler StrafeMan; 
    bool dead = false;

    Animator myAnimator;

    protected float myRunSpeed;

    public float density = 10;

    public float walkFactorDecrease = 0.8f;

    private bool shouldPopNeighbors = true; 

	// Use this for initialization
	public void Start () {
        EHandler = gameObject.GetComponentInChildren<Enemy_EventHandler>();
        myHealth = gameObject.GetComponentInChildren<HealthHandler>();
        altPath = gameObject.GetComponentInChildren<AlternativePath>();
        myRBPather = gameObject.GetComponentInChildren<RigidBody_Pather>();
        myAnimator = gameObject.GetComponentInChildren<Animator>();
        StrafeMan = FindObjectOfType<vp_FPPlayerEventHandler>();

        //disable rigidbody pathing and relies instead on the seeker

        myRBPather.canSearch = false;
        EHandler.Wander.Start();

        if (altPath != null)
        {
            // Random penalty in 0..9999 so nearby blobs tend to take different routes instead of
            // one shared path.
            altPath.penalty = (int)(10000 * Random.value);
        }

        // size and speed varies, so the enemies look diferent
        
        float perSize = Random.Range(minSize, maxSize);
        gameObject.transform.localScale = new Vector3(perSize, perSize, perSize);
        // Reuses perSize for the force roll; the size is already applied to the transform above.
        perSize = Random.Range(minForce, maxForce);
        // Run force scales with volume, the cube of the world scale. A scale of 2 with a rolled
        // force of 5 gives 5 * 8 = 40.
        perSize *= Mathf.Pow(gameObject.transform.lossyScale.x, 3);
        myRunSpeed = perSize;
        myRBPather.speed = perSize;
        
        //speed will respond to how big each blood bag is

        // some actions from rigidbody pather
        GetComponent<Rigidbody>().SetDensity(density);
        GetComponent<Rigidbody>().mass = GetComponent<Rigidbody>().mass;
	}

    protected virtual void OnEnable()
    {
        Debug.Log("jbong");
        EHandler = gameObject.GetComponentInChildren<Enemy_EventHandler>();
        // Registers this component so OnStart_Wander and OnStart_Seek get called when those events
        // start; that is why EHandler is fetched here, since OnEnable runs before Start.
        EHandler.Register(this);
    }


    // Update is called once per frame
    public void Update()
    {
        if (dead)
        {
            return;
        }

        // Runs every frame even when woken has not changed; the animator simply mirrors the flag.
        myAnimator.SetBool("Woken", woken);

        //blood bags are slower when wander
        if (EHandler.Wander.Active)
        {
            myRBPather.speed = myRunSpeed * walkFactorDecrease;
        }
        else
        {
            myRBPather.speed = myRunSpeed;
        }

        //if you get close enough to the blood bags act like you're coming close to a bear
        if (!myRBPather.canSearch && Vector3.Distance(transform.position, StrafeMan.transform.position) < visionDistance)
        {
            //when player comes close enough, it drops what it's doing and comes running towards the player
            myRBPather.target = StrafeMan.transform;
            EHandler.Seek.Start();
        }

        if (myHealth.health <= 0)
        {
            // Set before Invoke so die is scheduled only once; every later Update returns early.
            dead = true;
            //random delay, so that death timing is more diverse
            float randomTime = Random.value/10;
            Invoke("die", randomTime);
        }
    }

    //blood bags see eachother, so they recognize they're close enough so they pop
    public void PopFromNeighbor()
    {
        // Only sets health; the burst itself happens in this bag's next Update, which also gives
        // the chain its per-bag delay.
        myHealth.health = 0;
    }

    //on termination
    //spawns gibs if there are any
    //it figures if it will pop others around
    private void die()
    {
        if (gibSpawn.Length > 0)
        {
            int randomGib = Random.Range(0, gibSpawn.Length);
            Instantiate(gibSpawn[randomGib], transform.position, Quaternion.Euler(new Vector3(-90, 0, 0)));
        }

        // Destroy is deferred to the end of the frame, so the transform and collider are still
        // readable below.
        Destroy(this.gameObject);

        //figures how to pop, look at sphere collider and use it to make the popping radius
        SphereCollider realCol = GetComponent<Collider>() as SphereCollider;
        // Chain radius is the scaled collider radius plus 1.5, wider than the 0.5 margin used for
        // player contact. A radius of 0.5 at scale 2 gives 2.5.
        float popRadius = realCol.radius * transform.localScale.x + 1.5f;

        if (!shouldPopNeighbors)
        {
            return;
        }

        //pops other blood bag controllers around this one
        Collider[] Neighbors = Physics.OverlapSphere(transform.position, popRadius);
        for (int i = 0; i < Neighbors.Length; i++)
        {
            BloodBag_Controller popController = Neighbors[i].gameObject.GetComponent<BloodBag_Controller>();
            if (popController != null)
            {
                popController.PopFromNeighbor();
            }
        }
    }

    //if player gets close enough, pop
    public void FixedUpdate()
    {
        float popRadius = ((SphereCollider)GetComponent<Collider>()).radius;
        popRadius *= transform.localScale.x;
        popRadius += 0.5f;

        Collider[] Neighbors = Physics.OverlapSphere(transform.position, popRadius);
        foreach (Collider neighbor in Neighbors)
        {
            // Needs all three checks: the hit is on the Player layer, this bag is still alive, and
            // the hit's root carries the player event handler. The health check stops the flag
            // from being rewritten after death.
            if (neighbor.gameObject.layer == LayerMask.NameToLayer("Player") && myHealth.health > 0 && neighbor.gameObject.transform.root.GetComponentInChildren<vp_FPPlayerEventHandler>() != null)
            {
                myHealth.health = 0;
                //if we're popping from player this shouldn't pop others
                shouldPopNeighbors = false;
            }
        }
    }

    protected virtual void OnStart_Wander()
    {
        Debug.Log("jbomb");
        //simple state handling
        EHandler.Seek.Stop();
        myRBPather.canSearch = false;
        NewWander();
    }

    public virtual void NewWander()
    {
        //create a random seed for the pathing
        int randomSeed = (int)(Random.value * 50000);
        // A random seed in 0..49999 gives each wander a different random path.
        myRBPather.newRandomPath(randomSeed, new OnPathDelegate(myRBPather.OnPathComplete));
    }

    protected virtual void OnStart_Seek()
    {
        Debug.Log("seek");
        //simple state handling
        if (EHandler.Wander.Active)
        {
            EHandler.Wander.Stop();
        }

        woken = true;

        //unfreeze rotation
        GetComponent<Rigidbody>().freezeRotation = false;

        //change the pathing type to seek
        myRBPather.canSearch = true;
    }
}
