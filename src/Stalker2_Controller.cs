/*
 * Drives a ground enemy on top of Enemy_Controller and places it through ISpawnable during level
 * generation. Start applies a skin, then runs base setup and randomizes the behavior tree's view
 * distance, and OnEnable wires the death-sound and muzzle-flash callbacks. Each frame Update
 * compares health with prevHealth to play hurt sounds. While a ranged attack runs, RotateTowards
 * feeds the aim blend parameters and flags a turn when the target falls behind. Spline-ride
 * messages toggle the slide state that LateUpdate acts on. die hands the body to its ragdoll copy,
 * awards murderzone value and strips pathing, animation and behavior components.
 */
using UnityEngine;
using UnityEngine.Audio;
using System.Collections.Generic;
using Pathfinding;
using BehaviorDesigner.Runtime;

public class Stalker2_Controller : Enemy_Controller, ISpawnable
{
	// SFX
	public AudioClip[] hurtSFX;
	public AudioClip[] dieSFX;
	public AudioMixerGroup group;

	// Muzzle flash
	public Light MuzzleLight;
	/// <summary>
	/// Set by RotateTowards when the target sits more than 90 degrees to either side; cleared once
	/// facing is close enough or when a new ranged attack starts.
	/// </summary>
	protected bool reorientTowardsTarget = false;
	/// <summary>
	/// Health seen last frame; any change between frames counts as a hit. Every path that changes
	/// health without a hit (enable, distance culling, generation scaling) resyncs it so no hurt
	/// sound plays.
	/// </summary>
	protected float prevHealth;

	//Visual components
	public GameObject Skull;
	public Transform rigRoot;

	//Slide state
	protected bool Sliding = false;
	/// <summary>
	/// True for 0.4 seconds after a slide ends; LateUpdate pushes the body forward while it is set.
	/// </summary>
	protected bool SlideLand = false;
	protected Quaternion initialRot;
	public ParticleSystem[] SlideFX;
	/// <summary>
	/// Swapped into the first skinned renderer for the Burbs and Athena skins only.
	/// </summary>
	public Mesh UnmirroedMeshRef;

	/// <summary>
	/// Flattened direction to turn toward while reorientTowardsTarget is set.
	/// </summary>
	protected Vector3 targetReorientation = Vector3.zero;
	/// <summary>
	/// Identity means no slide tilt is in progress, so LateUpdate seeds it from the rig's current
	/// rotation; StopSplineRide resets it so the next slide starts fresh.
	/// </summary>
	private Quaternion lastRot = Quaternion.identity;
	/// <summary>
	/// Guards SetSkin so the same skin is never applied twice; a second pass would multiply
	/// MurderzoneValue again.
	/// </summary>
	private SkinType appliedSkin = SkinType.Normal;

	protected override void Start()
	{
		SetSkin();
		base.Start();

		initialRot = rigRoot.rotation;

		// The hashes are static, so only the first instance to start computes them and every later
		// instance reuses them.
		if (pitchAimFloatHash == -1)
		{
			pitchAimFloatHash = Animator.StringToHash("Pitch Aim");
			yawAimFloatHash = Animator.StringToHash("Yaw Aim");
		}

		//Set behavior variables
		if(myBehaviorTree != null)
		{
			try
			{
				// The integer overload of Random.Range excludes its maximum, so the view distance
				// is a whole number from 20 to 39. A failure here is logged instead of aborting
				// the rest of Start.
				myBehaviorTree.SetVariableValue("ViewDist", (float)Random.Range(20, 40));
			}
			catch (System.Exception e)
			{
				Debug.LogError(e);
			}
		}
	}

	protected override void OnEnable()
	{
		base.OnEnable();

		// The handler is fetched on every enable, and prevHealth is seeded from it so enabling is
		// not mistaken for a hit.
		myHealth = HealthHandler.getHandler(gameObject);
		myHealth.DiedCallbacks += () => { DieSFX(); };
		prevHealth = myHealth.health;

		OnRangedAttack += () => { DoMuzzleFlash(); };
	}

