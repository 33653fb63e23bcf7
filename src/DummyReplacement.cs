/*
 * Spawns a random prefab as a child of this object. Unless KeepParent is set, Update detaches it
 * once 1.5 seconds have passed, and only once per spawn.
 */
using UnityEngine;

public class DummyReplacement : MonoBehaviour {
    public bool KeepParent = false;
    public GameObject[] PossibleSpawnables;

    private float Timer;

    private GameObject CurrentDummy;

    public void SpawnDummy()
    {
        // With an empty PossibleSpawnables, Random.Range returns 0 and the index throws.
        CurrentDummy = Instantiate(PossibleSpawnables[Random.Range(0, PossibleSpawnables.Length)],transform.position,transform.rotation) as GameObject;
        CurrentDummy.transform.parent = this.transform;
        Timer = 0f;
    }

    void Update()
    {
        Timer += Time.deltaTime;
        if(CurrentDummy != null)
        {
            if(Timer >= 1.5f && !KeepParent)
            {
                CurrentDummy.transform.parent = null;
                CurrentDummy = null;
            }
        }
    }
}
