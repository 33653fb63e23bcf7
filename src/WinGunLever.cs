/*
 * Outside strafe zones, pulling the lever force-closes all cases, hides the guns and starts the
 * dissipation effects. After 3.75 s it shows the WinGun effect for 3 s, then swaps in the WinGun
 * and reopens one case.
 */
using UnityEngine;
using System.Collections;

public class WinGunLever : MonoBehaviour {

	public GameObject[] DissipationEffects;
	public GameObject[] Guns;
	public GameObject WinGunEffect;
	public GameObject WinGun;
    public Dispenser_Open_Close[] Cases;

    public void LevelPull()
    {
        if (!LevelGenManager.isStrafeZone)
        {
            StartCoroutine(StartDissipation());
        }
    }

	IEnumerator StartDissipation()
	{
        for (int i = 0; i < Cases.Length; i++)
            Cases[i].ForceClosed = true;
		for (int i = 0; i < Guns.Length; i++)
			Guns[i].SetActive (false);
		for (int i = 0; i < DissipationEffects.Length; i++)
			DissipationEffects[i].SetActive (true);

		yield return new WaitForSeconds (3.75F);
		WinGunEffect.SetActive (true);
		yield return new WaitForSeconds (3F);
		WinGunEffect.SetActive (false);
		WinGun.SetActive (true);
        // Only the second case reopens, so Cases needs at least two entries.
        Cases[1].ForceClosed = false;
    }
}
