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
        JobyEye(model, model.transform.Find("Eyes").GetComponent<SkinnedMeshRenderer>());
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

    // A Joby model's eye: the eye bone whose local z the model's animation moves (JobyEyeAnimation: z in (0,1] the first
    // frame of the eye's sheet, (1,2] the second, ...) and the eye mesh whose texture it shifts; the bone rests on the first.
    public static JobyEyeAnimation JobyEye(GameObject model, SkinnedMeshRenderer eyes = null)
    {
        if (eyes == null) eyes = Child(model, "EyeMesh", Vector3.zero).AddComponent<SkinnedMeshRenderer>();
        eyes.sharedMaterial = new Material(Shader.Find("Standard")) { name = "JobyEye" };
        var eye = Child(model, "EyeBone", new Vector3(0f, 0f, 1f)).AddComponent<JobyEyeAnimation>();
        eye.mat = eyes;
        eye.xOffsets = new[] { 0f, 0.5f, 0f, 0.5f };   // its sheet: 2 x 2 frames
        eye.yOffsets = new[] { 0f, 0f, 0.5f, 0.5f };
        return eye;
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
