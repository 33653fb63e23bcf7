/*
 * Launches a probe from the muzzle and turns it into a black hole. The probe sticks to any
 * non-enemy surface it hits, and an enemy hit switches it off and lets it fall. It spawns InsideGO
 * when its health dies or when the right mouse button is pressed. A static count of live probes
 * rises on a probe's first Update and falls when it is disabled; BlackHoleLauncher refuses to fire
 * while that count is above zero.
 */
using UnityEngine;
using UnityEngine.Audio;


public class BlackHoleProbe : MonoBehaviour
{
    protected Rigidbody rb;
    protected HealthHandler myHealth;
    public AudioSource probeLoop;
    public AudioClip deactivateClip;
    bool alreadyPlayed;
    public AudioMixerGroup group;
    public GameObject On;
    public GameObject Off;
    public GameObject InsideGO;

    public float Speed = 1f;
    /// <summary>
    /// Shared by all probes. OnDisable clamps it at zero so it cannot go negative.
    /// </summary>
    public static int BlackHoleProbes = 0;

    protected bool OnSurface;
    protected bool firstupdate = true;


    void Start()
    {

        // Spawns one unit ahead of the muzzle along the probe's own forward, then flies at Speed
        // along that axis with a random spin of magnitude 2.
        transform.position = GameObject.Find("muzzle").transform.position + transform.forward;
        rb = gameObject.GetComponent<Rigidbody>();
        rb.velocity = transform.forward * Speed;
        rb.angularVelocity = Random.onUnitSphere * 2;
        myHealth = GetComponent<HealthHandler>();
        myHealth.DiedCallbacks += new HealthHandler.Died(Died);
    }

    public void OnDisable()
    {
        // Only a probe that has reached its first Update added itself to the count.
        if (!firstupdate)
            BlackHoleProbes--;
        BlackHoleProbes = Mathf.Clamp(BlackHoleProbes, 0, int.MaxValue);
    }

    public void Died()
    {
        try
        {
            GameObject bh = (Object.Instantiate(InsideGO, transform.position, transform.rotation) as GameObject);
            probeLoop.Stop();
            BlackHole blackholeComponent = bh.GetComponent<BlackHole>();
            blackholeComponent.ConnectedToWall = OnSurface;
        }
        catch (System.Exception ex)
        {
            Debug.LogError(ex);
        }
    }

    public void Update()
    {
        if (firstupdate)
        {
            firstupdate = false;
            BlackHoleProbes++;
        }


        if (Input.GetMouseButtonDown(1))
        {
            // The probe is destroyed even when InsideGO is unset, so a click always consumes it.
            if (InsideGO != null)
            {
                GameObject bh = (Object.Instantiate(InsideGO, transform.position, transform.rotation) as GameObject);
                BlackHole blackholeComponent = bh.GetComponent<BlackHole>();
                blackholeComponent.ConnectedToWall = OnSurface;
            }

            Destroy(gameObject);
        }
    }

    public void OnCollisionEnter(Collision Col)
    {
        // A probe that already stuck to a surface has lost its Rigidbody, so later collisions
        // return here.
        if (rb == null)
            return;
        // Gravity is only turned on by an enemy hit, so the next collision after that shuts the
        // probe down by removing this component.
        if (rb.useGravity == true)
        {
            probeLoop.Stop();
            On.SetActive(false);
            Off.SetActive(true);
            Destroy(this);
        }
        if (Col.collider.gameObject.layer == LayerNumber.Enemies || Col.collider.gameObject.layer == LayerNumber.EnemiesFlying)
        {
            rb.useGravity = true;
            if (!alreadyPlayed)
            {
                AudioSource a = Strafe_Utils.PlayAudioAt(deactivateClip, transform.position, 1.1f, 4.5f, 0, group, true, 1, 1.01f);
                a.spatialBlend = 1;
                alreadyPlayed = true;
            }


            probeLoop.Stop();

        }
        else
        {
            Destroy(rb);
            transform.position = Col.contacts[0].point;
            transform.parent = Col.collider.gameObject.transform;
            OnSurface = true;
        }
    }


}
