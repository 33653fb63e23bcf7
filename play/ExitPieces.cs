// The zones' level-swap exits as their end-room prefabs hold them, built by the host from the real classes: the Icarus exit
// tube (pod, triggers, stars, stat screen, the pod's animator) and the next level's landing spots. Clip lengths and event
// times are the engine data's and can't be read from the code: they are chosen to fit what the code waits for.
using UnityEditor.Animations;
using UnityEngine;

public static class ExitPieces
{
	static GameObject Go(string name, Transform parent, Vector3 at = default(Vector3))
	{
		var g = new GameObject(name);
		g.transform.SetParent(parent, false);
		g.transform.localPosition = at;
		return g;
	}

	// The level's stat screen in the exit room: its stat texts, the screen with its localized first child, par times; the
	// screen can be shot out (its HealthHandler; dead, the screen goes dark).
	public static StatScreen StatScreen(Transform parent)
	{
		var go = Go("StatScreen", parent, new Vector3(0f, 3f, 4f));
		go.SetActive(false);
		var s = go.AddComponent<StatScreen>();
		foreach (var f in typeof(StatScreen).GetFields())
			if (f.FieldType == typeof(LuftText)) f.SetValue(s, Go(f.Name, go.transform).AddComponent<LuftText>());
		s.screen = Go("Screen", go.transform);
		var face = Go("Face", s.screen.transform);
		face.AddComponent<MeshRenderer>();
		face.AddComponent<BoxCollider>();
		face.AddComponent<HealthHandler>().health = 20f;
		s.clearMaps = new GameObject[0];
		s.ParTimes = new[] { "90", "120", "150" };
		go.SetActive(true);
		return s;
	}

	// The Icarus exit tube in an end room: the room trigger that calls the pod and stops the level, the pod (its hiss source,
	// its centre the player is drawn to, the tube trigger there), the tube glass, the stars outside and the stat screen.
	// The pod's animator: Up -GoDown-> Arrive -> Open -GoUp-> Rise -> Travel -GoDown-> Land ("Ready", lands and opens);
	// from Rise or Travel, Crash-> Crashed ("Ready": the pod falls into the canyon and its doors are blown off).
	public static ExitTube Tube(Transform room, Vector3 at)
	{
		var go = Go("ExitTube", room, at);
		go.SetActive(false);
		go.AddComponent<Animator>().runtimeAnimatorController = PodController();
		var tube = go.AddComponent<ExitTube>();
		tube.pod = Go("Pod", go.transform).transform;
		var hiss = tube.pod.gameObject.AddComponent<AudioSource>();
		hiss.clip = FirstScene.Silence;
		hiss.enabled = false;
		tube.TubeCenter = Go("TubeCenter", tube.pod, new Vector3(0f, 1f, 0f)).transform;
		tube.enterRoomTrigger = SetPieces.Trigger("EnterRoom", go.transform, new Vector3(0f, 1f, -3f), new Vector3(6f, 2f, 2f));
		tube.enterTubeTrigger = SetPieces.Trigger("EnterTube", go.transform, new Vector3(0f, 1f, 0f), new Vector3(1f, 2f, 1f));
		tube.TubeToToggle = Go("Tube", go.transform);
		// The glass round the tube trigger, open only toward the room trigger, its sides reaching it: the tube is entered
		// across that trigger, which calls the pod and unloads the level (the pod comes back down only after it). The panes
		// are on the Ignore Raycast layer (2): they stop bodies, and the level's rays (placements, drops) pass them.
		var glass = Go("Glass", tube.TubeToToggle.transform);
		foreach (var (c, size) in new[] { (new Vector3(-0.8f, 1.5f, -0.6f), new Vector3(0.1f, 3f, 2.8f)), (new Vector3(0.8f, 1.5f, -0.6f), new Vector3(0.1f, 3f, 2.8f)), (new Vector3(0f, 1.5f, 0.8f), new Vector3(1.7f, 3f, 0.1f)) })
		{
			var pane = Go("Pane", glass.transform, c);
			pane.layer = 2;
			pane.AddComponent<BoxCollider>().size = size;
		}
		var stars = Go("Stars", go.transform);
		stars.AddComponent<MeshRenderer>().material = FirstScene.Mat("Stars");
		tube.stars = stars.AddComponent<JumbleStars>();
		stars.SetActive(false);
		tube.statScreen = StatScreen(go.transform);
		tube.DoorsToSnap = new ScriptedMovement[0];
		tube.tubeSounds = FirstScene.Group("Tube");
		tube.sfx = FirstScene.Group("SFX");
		tube.tubeLowPass = FirstScene.Mixer;
		tube.podFall = tube.podTransition = tube.podStop = tube.podExplode = FirstScene.Silence;
		go.SetActive(true);
		return tube;
	}

	// The spot in a start room where the pod lands: "tube<level>".
	public static GameObject LandingSpot(Transform room, int level, Vector3 at)
	{
		return Go("tube" + level, room, at);
	}

	static AnimatorController PodController()
	{
		var c = new AnimatorController();
		c.AddLayer("Base Layer");
		foreach (var p in new[] { "GoDown", "GoUp", "Crash" }) c.AddParameter(p, AnimatorControllerParameterType.Trigger);
		var sm = c.layers[0].stateMachine;
		var up = State(sm, "Up", 1f, true);
		var arrive = State(sm, "Arrive", 1f);
		var open = State(sm, "Open", 1f, true);
		var rise = State(sm, "Rise", 4f);   // the pod is still rising when the stars come on (3.2 s after GoUp)
		var travel = State(sm, "Travel", 1f, true);
		var land = State(sm, "Land", 2f, false, new AnimationEvent { functionName = "LandedAndOpen", time = 1.9f });
		land.tag = "Ready";
		var crashed = State(sm, "Crashed", 1f, true);
		crashed.tag = "Ready";
		foreach (var from in new[] { rise, travel }) from.AddTransition(crashed).AddCondition(AnimatorConditionMode.If, 0f, "Crash");
		up.AddTransition(arrive).AddCondition(AnimatorConditionMode.If, 0f, "GoDown");
		Then(arrive, open);
		open.AddTransition(rise).AddCondition(AnimatorConditionMode.If, 0f, "GoUp");
		Then(rise, travel);
		travel.AddTransition(land).AddCondition(AnimatorConditionMode.If, 0f, "GoDown");
		Then(land, open);
		return c;
	}

	static AnimatorState State(AnimatorStateMachine sm, string name, float length, bool loop = false, params AnimationEvent[] events)
	{
		var s = sm.AddState(name);
		s.motion = new AnimationClip { name = name, length = length, events = events, wrapMode = loop ? WrapMode.Loop : WrapMode.Once };
		return s;
	}

	static void Then(AnimatorState from, AnimatorState to)
	{
		var t = from.AddTransition(to);
		t.hasExitTime = true; t.exitTime = 1f;
	}
}
