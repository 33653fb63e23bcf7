/*
 * Drives a stationary shielded enemy that turns toward its target while it has line of sight,
 * fires bursts of projectiles, and swings back to its starting rotation after losing sight. Update
 * runs each frame and starts the TrackTarget or ReturnToDefaultRot coroutine. The ie_ flags keep a
 * second copy of the same coroutine from starting. The shared Aggro flag links the coroutines:
 * TrackTarget sets it and starts FireRoutine, ReturnToDefaultRot clears it, and FireRoutine keeps
 * firing while it stays set. handleDamage cancels explosive damage whose path to the enemy is
 * blocked by the shield.
 */
using UnityEngine;
using System.Collections;

public class BaseShieldEnemy : MonoBehaviour, ISpawnable, IHandlesHealth
{

    /// <summary>
    /// Origin of the vision ray and the spawn point and facing of every projectile.
    /// </summary>
    public Transform WeaponTip;
    public Transform TargetTransform;
    
    public LayerMask VisionMask;

    public float TurnSpeed;

    /// <summary>
    /// Delays in seconds, counted by adding frame deltas.
    /// </summary>
    public float TimeToLoseAggro = 3;
    public float TimeToRegainAggro = 3;
    public float WaitForFirstFire = 1;

    /// <summary>
    /// Shots per burst. With the defaults, shots go out at 0 s and 0.2 s and the next burst starts
    /// at 3.4 s.
    /// </summary>
    public int Volleys = 2;
    public float TimeBetweenShotsInVolley = .2f;
    public float TimeBetweenVolleySet = 3;

    protected Quaternion defaultRot;
    protected bool hasVision;

    protected bool ie_returning;
    protected bool ie_tracking;
    protected bool ie_firing;
    protected bool Aggro;

    public bool CantTurnWhileShooting;
    protected bool CanTurn = true;

    public GameObject Projectile;

    public Transform Shield;

    void Start()
    {
        defaultRot = transform.rotation;
        // Overwrites any Shield set in the inspector with the first child, so the shield must stay
        // child 0.
        Shield = transform.GetChild(0);
        HealthHandler.RemoveHandlerLink(Shield.gameObject);
        HealthHandler link = GetComponent<HealthHandler>();
        link.declareInterest(this, 0);
    }

    void OnDisable()
    {
        // Clears the coroutine guards and Aggro so that Update can start fresh coroutines after
        // the object is re-enabled.
        ie_returning = false;
        ie_tracking = false;
        ie_firing = false;
        CanTurn = true;
        Aggro = false;
    }

    void Update()
    {
        // Moving by zero still lets the CharacterController apply gravity.
        GetComponent<CharacterController>().SimpleMove(Vector3.zero);
        if(TargetTransform == null && StrafeMan_Controller.playerComponent != null)
        {
            TargetTransform = StrafeMan_Controller.playerComponent.transform;
        }
        if (TargetTransform == null) return;
        // Cached here because ReturnToDefaultRot reads it each frame.
        hasVision = HasVision();

        if (hasVision)
        {
            // If sight comes back during a return, the return still waits out TimeToLoseAggro and
            // clears Aggro, so tracking then has to wait TimeToRegainAggro again.
            if (!ie_tracking && !ie_returning)
            {
                ie_tracking = true;
                StartCoroutine(TrackTarget());
            }
        }
        else
        {
            // The 2-degree tolerance keeps the enemy from restarting the return for tiny offsets.
            if (!ie_tracking && !ie_returning && Quaternion.Angle(transform.rotation, defaultRot) > 2)
            {
                ie_returning = true;
                StartCoroutine(ReturnToDefaultRot());
            }
        }
    }

    IEnumerator ReturnToDefaultRot()
    {
        float _CoolDownTimer = 0;
        while (TimeToLoseAggro > _CoolDownTimer)
        {
            _CoolDownTimer += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }

        Aggro = false;

        _CoolDownTimer = 0;
        while (Quaternion.Angle(transform.rotation, defaultRot) > 2 && !hasVision)
        {
            yield return new WaitForEndOfFrame();
            // Turns back at five times the tracking speed. The loop stops early as soon as vision
            // returns.
            transform.rotation = Quaternion.RotateTowards(transform.rotation, defaultRot, TurnSpeed*5f*Time.deltaTime);
        }

        ie_returning = false;
    }

    IEnumerator TrackTarget()
    {


        // The delay and the first shot only happen when Aggro is off. While Aggro is on, tracking
        // turns at once and the running FireRoutine keeps firing.
        if (!Aggro)
        {
            float _CoolDownTimer = 0;
            while (TimeToRegainAggro > _CoolDownTimer)
            {
                _CoolDownTimer += Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }

            if (!ie_firing)
            {
                StartCoroutine(FireRoutine());
            }
        }


        // From here on the coroutine keeps turning even if vision is lost, and no return can start
        // until it ends.
        Aggro = true;
        while (Quaternion.Angle(transform.rotation, Quaternion.LookRotation(TargetDirNoY(), Vector3.up)) > 2)
        {
            // Both branches yield, so the loop advances one step per frame. While a burst is being
            // fired the loop waits without turning.
            if (CantTurnWhileShooting && !CanTurn)
            {
                yield return new WaitForEndOfFrame();
            }
            else
            {
                // Turns only around the vertical axis, at TurnSpeed degrees per second.
                transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(TargetDirNoY(), Vector3.up), TurnSpeed*Time.deltaTime);
                yield return new WaitForEndOfFrame();
            }
        }

