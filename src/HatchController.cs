/*
 * Picks one hatch for the current zone and rotates it open when the scene starts.
 */
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine;
using Pathfinding;
using App42.Storage.Attachments;
using com.gallardo.billing;
using DG.Tweening;
using App42.Social;
using OnScreenDebug;
using Strafe_CSThrowing;
using Rewired;
using PathologicalGames;
using bolt;
using DG.Tweening.Core;
using UI;


public class HatchController : MonoBehaviour
{
	public GameObject[] Hatches;
	
	public int debug = -1;

    // Use this for initialization
    void Start ()
	{
		int level = 0;

		// Any debug value other than -1 overrides the zone. Zone level 1 maps to index 0, and the
		// index must lie within Hatches.
		if (debug == -1) {
			level = (LevelGenManager.zoneLevel - 1);
		} else {
			level = debug;
		}
		
		// Post-multiplying rotates about the hatch's local x axis: 120 degrees, or 105 for index
		// 2.
		if (level !=  2) {
			Hatches[level].transform.rotation *= Quaternion.AngleAxis(120f, Vector3.right);
		} else {
			Hatches[level].transform.rotation *= Quaternion.AngleAxis(105f, Vector3.right);
		}
    }
	
	// Update is called once per frame
	void Update ()
	{
		
	}
}