	// Update is called once per frame
	protected override void Update()
	{
		// While distance-disabled, prevHealth still follows health, so damage taken far away is
		// not replayed as a hurt sound when the enemy comes back in range.
		if (DisableByDistance(50))
		{
			prevHealth = myHealth.health;
			return;
		}

		base.Update();
		// A health of exactly 0 is excluded because the killing blow plays the death sound through
		// DiedCallbacks instead. For example, a change from 100 to 70 plays a hurt clip, but 30 to
		// 0 does not.
		if (prevHealth != myHealth.health && myHealth.health != 0)
		{
			// The integer Random.Range excludes its upper bound, so any clip index from 0 to
			// Length-1 can be picked; the hearing range is widened to 120 after the source is
			// created.
			AudioSource e = Strafe_Utils.PlayAudioAt(hurtSFX[Random.Range(0, hurtSFX.Length)], transform.position, 1, 7, 0, group, true, 0.87f, 1.13f);
			e.maxDistance = 120;
		}
		prevHealth = myHealth.health;
	}

	protected override void LateUpdate()
	{
		base.LateUpdate();

		if(Sliding == true)
		{
			//Slightly orient rig root to ground
			Ray r = new Ray(rigRoot.position, rigRoot.up);
			RaycastHit hit;
			// Casts 5 units along the rig's own up axis against the World layer only; if nothing
			// is hit, the rig keeps its current tilt.
			if(Physics.Raycast(r, out hit, 5, Strafe_Utils.OnlyTheseLayers(new int[] { LayerNumber.World })))
			{
				if (lastRot == Quaternion.identity)
				{
					lastRot = rigRoot.rotation;
				}

				// Aims at the ground normal, biased a quarter unit downward, and turns at most 75
				// degrees per second, so a 30-degree change takes 0.4 seconds. Starting from
				// lastRot instead of the current rig rotation keeps the turn accumulating even if
				// the pose is rewritten between frames.
				rigRoot.rotation = Quaternion.RotateTowards(lastRot, Quaternion.LookRotation(hit.normal + (Vector3.down / 4f), rigRoot.up), 75f * Time.deltaTime);
				lastRot = rigRoot.rotation;
			}
		}

		if (SlideLand == true)
		{
			// Pushes along the current facing at 12 units per second for the landing window.
			CharacterController.Move(transform.forward * Time.deltaTime * 12);
		}
	}

	protected void DieSFX()
	{
		AudioSource e = Strafe_Utils.PlayAudioAt(dieSFX[Random.Range(0, dieSFX.Length)], transform.position, 1, 7, 0, group, true, 0.87f, 1.13f);
		e.maxDistance = 120;
	}

