/*
 * App42 callback that logs "success" or "fail" and ignores the response and exception contents.
 */
using UnityEngine;
using System;
using SmartLocalization;

using com.shephertz.app42.paas.sdk.csharp;
using com.shephertz.app42.paas.sdk.csharp.game;


public class testApp43callback : App42CallBack
{
	public void OnSuccess(object response)
	{
        Debug.Log("success");
	}

	public void OnException(Exception ex)
	{
        Debug.Log("fail");
	}
}
