// The boss room's hand-over of the carried Joby: the spot before the boss where Interact or Secondary with the Joby in hand
// gives it over (JobyBossController, its layer-12 trigger the view's ray meets), its cutscene child, and the room's two
// engines (CogController: spinning cogs that slow at each quarter of their health and stop when the boss is beaten by the
// Joby). JobyCutscene stands in for the cutscene's timeline: its signals start the Joby's sounds and the scripted kill.
using UnityEngine;
using UnityEngine.Events;

public static class JobyBoss
{
    public static BossController Add(BossController boss)
    {
        var go = new GameObject("JobyHandOver") { layer = LayerNumber.Interactable };
        go.transform.SetParent(boss.transform, false);
        go.transform.localPosition = new Vector3(0f, 1f, -3f);   // before the boss's front, where its cogs face the player
        var box = go.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = new Vector3(4f, 3f, 0.5f);
        var hand = go.AddComponent<JobyBossController>();
        hand.BossController = boss;
        hand.visTriggers = new[] { box };
        hand.JobySounds = go.AddComponent<AudioSource>();
        var cutscene = new GameObject("JobyCutscene");
        cutscene.transform.SetParent(go.transform, false);
        cutscene.SetActive(false);
        cutscene.AddComponent<JobyCutscene>();
        hand.Engines = new CogController[2];
        for (int i = 0; i < 2; i++)
        {
            var engine = new GameObject("Engine" + i);
            engine.transform.SetParent(boss.transform, false);
            engine.transform.localPosition = new Vector3(i == 0 ? -10f : 10f, 4f, 2f);
            engine.AddComponent<BoxCollider>().size = new Vector3(2f, 2f, 0.5f);
            var hh = engine.AddComponent<HealthHandler>();
            hh.health = hh.MaxHealth = 100f;
            engine.AddComponent<RotateTransform>().Rotation = new Vector3(0f, 0f, i == 0 ? 90f : -90f);
            var cog = engine.AddComponent<CogController>();
            cog.HealthMileStones = new System.Collections.Generic.List<int> { 75, 50, 25, 0 };
            cog.changeDelta = 30f;
            cog.Stages = new[] { new UnityEvent(), new UnityEvent(), new UnityEvent(), new UnityEvent() };
            var light = new GameObject("Light");
            light.transform.SetParent(engine.transform, false);
            cog.myLight = light.AddComponent<Light>();
            hand.Engines[i] = cog;
        }
        return boss;
    }
}

// The hand-over cutscene's timeline (engine data, not in the code): shown, it signals the Joby's sounds and the kill.
public class JobyCutscene : MonoBehaviour
{
    void OnEnable()
    {
        var hand = GetComponentInParent<JobyBossController>();
        hand.PrepareJobySounds();
        hand.BeatWithJoby();
    }
}
