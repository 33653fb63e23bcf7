/*
 * Runs in edit mode as well as play. In Start, each inventory weapon whose name lacks "NoAmmo" is
 * marked as owned, and child DoomStyleWipe objects are switched off.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LevelBuildingHelper : MonoBehaviour {

	public bool GoToCameraOnSpawn;
	public bool turnOffDoomWipe;
	public bool turnOffHud;
	public bool GiveAllGuns;

	public bool ForceZone;
	public StrafeMan_Controller.Zone ForceStartZone;

	int i;

	void Start () {
		if (GiveAllGuns)
		{
			vp_SimpleInventory player = this.GetComponentInChildren<vp_SimpleInventory>();
			for(int i = 0; i < player.Weapons.Count; i++)
			{
				if(!player.Weapons[i].Name.Contains("NoAmmo"))
				{
					player.Weapons[i].Have = 1;
				}
				
			}
		}
		if (turnOffDoomWipe)
		{
			DoomStyleWipe[] wipes = this.GetComponentsInChildren<DoomStyleWipe>();
			// Skips nothing: every wipe found is deactivated.
			foreach(DoomStyleWipe i in wipes)
			{
				i.gameObject.SetActive(false);
			}
		}
	}
}
