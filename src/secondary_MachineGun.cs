/*
 * Drives a fired projectile. It starts at the object named "muzzle", flies forward at 25 units per
 * second and turns to face its velocity each physics step. After 0.1 seconds, a projectile that
 * has nearly stopped explodes through its Barrel component, with an optional impact effect on
 * nearby world geometry. A shotgun placeholder that stops instead shows its effect once and strips
 * its physics and visuals. A placeholder that collides hands its bullet, count and direction to an
 * added secondaryBlast and is destroyed 1.5 seconds later.
 */
using UnityEngine;

public class secondary_MachineGun : MonoBehaviour {

    public bool isShotgunPlaceholder;
    public GameObject placeholderShotgunEffect;
    public float shotgunModifier = 2f;

    public GameObject bullet;
    public int count;
    public bool beenShot;

    private Vector3 myDir;
    private Rigidbody cachedRigidbody;
    protected secondaryBlast _secondaryBlast;

    public float lifeTime;
    public GameObject ExplosionToSpawn;

    void Start()
    {
        Vector3 muz = GameObject.Find("muzzle").transform.position;
        transform.position = muz;
        // The direction is fixed at spawn and is still used for the placeholder's effect raycasts
        // after the body turns.
        myDir = transform.forward;
        cachedRigidbody = GetComponent<Rigidbody>();
        cachedRigidbody.velocity = transform.forward * 25f;
        cachedRigidbody.collisionDetectionMode = CollisionDetectionMode.Continuous;
        if (isShotgunPlaceholder)
        {
            // Placeholders fly shotgunModifier times faster: 50 units per second at the default of
            // 2.
            cachedRigidbody.velocity *= shotgunModifier;
        }
    }

    void FixedUpdate()
    {
        if (cachedRigidbody != null)
        {
            transform.rotation = Quaternion.LookRotation(cachedRigidbody.velocity.normalized);
        }

    }

    void Update()
    {
        lifeTime += Time.deltaTime;
        // The 0.1-second grace keeps a just-spawned projectile from counting as stopped; lifeTime
        // counts up from its inspector value.
        if (lifeTime > 0.1f)
        {
            // Below 0.4 units per second, the projectile counts as stopped.
            if (cachedRigidbody != null && cachedRigidbody.velocity.magnitude < 0.4f)
            {
                if (!isShotgunPlaceholder)
                {
                    RaycastHit hit;
                    Ray rexplodeCheck = new Ray(transform.position, transform.forward);
                    if (Physics.Raycast(rexplodeCheck, out hit, 1, Strafe_Utils.OnlyTheseLayers(LayerNumber.World)))
                    {
                        if (ExplosionToSpawn != null)
                        {
                            // The explosion is placed 0.05 units off the surface, facing along the
                            // normal with a random roll.
                            vp_Utility.Instantiate(ExplosionToSpawn, hit.point + (hit.normal * 0.05f), Quaternion.LookRotation(hit.normal) * Quaternion.AngleAxis(Random.value * 360f, Vector3.forward));
                        }
                    }
                    gameObject.GetComponent<Barrel>().explode();
                }
                else if (isShotgunPlaceholder && !beenShot)
                {
                    beenShot = true;
                    if (placeholderShotgunEffect != null)
                    {
                        RaycastHit hit;
                        // The cast starts 0.2 units behind along the spawn direction and reaches 1
                        // unit, so a surface just ahead is still found.
                        Ray r = new Ray(transform.position - (myDir * 0.2f), myDir);
                        if (Physics.Raycast(r, out hit, 1f))
                        {
                            vp_Utility.Instantiate(placeholderShotgunEffect, hit.point, Quaternion.LookRotation(hit.normal));
                        }
                    }
                    Destroy(GetComponent<GravityModifier>());
                    Destroy(GetComponent<Rigidbody>());
                    Destroy(GetComponent<Renderer>());
                    Destroy(GetComponent<Collider>());
                    // Clearing the cache stops both the turning in FixedUpdate and this stop
                    // check; unlike the collision path, this path adds no secondaryBlast and
                    // schedules no destroy.
                    cachedRigidbody = null;
                }
            }
        }
    }

    void OnCollisionEnter(Collision c)
    {
        // Because of beenShot, only the first contact or stop triggers the split.
        if (isShotgunPlaceholder && !beenShot)
        {
            if(_secondaryBlast == null)
            {
                // Reuses the secondaryBlast if this component has already added one.
                _secondaryBlast = gameObject.AddComponent<secondaryBlast>();
            }
            _secondaryBlast.bullet = bullet;
            _secondaryBlast.shotCount = count;
            _secondaryBlast.dir = myDir;
            beenShot = true;
            if (placeholderShotgunEffect != null)
            {
                RaycastHit hit;
                Ray r = new Ray(transform.position - (myDir * 0.2f), myDir);
                if (Physics.Raycast(r, out hit, 1f))
                {
                    vp_Utility.Instantiate(placeholderShotgunEffect, hit.point, Quaternion.LookRotation(hit.normal));
                }
            }
            // The object outlives its stripped components by 1.5 seconds.
            vp_Timer.In(1.5f, () =>
            {
                Destroy(this.gameObject);
            });
            Destroy(GetComponent<GravityModifier>());
            Destroy(GetComponent<Rigidbody>());
            Destroy(GetComponent<Renderer>());
            Destroy(GetComponent<Collider>());
            cachedRigidbody = null;
        }
        
    }

}
