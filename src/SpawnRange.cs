using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

#if UNITY_EDITOR
using UnityEditor;
#endif

[System.Serializable]
public class SpawnTask
{
    public GameObject Spawnable;
    [Tooltip("Minimum Number to spawn")]
    public float Min, Max;
    public bool useLevelSize;
    [Tooltip("If using levelSize this is scalled per 100 spawns")]
    public float levelSizeMinScale;
    public float levelSizeMaxScale;
    public AnimationCurve MinMaxCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
    public AnimationCurve LevelSizeMinMaxCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
    public int MaximumCountToSpawn = -1;
    public int failThreshhold = 100;

    public SpawnTask(GameObject Spawn, int min, int max, float spread = -1)
    {
        MinMaxCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));

        Spawnable = Spawn;
        Min = min;
        Max = max;
        LevelSizeMinMaxCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
    }
}


public class RoomWithRelevantSpawner
{
    private LevelNode1 Room;
    public List<Spawner1> MySpawns = new List<Spawner1>();

    public RoomWithRelevantSpawner(LevelNode1 node)
    {
        this.Room = node;
    }

}