	protected override void die()
	{
		// Takes this enemy out of the level-wide list before any other death handling.
		if (Enemy_Controller.EnemiesInLevel.Contains(this))
			Enemy_Controller.EnemiesInLevel.Remove(this);

		// The RPG run mod scores kills as murderzone kills even outside a murderzone room; the
		// popup then reads as XP.
		bool Murderzoning = LevelGenManager.CurrentMod == LevelGenManager.RunMod.RPG;
		if (StrafeMan_Controller.MurderzoneRoom != null || Murderzoning)
		{
			// Vector3.one * -1000 marks an unset popup position; it falls back to the character
			// controller's center in world space.
			if (GallonsTextPosition == Vector3.one * -1000f)
			{
				GallonsTextPosition = transform.position + CharacterController.center;
			}

			// The popup copies only the camera's yaw, so it stays upright while facing the view
			// direction.
			GameObject GallonsPopup = (GameObject)vp_Utility.Instantiate(Enemy_Controller.GallonsGO, GallonsTextPosition, Quaternion.Euler(0, Camera.main.transform.rotation.eulerAngles.y, 0));
			MurderzoneKillNumbers numbers = GallonsPopup.GetComponent<MurderzoneKillNumbers>();

			//Give this a baseline value if it doesn't have one
			if (Murderzoning && MurderzoneValue == 0)
			{
				// A baseline of 3 applies only in RPG mode; in an actual murderzone room a zero
				// value is shown as 0.
				MurderzoneValue = 3;
			}
			numbers.text[0].text = MurderzoneValue.ToString();
			if (Murderzoning)
			{
				numbers.text[1].text = " XP";
			}

			AudioSource KillSound = Strafe_Utils.PlayAudioAt("MurderZone_GallonPopup", GallonsPopup.transform.position, 1, 1, 0, StrafeMan_Controller.playerComponent.sounds.EnvironmentReactions, true, 1, 1.01f);
			KillSound.spatialBlend = 0.5f;

			// The cast truncates, so a skin-scaled value of 4.5 adds 4 to the blood counter.
			StrafeMan_Controller.playerComponent.MurderzoneUIElements.actualBlood += (int)MurderzoneValue;
		}

		// Ragdoll handoff runs only when more than one ragdoll transform exists.
		if (RagdollTransforms != null && RagdollTransforms.Count > 1)
		{
			// Forces recorded before death are replayed 0.05 seconds later, once the ragdoll has
			// been placed and activated below. Only forces younger than 0.2 seconds when the timer
			// fires are used: a hit at 10.00 with the timer firing at 10.15 is applied. Each one
			// is scaled by 0.1 and applied to every rigidbody from the hit bone up through its
			// parents; a zero force stops the walk after the first bone.
			vp_Timer.In(0.05f, () =>
			{
				while (ActiveForces.Count > 0)
				{
					ForceOnEnemy fe = ActiveForces.Dequeue();

					if (Time.time - fe.time < 0.2f)
					{
						// OriginalTransforms and RagdollTransforms are parallel lists, so the same
						// index names the same bone in both. Forces on transforms that are not in
						// the list are dropped.
						int ind = OriginalTransforms.IndexOf(fe.transform);
						if (ind == -1)
							continue;

						Transform rt = RagdollTransforms[ind];
						Transform rtP;
						do
						{
							Rigidbody r = rt.gameObject.GetComponent<Rigidbody>();

							if (r != null)
							{
								r.AddForceAtPosition(fe.forceDir * 0.1f, RagdollTransforms[ind].TransformPoint(fe.localPos), fe.ForceMode);
							}
							rtP = rt.parent;
							rt = rtP;
						}
						while (rtP != null && fe.forceDir.sqrMagnitude > 0);
					}
				}
			});

			//Do this first so ragdoll doesn't orbit the original
			RagdollTransforms[0].transform.parent = null;

			// Collects children attached to the live rig after the ragdoll was built. A
			// child-count mismatch reveals them, and they have no entry in
			// OriginalToRagDollTransform.
			List<Transform> TransformsAddedAfterStart = null;
			//Do initial positioning of ragdoll transforms and collect new transforms
			for (int i = 0; i < RagdollTransforms.Count; i++)
			{
				// A destroyed original bone hides its ragdoll counterpart instead of positioning
				// it.
				if (OriginalTransforms[i] == null)
				{
					if (RagdollTransforms[i] != null)
						RagdollTransforms[i].gameObject.SetActive(false);
				}
				else
				{
					if (OriginalTransforms[i].childCount != RagdollTransforms[i].childCount)
					{
						if (TransformsAddedAfterStart == null)
							TransformsAddedAfterStart = new List<Transform>();

						for (int c = 0; c < OriginalTransforms[i].childCount; c++)
						{
							Transform child = OriginalTransforms[i].GetChild(c);
							if (!OriginalToRagDollTransform.ContainsKey(child))
							{
								TransformsAddedAfterStart.Add(child);
							}
						}
					}

					RagdollTransforms[i].gameObject.SetActive(OriginalTransforms[i].gameObject.activeSelf);

					// Gib state is mirrored onto the ragdoll: parts already gibbed respawn
					// silently, and intact parts whose health is at or below zero burst now.
					GibSpawner gr = RagdollTransforms[i].GetComponent<GibSpawner>();
					if (gr != null)
					{
						GibSpawner go = OriginalTransforms[i].GetComponent<GibSpawner>();
						if (go != null)
						{
							HealthHandler OriginalHealth = HealthHandler.getHandler(OriginalTransforms[i].gameObject);

							gr.Gibed = go.Gibed;
							gr.GibChildren = go.GibChildren;
							if (go.Gibed)
								gr.SpawnSilent();
							if (!go.Gibed && OriginalHealth.health <= 0)
								gr.Spawn();
						}
					}

					// Copies the world pose and local scale, so the ragdoll starts exactly where
					// the live body was.
					RagdollTransforms[i].position = OriginalTransforms[i].position;
					RagdollTransforms[i].rotation = OriginalTransforms[i].rotation;
					RagdollTransforms[i].localScale = OriginalTransforms[i].localScale;
				}

			}

			//Handle reparenting of new transforms
			if (TransformsAddedAfterStart != null)
			{
				for (int i = 0; i < TransformsAddedAfterStart.Count; i++)
				{
					// Moves each late child under the ragdoll copy of its parent; children whose
					// parent has no mapped copy are left where they are.
					if (OriginalToRagDollTransform.ContainsKey(TransformsAddedAfterStart[i].parent))
					{
						TransformsAddedAfterStart[i].parent = OriginalToRagDollTransform[TransformsAddedAfterStart[i].parent];
					}
				}
			}

			// Materials are matched by index, so both hierarchies must list their skinned
			// renderers in the same order, and the ragdoll needs at least as many renderers as the
			// live body.
			SkinnedMeshRenderer[] renderersSkele = RagdollTransforms[0].GetComponentsInChildren<SkinnedMeshRenderer>();
			SkinnedMeshRenderer[] renderersEracify = gameObject.GetComponentsInChildren<SkinnedMeshRenderer>();

			//Copy over materials to ragdoll in case they are different
			for (int i = 0; i < renderersEracify.Length; i++)
			{
				renderersSkele[i].sharedMaterials = renderersEracify[i].sharedMaterials;
			}

			EventHandler = null;
			// The live object is hidden and parented under the ragdoll root, so it moves with it
			// and is destroyed with it.
			gameObject.SetActive(false);
			gameObject.transform.parent = RagdollTransforms[0].transform;

			//Spawn flies on death occasionally to symbolize death
			if (Random.value < 0.1f && MurderzoneController.TheMurderZoneController == null)
			{
				GameObject G = vp_Utility.Instantiate(Enemy_Controller.FliesResource) as GameObject;
				G.GetComponent<SpawnFlies>().Follow = RagdollTransforms[0].transform.GetComponentInChildren<BoxCollider>().transform;
			}
		}

		// The !dead guards keep a repeated die call from replaying the death sound or invoking
		// DeathCallback twice.
		if (HandleDeathSounds && !dead)
		{
			AudioSource deathSource = OneShotSoundsSource == null ? GetComponent<AudioSource>() : OneShotSoundsSource;
			if (deathSource != null)
			{
				deathSource.clip = vp_Utility.RandomObject<AudioClip>(Hurt_Large);
				deathSource.volume = ForcedVolume;
				deathSource.spatialBlend = ForcedBlend;
				deathSource.Play();
			}
		}

		if (!dead && DeathCallback != null)
		{
			DeathCallback(this);
		}

		dead = true;

		StrafeMan_Controller.playerComponent.myEventHandler.KillsThisLevel.Set(StrafeMan_Controller.playerComponent.myEventHandler.KillsThisLevel.Get() + 1);

		Strafe_Utils.RecursiveSetLayer(gameObject, LayerNumber.Static);//Set layer after ragdoll deactivations

		// Disabling this component stops Update and LateUpdate; disabling the character controller
		// stops its collisions and movement.
		enabled = false;
		m_CharacterController.enabled = false;

		Destroy(gameObject.GetComponent<Enemy_Path>());
		Destroy(gameObject.GetComponent<Seeker>());


		// A rigidbody whose transform is a root is removed; every other one becomes dynamic with
		// gravity so it can fall.
		for (int i = 0; i < myRBs.Length; i++)
		{
			Rigidbody r = myRBs[i];
			if (r == null)
				continue;

			if (r.transform.parent == null)
			{
				Destroy(r);
				continue;
			}

			r.isKinematic = false;
			r.useGravity = true;
		}

		Destroy(gameObject.GetComponent<Animator>());

		BehaviorTree bicTree = gameObject.GetComponent<BehaviorTree>();
		if (bicTree != null)
		{
			Destroy(bicTree);
		}

		//Disable slide particles
		SetSlideParticlesActive(false);
	}


