/*
 * Drives a flying enemy that turns toward a point above the player, pushes itself forward with
 * physics force, and blows up on contact or when it gets close, damaging everything nearby. Start
 * caches the player, animator, rigidbody and health handler, and Update reads them every frame. In
 * calm mode, speed pulses with the swim animation through setSpeed. Once ExtraMad is set, by
 * distance or by StartAngry, it switches to a fixed angry speed and a slower turn rate. Proximity,
 * zero health and non-Jelly collisions all end in die(), which the dead flag makes run only once.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Audio;
public class JellyFish : MonoBehaviour, IEnemyStatsDescriptors {
    [SerializeField] public string EnemyName = "JELLY FISH";
    [SerializeField] public string[] MeleeDeathDescriptions = { "SPLATTERED", "SPLASHED", "SPLOOSHED", "JUICED" };

    public string StatsEnemyName {
        get {
            return EnemyName;
        }
    }
    /// <summary>
    /// Melee death words come from the serialized array, while ranged deaths return null, so
    /// callers must handle a missing list.
    /// </summary>
    public string[] StatsMeleeDeaths {
        get {
            return MeleeDeathDescriptions;
        }
    }
    public string[] StatsRangedDeaths {
        get {
            return null;
        }
    }
    public float YOffset;
    public float Speed;
    public float AngrySpeed;
    public float acel;
    public float decel;
    protected float currentSpeed;
    protected float prevSpeed;
    protected float prevHealth;
    public float normalTurnSpeed = .9f;
    public float angryTurnSpeed = .6f;
    public float AngryDist= 6f;
    public List<AudioClip> hurtSounds;
    public List<AudioClip> aggro;
    protected bool dead;
    protected System.Action OnMad;
    protected bool _ExtraMad;
    /// <summary>
    /// Fires OnMad only on a false-to-true change, so setting it to true every frame while near the
    /// player raises the event just once.
    /// </summary>
    protected bool ExtraMad {
        get { return _ExtraMad; }
        set {
            if (!_ExtraMad && value && (OnMad != null)) {
                OnMad();
            }
            _ExtraMad = value;
        }
    }
    protected Animator myAnimator;
    protected Rigidbody myRB;
    public AudioMixerGroup group;
    protected Transform target;
    protected HealthHandler myHealth;
    public int DeathDamage = 1;
    protected bool aggroSound;
    public float ExplodeProximityRange=1f;
    public bool StartAngry;
    public GameObject Deadbody;
    // Use this for initialization
    protected virtual void Start() {
        gameObject.layer = LayerNumber.EnemiesFlying;
        currentSpeed = prevSpeed;
        prevSpeed = Speed;
        target = StrafeMan_Controller.playerGameObject.transform;
        myAnimator = transform.GetChild (0).GetComponent<Animator>();
        myRB = GetComponent<Rigidbody>();
        myHealth = HealthHandler.getHandler(gameObject);
        if (StartAngry) {
            ExtraMad = true;
        }
    }

    // Update is called once per frame
    protected virtual void Update() {
        if (Enemy_Controller._Frozen) {
            return;
        }
        // Any change in health since the last frame plays a random hurt clip at the jelly's
        // position.
        if (myHealth.health != prevHealth) {
            if (hurtSounds != null && hurtSounds.Count > 0) {
                Strafe_Utils.PlayAudioAt(vp_Utility.RandomObject<AudioClip>(hurtSounds), transform.position, 1, 5f, 0f, group, true, 0.9f, 1.1f);
            }
        }
        if (!ExtraMad) {
            // The turn rate is given in degrees per 1/120 s. With normalTurnSpeed 0.9 it turns
            // about 108 degrees per second, and with angryTurnSpeed 0.6 about 72, so an angry
            // jelly turns more slowly.
            transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(((target.position + Vector3.up * YOffset)-transform.position).normalized), normalTurnSpeed * Time.deltaTime*120);
        }
        else {
            transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(((target.position + Vector3.up * YOffset) - transform.position).normalized), angryTurnSpeed * Time.deltaTime * 120);
        }
        AddForce();
        prevSpeed = currentSpeed;
        // Both distance checks use the same aimed point, offset upward by YOffset, so the explode
        // radius and the anger radius are measured from what the jelly steers toward.
        if (Vector3.Distance(target.position + Vector3.up * YOffset, transform.position) < ExplodeProximityRange) {
            die();
        }
        if (Vector3.Distance(target.position + Vector3.up * YOffset, transform.position) < AngryDist) {
            ExtraMad = true;
        }
        // die() may already have run from the proximity check this frame, and the dead flag keeps
        // this second call from exploding again.
        if (myHealth.health <= 0) {
            die();
        }
        if (ExtraMad){
            currentSpeed = AngrySpeed;
            // The aggro clip plays only on the first angry frame. It is parented to the jelly so
            // it follows it, and it is heard out to 120 units with linear falloff.
            if (!aggroSound) {
                aggroSound = true;
                AudioSource aggroSource = Strafe_Utils.PlayAudioAt(vp_Utility.RandomObject<AudioClip>(aggro), transform.position, 1, 6f, 0f, group, true, 0.9f, 1.1f);
                aggroSource.maxDistance = 120;
                aggroSource.rolloffMode = AudioRolloffMode.Linear;
                aggroSource.gameObject.transform.parent = gameObject.transform;
          }
        }
        else {
            setSpeed();
        }
        prevHealth = myHealth.health;
    }

    protected virtual void AddForce() {
        // Force scales with currentSpeed and frame time, so thrust per second stays about the same
        // across frame rates.
        myRB.AddForce(currentSpeed * Time.deltaTime * (transform.forward));
    }
    /// <summary>
    /// Spawns the corpse, then deals DeathDamage to the root HealthHandler of every collider within
    /// 3 units, skipping objects tagged Jelly so other jellies are not hit.
    /// </summary>
    public virtual void die() {
        if (dead) {
            return;
        }
        Instantiate(Deadbody, transform.position, transform.rotation);
        Collider[] colliders = Physics.OverlapSphere(transform.position, 3);
        foreach (Collider collider in colliders) {
            if (collider.gameObject.tag == "Jelly") {
                continue;
            }
            HealthHandler affected = HealthHandler.getHandler(collider.gameObject.transform.root.gameObject);
            if (affected != null) {
                affected.sendDamage(gameObject, affected, "MELEE-Jelly", DeathDamage, false);
            }
        }
        // Destroy takes effect at the end of the frame, so dead is what stops later calls in the
        // same frame from exploding again.
        Destroy(gameObject);
        dead = true;
    }

    /// <summary>
    /// Makes thrust pulse with the swim animation: the fractional part of normalizedTime is the
    /// position in the current loop.
    /// </summary>
    public void setSpeed() {

        prevSpeed = Speed;

        AnimatorStateInfo anim = myAnimator.GetCurrentAnimatorStateInfo(0);
        float round = anim.normalizedTime % 1;
        // Between 25% and 81% of each loop the jelly slows by decel per frame, and the rest of the
        // time it speeds up by acel. For example, with Speed 10, acel 2 and currentSpeed 9, it
        // becomes 11 and is clamped back to 10.
        if (round > 0.25f && round < 0.81f) {
            currentSpeed -= decel;
        }
        else {
            currentSpeed += acel;
        }
        if (currentSpeed > Speed) {
            currentSpeed = Speed;
        }
        if (currentSpeed < 0) {
            currentSpeed = 0;
        }

    }

    /// <summary>
    /// Collisions during level generation are ignored so jellies placed by the generator do not
    /// blow up against level geometry.
    /// </summary>
    public virtual void OnCollisionEnter(Collision c) {
        if (LevelGenManager.TheLevelGenManager != null && LevelGenManager.TheLevelGenManager.isGenerating) {
            return;
        }
        if (c.collider.gameObject.tag != "Jelly") {
            die();
        }
    }
}
