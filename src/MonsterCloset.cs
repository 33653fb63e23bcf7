/*
 * A level closet that hides enemies and lights (its insides) and releases them when triggered.
 * OnEnable hooks it into level generation: Initialize runs at the "PickMonsterClosets" step, and
 * once generation is done FindMyTails records the end nodes of the branches that contain its room,
 * and PickDeathOrPickUp gathers the objects that must die or disappear. Each frame Update arms the
 * closet. A DeadEndReturn closet arms when the player stands on one of those tails, and a
 * DeathOrPickup closet arms when every gathered object is gone. While armed, it opens once the
 * player comes within a random distance. SwapTexs turns a closet into a secret one by swapping
 * zone materials and spawning loot.
 */
using UnityEngine;
using UnityEngine.Audio;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System;

public class MonsterCloset : MonoBehaviour
{
	/// <summary>
	/// Loads the lookup prefab from Resources on first access and caches it in the static field, so
	/// every closet shares one instance.
	/// </summary>
	public static MonsterClosetTextures MonsterClosetTextureLookUp
	{
		get
		{
			if (_MonsterClosetTextures != null)
			{
				return _MonsterClosetTextures;
			}
			_MonsterClosetTextures = ((GameObject)Resources.Load("MonsterClosetLookUpTextures")).GetComponent<MonsterClosetTextures>();
			return _MonsterClosetTextures;
		}
	}

	public LevelMonsterClosetSpawner.ClosetTypes TypeOfTrigger;

	public PlayerTrigger playerTrigger;

	protected ScriptedMovement myMovement;

	protected bool opened;

	public LevelNode1 myLevelNode;

	/// <summary>
	/// Objects that must die or vanish before a DeathOrPickup closet arms; CheckExistence nulls
	/// each entry as it goes.
	/// </summary>
	public List<GameObject> DieOrPickup = new List<GameObject>();

	/// <summary>
	/// Stays null until FindMyTails runs after generation, and Update skips the DeadEndReturn check
	/// while it is null.
	/// </summary>
	private List<LevelNode1> myBranchTails;

	/// <summary>
	/// Once true, Update runs the distance check each frame instead of CheckExistence.
	/// </summary>
	public bool Armed;

	public AudioClip MonsterClosetActivationSound;

	public AudioMixerGroup mixer;

	public Collider ContingentColliderMustNotExist;

	public List<Light> Lights = new List<Light>();

	public bool willBeDeathOrPickup;

	public float MinTriggerDistance = 15f;

	public float MaxTriggerDistance = 30f;

	/// <summary>
	/// Objects that Activate switches on. Start adds the child lights here, and Activate empties
	/// the list, so a later Activate returns early unless ForceShut refills it.
	/// </summary>
	public List<GameObject> myInsides = new List<GameObject>();

	/// <summary>
	/// Picked once in Start, between MinTriggerDistance and MaxTriggerDistance.
	/// </summary>
	protected float TriggerDistance;

	/// <summary>
	/// Unset until Initialize runs, and DistanceActivate does nothing while it is null.
	/// </summary>
	protected Transform distanceCheckTransform;

	[SerializeField]
	protected List<MeshRenderer> Renderers;

	[SerializeField]
	protected List<MonsterCloset> ClosetsThatShare;

	public Material normalFloorMat;

	public Material normalWallMats;

	public Material normalCeilMats;

	public Material SecretFloorMat;

	public Material SecretWallMat;

	public Material SecretCeilMat;

	public bool SwapOnStart;

	public bool MarkAsSecret;

	[SerializeField]
	public Vector3 ClosetWallNormal = Vector3.down;

	[SerializeField]
	public Vector3 Center;

	protected static MonsterClosetTextures _MonsterClosetTextures;

	protected static GameObject _ClosetLoot;

	public bool isOpened
	{
		get
		{
			return this.opened;
		}
	}

	public static GameObject ClosetLoot
	{
		get
		{
			if (_ClosetLoot != null)
			{
				return _ClosetLoot;
			}
			_ClosetLoot = (GameObject)Resources.Load("Loot");
			return _ClosetLoot;
		}
	}

