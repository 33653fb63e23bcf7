/*
 * Sets up the App42 scoreboard, posts a random score up to 9000 for a randomized "Test" user on
 * the "STRAFE" board, and then requests that board's top ten. The success and exception handlers
 * have empty bodies.
 */
using UnityEngine;
using System;
using com.shephertz.app42.paas.sdk.csharp;
using com.shephertz.app42.paas.sdk.csharp.game;

public class testApp43 : MonoBehaviour
{
	public void OnSuccess(object response)
    {
    }

	public void OnException(Exception ex)
    {
    }

	void Start()
    {
        App42API.Initialize("YOUR_APP42_API_KEY", "YOUR_APP42_SECRET_KEY");
        GameService gameService = App42API.BuildGameService();
        ScoreBoardService scoreBoardService = App42API.BuildScoreBoardService();
        scoreBoardService.SaveUserScore("STRAFE", "Test"+ UnityEngine.Random.value.ToString(), UnityEngine.Random.value*9000, new testApp43callback());
        scoreBoardService.GetTopNRankings("STRAFE", 10, new testApp43game());
    }

    void Update()
    {
    }
}
