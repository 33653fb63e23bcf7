// The tutorial's credits station as the tutorial scene holds it, built from the real classes: the scrap-to-credits machine
// (ScrapLord) with its three price buttons, their overlays, its screen's idle/conversion/crown pictures, the price texts,
// the drawer (its animator opens on a purchase, shows the scrap and closes, letting out the credit card at its exit); and
// the station's CreditsZoneController, which keeps the player's scrap at 200 and ends the state once the machine pays.
using UnityEditor.Animations;
using UnityEngine;
using static MiniGameScenes;

public static class CreditsStation
{
    // The station (asleep until its tutorial state) with the machine 1.5 m ahead of the player's spot, facing him.
    public static GameObject Build(Vector3 at)
    {
        var station = TutorialScene.Station("CreditsStation", at);
        var lord = Machine(station.transform, new Vector3(0f, 0f, 1.5f));
        var zone = station.AddComponent<CreditsZoneController>();
        Set(zone, "scrapLord", lord);
        Set(zone, "CompletionClip", Clip("CreditsDone"));
        return station;
    }

    // The machine: its buttons side by side at the player's eye height (the middle one straight ahead), 50, 125 and 200
    // scrap for a credit card of 5, 15 and 25.
    public static ScrapLord Machine(Transform parent, Vector3 local)
    {
        var go = Go("ScrapLord", parent);
        go.transform.localPosition = local;
        go.transform.localRotation = Quaternion.Euler(0f, 180f, 0f);
        go.AddComponent<Animator>().runtimeAnimatorController = Drawer();
        var lord = go.AddComponent<ScrapLord>();
        lord.Buttons = new Collider[3];
        lord.Overlays = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            var button = Go("ScrapButton" + i, go.transform);
            button.transform.localPosition = new Vector3((1 - i) * 0.45f, 1.75f, 0f);
            lord.Buttons[i] = button.AddComponent<BoxCollider>();
            ((BoxCollider)lord.Buttons[i]).size = new Vector3(0.4f, 0.4f, 0.1f);
            lord.Overlays[i] = Go("Overlay" + i, button.transform);
            lord.Overlays[i].SetActive(false);
        }
        lord.Anims = new Renderer[] { Screen("Idle", go), Screen("Conversion", go), Screen("Crown", go) };
        lord.Scrap = Go("DrawerScrap", go.transform);
        lord.ScrapPrices = new[] { 50, 125, 200 };
        lord.CreditPrices = new[] { 5, 15, 25 };
        lord.ScrapIn = Go("ScrapIn", go.transform).AddComponent<TextMesh>();
        lord.CreditsOut = Go("CreditsOut", go.transform).AddComponent<TextMesh>();
        lord.Exit = Go("Exit", go.transform).transform;
        lord.Exit.localPosition = new Vector3(0f, 0.8f, 0.5f);
        lord.Credits = Resources.Load<GameObject>("Economy/credit_card");
        lord.drawerOpen = Clip("DrawerOpen"); lord.drawerClose = Clip("DrawerClose");
        lord.singleClick = Clip("SingleClick"); lord.measureSound = Clip("Measure");
        lord.rolloverSFX = new[] { Clip("Rollover0"), Clip("Rollover1"), Clip("Rollover2") };
        lord.clickSFX = new System.Collections.Generic.List<AudioClip> { Clip("Click0"), Clip("Click1"), Clip("Click2") };
        lord.ScrapSFX = new System.Collections.Generic.List<AudioClip> { Clip("ScrapPour") };
        lord.group = FirstScene.Group("SFX");
        return lord;
    }

    static Renderer Screen(string name, GameObject machine)
    {
        var r = Go("Screen" + name, machine.transform).AddComponent<MeshRenderer>();
        r.gameObject.SetActive(false);
        return r;
    }

    // The drawer: shut until "Open", its opening clip calls AE_Opened half-way; shut again ("Open" off), its closing clip
    // calls AE_Closed as it ends.
    static AnimatorController Drawer()
    {
        var c = new AnimatorController();
        c.AddLayer("Base Layer");
        c.AddParameter("Open", AnimatorControllerParameterType.Bool);
        var sm = c.layers[0].stateMachine;
        var shut = sm.AddState("Shut");
        shut.motion = new AnimationClip { name = "Shut", length = 1f, wrapMode = WrapMode.Loop };
        var open = sm.AddState("Opening");
        open.motion = new AnimationClip { name = "Opening", length = 0.5f, wrapMode = WrapMode.ClampForever, events = new[] { new AnimationEvent { functionName = "AE_Opened", time = 0.25f } } };
        var closing = sm.AddState("Closing");
        closing.motion = new AnimationClip { name = "Closing", length = 0.5f, events = new[] { new AnimationEvent { functionName = "AE_Closed", time = 0.5f } } };
        shut.AddTransition(open).AddCondition(AnimatorConditionMode.If, 0f, "Open");
        open.AddTransition(closing).AddCondition(AnimatorConditionMode.IfNot, 0f, "Open");
        var back = closing.AddTransition(shut);
        back.hasExitTime = true;
        back.exitTime = 1f;
        return c;
    }
}
