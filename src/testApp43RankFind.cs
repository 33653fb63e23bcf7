using UnityEngine;
using System;
using SmartLocalization;

using com.shephertz.app42.paas.sdk.csharp;
using com.shephertz.app42.paas.sdk.csharp.game;


public class testApp43RankFind : App42CallBack
{
	public void OnSuccess(object response)
	{
		// Only the first score entry is read, so this expects the response to be a Game holding at
		// least one score.
		Game gameObj = (Game)response; 
        Debug.Log(gameObj.scoreList[0].GetUserName()+" Username");
        Debug.Log(gameObj.scoreList[0].GetScoreId()+" ID");
        Debug.Log(gameObj.scoreList[0].GetValue()+" Value");
		Debug.Log(gameObj.scoreList[0].GetRank()+"Rank"); //USED TO GET THE RANK OF A USER
		
	}

	/// <summary>
	/// Any failure of the rank lookup ends here and is only logged.
	/// </summary>
	public void OnException(Exception ex)
	{
        Debug.Log("fail"); //call when you failed to get the rank
	}
}