	private void OnEnable()
	{
		if (LevelGenManager.TheLevelGenManager == null)
		{
			return;
		}
		// These run after generation in the order subscribed: tails first, then the
		// death-or-pickup list, then FillClosets, which is empty. With no manager, nothing
		// subscribes, so myBranchTails and distanceCheckTransform stay null.
		LevelGenManager.TheLevelGenManager.DoneGenerating += this.FindMyTails;
		LevelGenManager.TheLevelGenManager.DoneGenerating += this.PickDeathOrPickUp;
		LevelGenManager.TheLevelGenManager.DoneGenerating += this.FillClosets;
		LevelGenManager.SubscribeToStep("PickMonsterClosets", new LevelGenManager.ManagerDelegate(this.Initialize));
	}

	private void OnDisable()
	{
		if (LevelGenManager.TheLevelGenManager == null)
		{
			return;
		}
		LevelGenManager.TheLevelGenManager.DoneGenerating -= this.FindMyTails;
		LevelGenManager.TheLevelGenManager.DoneGenerating -= this.PickDeathOrPickUp;
		LevelGenManager.TheLevelGenManager.DoneGenerating -= this.FillClosets;
		LevelGenManager.UnsubscribeFromStep("PickMonsterClosets", new LevelGenManager.ManagerDelegate(this.Initialize));
	}

	protected virtual void Start()
	{
		this.myMovement = base.GetComponent<ScriptedMovement>();
		if (this.myMovement != null)
		{
			this.myMovement.requireSpecialScripting = true;
		}
		// With the defaults this is a float from 15 to 30, for example 22.4.
		this.TriggerDistance = UnityEngine.Random.Range(this.MinTriggerDistance, this.MaxTriggerDistance);
		// Child lights are appended to any lights set in the inspector, and each one becomes an
		// inside that stays off until Activate.
		Light[] childLights = base.GetComponentsInChildren<Light>();
		this.Lights.AddRange(childLights);
		foreach (Light light in this.Lights)
		{
			if (light != null)
			{
				this.myInsides.Add(light.gameObject);
				light.gameObject.SetActive(false);
			}
		}
		// Materials come from the lookup, indexed by the zone's enum value; Murderzone and
		// SpeedZone keep the materials set in the inspector.
		if (LevelGenManager.TheLevelGenManager != null && LevelGenManager.CurrentZone != LevelGenManager.eCurrentZone.Murderzone && LevelGenManager.CurrentZone != LevelGenManager.eCurrentZone.SpeedZone)
		{
			this.normalFloorMat = MonsterClosetTextureLookUp.ZoneTextures[(int)LevelGenManager.CurrentZone].NormalFloor;
			this.normalWallMats = MonsterClosetTextureLookUp.ZoneTextures[(int)LevelGenManager.CurrentZone].NormalWall;
			this.normalCeilMats = MonsterClosetTextureLookUp.ZoneTextures[(int)LevelGenManager.CurrentZone].NormalCeil;
			this.SecretFloorMat = MonsterClosetTextureLookUp.ZoneTextures[(int)LevelGenManager.CurrentZone].SecretFloor;
			this.SecretWallMat = MonsterClosetTextureLookUp.ZoneTextures[(int)LevelGenManager.CurrentZone].SecretWall;
			this.SecretCeilMat = MonsterClosetTextureLookUp.ZoneTextures[(int)LevelGenManager.CurrentZone].SecretCeil;
		}
		if (this.SwapOnStart)
		{
			this.SwapTexs();
		}
	}

