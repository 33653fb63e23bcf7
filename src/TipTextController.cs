/*
 * Shows one random tip on this object's Text at start, then destroys the whole root object once
 * MinTime has passed and level generation has finished. Tips are filtered by current zone and zone
 * level, and MapKey or StatsKey placeholders are replaced with player 0's bound input names. A
 * static list shared by every instance records shown tips so repeats are rerolled.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;


public class TipTextController : MonoBehaviour {

	[System.Serializable]
	public struct TipText
	{
		public string text;
		public LevelGenManager.eCurrentZone zone;
		public ZoneLevel level;
	}

	public enum ZoneLevel
	{
		Any,
		one,
		two,
		three
	}

	public float MinTime = 5;
	public float timer = 0f;
	[Header("Murderzone is placeholder for ANY")]
	[Header("Pete is placeholder for the boss")]
	public TipText[] Tips;

	/// <summary>
	/// Static, so it holds tips shown by any instance; no shown code clears it.
	/// </summary>
	public static List<string> usedText = new List<string>();
	// Use this for initialization
	[ContextMenu("ReRoll")]
	public void Start () 
	{
		if (LevelGenManager.CurrentZone == LevelGenManager.eCurrentZone.Pete){
			// In the Pete zone, the great-grandparent of this object is destroyed.
			Destroy(this.gameObject.transform.parent.parent.parent.gameObject);
		}
		GetComponent<Text>().text = RandomText();
	}

	void Update () 
	{
		timer += Time.deltaTime;

		if(timer > MinTime && !LevelGenManager.TheLevelGenManager.isGenerating)
		{
			Destroy(transform.root.gameObject);
		}
	}

	string RandomText()
	{
		// Tips of the current zone are added by both queries, so they appear twice in the
		// candidate list.
		var actualZone = LevelGenManager.CurrentZone;

		//All Elements from The Zone
		List<TipText> prefilteredTips = new List<TipText>();

		//Add the Global Tips
		prefilteredTips.AddRange(Tips.Where(n => n.zone == actualZone || n.zone == LevelGenManager.eCurrentZone.Murderzone));
		//And now Zone Tips
		prefilteredTips.AddRange(Tips.Where(n => n.zone == actualZone));

		//Remove elements with the wrong zone Level
		prefilteredTips = prefilteredTips.Where( n => n.level == ZoneLevel.Any || (int)n.level == LevelGenManager.zoneLevel || (LevelGenManager.CurrentLevel == 13 && n.zone == LevelGenManager.eCurrentZone.Pete)).ToList();

		// The level filter keeps Any tips, tips whose level as an int equals zoneLevel (one is 1),
		// and Pete tips on level 13.
		string s = SeededRandom.GetSeededRandom<TipText>(prefilteredTips,UnityEngine.Random.value).text;

		var myPlayer = Rewired.ReInput.players.GetPlayer(0);

		if (s.Contains("MapKey"))
		{
			s = s.Replace("MapKey", myPlayer.controllers.maps.GetFirstElementMapWithAction("Map",true).elementIdentifierName);
		}
		if (s.Contains("StatsKey"))
		{
			s = s.Replace("StatsKey", myPlayer.controllers.maps.GetFirstElementMapWithAction("StatsScreen", true).elementIdentifierName);
		}

		// The check uses the replaced text before upper-casing.
		if (usedText.Contains(s))
		{
			return RandomText();
		}
		else
		{
			usedText.Add(s);
			return s.ToUpper();
		}
	}
}
