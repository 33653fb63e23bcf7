/*
 * Hands each listed scientist a weapon index, leaving out the one tied to the player's primary gun
 * (or debugGun when useDebug is set), then activates that scientist.
 */
using System.Collections.Generic;
using UnityEngine;

public class EndScientist : MonoBehaviour
{
	public Scientist_Controller[] ScientistsWithCongingentWeapons;

	public bool useDebug;

	public StrafeMan_Controller.primaryGun debugGun;

	protected List<int> gunsToUse = new List<int>
	{
		0,
		2,
		3,
		4
	};

	private void Start()
	{
		StrafeMan_Controller.primaryGun primaryGun;
		if (this.useDebug)
		{
			primaryGun = this.debugGun;
		}
		else
		{
			primaryGun = StrafeMan_Controller.playerComponent.PrimaryWeapon;
		}
		if (primaryGun == StrafeMan_Controller.primaryGun.Fists)
		{
			// Removal is by position: Fists leaves {2,3,4}, Machinegun {0,3,4}, Railgun {0,2,4}.
			// Scientist i takes entry i, so the array may hold no more scientists than entries
			// remain.
			this.gunsToUse.RemoveAt(0);
		}
		if (primaryGun == StrafeMan_Controller.primaryGun.Machinegun)
		{
			this.gunsToUse.RemoveAt(1);
		}
		if (primaryGun == StrafeMan_Controller.primaryGun.Railgun)
		{
			this.gunsToUse.RemoveAt(2);
		}
		for (int i = 0; i < this.ScientistsWithCongingentWeapons.Length; i++)
		{
			this.ScientistsWithCongingentWeapons[i].setEndLevelWeapons(this.gunsToUse[i]);
			this.ScientistsWithCongingentWeapons[i].gameObject.SetActive(true);
		}
	}
}