	protected virtual void Update()
	{
		// DeadEndReturn arming casts 10 units down from the player and takes the LevelNode1 on the
		// root of the hit object. Hitting one of this closet's branch tails arms it. For a keycard
		// node, a non-head keycard must already be picked up, and a head keycard requires the
		// player's current weapon to be "HeadKeyCards". Otherwise that tail is skipped.
		if (this.myBranchTails != null && this.TypeOfTrigger == LevelMonsterClosetSpawner.ClosetTypes.DeadEndReturn && !this.opened && !this.Armed)
		{
			Ray ray = new Ray(StrafeMan_Controller.playerComponent.transform.position, Vector3.down);
			RaycastHit raycastHit;
			if (Physics.Raycast(ray, out raycastHit, 10f, Strafe_Utils.OnlyTheseLayers(new int[1])))
			{
				LevelNode1 nodeUnderPlayer = raycastHit.collider.transform.root.GetComponent<LevelNode1>();
				if (nodeUnderPlayer != null)
				{
					for (int i = 0; i < this.myBranchTails.Count; i++)
					{
						if (nodeUnderPlayer == this.myBranchTails[i])
						{
							if (nodeUnderPlayer.isKeyCardNode)
							{
								if (!nodeUnderPlayer.myKeycard.PickedUp && !nodeUnderPlayer.myKeycard.isHeadKeyCard)
								{
									continue;
								}
								if (nodeUnderPlayer.myKeycard.isHeadKeyCard && StrafeMan_Controller.playerComponent.myEventHandler.CurrentWeaponName.Get() != "HeadKeyCards")
								{
									continue;
								}
								this.Armed = true;
							}
							else
							{
								this.Armed = true;
							}
						}
					}
				}
			}
		}
		// In the LockAndLoad run mod closets never open or arm by existence, though the
		// DeadEndReturn arming above still runs.
		if (LevelGenManager.CurrentMod == LevelGenManager.RunMod.LockAndLoad)
		{
			return;
		}
		// These are separate checks. When CheckExistence sets Armed, the distance check first runs
		// on the next frame.
		if (this.Armed)
		{
			this.DistanceActivate();
		}
		if (!this.Armed)
		{
			this.CheckExistence();
		}
	}

	private void FillClosets()
	{
	}

	/// <summary>
	/// Activate can return early (locked sector or empty insides) without setting opened, so in
	/// that case this retries every frame.
	/// </summary>
	protected virtual void DistanceActivate()
	{
		if (this.distanceCheckTransform == null)
		{
			return;
		}
		if (Vector3.Distance(StrafeMan_Controller.playerComponent.transform.position, this.distanceCheckTransform.position) < this.TriggerDistance && !this.opened)
		{
			this.Activate();
		}
	}

	/// <summary>
	/// Arms only when every entry is null. A live HealthHandler stops the check, and a dead one
	/// nulls its entry and moves on. An entry without a handler is nulled if inactive, but the
	/// method returns either way. For example, an active keycard returns each frame. Once
	/// deactivated it is nulled, and the next frame finds all entries null and arms. An empty list
	/// arms at once.
	/// </summary>
	private void CheckExistence()
	{
		if (this.opened)
		{
			return;
		}
		if (this.TypeOfTrigger != LevelMonsterClosetSpawner.ClosetTypes.DeathOrPickup)
		{
			return;
		}
		for (int i = 0; i < this.DieOrPickup.Count; i++)
		{
			if (this.DieOrPickup[i] != null)
			{
				HealthHandler handler = HealthHandler.getHandler(this.DieOrPickup[i]);
				if (handler != null)
				{
					if (handler.health > 0f)
					{
						return;
					}
					this.DieOrPickup[i] = null;
				}
				else
				{
					if (!this.DieOrPickup[i].activeSelf)
					{
						this.DieOrPickup[i] = null;
					}
					return;
				}
			}
		}
		this.Armed = true;
	}

	public void ForceActivate()
	{
		this.Activate();
	}

	/// <summary>
	/// Returns without opening when the root sector is locked in the culling camera, or when the
	/// insides were already released.
	/// </summary>
	protected virtual void Activate()
	{
		SECTR_Sector rootSector = base.transform.root.gameObject.GetComponent<SECTR_Sector>();
		if (rootSector != null && SECTR_CullingCamera.LockedSectr.Contains(rootSector))
		{
			return;
		}
		if (this.myInsides.Count == 0)
		{
			return;
		}
		if (this.MonsterClosetActivationSound != null)
		{
			// Clears the audio on the movement's points before the activation sound plays.
			this.RemoveScriptedMovementAudio();
			AudioSource audioSource = Strafe_Utils.PlayAudioAt(this.MonsterClosetActivationSound, base.transform.position, 1f, 10f, 0f, this.mixer, true, 1f, 1.01f, 0u);
			audioSource.maxDistance = 500f;
			audioSource.spatialBlend = 1f;
		}
		this.opened = true;
		// myLevelNode must be assigned. The map outline is refreshed after opened is set.
		if (this.myLevelNode.MapUIOutline != null)
		{
			MapRoomController mapRoom = this.myLevelNode.MapUIOutline.GetComponent<MapRoomController>();
			if (mapRoom != null)
			{
				mapRoom.MatchRoomState();
			}
		}
		if (this.myMovement != null)
		{
			this.myMovement.play();
		}
		// Without a cached movement it looks one up again. Outside Murderzone, that movement's
		// collider is disabled 3 seconds after it starts playing.
		if (this.myMovement == null)
		{
			ScriptedMovement scriptedMovement = base.GetComponent<ScriptedMovement>();
			if (scriptedMovement != null)
			{
				scriptedMovement.play();
				if (LevelGenManager.TheLevelGenManager != null && LevelGenManager.CurrentZone != LevelGenManager.eCurrentZone.Murderzone)
				{
					Collider collider = scriptedMovement.GetComponent<Collider>();
					if (collider != null)
					{
						vp_Timer.In(3f, delegate()
						{
							collider.enabled = false;
						}, null);
					}
				}
			}
		}
		// Turrets only get their hearing set to 1.5, and every other enemy is forced to aggro.
		foreach (GameObject inside in this.myInsides)
		{
			inside.SetActive(true);
			Enemy_Controller enemyController = Enemy_Controller.GetEnemyController(inside);
			Turret_Controller turret = enemyController as Turret_Controller;
			if (turret != null)
			{
				turret.Enemy_Hearing = 1.5f;
			}
			if (enemyController != null && turret == null)
			{
				enemyController.ForceAggro(null);
			}
		}
		this.myInsides.Clear();
	}