	#region Attacks
	public override void OnStartRangedAttack(int attackType, Transform target)
	{
		base.OnStartRangedAttack(attackType, target);

		// A new ranged attack drops any turn left pending from the previous one.
		reorientTowardsTarget = false;
		targetReorientation = Vector3.zero;
	}

	protected void DoMuzzleFlash()
	{
		MuzzleLight.enabled = true;

		// Lights the muzzle for 0.1 seconds. The null check covers the light being destroyed
		// before the timer fires.
		vp_Timer.In(0.1f, () =>
		{
			if (MuzzleLight != null)
			{
				MuzzleLight.enabled = false;
			}
		});
	}
	#endregion

	#region skinning

	public override void SetSkin()
	{
		// These two skins keep the default look and return before appliedSkin changes.
		if (Skin == SkinType.Normal || Skin == SkinType.DontOverride)
		{
			return;
		}

		if (GetComponentInChildren<SkinnedMeshRenderer>() == null)
			return;

		if (Skin == appliedSkin)
			return;
		appliedSkin = Skin;

		var renderers = GetComponentsInChildren<SkinnedMeshRenderer>();
		//Special handling for left-handed models
		if (Skin == SkinType.Burbs || Skin == SkinType.Athena)
		{
			renderers[0].sharedMesh = UnmirroedMeshRef;
		}

		// Using .material gives each renderer its own material instance, so the texture change
		// does not spread to other enemies sharing the asset.
		for (int i = 0; i < renderers.Length; i++)
		{
			// Skin values after Normal index altTextures from zero, so that array needs an entry
			// for each zone skin (DontOverride returns above).
			renderers[i].material.mainTexture = altTextures[(int)Skin - 1];
		}
		var gibSpawners = GetComponentsInChildren<GibSpawner>(true);
		for (int i = 0; i < gibSpawners.Length; i++)
		{
			// Gib pieces get the same texture so they match the body they came from.
			gibSpawners[i].altTextureToUse = altTextures[(int)Skin - 1];
		}
		if (Skin == SkinType.Canyon)
		{
			Skull.SetActive(true);
		}

		int materialindex = (int)Skin;
		// MurderzoneValue scales with the skin's enum value: a value of 3 gives 1 + 3/3, which
		// doubles it.
		MurderzoneValue *= 1f + (float)(materialindex) / 3f;
	}

