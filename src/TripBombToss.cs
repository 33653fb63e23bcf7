/*
 * A mine thrown or placed by the player that sticks to world geometry, then arms a trip laser that
 * detonates it when an enemy or the player crosses the beam. Start either pins it to a wall the
 * camera is facing within 2 units or lets it fly, and OnCollisionEnter mounts a flying mine on the
 * first surface it hits. Update only ages the mine while it is parented to something, so arming,
 * the stand-on-it knock-off and the laser all wait until it is mounted. A knocked-off mine regains
 * a Rigidbody, and any later collision sets Detonate, which Update turns into Explode.
 */
using UnityEngine;
using System.Collections.Generic;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using DarkTonic.MasterAudio;

public class TripBombToss : C4 {
	protected float life = 0;
	/// <summary>
	/// Last trigger length pushed to the line renderer, so SetPosition runs only when triggerLength
	/// changes.
	/// </summary>
	float lastLength;
	public float minLifeTime = 1;
	protected bool Detonate = false;

	public Vector3 forcedPosition = Vector3.zero;
	public Vector3 forcedVelocity = Vector3.zero;

	public AudioClip mineMount;
	public AudioClip mineArm;

	public float triggerLength = 5;
	public Light myLight;

	public LineRenderer tripLine;

	float triggerTimer;
	/// <summary>
	/// Seconds since the mine armed, counted up to 1.5; it is then set to 1000 to mark that the
	/// one-time beam setup has run.
	/// </summary>
	float laser;

	float standTimer;

	bool fallen;

	float fallTimer;

	public bool onWall = false;

	protected override void OnEnable() {
		// Keeps the thrown mine from colliding with the player who threw it.
		Physics.IgnoreCollision(GetComponentInChildren<Collider>(), StrafeMan_Controller.playerComponent.GetComponent<Collider>());
		base.OnEnable();
	}

	// Use this for initialization
	protected override void Start () {
		base.Start();
		if (forcedPosition != Vector3.zero) {
			transform.position = forcedPosition;
		} else {
			// With no forced position, the mine looks for world geometry up to 2 units ahead of
			// the camera and, if found, mounts there directly instead of being thrown.
			Ray ray = new Ray(StrafeMan_Controller.playerComponent.myCameraComponent.transform.position, StrafeMan_Controller.playerComponent.CameraForward);

			RaycastHit hit;
			if (Physics.Raycast(ray, out hit, 2, Strafe_Utils.OnlyTheseLayers(LayerNumber.World))) {
				if (hit.transform != transform) {
					this.Velocity = 0;
					AngularVelocity = Vector3.zero;
					forcedVelocity = StrafeMan_Controller.playerComponent.myCamera.transform.forward*30f;

					Rigidbody myBody = GetComponent<Rigidbody>();
					// A mounted mine must not be moved by physics, so its Rigidbody is removed and
					// it is parented to the surface it hit.
					Destroy(myBody);

					forcedPosition = hit.point + hit.normal*0.2f;
					transform.position = hit.point + hit.normal*0.2f;
					// The extra 90° yaw turns the local -x axis, along which the trip line is
					// drawn, to point out along the surface normal.
					transform.rotation = Quaternion.LookRotation(hit.normal, StrafeMan_Controller.playerComponent.myCameraComponent.transform.up)*Quaternion.AngleAxis(90, Vector3.up);
					onWall = true;

					this.transform.parent = hit.transform;
				}
			}
		}
		if (forcedVelocity != Vector3.zero) {
			GetComponent<Rigidbody>().velocity = forcedVelocity;
		}
	}

