// The boss level's ending as its end room holds it, built by the host from the real classes: behind the boss's door the
// end room with its three armed scientists, the hostiles count and its screen, the button that ends the game, the camera's
// way home and the credits prefab that hands the win to the stats screen.
using UnityEngine;
using UnityEngine.UI;

public static class BossEndRoom
{
    // The ending room behind the door (the door's panel stands at z 12): TempEndGame counts the scientists; with all dead,
    // the button ends the game (the win saved, the camera taken home, the credits 23 s later).
    public static TempEndGame Ending(BossController boss)
    {
        var room = new GameObject("EndingRoom");
        room.transform.position = new Vector3(0f, 0f, 18f);
        var floor = FirstScene.Child(room, "EndingFloor", Vector3.down * 0.5f);
        floor.AddComponent<BoxCollider>().size = new Vector3(12f, 1f, 12f);
        var end = room.AddComponent<TempEndGame>();
        // The scientists wait inactive until EndScientist arms them with the end guns the player's primary leaves them.
        var arm = room.AddComponent<EndScientist>();
        arm.ScientistsWithCongingentWeapons = new Scientist_Controller[3];
        end.ScientistsToKill = new Enemy_Controller[3];
        var bullet = PlayerRig.Placeholder("ScientistBullet", 0);
        for (int i = 0; i < 3; i++)
        {
            var go = EnemyPrefabs.Scientist(typeof(Scientist_Controller), room.transform.position + new Vector3(-3f + 3f * i, 0f, 3f), bullet);
            go.name = "EndScientist" + i;
            end.ScientistsToKill[i] = arm.ScientistsWithCongingentWeapons[i] = go.GetComponent<Scientist_Controller>();
        }
        // The screen above the button: closed, "open me" once the room is clear, open once pressed; its texture per language.
        var screen = FirstScene.Child(room, "EndScreen", new Vector3(0f, 2.5f, 5.5f));
        screen.AddComponent<MeshRenderer>();
        end.RenderToSwitchMatsOn = screen.GetComponent<MeshRenderer>();
        end.Materials = new[] { Mat("EndClosed"), Mat("EndOpenMe"), Mat("EndOpen") };
        end.RenderToSwitchMatsOn.material = end.Materials[0];
        end.Hook = screen.AddComponent<TranslationHook>();
        end.Hook.ReplaceTexture = true;
        end.OpenMeTextures = Textures("OpenMe");
        end.OpenTextures = Textures("Open");
        end.HostilesRemaining = FirstScene.Child(screen, "HostilesRemaining").AddComponent<Text>();
        var button = FirstScene.Child(room, "EndButton", new Vector3(0f, 1.2f, 5f));
        button.layer = LayerNumber.Interactable;
        button.AddComponent<BoxCollider>().size = new Vector3(0.6f, 0.6f, 0.2f);
        var press = button.AddComponent<StrafeButton>();
        press.OnSelectedEvent = new UnityEngine.Events.UnityEvent();
        press.OnDeselectedEvent = new UnityEngine.Events.UnityEvent();
        press.OnPressedEvent = new UnityEngine.Events.UnityEvent();
        UnityEditor.Events.UnityEventTools.AddPersistentListener(press.OnPressedEvent, end.TryEnd);
        end.ButtonPress = end.EndSFX = FirstScene.Silence;
        // The camera's way home: it eases to the target before the screen, then rides the rig that is taken to the final view.
        end.CameraTarget = FirstScene.Child(room, "EndCameraTarget", new Vector3(0f, 1.6f, 3.5f)).transform;
        var rig = new GameObject("EndingRig");
        end.rootObjectsToMove = rig.transform;
        end.NewCameraParent = FirstScene.Child(rig, "EndCameraParent").transform;
        end.FinalMenuPosition = FirstScene.Child(room, "FinalMenuPosition", new Vector3(0f, 40f, 60f)).transform;
        end.ClosedDoor = FirstScene.Child(room, "EndClosedDoor", new Vector3(0f, 2f, 6f));
        end.OpenDoor = FirstScene.Child(room, "EndOpenDoor", new Vector3(0f, 2f, 6f));
        end.OpenDoor.SetActive(false);
        end.AnimToEnable = EndAnimation(rig, end.NewCameraParent);
        end.ReturningHomeDoTweens = FirstScene.Child(rig, "ReturningHomeTweens");
        var ship = FirstScene.Child(end.ReturningHomeDoTweens, "HomeShip");
        ship.SetActive(false);   // its tween is made as it wakes, from the values set here
        var fly = ship.AddComponent<DG.Tweening.DOTweenAnimation>();
        fly.animationType = DG.Tweening.DOTweenAnimationType.LocalMove;
        fly.endValueV3 = new Vector3(0f, 0f, 50f); fly.duration = 20f; fly.autoPlay = false; fly.autoKill = false;
        ship.SetActive(true);
        end.TimeForDoTweens = 2f;
        end.ScreenToFade = FirstScene.Child(end.NewCameraParent.gameObject, "ScreenToFade", Vector3.forward).AddComponent<MeshRenderer>();
        end.ScreenToFade.material = Mat("Fade");
        end.CreditsPrefab = CreditsPrefab();
        return end;
    }

