/*
 * Orders weapons and maps number keys to weapon names. The comparer ranks vp_FPWeapon objects by
 * where their GameObject name sits in a fixed list. Unlisted names sort after all listed ones, and
 * two unlisted names compare alphabetically, ignoring case. KeyToWeaponName builds six groups of
 * names, one per key. It leaves out the generic guns tied to the player's current primary weapon
 * unless exclusions are ignored. It reads the run mod and the player's primary weapon from static
 * state on LevelGenManager and StrafeMan_Controller.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

public class STRAFE_InventoryOrder : IComparer {
    /// <summary>
    /// A name's index here is its sort rank: index 0 sorts first. For example, MeleeWrench (1)
    /// sorts before StrafeShotgun (2).
    /// </summary>
    readonly string[] _idealizedInventory = new string[]
    {
        "MeleeFists",
        "MeleeWrench",

        "StrafeShotgun",
        "StrafeMachineGun",
        "StrafeRailgun",
        "StrafePrimaryNoAmmo",

        "StrafeGenericShotgun",
        "StrafeGenericShotgunNoAmmo",
        "StrafeGenericMachinegun",
        "StrafeGenericMachinegunNoAmmo",
        "StrafeGenericRailgun",
        "StrafeGenericRailgunNoAmmo",
        "StrafeGrenadeLauncher",
        "StrafeGrenadeLauncherNoAmmo",
        "StrafeNailgun",
        "StrafeNailgunNoAmmo",
        "StrafeGenericSpinfusor",
        "StrafeGenericSpinfusorNoAmmo",

        "StrafePistol",
        "StrafePistolNoAmmo",
        "StrafePlasmaGun",
        "StrafePlasmaGunNoAmmo",
        "StrafeBazooka",
        "StrafeBazookaNoAmmo",

        "StrafeScifiShotgun",
        "StrafeScifiShotgunNoAmmo",
        "StrafeHomingMachineGun",
        "StrafeHomingMachineGunNoAmmo",
        "StrafeHomingShotgun",
        "StrafeHomingShotgunNoAmmo",

        "StrafeForceBlaster",
        "StrafeForceBlasterNoAmmo",
        "StrafeGrowGun",
        "StrafeGrowGunNoAmmo",
    };

    /// <summary>
    /// A list copy of the array, built on first access through IdealizedInventory and reused by
    /// this instance so IndexOf can be used.
    /// </summary>
    List<string> _idealizedInv;

    /// <summary>
    /// Both arguments must be vp_FPWeapon. Any other type throws InvalidCastException at the cast.
    /// </summary>
    int IComparer.Compare(object x, object y) {
        string rx = ((vp_FPWeapon)x).gameObject.name;
        string ry = ((vp_FPWeapon)y).gameObject.name;

        int ix = this.IdealizedInventory.IndexOf(rx);
        int iy = this.IdealizedInventory.IndexOf(ry);
        // Both names are unlisted, so neither has a rank and they are ordered alphabetically,
        // ignoring case.
        if (ix == -1 && iy == -1) {
            return (new CaseInsensitiveComparer()).Compare(rx, ry);
        }
        // A single unlisted name gets the largest possible rank. Example: StrafePistol (20)
        // against an unlisted name gives 20 < Int32.MaxValue, so the pistol comes first.
        if (ix == -1)
            ix = Int32.MaxValue;
        if (iy == -1)
            iy = Int32.MaxValue;

        // The result is chosen by comparison rather than by subtracting indices, since subtracting
        // from Int32.MaxValue could overflow. Zero only occurs when both names are the same listed
        // name.
        if (iy == ix)
            return 0;
        else if (ix < iy)
            return -1;
        else
            return 1;
    }

    public List<string> IdealizedInventory {
        get {
            if(_idealizedInv == null) {
                _idealizedInv = _idealizedInventory.ToList();
            }

            return _idealizedInv;
        }
    }

    /// <summary>
    /// Returns the weapon names bound to number key keyNumber (1 to 6). Keys above 6 return null; zero or
    /// negative keys throw when indexing the list.
    /// </summary>
    public static string[] KeyToWeaponName(int keyNumber, bool ignoreExclusions = false) {
        if (keyNumber > 6)
            return null;

        List<string[]> sortedNames = new List<string[]>();
        // In this run mod, keys 1 to 4 each return a single fixed weapon. Keys 5 and 6 are not in
        // the switch, so they fall through to the normal groups below.
        if(LevelGenManager.CurrentMod == LevelGenManager.RunMod.AllPrimariesNothingElse) {
            switch(keyNumber) {
                case 1:
                    return new string[] { "StrafeShotgun" };
                case 2:
                    return new string[] { "StrafeMachineGun" };
                case 3:
                    return new string[] { "StrafeRailgun" };
                case 4:
                    return new string[] { "MeleeFists" };
            }
        }
        
        // Key 1's group holds every melee and primary name when exclusions are ignored. Otherwise
        // it holds only the name the player component reports for its primary gun.
        if(ignoreExclusions) {
            sortedNames.Add(new string[] {
                                            "MeleeFists",
                                            "MeleeWrench",

                                            "StrafeShotgun",
                                            "StrafeMachineGun",
                                            "StrafeRailgun",
                                            "StrafePrimaryNoAmmo",
            });
        }
        else {
            sortedNames.Add(new string[] { StrafeMan_Controller.playerComponent.GetPrimaryGunName() });
        }

        string[] primaryInv = null;
        string[] secondaryInv = null;
        string[] thirdInv = null;

        List<string> secondaryComb = new List<string>();
        // Each generic pair is added unless it matches the player's primary. Example: with a
        // Machinegun primary, key 2 gives only the shotgun and railgun pairs, four names. With
        // ignoreExclusions it gives all six.
        if(StrafeMan_Controller.playerComponent.PrimaryWeapon != StrafeMan_Controller.primaryGun.Shotgun || ignoreExclusions) {
            primaryInv = new string[] { "StrafeGenericShotgun", "StrafeGenericShotgunNoAmmo" };
        }

        if (StrafeMan_Controller.playerComponent.PrimaryWeapon != StrafeMan_Controller.primaryGun.Machinegun || ignoreExclusions) {
            secondaryInv = new string[] { "StrafeGenericMachinegun", "StrafeGenericMachinegunNoAmmo" };
        }

        if (StrafeMan_Controller.playerComponent.PrimaryWeapon != StrafeMan_Controller.primaryGun.Railgun || ignoreExclusions) {
            thirdInv = new string[] { "StrafeGenericRailgun", "StrafeGenericRailgunNoAmmo" };
        }

        if (primaryInv != null)
            secondaryComb.AddRange(primaryInv);
        if (secondaryInv != null)
            secondaryComb.AddRange(secondaryInv);
        if (thirdInv != null)
            secondaryComb.AddRange(thirdInv);

        sortedNames.Add(secondaryComb.ToArray());

        List<string> thirdComb = new List<string>();
        string[] primaryInv3 = null;
        string[] secondaryInv3 = null;
        string[] thirdInv3 = null;

        // Key 3 follows the same pattern: a Shotgun primary drops the grenade launcher, Machinegun
        // drops the nailgun, and Railgun drops the spinfusor.
        if (StrafeMan_Controller.playerComponent.PrimaryWeapon != StrafeMan_Controller.primaryGun.Shotgun || ignoreExclusions) {
            primaryInv3 = new string[] { "StrafeGrenadeLauncher", "StrafeGrenadeLauncherNoAmmo" };
        }

        if (StrafeMan_Controller.playerComponent.PrimaryWeapon != StrafeMan_Controller.primaryGun.Machinegun || ignoreExclusions) {
            secondaryInv3 = new string[] { "StrafeNailgun", "StrafeNailgunNoAmmo" };
        }

        if (StrafeMan_Controller.playerComponent.PrimaryWeapon != StrafeMan_Controller.primaryGun.Railgun || ignoreExclusions) {
            thirdInv3 = new string[] { "StrafeGenericSpinfusor", "StrafeGenericSpinfusorNoAmmo" };
        }

        if (primaryInv3 != null)
            thirdComb.AddRange(primaryInv3);
        if (secondaryInv3 != null)
            thirdComb.AddRange(secondaryInv3);
        if (thirdInv3 != null)
            thirdComb.AddRange(thirdInv3);

        sortedNames.Add(thirdComb.ToArray());

        // Keys 4, 5 and 6 are fixed and do not depend on the primary weapon.
        sortedNames.Add(new string[] {"StrafePistol",
                                                 "StrafePistolNoAmmo",
                                                  "StrafePlasmaGun",
                                                   "StrafePlasmaGunNoAmmo",
                                                   "StrafeBazooka",
                                                   "StrafeBazookaNoAmmo" });
        sortedNames.Add(new string[] {"StrafeScifiShotgun",
                                                 "StrafeScifiShotgunNoAmmo",
                                                  "StrafeHomingMachineGun",
                                                   "StrafeHomingMachineGunNoAmmo",
                                                   "StrafeHomingShotgun",
                                                   "StrafeHomingShotgunNoAmmo" });

        sortedNames.Add(new string[] {"StrafeForceBlaster",
                                                "StrafeForceBlasterNoAmmo",
                                                "StrafeGrowGun",
                                                "StrafeGrowGunNoAmmo"});
        // Six groups have been added by this point, so keys 1 to 6 map to indices 0 to 5.
        return sortedNames[keyNumber - 1];

    }
    /// <summary>
    /// Maps the player's primary weapon to its weapon name. Any value not in the switch gives an
    /// empty string.
    /// </summary>
    protected string PrimaryGun() {
        switch (StrafeMan_Controller.playerComponent.PrimaryWeapon) {
            case StrafeMan_Controller.primaryGun.Shotgun:
                 return "StrafeShotgun";
            case StrafeMan_Controller.primaryGun.Machinegun:
                return "StrafeMachineGun";
            case StrafeMan_Controller.primaryGun.Railgun:
                return "StrafeRailgun";
            case StrafeMan_Controller.primaryGun.Wrench:
                return "MeleeWrench";
            case StrafeMan_Controller.primaryGun.Fists:
                return "MeleeFists";
            case StrafeMan_Controller.primaryGun.WinGun:
                return "StrafeWinGun";
        }

        return string.Empty;
    }
}