	#endregion

	public override Vector3 RotateTowards(Vector3 dir)
	{
		// The override only changes behavior during a ranged attack; otherwise the base rotation
		// runs unchanged.
		if (CurrentlyRangedAttacking)
		{
			Vector3 currFwd = Transform.forward;
			Vector3 currRight = Transform.right;

			//Reorient towards target. This is stupid.
			if (reorientTowardsTarget)
			{
				base.RotateTowards(targetReorientation);

				// A dot product above 0.98 means the facing is within about 11.5 degrees of the
				// stored direction, which ends the pending turn.
				if (Vector3.Dot(targetReorientation, currFwd) > 0.98f)
				{
					reorientTowardsTarget = false;
				}
			}

			// Aims 0.3 above the target's position, except in the IAmJoby run mod while the player
			// is the original Strafeman.
			Vector3 targPos = currentRangedAttackTarget.position + Vector3.up * 0.3f;

			if (LevelGenManager.CurrentMod == LevelGenManager.RunMod.IAmJoby && StrafeMan_Controller.playerComponent == StrafeMan_Controller.OriginalStrafeman)
			{
				targPos = currentRangedAttackTarget.position;
			}
			// Measures from half the controller's height above the transform, not from the feet.
			Vector3 characterControllerPos = Transform.position + Vector3.up * CharacterController.height/2f;
			Vector3 targDir = (targPos - characterControllerPos).normalized;

			Vector3 targDirEuler = targDir;
			targDirEuler.y = 0;
			targDirEuler.Normalize();

			// Rotates the target direction so its yaw matches the current forward, leaving only
			// its pitch; yAngle is therefore pure pitch.
			Vector3 targDirRelYaw = Quaternion.FromToRotation(targDirEuler, currFwd) * targDir;

			float xAngle = Vector3.Angle(currFwd, targDirEuler);
			float yAngle = Vector3.Angle(currFwd, targDirRelYaw);

			bool isRightOfSelf = false;
			bool isAboveSelf = false;

			// Mathf.Sign returns 1 for zero, so a target dead ahead or dead behind counts as right
			// of self.
			float dotRight = Mathf.Sign(Vector3.Dot(targDirEuler, currRight));

			if (dotRight > 0)
			{
				isRightOfSelf = true;
			}
			else
			{
				isRightOfSelf = false;
			}

			if (targDir.y >= 0)
			{
				isAboveSelf = true;
			}

			xAngle *= isRightOfSelf ? 1f : -1f;
			yAngle *= isAboveSelf ? 1f : -1f;

			// Maps the angles onto the blend ranges: xAngle 45 gives a yaw aim of 0.5, and yAngle
			// -20 gives a pitch aim of about -0.44. The clamps keep both just inside ±1.
			float horAngle = Mathf.Clamp(xAngle, -89, 89) / 90f;
			float verAngle = Mathf.Clamp(yAngle, -44.5f, 44.5f) / 45f;
			m_animator.SetFloat(pitchAimFloatHash, verAngle);
			m_animator.SetFloat(yawAimFloatHash, horAngle);

			if (!reorientTowardsTarget)
			{
				// Vector3.Angle is at most 180, so after signing, a magnitude above 90 means the
				// target is behind. A target 120 degrees to the left gives xAngle -120 and starts
				// a turn toward the flat direction.
				if (xAngle < -90 || xAngle > 90)
				{
					reorientTowardsTarget = true;
					targetReorientation = targDirEuler;
				}
			}

			// Returns the flattened target direction; the base rotation is not consulted for the
			// result.
			return targDirEuler;
		}

		return base.RotateTowards(dir);
	}

