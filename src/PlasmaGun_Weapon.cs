/*
 * Power-up weapon that uses only the inherited empty-ammo switching.
 */
using UnityEngine;

public class PlasmaGun_Weapon : PowerUpWeapon
{
}
