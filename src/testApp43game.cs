/*
 * App42 callback that ignores successful responses and logs any exception passed to OnException.
 */
using UnityEngine;
using System;
using SmartLocalization;

using com.shephertz.app42.paas.sdk.csharp;
using com.shephertz.app42.paas.sdk.csharp.game;


public class testApp43game : App42CallBack
	{
	public string desc;
	public void OnSuccess(object response)
	{
	}

	public void OnException(Exception ex)
	{
            Debug.Log(ex);
	}
	}