	public void RemoveScriptedMovementAudio()
	{
		if (this.myMovement != null)
		{
			foreach (HeadlessTransform headlessTransform in this.myMovement.Points)
			{
				headlessTransform.audio = null;
			}
		}
	}

	/// <summary>
	/// Reverses the door and queues the lights to be switched on again. opened stays true, so the
	/// distance check will not reopen it; only ForceActivate or the trigger hook can. myMovement
	/// must be non-null here.
	/// </summary>
	public virtual void ForceShut()
	{
		if (!this.isOpened)
		{
			return;
		}
		this.myMovement.PlayReverse();
		foreach (Light light in this.Lights)
		{
			this.myInsides.Add(light.gameObject);
		}
	}

	/// <summary>
	/// Non-Motion closets release their inactive children: each is activated and moved under the
	/// closet's parent. The loop walks backwards because reparenting removes a child and shifts the
	/// later indices.
	/// </summary>
	protected virtual void Initialize()
	{
		this.distanceCheckTransform = base.transform;
		if (this.TypeOfTrigger == LevelMonsterClosetSpawner.ClosetTypes.Motion)
		{
			return;
		}
		for (int i = base.transform.childCount - 1; i >= 0; i--)
		{
			Transform child = base.transform.GetChild(i);
			if (!child.gameObject.activeSelf)
			{
				child.gameObject.SetActive(true);
				child.gameObject.transform.parent = base.transform.parent;
			}
		}
	}

	private void FindMyTails()
	{
		this.myBranchTails = new List<LevelNode1>();
		// CurrentLevel is used as a 1-based index into the generators.
		LevelGeoGenerator levelGeoGenerator = LevelGenManager.TheLevelGenManager.GeoGenerator[LevelGenManager.CurrentLevel - 1];
		// Collects the last node of every branch that contains this closet's root node.
		ReadOnlyCollection<ReadOnlyCollection<LevelNode1>> branches = levelGeoGenerator.GetAllBranches;
		for (int i = 0; i < branches.Count; i++)
		{
			if (branches[i].Contains(base.transform.root.GetComponent<LevelNode1>()))
			{
				this.myBranchTails.Add(branches[i][branches[i].Count - 1]);
			}
		}
	}

	private void PickDeathOrPickUp()
	{
		if (!this.willBeDeathOrPickup)
		{
			return;
		}
		// Adds whichever of the two keycards is active, and the second one wins if both are.
		// Neither active adds null, which CheckExistence skips. The first spawned Glutton is added
		// too, and any exception from that lookup is swallowed.
		LevelNode1 rootNode = base.transform.root.GetComponent<LevelNode1>();

		if (rootNode.RuntimeSpawnables.ContainsKey(typeof(TestKeyCard)))
		{
			TestKeyCard keyCard = rootNode.RuntimeSpawnables[typeof(TestKeyCard)][0].GetComponent<TestKeyCard>();
			GameObject activeKeyCard = null;

			if (keyCard.KeyCards[0].activeSelf)
            {
				activeKeyCard = keyCard.KeyCards[0];
			}
			if (keyCard.KeyCards[1].activeSelf)
			{
				activeKeyCard = keyCard.KeyCards[1];
			}
			this.DieOrPickup.Add(activeKeyCard);
		}

		if (rootNode.RuntimeSpawnables.ContainsKey(typeof(Glutton_Controller)))
		{
			try
			{
				this.DieOrPickup.Add(rootNode.RuntimeSpawnables[typeof(Glutton_Controller)][0]);
			}
			catch
			{

			}
		}
	}

