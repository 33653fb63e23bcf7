/*
 * When enabled, plays the end-screen wipe and adds the finished run's time to the local board that
 * matches the player's primary weapon. It then fills all three on-screen boards from the stored
 * lists and saves them. Each board Transform needs one child row per stored entry, with the name
 * Text at child 0 and the time Text at child 1. The time comes from
 * E3SpeedZoneGameController.ElapsedTime, which holds the run's duration once EndSpeedZone has run;
 * EndSpeedZone is also where this leaderboard is activated.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class E3SpeedZoneLeaderboardController : MonoBehaviour {
	[SerializeField]
	private DoomStyleWipe EndScreenWipe;
	[SerializeField]
	private Transform ShotgunEntries;
	[SerializeField]
	private Transform MachinegunEntries;
	[SerializeField]
	private Transform RailgunEntries;
	
	private void OnEnable() {
		if (this.EndScreenWipe != null) {
			// Passes -1 to the wipe.
			this.EndScreenWipe.DoIt(-1);
		}
		
		string SpeedZoneName = E3SpeedZoneSplashController.SpeedZoneName;
		float time = E3SpeedZoneGameController.ElapsedTime;
		
		// These keep -1 and null if the weapon matches none of the three cases, and then no time
		// is added.
		int indexHighlight = -1;
		Transform board = null;
		StrafeMan_Controller.primaryGun playerGun = StrafeMan_Controller.playerComponent.PrimaryWeapon;
		switch (playerGun) {
			case StrafeMan_Controller.primaryGun.Machinegun:
				// The Add calls return the new entry's row index, or -1 if the time did not make
				// the top five.
				indexHighlight = LocalLeaderboardData.AddMachinegunTime(SpeedZoneName, time);
				board = MachinegunEntries;
				break;
			case StrafeMan_Controller.primaryGun.Shotgun:
				indexHighlight = LocalLeaderboardData.AddShotgunTime(SpeedZoneName, time);
				board = ShotgunEntries;
				break;
			case StrafeMan_Controller.primaryGun.Railgun:
				indexHighlight = LocalLeaderboardData.AddRailgunTime(SpeedZoneName, time);
				board = RailgunEntries;
				break;
		}
		
		
		List<LeaderboardNameTimePair> LocalMGBoard = LocalLeaderboardData.LocalMachinegunBoard;
		Transform MGChild = MachinegunEntries;
		
		for (int i = 0; i < LocalMGBoard.Count; ++i) {
			LeaderboardNameTimePair p = LocalMGBoard[i];
			
			// Boards hold at most five entries, so each board Transform needs at least as many row
			// children as its list has entries; otherwise GetChild throws.
			Transform child = MGChild.GetChild(i);
			
			child.GetChild(0).GetComponent<Text>().text = p.Name;
			
			float timeVal = p.Time;
			// Rounds to whole seconds before splitting into minutes and seconds. For example, 59.6
			// becomes 60 and shows "1:00".
			int roundedElapsedTime = Mathf.RoundToInt(timeVal);
			int min = roundedElapsedTime / 60;
			int secs = roundedElapsedTime % 60;
			
			child.GetChild(1).GetComponent<Text>().text = min + ":" + secs.ToString("D2");
		}
		
		List<LeaderboardNameTimePair> LocalShotBoard = LocalLeaderboardData.LocalShotgunBoard;
		Transform ShotChild = ShotgunEntries;
		
		for (int i = 0; i < LocalShotBoard.Count; ++i) {
			LeaderboardNameTimePair p = LocalShotBoard[i];
			
			Transform child = ShotChild.GetChild(i);
			
			child.GetChild(0).GetComponent<Text>().text = p.Name;
			
			float timeVal = p.Time;
			int roundedElapsedTime = Mathf.RoundToInt(timeVal);
			int min = roundedElapsedTime / 60;
			int secs = roundedElapsedTime % 60;
			
			child.GetChild(1).GetComponent<Text>().text = min + ":" + secs.ToString("D2");
		}
		
		List<LeaderboardNameTimePair> LocalRailBoard = LocalLeaderboardData.LocalRailgunBoard;
		Transform RailChild = RailgunEntries;
		
		for (int i = 0; i < LocalRailBoard.Count; ++i) {
			LeaderboardNameTimePair p = LocalRailBoard[i];
			
			Transform child = RailChild.GetChild(i);
			
			child.GetChild(0).GetComponent<Text>().text = p.Name;
			
			float timeVal = p.Time;
			int roundedElapsedTime = Mathf.RoundToInt(timeVal);
			int min = roundedElapsedTime / 60;
			int secs = roundedElapsedTime % 60;
			
			child.GetChild(1).GetComponent<Text>().text = min + ":" + secs.ToString("D2");
		}
		
		// Saves after adding, so the new time is written to disk.
		LocalLeaderboardData.SaveData();
	}
}
