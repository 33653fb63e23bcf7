/*
 * Flies a player rocket by its own LateUpdate. Each frame it turns toward the point the player
 * camera is looking at, spins about its forward axis and wobbles by a random yaw. The wobble range
 * ramps from 0 up to DrunkDeviation over drunkWarmUp seconds, and a new random yaw rate is picked
 * every waverUpdateRate seconds. A sphere cast ahead of the rocket decides each frame whether to
 * move on or call Explode. Explode places impact and decal effects, stops the trail and particles,
 * triggers any Exploder component and destroys the rocket.
 */
using UnityEngine;

public class DrunkenRocket : MonoBehaviour {
	public float Speed;
	public float rocketRadius;
	public float MaxDeltaRotate;
	public float drunkSpin;
	public float DrunkDeviation;
	public AudioSource rocketTrail;

	public float waverUpdateRate = .4f;

	public float drunkWarmUp;
	/// <summary>
	/// Keeps the configured DrunkDeviation, because LateUpdate overwrites that field every frame.
	/// </summary>
	protected float maxDiviation;
	protected float lifeTime;

	public GameObject ExplosionDecal;

	protected float waverUpdate;
	protected float currentDeviation;
	ParticleSystem ps;
	public GameObject ImpactPrefab;

	protected Transform PlayerCam;
	void Start() {
		maxDiviation = DrunkDeviation;
		PlayerCam = StrafeMan_Controller.playerComponent.myCamera.transform;
		ps = GetComponentInChildren<ParticleSystem>();
		currentDeviation = 0;
		// A random starting roll, so rockets don't all spin in step.
		transform.Rotate(Vector3.forward, 360 * Random.value);
		// The spawn point is the first object named "muzzle" that GameObject.Find returns.
		transform.position = GameObject.Find("muzzle").transform.position;
	}

	void LateUpdate() {
		lifeTime += Time.deltaTime;
		if (lifeTime < drunkWarmUp) {
			// The wobble ramps linearly, e.g. drunkWarmUp 2 and lifeTime 0.5 give 25% of the
			// maximum. With drunkWarmUp 0 the else branch is used from the first frame.
			DrunkDeviation = Mathf.Lerp(0, maxDiviation, lifeTime / drunkWarmUp);
			DrunkDeviation = Mathf.Clamp(DrunkDeviation, 0, maxDiviation);
		} else {
			DrunkDeviation = maxDiviation;
		}
		waverUpdate += Time.deltaTime;
		if (waverUpdate > waverUpdateRate) {
			// The yaw rate is uniform in [−D/2, D/2] degrees per second, e.g. D = 10 gives −5 to
			// 5.
			currentDeviation = DrunkDeviation * Random.value - DrunkDeviation / 2;
			waverUpdate = 0;
		}

		Ray r = new Ray(PlayerCam.position, PlayerCam.forward);

		RaycastHit h;
		// The aim point is where the camera ray hits within 100 units, ignoring the Player layer;
		// with no hit it is a point 100 units straight ahead of the camera.
		if (Physics.Raycast(r, out h, 100, Strafe_Utils.AllLayersExcept(new int[] { LayerNumber.Player }))) {
			// Turning is capped at MaxDeltaRotate degrees per frame, and that cap is not scaled by
			// frame time.
			transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation((h.point - transform.position).normalized), MaxDeltaRotate);
			transform.Rotate(new Vector3(0, 0, drunkSpin * Time.deltaTime));
			transform.Rotate(new Vector3(0, currentDeviation * Time.deltaTime, 0));
		} else {
			transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation((PlayerCam.transform.position + PlayerCam.transform.forward * 100 - transform.position).normalized), MaxDeltaRotate);
			transform.Rotate(new Vector3(0, 0, drunkSpin * Time.deltaTime));
			transform.Rotate(new Vector3(0, currentDeviation * Time.deltaTime, 0));
		}


		Vector3 movement = transform.forward * Speed * Time.deltaTime;
		// The sphere cast starts 1.5 units ahead of the rocket and reaches twice this frame's
		// travel.
		Ray ray = new Ray(transform.position + transform.forward * 1.5f, transform.forward);
		RaycastHit raycastHit;
		if (Physics.SphereCast(ray, rocketRadius, out raycastHit, Speed * 2f * Time.deltaTime, Strafe_Utils.AllLayersExcept(new int[] { LayerNumber.Bullets, LayerNumber.IgnorePlayerWeapons }))) {
			Explode(raycastHit, ray);
		} else {
			transform.position = transform.position + movement;
		}
	}

	void Explode(RaycastHit hitInfo, Ray ray) {

		// The rocket is pulled back 1.8 units from the hit point along its flight direction before
		// the effects spawn.
		transform.position = hitInfo.point - (transform.forward * 1.8f);
		Speed = 0;

		if (hitInfo.collider.gameObject.layer == LayerNumber.EnemiesFlying || hitInfo.collider.gameObject.layer == LayerNumber.Enemies) {
			StrafeMan_Controller.playerComponent.myEventHandler.HitsThisLevel.Set (StrafeMan_Controller.playerComponent.myEventHandler.HitsThisLevel.Get () + 1);
			Enemy_Controller c = Enemy_Controller.GetEnemyController(hitInfo.collider.gameObject);
			if (c != null)
				c.rocketHit(hitInfo);
		}

		if (ImpactPrefab != null) {
			GameObject impact = vp_Utility.Instantiate(ImpactPrefab, hitInfo.point + (hitInfo.normal * 0.4f), Quaternion.LookRotation(hitInfo.normal)) as GameObject;
			impact.transform.Translate(Vector3.forward * 0.01f);
		}

		// The decal is skipped where the surface around the hit varies too much in height. It is
		// doubled in size, randomly rolled and parented to the hit object.
		if (ExplosionDecal != null && !Spawner1.DoesSurfaceBreakHeightVariance(hitInfo, ray.origin, 0.35f, 0.01f)) {
			GameObject decal = Instantiate(ExplosionDecal, hitInfo.point + (hitInfo.normal * 0.05f), Quaternion.LookRotation(hitInfo.normal) * Quaternion.AngleAxis(Random.value * 360, Vector3.forward)) as GameObject;
			decal.transform.localScale = Vector3.one * 2;
			decal.transform.SetParent(hitInfo.transform, true);
		}

		rocketTrail.Stop();
		if (ps != null)
			ps.enableEmission = false;
		Speed = 0;

		Exploder e = GetComponent<Exploder>();

		if (e != null) {
			e.Explode();
		}

		Destroy(this.gameObject);
	}
}
