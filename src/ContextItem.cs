/*
 * Each frame, once the player has chosen a primary weapon and no level is generating, spawns or
 * reveals the item matching that weapon at this transform. It does so only once, guarded by
 * _spawned. Items flagged as already in the scene are activated rather than cloned.
 */
using UnityEngine;

public class ContextItem : MonoBehaviour {
	public GameObject RailgunItem;
	/// <summary>
	/// The inSceneN flags pair with the items by index: 0 railgun, 1 shotgun, 2 machinegun, 3 no
	/// weapon.
	/// </summary>
	public bool inScene0;

	public GameObject ShotgunItem;
	public bool inScene1;

	public GameObject MachinegunItem;
	public bool inScene2;

	public GameObject NoWeaponItem;
	public bool inScene3;
	public bool usedForCrates;

	/// <summary>
	/// Set only when a clone is made; an item activated in place leaves it null.
	/// </summary>
	private GameObject spawn = null;
	public bool DestroySelf;
	protected bool _gameStarted = false;
	protected bool _spawned = false;

	void Update () {
		if (StrafeMan_Controller.playerComponent.PrimaryWeapon != StrafeMan_Controller.primaryGun.UnChoosen && !_spawned && !LevelGenManager.TheLevelGenManager.isGenerating) {
			_spawned = true;
			if (StrafeMan_Controller.playerComponent.PrimaryWeapon == StrafeMan_Controller.primaryGun.Shotgun && ShotgunItem != null) {
				if (!inScene1) {
					spawn = Instantiate(ShotgunItem, transform.position, transform.rotation) as GameObject;
				} else {
					ShotgunItem.SetActive (true);
				}
			}
			if (StrafeMan_Controller.playerComponent.PrimaryWeapon == StrafeMan_Controller.primaryGun.Machinegun && MachinegunItem != null) {	
				if (!inScene2) {
					spawn = Instantiate(MachinegunItem, transform.position, transform.rotation) as GameObject;
				} else {
					MachinegunItem.SetActive (true);
				}
			}
			if (StrafeMan_Controller.playerComponent.PrimaryWeapon == StrafeMan_Controller.primaryGun.Railgun && RailgunItem != null){
				if (!inScene0) {
					spawn = Instantiate(RailgunItem, transform.position, transform.rotation) as GameObject;
				} else {
					RailgunItem.SetActive (true);
				}
			}
			if (StrafeMan_Controller.playerComponent.PrimaryWeapon == StrafeMan_Controller.primaryGun.Fists && NoWeaponItem != null){
				if (!inScene3) {
					spawn = Instantiate(NoWeaponItem, transform.position, transform.rotation) as GameObject;
				} else {
					NoWeaponItem.SetActive (true);
				}
			}
			// A crate hands its current velocity to the cloned item, so the item continues the
			// crate's motion.
			if (usedForCrates && spawn != null) {
				Rigidbody spawnBehaviour = GetComponent<Rigidbody>();
				Rigidbody mimicry = spawn.GetComponent<Rigidbody>();
				mimicry.velocity = spawnBehaviour.velocity;
				spawn.layer = LayerNumber.Static;
			}
			if (DestroySelf) {
				Destroy(gameObject);
			}
		} else {
			// Removes this object while a speed zone is being generated.
			if (LevelGenManager.TheLevelGenManager != null && LevelGenManager.TheLevelGenManager.isGenerating && LevelGenManager.CurrentZone == LevelGenManager.eCurrentZone.SpeedZone) {
				Destroy (gameObject);
			}
			if (LevelGenManager.TheLevelGenManager == null) {
				// With no level generator present, the weapon defaults to Machinegun.
				StrafeMan_Controller.playerComponent.PrimaryWeapon = StrafeMan_Controller.primaryGun.Machinegun;
			}
		}
	}
}
