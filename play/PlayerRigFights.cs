// The railgun's and the machine gun's secondaries as the weapon prefabs hold them, in each gun's upgrade set, added to the rig after Build.
using UnityEngine;

public static partial class PlayerRig
{
    // The railgun's upgrade set (after AddRailgun): its beam the one primary; the charged orb (secondary 0), the lightning
    // and the charged beam its secondaries, one enabled at a time, each with its tagged model.
    public static UpgradeWeaponTypes AddRailgunSecondaries(GameObject player)
    {
        var rail = Held(Camera(player).transform, "StrafeRailgun").GetComponent<StrafeRailGunShooter>();
        AddChargedOrb(player); AddLightning(player); AddChargedBeam(player);
        var up = ModeScenes.Upgradable(rail, 5);
        up.SecondaryFires = rail.GetComponents<vp_FPWeaponShooterSecondary>();
        var model = rail.GetComponent<vp_FPWeapon>().WeaponModel;
        for (int i = 1; i < up.SecondaryFires.Length; i++) Child(model, "Secondary" + i, Vector3.zero).tag = "Secondary" + i;
        return up;
    }

    // The machine gun's secondary (its upgrade set from AddPrimaryUpgrade): a barrel round launched from the muzzle that
    // blows up where it comes to rest.
    public static vp_FPWeaponShooterSecondary AddMachinegunGrenades(GameObject player, UpgradeWeaponTypes up)
    {
        var round = PropPrefabs.Barrel(Vector3.zero, Placeholder("MachinegunGrenadeSlot", 0).transform);
        round.name = "MachinegunGrenade";
        round.gameObject.AddComponent<secondary_MachineGun>();
        var launcher = up.gameObject.AddComponent<vp_FPWeaponShooterSecondary>();
        launcher.ProjectilePrefab = round.gameObject;
        launcher.ProjectileFiringRate = 1f;
        Fill(launcher);
        up.SecondaryFires = new vp_Shooter[] { launcher };
        return launcher;
    }
}
