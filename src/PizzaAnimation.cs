/*
 * When enabled, this copies one weapon's settings into the pizza man's per-weapon arrays at the
 * slot given by ID.
 */
using UnityEngine;

public class PizzaAnimation : MonoBehaviour {

    public int ID;
    public int AmmoUse;
    public float FireRate = .2f;
    [Range(0, 1)]
    public float Spread = .5f;
    public float Range = 25f;
    public float ShotDelay = .2f;

    void OnEnable()
    {
        // ID must be a valid index into every one of these arrays, and ThePizzaMan must already
        // exist when this runs.
        PizzaManController.ThePizzaMan.Weapons[ID] = GetComponentInChildren<ImageAnimator>();
        PizzaManController.ThePizzaMan.WeaponCooldowns[ID] = FireRate;
        PizzaManController.ThePizzaMan.AmmoCost[ID] = AmmoUse;
        PizzaManController.ThePizzaMan.WeaponSpread[ID] = Spread;
        PizzaManController.ThePizzaMan.WeaponRange[ID] = Range;
        PizzaManController.ThePizzaMan.WeaponShotDelay[ID] = ShotDelay;
        // The first child transform is stored as this weapon's animation root.
        PizzaManController.ThePizzaMan.WeaponAnims[ID] = transform.GetChild(0);
    }
}