        ie_tracking = false;
    }

    IEnumerator FireRoutine()
    {
        ie_firing = true;

        float _FirstFireCooldown = 0;
        while (_FirstFireCooldown < WaitForFirstFire)
        {
            _FirstFireCooldown += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }

        // Fires at least one burst. Aggro is checked only after the pause that follows each burst.
        do
        {
            CanTurn = false;
            for (int i = 0; i < Volleys; i++)
            {
                // Projectiles follow the weapon tip's facing, not the exact direction to the
                // target.
                Instantiate(this.Projectile, WeaponTip.transform.position, Quaternion.LookRotation(WeaponTip.forward,Vector3.up));
                yield return new WaitForSeconds(TimeBetweenShotsInVolley);
            }
            CanTurn = true;
            yield return new WaitForSeconds(TimeBetweenVolleySet);
        } while (Aggro);

        ie_firing = false;
    }

    protected Vector3 TargetDir()
    {
        return (TargetPosition() - WeaponTip.transform.position).normalized;
    }

    protected Vector3 TargetDirNoY()
    {
        Vector3 output = TargetDir();
        output.y = 0;
        return output;
    }

    protected Vector3 TargetPosition()
    {
        // Aims 0.6 units above the target's pivot.
        return TargetTransform.position + Vector3.up * .6f;
    }

    public bool HasVision()
    {
        RaycastHit hit;

        // The ray stops at the aim point and only hits VisionMask layers.
        if (Physics.Raycast(new Ray(WeaponTip.transform.position, TargetDir()), out hit, Vector3.Distance(WeaponTip.transform.position, TargetPosition()), VisionMask.value))
        {
            // Comparing root transforms means a hit on any child collider of the target counts as
            // sight.
            if (hit.collider.transform.root == TargetTransform)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        else
        {
            return false;
        }
    }

    #region ISPAWNABLE

    public GameObject SpawnableType { get { return this.gameObject; } }
    public string SpawnID { get { return "Standard-Biped"; } }

    public bool AcceptableSpawntype(SpawnType type)
    {
        return type == SpawnType.Ground;
    }

    public ValidSpawn BakedPlacementTest(Vector3 Position, RaycastHit Hit, LevelNode1 Node, Spawner1 Spawner)
    {
        // Rejects spots whose surface height varies too much.
        if (Spawner1.DoesSurfaceBreakHeightVariance(Hit, Position, 1, .5f))
        {
            return null;
        }

        // Any collider inside a 1.5-unit sphere centred 1.7 units above the hit point blocks the
        // spot.
        bool blocked = Physics.CheckSphere(Hit.point + new Vector3(0, 1.7f, 0), 1.5f);

        if (blocked)
        {
            return null;
        }
        else
        {
            // Uses a random yaw and places the enemy 0.3 units above the hit point.
            return new ValidSpawn(this.gameObject, Quaternion.Euler(0, 360f * UnityEngine.Random.value, 0), Hit.point + new Vector3(0, .3f, 0), Node, Spawner);
        }
    }

    public bool RuntimeSpawnTest(ValidSpawn Spawn, GameObject G)
    {
        PointOctree<GameObject> Octree = Spawn.Owner.myOctree;
        Vector3 P = Spawn.GetPositionInRoom(G);

        // Without an octree the spacing check is skipped, and the spawn always passes.
        if (Octree != null)
        {
            // The two controller types are passed with the values 3 and 8, in matching order.
            if (!Spawn.Owner.HasSufficientSpace(P, new System.Type[] { typeof(Glutton_Controller), typeof(Turret_Controller) }, new float[] { 3, 8 }))
            {
                return false;
            }
        }


        return true;
    }

    public void StoreBakedData(System.Collections.Generic.List<ValidSpawn> spawns)
    {

    }

    public void PlacedByGeneration(ValidSpawn VS)
    {
        // Lifts the generated enemy one unit.
        this.transform.position = this.transform.position + (Vector3.up) * 1;
    }

    public ValidSpawn SuggestSpawn(System.Collections.Generic.List<RoomWithRelevantSpawner> RoomsAndSpawners)
    {
        return null;
    }

    public void handleDamage(ref HealthHandler.DamageInfo damageInfo){
        if(damageInfo.Explosive){
            RaycastHit hit;
            Vector3 hitDir =(transform.position - damageInfo.Sender.transform.position).normalized;
            // The ray starts one unit behind the sender, on the side away from the enemy, and
            // checks only the EnemiesFlying layer. The shield is detected only if its collider is
            // on that layer. Explosions more than 4 units away cannot be blocked, because the ray
            // reaches only 5 units.
            if(Physics.Raycast(new Ray(damageInfo.Sender.transform.position - hitDir, hitDir), out hit, 5, Strafe_Utils.OnlyTheseLayers(new int[] { LayerNumber.EnemiesFlying }))){
                if(hit.collider.transform == Shield){
                    // damageInfo is passed by ref, so the caller sees the zeroed damage.
                    damageInfo.Damage =0;
                }
            }
        }
    }

    #endregion ISpawnable
}
