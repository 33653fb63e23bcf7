/*
 * Runs in the editor. Ticking Check makes one pass over every GameObject in the scene; each object
 * whose name is at least seven characters and ends in "water" in any case gets a CaveWater
 * component if it lacks one. A log message is written if its collider is not a trigger.
 */
using UnityEngine;
[ExecuteInEditMode]
public class SetUpWater : MonoBehaviour 
{
    public bool Check = false;

    public void Update()
    {
        if (Check)
        {
            // Check is reset first, so each tick of the box runs exactly one scan.
            Check = false;

            GameObject[] allGos = GameObject.FindObjectsOfType<GameObject>();

            //does this object follow the naming convention

            foreach (GameObject go in allGos)
            {
                if(go.name.Length < 7)
                {
                    continue;
                }

                if (go.name.Substring(go.name.Length - 5).ToLower() == "water")
                {
                    Debug.Log(go);

                    CaveWater watercomp = go.GetComponent<CaveWater>();
                    if (watercomp == null)
                    {
                        watercomp = go.AddComponent<CaveWater>();
                    }

                    if (go.GetComponent<Collider>() != null && !go.GetComponent<Collider>().isTrigger)
                    {
                        Debug.Log(go + " is flagged as water but does not have a trigger set is this right?",go);
                    }
                }
            }
        }
    }
}
