/*
 * Ticking PerformCount counts the active scene objects whose name contains monster, logs the total
 * and resets the flag.
 */
using UnityEngine;
using System;

[ExecuteInEditMode]
public class monsterCounter : MonoBehaviour {

    public bool PerformCount;

    void Update() {
        if(PerformCount) {
            int count = 0;
            PerformCount = false;

            GameObject[] allobjects = FindObjectsOfType<GameObject>();
            foreach(GameObject g in allobjects) {

                // Lowercasing makes the match case-insensitive, so MonsterCloset counts.
                string name = g.name.ToLower();

                if(name.Contains("monster")) {
                    count++;
                }
            }

            Debug.Log(count + " Monster closets found");
        }
    }

}
