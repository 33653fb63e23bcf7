/*
 * After a warm-up delay, pushes the parent Rigidbody backward and slightly upward, either as one
 * impulse or as a steady acceleration on every physics step. Once LifeTime is exceeded it calls
 * the Exploder. When ImpactKills is set, it adds CollisionListener components to the enemy's
 * ragdoll colliders, and these report hits to PushBullet.HitWall.
 */
using UnityEngine;

public class StabAndBlast : MonoBehaviour
{
    public float WarmUp;
    public float LifeTime = 5;
    public float Force;
    protected float time;
    protected Rigidbody rb;
    protected bool firing;
    public bool Explosive = false;
    public bool ImpactKills = false;

    private AudioSource FlyingSFX;
    private bool listenersAttached;


    private Exploder MyExploder;

    // Use this for initialization
    void Start()
    {
        FlyingSFX = GetComponent<AudioSource>();
        MyExploder = GetComponent<Exploder>();
    }

    // Update is called once per frame
    void Update()
    {
        time += Time.deltaTime;
        if (time > LifeTime)
        {
            // Runs on every frame after LifeTime, not just once.
            MyExploder.Explode();
        }
        if (time > WarmUp)
        {
            firing = true;
            // Raising WarmUp to the maximum makes this branch run only once.
            WarmUp = float.MaxValue;
        }

    }
    void FixedUpdate()
    {
        if (!firing)
            return;

        // The Rigidbody is looked up from the parent on each physics step until one is found.
        if (transform.parent != null && rb == null)
            rb = transform.parent.GetComponent<Rigidbody>();

        if (rb != null)
        {

            if (!FlyingSFX.isPlaying)
                FlyingSFX.Play();


            if (Explosive)
            {
                // The push runs along the object's back with 0.4 of up added; clearing firing
                // makes the impulse happen once.
                rb.AddForce((-transform.forward + Vector3.up * .4f) * Force, ForceMode.Impulse);
                firing = false;

                if (ImpactKills)
                    SetUpCollisionListener();
            }
            else
            {
                rb.AddForce((-transform.forward + Vector3.up * .4f) * Force, ForceMode.Acceleration);

                // In the non-explosive branch the listeners are attached only once, on the first
                // physics tick that pushes.
                if (ImpactKills && !listenersAttached)
                {
                    listenersAttached = true;
                    SetUpCollisionListener();
                }
            }
        }
    }

    protected void SetUpCollisionListener()
    {
        // Inactive children count in this search from the root.
        Enemy_Controller ec = transform.root.GetComponentInChildren<Enemy_Controller>(true);
        for (int i = 0; i < ec.RagdollTransforms.Count; i++)
        {
            Collider c = ec.RagdollTransforms[i].GetComponent<Collider>();

            if (c == null)
                continue;

            Transform trans = ec.RagdollTransforms[i];

            CollisionListener listener = trans.gameObject.AddComponent<CollisionListener>();
         
            // The callback is subscribed 0.1 s later through vp_Timer.
            vp_Timer.In(.1f, delegate() 
            {
                listener.OnEnterCallBacks += PushBullet.HitWall;
            });

        }
    }
}
