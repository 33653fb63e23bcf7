/*
 * Hides a set of enemies at start and shows them once level generation and unloading have finished
 * and this object's root room is the first placed node. A debug switch instead gathers every
 * Enemy_Controller in the scene and force-aggroes all of them except those whose names contain
 * "Brick".
 */
using UnityEngine;

public class AggroOnCommand : MonoBehaviour {

    public Enemy_Controller[] EnemiesToAggro;
    public bool DebugAutoGetEnemies;
    protected LevelNode1 myRoom;
    protected bool setUp;

	// Use this for initialization
	void Start () {
        myRoom = transform.root.GetComponent<LevelNode1>();
        if (DebugAutoGetEnemies)
        {
            EnemiesToAggro = FindObjectsOfType<Enemy_Controller>();                        
            foreach (Enemy_Controller e in EnemiesToAggro)
            {
                if (e.name.Contains("Brick"))
                    continue;
                e.ForceAggro(null);
            }
        }
        // This also runs for the debug-gathered list, so every gathered enemy, Brick ones
        // included, starts inactive.
        foreach (Enemy_Controller e in EnemiesToAggro)
            e.gameObject.SetActive(false);
	}
	
	// Update is called once per frame
	void Update () {

        //we've been activated
        if (!setUp && !LevelGenManager.TheLevelGenManager.isGenerating && !LevelGenManager.TheLevelGenManager.isUnloading
            && LevelGenManager.TheLevelGenManager.CurrentGeoGenerator.PlacedNodes[0][0] == myRoom)
        {
            // Set first so the enemies are reactivated only once.
            setUp = true;
            foreach (Enemy_Controller e in EnemiesToAggro)
                e.gameObject.SetActive(true);
        }
        
	}
}
