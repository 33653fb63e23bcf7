/*
 * A charged projectile that shifts from StartColor toward EndColor while the Shoot button stays
 * held, and then explodes. Start resets the charge timer and caches the tint material. Update
 * advances lifeTime and calls explode once the button is let go after MinLifeTime, or when
 * lifeTime reaches maxLifeTime. HasHit sticks the bullet to whatever it strikes and applies the
 * hit effects without exploding. Explode scales the spawned effects by how charged the bullet is,
 * then destroys the bullet.
 */
using UnityEngine;
using System.Collections.Generic;

public class NeedlerBullet : ReliableBullet {
	protected float lifeTime;
    public List<GameObject> effectsToSpawn;
    public float explosionForce;
    public float explosionRadius;
    public float explosionUpModifier;


    public Color StartColor;
    public Color EndColor;
    public float MinLifeTime = 1;
    public GameObject ExplosionDecal;

    public MeshRenderer RendererToChangeColor;
    protected Material m;
    protected bool MouseDown = true;

    public int maxLifeTime = 5;
    public float maxDamage = 50f;
    public float forceToExplode = 500f;

    /// <summary>
    /// Stores the first lifeTime value so that a bullet which runs Start again restarts from it; -1
    /// marks it as not yet recorded.
    /// </summary>
    protected float _InitialLifeTime = -1;

	protected override void Start(){
		base.Start ();

        MouseDown = true;

        if (_InitialLifeTime == -1){
            _InitialLifeTime = lifeTime;
        }
        lifeTime = _InitialLifeTime;
		transform.position += transform.forward*0.5f;

        // Reading Renderer.material makes a copy for this instance; OnDestroy destroys that copy.
        m = RendererToChangeColor.material;
        m.SetColor("_Color", StartColor);
	}
    protected void OnDestroy(){
        if (m != null){
            Destroy(m);
        }
    }
    protected void OnDisable(){
        // HasHit parents the bullet to the object it struck, so when that object goes inactive the
        // bullet removes itself instead of lingering under it.
        if (transform.parent != null && !(transform.parent.gameObject.activeInHierarchy)){
            Destroy(gameObject);
        }
    }
	protected void Update(){
		lifeTime += Time.deltaTime;
        // Clamping makes lifeTime land exactly on maxLifeTime, which lets the equality check below
        // fire.
        lifeTime = Mathf.Clamp(lifeTime, 0, maxLifeTime);
        // The blend fraction is lifeTime/maxLifeTime/2, so it tops out at 0.5 and the colour stops
        // halfway to EndColor; with maxLifeTime 5 and lifeTime 2.5 it is 0.25.
        m.SetColor("_Color", Color.Lerp(StartColor, EndColor, lifeTime / (float)maxLifeTime / 2f));

        // Once cleared by a release, a reload or an unwielded weapon, MouseDown stays false; only
        // Start sets it true again.
        if (!(Input.GetButton("Shoot")) || StrafeMan_Controller.playerComponent.myEventHandler.Reload.Active || !StrafeMan_Controller.playerComponent.myEventHandler.CurrentWeaponWielded.Get()){
            MouseDown = false;
        }
        // A bullet released before MinLifeTime still explodes, on the first frame after lifeTime
        // passes MinLifeTime.
        if (!MouseDown && lifeTime > MinLifeTime){
            explode();
        }

        if (lifeTime == maxLifeTime){
            explode();
        }
	}

	public override void HasHit(Ray ray, RaycastHit hitInfo) {
		shouldLerp = false;

		// turn off the trailrenderer
		var t = GetComponentInChildren<TrailRenderer>();
		if(t != null) {
			t.enabled = false;
		}

		shouldLerp = false;

		// The bullet snaps to the impact point and is parented to the hit collider further down,
		// so it rides along with that object until it explodes.
		transform.position = hitInfo.point;
        if (hitInfo.collider.gameObject.layer == LayerNumber.EnemiesFlying || hitInfo.collider.gameObject.layer == LayerNumber.Enemies){ // enemy
            StrafeMan_Controller.playerComponent.myEventHandler.HitsThisLevel.Set(StrafeMan_Controller.playerComponent.myEventHandler.HitsThisLevel.Get() + 1);
            var enemy = Enemy_Controller.GetEnemyController(hitInfo.collider.gameObject);
            if (enemy != null){
                enemy.bulletHit(hitInfo);
            }
        }

        // Layers listed in NoDecalOnTheseLayers get no impact decal.
        var NoHitList = new List<int>(NoDecalOnTheseLayers);
		if(!NoHitList.Contains(hitInfo.collider.gameObject.layer) && m_ImpactPrefab != null) {
			var impact = (vp_Utility.Instantiate(m_ImpactPrefab,hitInfo.point,Quaternion.LookRotation(hitInfo.normal)) as GameObject);
			impact.transform.Translate(Vector3.forward * 0.01f);
			impact.transform.parent = hitInfo.collider.gameObject.transform;
		}

		Strafe_Utils.applyAudioAggro(transform.position,20,3);
        var hb = HealthHandler.getHandler(hitInfo.collider.gameObject);
        if (hb != null){
            hb.sendDamage(gameObject, hb, DamageMethodName, (int)Damage);
        }

		if (hitInfo.collider.attachedRigidbody != null) {
            hitInfo.collider.attachedRigidbody.AddForceAtPosition(transform.forward * Force, hitInfo.point);
		}
		Enemy_Controller.AttemptAddForce(transform.forward * Force, hitInfo.point, hitInfo.transform, hitInfo.collider);
		transform.parent = hitInfo.collider.transform;
		playImpact();
	}

    public void explode(){
        // Adding 0.75 first makes p exceed the raw charge; with maxLifeTime 5, lifeTime 5 gives p
        // = 1.15 and lifeTime 1.25 gives 0.4. Every effect prefab needs an
        // EllipsoidParticleEmitter and a Light for this scaling.
        lifeTime += 0.75f;
        float p = lifeTime / (float)maxLifeTime;
        foreach (GameObject g in effectsToSpawn){
            var go = Instantiate(g, transform.position - transform.forward*0.2f, transform.rotation) as GameObject;
            
            var ell = go.GetComponent<EllipsoidParticleEmitter>();

            ell.minSize = ell.minSize * p;
            ell.maxSize = ell.maxSize * p;

            var l = go.GetComponent<Light>();

            l.range = l.range * p;
        }

        // The blast itself comes from an optional Exploder on the same object.
        Exploder e = GetComponent<Exploder>();
        if (e != null){
            e.Explode();
        }

	    Destroy(gameObject);
    }
}
