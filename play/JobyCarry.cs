// The Joby carried in the player's hands (the StrafeJoby weapon a Joby's grab hands over): its view with the hands' animator
// and the creature's three skinned meshes (JobyInHands shows the second and third), its sounds, and the Joby it sets back
// down when thrown, with the burst, acid and gibs it leaves when hits run it out. The player prefab holds it from the start.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public static partial class PlayerRig
{
    public static JobyInHands AddStrafeJoby(GameObject player)
    {
        var go = Child(Camera(player), "StrafeJoby", Vector3.zero);
        go.SetActive(false);
        go.AddComponent<AudioSource>();
        go.AddComponent<vp_FPWeapon>();
        var shooter = go.AddComponent<vp_FPWeaponShooter>();
        shooter.ProjectileFiringRate = 1f;
        var model = Child(go, "Joby", Vector3.zero);
        model.AddComponent<Animator>();
        foreach (var n in new[] { "Hands", "Body", "Eyes" }) Child(model, n, Vector3.zero).AddComponent<SkinnedMeshRenderer>();
        var hands = go.AddComponent<JobyInHands>();
        hands.jobyMeshes = new List<GameObject>();
        hands.MyAudioSource = go.GetComponent<AudioSource>();
        hands.joby = LevelContents.Joby();
        hands.jobyExplosion = Placeholder("JobyExplosion", 0);
        hands.jobyAcid = Placeholder("JobyAcid", 0);
        var gib = Placeholder("JobyGib", 0);
        gib.AddComponent<BoxCollider>().size = Vector3.one * 0.2f;
        gib.AddComponent<Rigidbody>();
        hands.jobyGibs = new[] { gib, gib, gib };
        Listed(player, shooter, "", 1);
        return hands;
    }
}

public static class JobyCarry
{
    public static void Register()
    {
        var game = SceneManager.SceneBuilders[FirstScene.Game];
        SceneManager.SceneBuilders[FirstScene.Game] = () =>
        {
            game();
            var player = FirstScene.ScenePlayer.gameObject;
            if (player.GetComponentInChildren<JobyInHands>(true) == null) PlayerRig.AddStrafeJoby(player);
        };
    }
}