    // The ending's animation, woken once the camera is home: its lights cycle colours (AnimateEnding) and its clip's events
    // ease the camera in, play the end sound and shake the view with a flash (EndCameraAnimator).
    static GameObject EndAnimation(GameObject rig, Transform cameraParent)
    {
        var go = FirstScene.Child(rig, "ReturningHome");
        go.SetActive(false);
        var lights = go.AddComponent<AnimateEnding>();
        lights.myLight = go.AddComponent<Light>();
        lights.myRenderer = go.AddComponent<MeshRenderer>();
        lights.myRenderer.sharedMaterial = Mat("EndLights");
        var cam = go.AddComponent<EndCameraAnimator>();
        cam.CameraParent = cameraParent;
        cam.Shakers = new[] { rig.transform };
        cam.FlashAnim = FirstScene.Child(go, "Flash");
        cam.FlashAnim.SetActive(false);
        cam.EndSequence = FirstScene.Silence;
        var c = new UnityEditor.Animations.AnimatorController();
        c.AddLayer("Base Layer");
        var state = c.layers[0].stateMachine.AddState("Ending");
        state.motion = new AnimationClip
        {
            name = "Ending", length = 6f,
            events = new[] { Event("EndAnimation", 0.5f), Event("StartEndAudio", 1f), Event("StartShake", 4f) },
        };
        go.AddComponent<Animator>().runtimeAnimatorController = c;
        return go;
    }

    static AnimationEvent Event(string function, float time) { return new AnimationEvent { functionName = function, time = time }; }

    // The credits as the ending instantiates them: a canvas whose text scrolls from its own origin, the blocker lowered
    // first; its end sequence fades out and hands over to the stats screen's win XP.
    static GameObject CreditsPrefab()
    {
        var canvas = LevelRooms.NewPrefab("CreditsCanvas");
        canvas.AddComponent<Canvas>();
        var text = FirstScene.Child(canvas, "Credits");
        text.AddComponent<Text>().rectTransform.sizeDelta = new Vector2(1200, 100);
        var credits = text.AddComponent<CreditsScreen>();
        credits.CreditsText = new[]
        {
            new CreditsScreen.CreditsInfo { Type = CreditsScreen.TextType.SectionTitle, Text = "0001", EmptyLines = 1 },
            new CreditsScreen.CreditsInfo { Type = CreditsScreen.TextType.Name, Text = "A. Coder" },
        };
        credits.Blocker = FirstScene.Child(canvas, "Blocker").transform;
        credits.AsciiArt = FirstScene.Child(canvas, "Ascii").transform;
        credits.TextScrollSpeed = 40f;
        credits.TimeToCompleteBlocker = 4f;
        credits.UseEndSequence = true;
        return canvas;
    }

    // Puts the player 1 m before the ending's button, looking at it (as walking up to it would).
    public static bool StandBefore(GameObject go)
    {
        if (go.GetComponent<StrafeButton>() == null || go.GetComponentInParent<TempEndGame>() == null) return false;
        var player = StrafeMan_Controller.playerComponent;
        var eye = player.myCamera.transform.position - player.transform.position;
        var stand = go.transform.position - go.transform.forward - eye;
        stand.y = go.transform.parent.position.y;
        player.SetPosition(stand);
        var look = go.transform.position - stand - eye;
        player.myCamera.SetRotation(new Vector2(Mathf.Atan2(-look.y, new Vector2(look.x, look.z).magnitude), Mathf.Atan2(look.x, look.z)) * Mathf.Rad2Deg);
        return true;
    }

    static Material Mat(string name) { return new Material(Shader.Find("Standard")) { name = name }; }

    static Texture[] Textures(string name)
    {
        var list = new Texture[6];
        for (int i = 0; i < 6; i++) list[i] = new Texture2D(2, 2) { name = name + i };
        return list;
    }
}
