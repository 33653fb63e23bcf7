/*
 * Ticking test logs the name of each LevelNode1 that has no parent, then clears the flag, so it
 * runs once per tick, in the editor too.
 */
using UnityEngine;

[ExecuteInEditMode]
public class levelnodechecker : MonoBehaviour {

    public bool test;

    void Update() {
        if (test) {

            LevelNode1[] nodes = FindObjectsOfType<LevelNode1>();

            foreach(LevelNode1 n in nodes) {
                if(n.transform.parent == null) {
                    Debug.Log(n.name);
                }
            }

            test = false;
        }
    }

}
