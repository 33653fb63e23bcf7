/*
 * Logs the Steam persona name and app ID at start, only when SteamManager reports Steam is
 * initialized.
 */
using UnityEngine;

using Steamworks;

public class SteamScript : MonoBehaviour
{
	void Start ()
	{
		if(SteamManager.Initialized)
		{
			string name = SteamFriends.GetPersonaName();
			Debug.Log(name);
			Debug.Log("id " + SteamUtils.GetAppID());
		}
	}
}
