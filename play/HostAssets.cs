// The Resources prefabs that the game's shared code loads by path, built by the host from the real classes
// (Unity would load them from the project's Resources folders, which hold art this project doesn't have).
using System.Linq;
using UnityEngine;

public static class HostAssets
{
    public static void Register()
    {
        // The project's layer names (Unity keeps them in its tag manager): only those that src names, each at the number
        // its own literals give it (the player is layer 30 in every check; "Ignore Raycast" is the engine's built-in 2).
        LayerMask.LayerNames[LayerNumber.Player] = "Player";
        // The eyes that close and open over the screen: the open animation, then the closing one.
        Resources.HostAssets["GH_Eyes"] = () => LevelRooms.Prefab("GH_Eyes", go =>
        {
            var eyes = go.AddComponent<EyesController>();
            eyes.textures = new[] { "EyesOpen", "EyesClose" }.Select(n =>
            {
                var t = FirstScene.Child(go, n);
                t.AddComponent<MeshRenderer>();
                var anim = t.AddComponent<textureAnimator>();
                anim.manualPlay = true; anim.loop = false; anim.fps = 30;
                t.SetActive(false);
                return anim;
            }).ToArray();
        });
        // The sounds that the game's code plays by name (NoRefSFX) and no other part of the host gives: silent, their art absent.
        foreach (var n in new[] { "AcidBurn_Loopable", "Complex_SkyScreen_Glitching", "Complex_SkyScreen_GlitchingEnd", "FusionRelease", "GunDuchess_Purchase",
            "LevelUpDrums", "PrimitiveHarvester_JumpOffReaction", "PrimitiveHarvester_JumpOnReaction", "PrimitiveHarvester_MeatyJumpOff",
            "PrimitiveHarvester_SkateboardingLoop", "Railgun_Bolt_Release", "SciFiShotty_GroundSnap", "ScrapCratePop", "SelectRPG", "ShepherdsTone" })
            Resources.HostAssets["AudioClips/" + n] = () => EnemyPrefabs.Silence;
        Resources.HostAssets["QuickRestart"] = () => LevelRooms.Prefab("QuickRestart", go => { go.AddComponent<QuickRestartController>(); MenuParts.LivesDisplay(go); });
    }
}