	//Anim state names
	private static int pitchAimFloatHash = -1;
	private static int yawAimFloatHash = -1;

	#region SpawnableInterface
	public GameObject SpawnableType { get { return gameObject; } }

	public bool AcceptableSpawntype(SpawnType type)
	{
		// Only ground spawn points are accepted.
		if (type == SpawnType.Ground)
			return true;

		return false;
	}

	public ValidSpawn BakedPlacementTest(Vector3 Position, RaycastHit Hit, LevelNode1 owner, Spawner1 Spawner)
	{
		if (Spawner1.DoesSurfaceBreakHeightVariance(Hit, Position))
			return null;

		// Rejects the spot if any collider overlaps a sphere of radius 1.5 centered 1.7 above the
		// hit point.
		bool blocked = Physics.CheckSphere(Hit.point + new Vector3(0, 1.7f, 0), 1.5f);
		if (blocked)
			return null;

		// Spawns with a random yaw from 0 to 360 degrees, lifted 0.3 above the hit point.
		return new ValidSpawn(this.gameObject, Quaternion.Euler(0, 360f * Random.value, 0), Hit.point + new Vector3(0, 0.3f, 0), owner, Spawner);
	}

	/// <summary>
	/// True to spawn.
	/// </summary>
	public bool RuntimeSpawnTest(ValidSpawn Spawn, GameObject G)
	{
		// With no octree on the owning room, the spacing check is skipped and the spawn always
		// passes.
		PointOctree<GameObject> Octree = Spawn.Owner.myOctree;
		Vector3 SpawnPosition = G.transform.position;
		Vector3 ShiftedPosition = Spawn.GetPositionInRoom(G);

		if (Octree != null)
		{
			// Each listed type is paired by index with a value; caves use much smaller values. For
			// example, another Stalker2_Controller is checked with 5 in caves and 22 elsewhere.
			if (LevelGenManager.CurrentZone == LevelGenManager.eCurrentZone.Cave)
			{
				if (!Spawn.Owner.HasSufficientSpace(ShiftedPosition, new System.Type[] { 
				typeof(Glutton2_Controller),
				typeof(Turret_Controller),
				typeof(Hive1),
				typeof(BigFire),
				typeof(Stalker2_Controller)
			}, new float[] { 
				3,
				3,
				3,
				4,
				5}))
					return false;
			}
			else
			{
				if (!Spawn.Owner.HasSufficientSpace(ShiftedPosition, new System.Type[] { 
				typeof(Glutton2_Controller),
				typeof(Turret_Controller),
				typeof(Hive1),
				typeof(BigFire),
				typeof(Stalker2_Controller)
			}, new float[] { 
				10,
				6,
				6,
				8,
				22}))
					return false;
			}


		}


		return true;
	}

