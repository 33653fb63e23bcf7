/*
 * Mirrors the ammo of the shooter on the parent object onto a text mesh and a row of dot objects,
 * rewriting them only when the count changes.
 */
using UnityEngine;

public class MachineGunCounter : MonoBehaviour {

    public TextMesh AmmoNumber;
    public GameObject[] Dots;

    private vp_FPWeaponShooter MachineGun;
    /// <summary>
    /// Starts at -1 so the first Update always draws.
    /// </summary>
    private int lastAmmo = -1;
	
	// Use this for initialization
	void Start ()
    {
        MachineGun = transform.parent.gameObject.GetComponent<vp_FPWeaponShooter>();
	}
	
	// Update is called once per frame
	void Update ()
    {
        if (MachineGun == null)
        {
            return;
        }

        int ammo = MachineGun.getAmmo();
        if (ammo != lastAmmo)
        {
            AmmoNumber.text = ammo.ToString();
            for (int i = 0; i < Dots.Length; i++)
            {
                // Dot i lights when ammo is at least i + 1: ammo 3 with five dots shows the first
                // three.
                if (ammo >= i + 1)
                {
                    Dots[i].SetActive(true);
                }
                else
                {
                    Dots[i].SetActive(false);
                }
            }
            lastAmmo = ammo;
        }
	}
}