	// Update is called once per frame
	protected void Update () {
		if (!onWall) {
			// While loose, only the yaw is kept, so the mine stays upright.
			transform.rotation = Quaternion.Euler(0, transform.rotation.eulerAngles.y, 0);
		}

		if (fallen) {
			fallTimer += Time.deltaTime;
		}

		if (lastLength != triggerLength) {
			lastLength = triggerLength;
			// The line's second point lies on the local -x axis, so the beam extends triggerLength
			// units out from the surface.
			tripLine.SetPosition(1, new Vector3(-triggerLength,0,0));
		}

		if (transform.parent != null) {
			// Life grows only while the mine has a parent, which happens once it is mounted.
			life += Time.deltaTime;
		}

		if (life > minLifeTime) {
			//Check if the player is standing right in front of us.
			if (!fallen) {
				// Only a player no more than 0.5 below the mine and within 7 units is tested
				// against a 0.75-radius sphere just above it; leaving that sphere resets the
				// timer.
				if (StrafeMan_Controller.playerComponent.transform.position.y >= transform.position.y-0.5f && Vector3.Distance(StrafeMan_Controller.playerComponent.transform.position, transform.position) < 7) {
					Collider[] hitColliders = Physics.OverlapSphere(transform.position+Vector3.up*0.25f, 0.75f);
					bool hitPlayer = false;
					for (int i = 0; i < hitColliders.Length; i++) {
						if (hitColliders[i].transform.root.gameObject == StrafeMan_Controller.playerComponent.gameObject) {
							standTimer += Time.deltaTime;
							hitPlayer = true;
							break;
						}
					}
					if (!hitPlayer) {
						standTimer = 0;
					}
				} else {
					standTimer = 0;
				}
			}
			if (!fallen) {
				// After 2 continuous seconds of the player touching it, the mine drops off its
				// surface, with its beam and light turned off.
				if (standTimer >= 2) {
					Rigidbody newRigidBody = gameObject.AddComponent<Rigidbody>();
					newRigidBody.angularVelocity = Quaternion.LookRotation(-transform.up, Vector3.up).eulerAngles*0.75f;
					newRigidBody.velocity = -transform.right*0.2f;
					tripLine.enabled = false;
					myLight.enabled = false;
					fallen = true;
				}
			}

			//Check nearby stuff, activate.
			if (laser > 1.5f) {
				if (laser != 1000) {
					RaycastHit hit;
					// The linecast starts 1 unit out along the beam so it does not hit the surface
					// the mine is mounted on; with no hit within 1000 units the beam is capped at
					// 100.
					if (Physics.Linecast(tripLine.transform.position+tripLine.transform.right*-1f, tripLine.transform.position+tripLine.transform.right*-1000, out hit, Strafe_Utils.OnlyTheseLayers(LayerNumber.World))) {
						triggerLength = Vector3.Distance(tripLine.transform.position,hit.point);
					} else {
						triggerLength = 100;
					}
					if (lastLength != triggerLength) {
						lastLength = triggerLength;
						tripLine.SetPosition(1, new Vector3(-triggerLength-0.1f,0,0));
					}
					tripLine.enabled = true;
					myLight.enabled = true;
					Strafe_Utils.PlayAudioAt(mineArm, this.transform.position, 1, 8, 60, group);
					laser = 1000;
				}
				Ray ray = new Ray(tripLine.transform.position, -tripLine.transform.right);
				if (!Detonate) {
					// Each armed frame, a 0.2-radius sphere is swept along the beam's full length;
					// any enemy or player in it triggers detonation.
					if (Physics.SphereCast(ray, 0.2f, triggerLength, Strafe_Utils.OnlyTheseLayers(LayerNumber.Enemies, LayerNumber.Player))) {
						Detonate = true;
					} else {
						triggerTimer = 0;
					}
				}
			} else {
				laser += Time.deltaTime;
			}

			if (Detonate) {
				// If the first entry of LivingC4 has been destroyed, the list is replaced with an
				// empty one before Explode runs.
				if (LivingC4.Count > 0 && LivingC4[0] == null) {
					LivingC4 = new List<C4>();
				}
				Explode ();
				Detonate = false;
			}
		}
	}

	protected override void OnCollisionEnter(Collision col) {
		// Ignores enemies, flying enemies, the player's hierarchy, and any hit once the mine is
		// armed and still mounted.
		if (col.gameObject.layer == LayerNumber.Enemies || col.gameObject.layer == LayerNumber.EnemiesFlying || (life > minLifeTime && !fallen) || col.transform.root.gameObject.name == "StrafeMan") {
			return;
		}
		if (!fallen) {
			if (!onWall) {
				Destroy(this.rigidbody);
				transform.parent = col.collider.transform;
				// Sticks a flying mine to the first contact point, 0.2 units off the surface and
				// with the same 90° yaw as in Start.
				transform.position = col.contacts[0].point + col.contacts[0].normal*0.2f;
				transform.rotation = Quaternion.LookRotation(col.contacts[0].normal)*Quaternion.AngleAxis(90, Vector3.up);
				Strafe_Utils.PlayAudioAt(mineMount, this.transform.position, 1, 8, 60, group);
				onWall = true;
			}
		} else {
			// A fallen mine ignores collisions during its first 0.1 s of falling, then detonates
			// on the next contact.
			if (fallTimer < 0.1f) {
				return;
			}
			Detonate = true;
		}
	}

	protected override void Explode() {
		base.Explode();

		//Just the decal stuff.
		Ray ray = new Ray(transform.position, -transform.up);
		RaycastHit hit;
		// Places a scorch decal only on world geometry within 1 unit below the mine, skipping
		// surfaces too uneven around the hit point.
		if (Physics.Raycast(ray, out hit, 1, Strafe_Utils.OnlyTheseLayers(LayerNumber.World))) {
			if (Spawner1.DoesSurfaceBreakHeightVariance(hit, ray.origin, 0.35f, 0.01f)) {
				return;
			}
			Quaternion rot = Quaternion.LookRotation(hit.normal);
			// Random spin about the surface normal so repeated decals do not look alike.
			rot *= Quaternion.AngleAxis(Random.value*360,Vector3.forward);
			GameObject decal = Instantiate(ExplosionDecal, hit.point+hit.normal*0.05f, rot) as GameObject;
			decal.transform.localScale = Vector3.one*2;
			decal.transform.SetParent(hit.transform, true);
		}
	}
}