	public void StoreBakedData(List<ValidSpawn> spawns)
	{ }

	public void PlacedByGeneration(ValidSpawn VS)
	{
		var behaviorTree = GetComponent<BehaviorTree>();

		// Restarts the behavior tree once the enemy has been placed.
		BehaviorManager.instance.RestartBehavior(behaviorTree);

		// Each zone's variant appears when NextDouble exceeds 0.4, roughly 60 percent of the time,
		// and multiplies health: 100 becomes 150 in the Canyon, 200 in the Cave and 250 in the
		// Complex. The roll uses the level generator's random source, not UnityEngine.Random.
		if (LevelGenManager.CurrentZone == LevelGenManager.eCurrentZone.Canyon && LevelGenManager.Random.NextDouble() > 0.4)
		{
			Skin = SkinType.Canyon;
			myHealth.health *= 1.5f;
		}

		if (LevelGenManager.CurrentZone == LevelGenManager.eCurrentZone.Cave && LevelGenManager.Random.NextDouble() > 0.4f)
		{
			Skin = SkinType.Burbs;
			myHealth.health *= 2f;
		}

		if (LevelGenManager.CurrentZone == LevelGenManager.eCurrentZone.Complex && LevelGenManager.Random.NextDouble() > 0.4f)
		{
			Skin = SkinType.Athena;
			myHealth.health *= 2.5f;
		}

		// Resyncs prevHealth after scaling so Update does not treat the larger health as a hit.
		prevHealth = myHealth.health;

		if (Skin != SkinType.Normal)
		{
			// appliedSkin makes this call and the one in Start safe to overlap; whichever runs
			// second with the same skin does nothing.
			SetSkin();
		}
	}

	public string SpawnID { get { return "Standard-Biped"; } }

	public ValidSpawn SuggestSpawn(List<RoomWithRelevantSpawner> RoomsAndSpawners)
	{
		return null;
	}
	#endregion

	#region Slide
	public override void StartSplineRide(string message)
	{
		// Only the "Slide" message is handled, and only while an Animator exists; die destroys it,
		// so dead enemies ignore slides.
		if (message == "Slide")
		{
			Animator anim = GetComponent<Animator>();
			if (anim != null)
			{
				anim.SetBool("Sliding", true);
				Sliding = true;
				SetSlideParticlesActive(true);
			}
		}
	}

	public override void StopSplineRide(string message)
	{
		if (message == "Slide")
		{
			Animator anim = GetComponent<Animator>();
			if (anim != null)
			{
				GetComponent<Animator>().SetBool("Sliding", false);
				Sliding = false;
				lastRot = Quaternion.identity;

				GetComponent<Animator>().SetBool("SlideLand", true);
				SlideLand = true;

				SetSlideParticlesActive(false);
			}

			// The landing window closes after 0.4 seconds. The Animator check covers the enemy
			// dying before the timer fires.
			vp_Timer.In(0.4f, () =>
			{
				Animator anim2 = GetComponent<Animator>();
				if (anim2 != null)
				{
					anim2.SetBool("SlideLand", false);
					SlideLand = false;
				}
			});
		}
	}

	protected void SetSlideParticlesActive(bool active)
	{
		// Toggles only the emission module, so particles already emitted finish their lifetimes.
		for (int i = 0; i < SlideFX.Length; i++)
		{
			var em = SlideFX[i].emission;
			em.enabled = active;
		}
	}
	#endregion
}