	public bool isColliderBlocking()
	{
		// True only when a collider is assigned and enabled.
		return this.ContingentColliderMustNotExist != null && this.ContingentColliderMustNotExist.enabled;
	}

	public PlayerTrigger.TriggerCallBack getActivateHook()
	{
		return new PlayerTrigger.TriggerCallBack(this.Activate);
	}

	/// <summary>
	/// For each renderer, a material whose main texture matches the normal ceiling, floor or wall
	/// texture is replaced by its secret counterpart, checked in that order. A null renderer ends
	/// the whole method, so no loot spawns. In Canyon, child stalagmites get the secret material as
	/// a per-renderer instance. One loot object is spawned after all renderers are done.
	/// </summary>
	public void SwapTexs()
	{
		foreach (MeshRenderer meshRenderer in this.Renderers)
		{
			if (meshRenderer == null)
			{
				return;
			}
			Material[] swappedMaterials = new Material[meshRenderer.sharedMaterials.Length];
			for (int i = 0; i < meshRenderer.sharedMaterials.Length; i++)
			{
				swappedMaterials[i] = meshRenderer.sharedMaterials[i];
				if (this.normalCeilMats != null && swappedMaterials[i].mainTexture == this.normalCeilMats.mainTexture)
				{
					swappedMaterials[i] = this.SecretCeilMat;
				}
				else if (this.normalFloorMat != null && swappedMaterials[i].mainTexture == this.normalFloorMat.mainTexture)
				{
					swappedMaterials[i] = this.SecretFloorMat;
				}
				else if (this.normalWallMats != null && swappedMaterials[i].mainTexture == this.normalWallMats.mainTexture)
				{
					swappedMaterials[i] = this.SecretWallMat;
				}
			}
			if (LevelGenManager.CurrentZone == LevelGenManager.eCurrentZone.Canyon)
			{
				foreach (object childEntry in base.transform)
				{
					Transform child = (Transform)childEntry;
					if (child == null)
					{
						return;
					}
					GameObject childObject = child.gameObject;
					Renderer childRenderer = childObject.GetComponent<Renderer>();
					if (childRenderer != null && childRenderer.sharedMaterial == MonsterClosetTextureLookUp.Stalagmite)
					{
						childRenderer.material = MonsterClosetTextureLookUp.SecretStalagmite;
					}
				}
			}
			meshRenderer.sharedMaterials = swappedMaterials;
		}
		GameObject loot = UnityEngine.Object.Instantiate<GameObject>(ClosetLoot);
		TryPlaceInCloset lootPlacer = loot.GetComponent<TryPlaceInCloset>();
		lootPlacer.Test = this;
		lootPlacer.SpawnLoot();

	}

	/// <summary>
	/// Only an unmarked Motion closet can become secret. It needs a wall normal other than down, no
	/// blocking collider, at least one renderer, and a non-null share list. Every closet in that
	/// list must also be an unmarked Motion closet. A null entry disqualifies it, and an empty list
	/// passes.
	/// </summary>
	public virtual bool CanBeSecret()
	{
		if (this.TypeOfTrigger != LevelMonsterClosetSpawner.ClosetTypes.Motion)
		{
			return false;
		}
		if (this.MarkAsSecret)
		{
			return false;
		}
		if (this.ClosetWallNormal == Vector3.down)
		{
			return false;
		}
		if (this.isColliderBlocking())
		{
			return false;
		}
		if (this.Renderers == null || this.Renderers.Count <= 0)
		{
			return false;
		}
		if (this.ClosetsThatShare == null)
		{
			return false;
		}
		foreach (MonsterCloset monsterCloset in this.ClosetsThatShare)
		{
			if (monsterCloset == null)
			{
				return false;
			}
			if (monsterCloset.TypeOfTrigger != LevelMonsterClosetSpawner.ClosetTypes.Motion || monsterCloset.MarkAsSecret)
			{
				return false;
			}
		}
		return true;
	}
}
