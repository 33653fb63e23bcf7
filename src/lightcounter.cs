/*
 * Ticking lightCount logs the Light count under this object, then that count less two per child
 * named Cave_Wall_light, and clears the flag.
 */
using UnityEngine;

[ExecuteInEditMode]
public class lightcounter : MonoBehaviour {

    public bool lightCount;

	void Update () {
        if(lightCount == true) {
            lightCount = false;

            int allLights = this.GetComponentsInChildren<Light>().Length;

            Transform[] allChildren = this.GetComponentsInChildren<Transform>();

            int singleLightSconce = 0;
            foreach (Transform c in allChildren) {
                if (c.name.Contains("Cave_Wall_light")) {
                    singleLightSconce++;
                }
            }

            Debug.Log(allLights + " current lights");
            // With 20 lights and 3 sconces, this logs 14.
            Debug.Log((allLights - (singleLightSconce*2)) + " with single light scons");
        }

    }
}
