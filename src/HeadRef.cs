/*
 * Shows exactly one of several head models, chosen by index.
 */
using System;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine;
using Pathfinding;
using App42.Storage.Attachments;
using ProBuilder2.Common;
using com.gallardo.billing;
using DG.Tweening;
using App42.Social;
using OnScreenDebug;
using Strafe_CSThrowing;
using Rewired;
using PathologicalGames;
using bolt;


public class HeadRef : MonoBehaviour
{
	public GameObject[] Heads;
	
	public void SetHead(int Index)
	{
		// Enables Heads[Index] and disables every other entry; an index outside the array, such as
		// -1, hides all of them.
		for(var i = 0; i < Heads.Length; i++)
		{
			if(i == Index)
			{
				Heads[i].SetActive(true);
			}
			else
			{
				Heads[i].SetActive(false);
			}
		}
	}
}
