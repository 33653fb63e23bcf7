/*
 * Turns this object every frame to face the player whenever the player is within 25 units.
 */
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

public class HeadTrack : MonoBehaviour
{
	void LateUpdate()
	{
		if(Vector3.Distance(StrafeMan_Controller.playerGameObject.transform.position, transform.position) < 25f)
		{
			Vector3 playerVector = StrafeMan_Controller.playerGameObject.transform.position;
			// The target uses this object's own height, so it turns only about the vertical axis.
			// From the origin, a player at (10, 5, 0) gives a rotation facing +x with no tilt.
			transform.rotation = Quaternion.LookRotation(new Vector3(playerVector.x, transform.position.y, playerVector.z) - transform.position, Vector3.up);
		}
	}
}
