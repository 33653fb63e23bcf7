/*
 * Moves a boss-fired rocket straight ahead for Delay seconds, then steers it toward a target with
 * a capped turn rate plus a random wobble that ramps in over its first seconds. Each LateUpdate
 * sphere-casts ahead and either advances the rocket or calls Explode. Explode damages an enemy it
 * struck, spawns impact and decal effects, runs the exploder, raises audio aggro and destroys the
 * rocket. The static target and counter are shared by all rockets.
 */
using UnityEngine;

public class BossHomingRocket : MonoBehaviour {
	public float Speed;
    public float FinalSpeed;
	public float rocketRadius;
	public float MaxDeltaRotate;
	public float maxDamage=20.0f;
	public float explosionDamageRadius=2f;
	public float explosionForceRadius=2f;
	public float drunkSpin=0.0f;
	public float DrunkDeviation=0.0f;
    public float Force;
    public AudioSource rocketTrail;
    public float RocketJumpModifier = 0.1f;
    public float drunkWarmUp = 0.0f;
    /// <summary>
    /// Holds the configured DrunkDeviation, because LateUpdate overwrites DrunkDeviation with the
    /// warm-up value each frame.
    /// </summary>
    protected float maxDiviation;
    protected float lifeTime=0.0f;
    public GameObject ExplosionDecal;
    public float waverUpdateRate = 0.4f;
    protected float waverUpdate=0.0f;
    protected float currentDeviation = 0.0f;
    ParticleSystem ps;
    public float Delay = 2.0f;
    public float TooClose = 10.0f;

    public GameObject ImpactPrefab;
    protected Transform PlayerCam;
    private Transform myTarget;
    /// <summary>
    /// Shared by every rocket and reassigned from the player only when missleNum is 0, which the
    /// counter in Start reaches on the 1st, 5th, 9th spawn and so on.
    /// </summary>
    public static Transform target;
    public static int missleNum = 0;
   
    
	void Start () {
        if(missleNum == 0)
            target = StrafeMan_Controller.playerComponent.transform;
        // A rocket spawned within TooClose of the player is aimed straight at it and has its delay
        // cleared, so homing starts on the next frame rather than after Delay seconds.
        if (Vector3.Distance(transform.position,
                StrafeMan_Controller.playerComponent.transform.position) < 
            TooClose)
        {
            transform.rotation = Quaternion.LookRotation((StrafeMan_Controller.playerComponent.transform.position - transform.position).normalized, Vector3.up);
            Delay = 0;
        }
		maxDiviation = DrunkDeviation;
		myTarget = target;
        PlayerCam = StrafeMan_Controller.playerComponent.myCamera.transform;
		ps=GetComponentInChildren<ParticleSystem>();
		currentDeviation=0.0f;
		transform.Rotate(Vector3.forward,360.0f*Random.value);
        if (missleNum < 3)
        {
            missleNum++;
        }
        else
        {
            missleNum = 0;
        }
        // Destroying the rocket through its health also triggers the explosion.
        myHealth.DiedCallbacks += exploder.Explode;
	}
    public HealthHandler myHealth;
    public Exploder exploder;
    protected Vector3 FixedWiff;
	void LateUpdate () {
        lifeTime += Time.deltaTime;
        if (lifeTime < drunkWarmUp)
        {
            // Ramps the wobble in over drunkWarmUp seconds: with drunkWarmUp 2 and lifeTime 0.5,
            // the wobble is a quarter of maxDiviation.
            DrunkDeviation = Mathf.Lerp(0, maxDiviation, lifeTime / drunkWarmUp);
            DrunkDeviation = Mathf.Clamp(DrunkDeviation, 0, maxDiviation);
        }
        else
            DrunkDeviation = maxDiviation;
        waverUpdate += Time.deltaTime;
        if (waverUpdate > waverUpdateRate)
        {
            // Every waverUpdateRate seconds this picks a new yaw rate between -D/2 and +D/2
            // degrees per second; with DrunkDeviation 10 that is between -5 and 5.
            currentDeviation = DrunkDeviation * Random.value - DrunkDeviation / 2.0f;
            waverUpdate = 0.0f;
        }

        if (myTarget != null&&Delay<0)
        {
            Speed = FinalSpeed;
            // Aims two units above the target's position and turns at most MaxDeltaRotate degrees
            // per second.
            transform.rotation = Quaternion.RotateTowards(transform.rotation
                                                          ,
                                                          Quaternion.LookRotation(
                                                              (myTarget.transform.position + Vector3.up*2 -
                                                               transform.position).normalized),
                                                          MaxDeltaRotate*
                                                          Time.deltaTime);
            
            transform.Rotate(new Vector3(0, 0, drunkSpin * Time.deltaTime));
            transform.Rotate(new Vector3(0, currentDeviation * Time.deltaTime, 0));
        }
        else
            Delay -= Time.deltaTime;
        if (myTarget == null && Delay < 0)
        {
            Speed = FinalSpeed;
            transform.rotation = Quaternion.RotateTowards(transform.rotation
                                                          ,
                                                          Quaternion.LookRotation(
                                                              (FixedWiff - transform.position).normalized),
                                                          MaxDeltaRotate);

            transform.Rotate(new Vector3(0, 0, drunkSpin * Time.deltaTime));
            transform.Rotate(new Vector3(0, currentDeviation * Time.deltaTime, 0));
        }
	    Vector3 moveStep = transform.forward*Speed*Time.deltaTime;
        Ray ray = new Ray(transform.position,transform.forward);
        RaycastHit hit;
		// Casts twice this frame's travel distance ahead, so a surface is found before the rocket
		// would pass through it; the rocket only moves when nothing is hit.
		if(Physics.SphereCast(ray,rocketRadius,out hit, Speed*2*Time.deltaTime,Strafe_Utils.AllLayersExcept(new int[]{LayerNumber.Bullets, LayerNumber.IgnorePlayerWeapons})))
        {

            Explode(hit,ray);
		}
		else
        {
            transform.position = transform.position + moveStep;
        }
	}

