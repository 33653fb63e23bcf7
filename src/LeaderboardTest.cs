/*
 * When Steam is initialized, Start registers handlers for Steam's async results, and DebugTest
 * logs the server date and asks Steam to find or create an ascending leaderboard of millisecond
 * times. OnFindLeaderboard then uploads a fixed score and, after a delay, requests the global top
 * ten, which LeaderBoardDownload logs. The CallResult fields exist only after Start creates them,
 * so Set must not run before that.
 */
using UnityEngine;

public class LeaderboardTest : MonoBehaviour {

	protected Steamworks.CallResult<Steamworks.LeaderboardFindResult_t> m_LeaderboardFindResult;
	protected Steamworks.CallResult<Steamworks.LeaderboardScoresDownloaded_t> m_LeaderboardDownloaded;
	protected Steamworks.Callback<Steamworks.GameOverlayActivated_t> m_GameOverlayActivated;
	private int outtt;

	private void OnEnable() {
	}

	void Start () 
	{
		if(SteamManager.Initialized)
		{
			Debug.Log("creating");
			
			//setup type of response callback
			m_LeaderboardFindResult = Steamworks.CallResult<Steamworks.LeaderboardFindResult_t>.Create(OnFindLeaderboard);
			m_LeaderboardDownloaded = Steamworks.CallResult<Steamworks.LeaderboardScoresDownloaded_t>.Create(LeaderBoardDownload);
			m_GameOverlayActivated = Steamworks.Callback<Steamworks.GameOverlayActivated_t>.Create(OnGameOverlayActivated);
		}

		DebugTest();
	}
	
	//our overlay being used
	private void OnGameOverlayActivated(Steamworks.GameOverlayActivated_t pCallback) {
		// A nonzero flag means the overlay opened; zero means it closed.
		if (pCallback.m_bActive != 0)
		{
			Debug.Log("Steam Overlay has been activated");
		}
		else
		{
			Debug.Log("Steam Overlay has been closed");
		}
	}

	void Update () 
	{
		
	}
	
	
	private void DebugTest() {
		
		
		System.DateTime dt = new System.DateTime();
		// Steam server time is seconds since the Unix epoch, so adding it gives the current date;
		// without Steam the log shows the epoch itself.
		dt = new System.DateTime(1970, 1, 1, 0, 0, 0, 0);
		if(SteamManager.Initialized)
			dt = dt.AddSeconds(Steamworks.SteamUtils.GetServerRealTime());
		Debug.Log(dt.Date.ToString() );
		

		// to create a leaderboard
		
		if(SteamManager.Initialized)
		{
			Steamworks.SteamAPICall_t hSteamApiCall = Steamworks.SteamUserStats.FindOrCreateLeaderboard( "Test", Steamworks.ELeaderboardSortMethod.k_ELeaderboardSortMethodAscending, Steamworks.ELeaderboardDisplayType.k_ELeaderboardDisplayTypeTimeMilliSeconds );
			// Binding the call handle makes OnFindLeaderboard run when Steam answers.
			m_LeaderboardFindResult.Set( hSteamApiCall );
		}
	}
	
	//callback on find leaderboard complete
	
	private void OnFindLeaderboard( Steamworks.LeaderboardFindResult_t pCallback, bool bIOFailure )
	{
		Debug.Log(pCallback.m_bLeaderboardFound + "   whaas " + bIOFailure);
		// Stops on an I/O failure or when no board was found or made, so the handle is never used.
		if (bIOFailure || pCallback.m_bLeaderboardFound == 0)
			return;
		
		System.DateTime dt = new System.DateTime();
		dt = new System.DateTime(1970, 1, 1, 0, 0, 0, 0);
		dt = dt.AddSeconds(Steamworks.SteamUtils.GetServerRealTime());
		
		if(SteamManager.Initialized)
		{
			// KeepBest replaces the stored score only if 419 ranks better under the ascending
			// sort, meaning lower; one detail value is sent.
			Steamworks.SteamUserStats.UploadLeaderboardScore(pCallback.m_hSteamLeaderboard, Steamworks.ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodKeepBest, 419, new int[] { 1 }, 1);
		}
		
		// The delayed lambda reuses the leaderboard handle from pCallback to request global ranks
		// 1 through 10.
		vp_Timer.In(5, delegate() { 
		                               Steamworks.SteamAPICall_t downl = Steamworks.SteamUserStats.DownloadLeaderboardEntries( pCallback.m_hSteamLeaderboard, Steamworks.ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobal, 1, 10 );
		                               m_LeaderboardDownloaded.Set(downl);}
		               );
		
		
		
		
	}

	void LeaderBoardDownload( Steamworks.LeaderboardScoresDownloaded_t download, bool bIOFailure ) {
		
		// The count can be below ten; with zero entries nothing is logged.
		for(int i = 0;  i < download.m_cEntryCount ; i++)
		{
			Steamworks.LeaderboardEntry_t lle;
			// Passing null details with size 0 reads only entry i's core data.
			Steamworks.SteamUserStats.GetDownloadedLeaderboardEntry(download.m_hSteamLeaderboardEntries, i, out lle, null, 0);
				
			// i is zero-based, so i + 1 gives the one-based place.
			Debug.Log(lle.m_nScore + "  score in place " + (i + 1));
		}	
	}
}
