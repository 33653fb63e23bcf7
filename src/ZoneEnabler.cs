/*
 * On start, activates the entry of ObjectToEnable indexed by the current zone's enum value; a null
 * slot enables nothing.
 */
using UnityEngine;

public class ZoneEnabler : MonoBehaviour {

    public GameObject[] ObjectToEnable;
	// Use this for initialization
	void Start () {
        GameObject toEnable = ObjectToEnable[(int)LevelGenManager.CurrentZone];
        if (toEnable != null)
        {
            toEnable.SetActive(true);
        }
	}
}