    protected void Explode(RaycastHit hitInfo, Ray ray)
    {
        transform.position = hitInfo.point - transform.forward * 1.8f;
		Speed=0;
		if(hitInfo.collider.gameObject.layer==LayerNumber.EnemiesFlying
           ||hitInfo.collider.gameObject.layer==LayerNumber.Enemies) {
			var victim = Enemy_Controller.GetEnemyController(hitInfo.collider.gameObject);
			if(victim != null) {
				victim.rocketHit(hitInfo);
			}
		}
        if (ImpactPrefab != null)
        {
            var effect = vp_Utility.Instantiate(ImpactPrefab, hitInfo.point + hitInfo.normal * 0.4f, Quaternion.LookRotation(hitInfo.normal)) as GameObject;
            effect.transform.Translate(Vector3.forward * 0.01f);
        }
		exploder.Explode();
		// The decal is placed only when the height-variance check on the hit surface returns
		// false, and it is spun to a random angle around the normal and doubled in size.
		if(ExplosionDecal!=null && !Spawner1.DoesSurfaceBreakHeightVariance(hitInfo, ray.origin, 0.35f, 0.01f)) {
			var effect = Instantiate(ExplosionDecal, hitInfo.point + hitInfo.normal * 0.05f,
			                         Quaternion.LookRotation(hitInfo.normal) 
			                         * Quaternion.AngleAxis(Random.value*360.0f,Vector3.forward)) 
			                         as GameObject;
			effect.transform.localScale = Vector3.one*2;
		}
        
        Strafe_Utils.applyAudioAggro(transform.position, 40, 3, null);
        rocketTrail.Stop();
        if (ps != null)
            ps.enableEmission = false;

        Speed = 0.0f;
		Destroy(gameObject);
    }
}
