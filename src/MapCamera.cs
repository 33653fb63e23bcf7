/*
 * Orbits a camera around its parent for the map view and feeds the player position to the map
 * outline shaders. In map view the mouse zooms and rotates the orbit; otherwise distance, yaw and
 * pitch ease back to their defaults. Every 0.3 s, the outline of the player's current room is
 * switched on.
 */
using System.Collections.Generic;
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
using DG.Tweening.Core;
using UI;

public class MapCamera : MonoBehaviour
{
    public float DefaultDistance = 40;
    public float DistanceScrollSensitivity = 1;

    private Transform target;
    private List<SECTR_Sector> sectors = new List<SECTR_Sector>();
    private Vector3 defaultForwardVector;
    private float distance;
    private float mapRotation;
    private float mapPitch;
    private float distanceSmoothDampVel;
    private float mapRotationSmoothDampVel;
    private float mapPitchSmoothDampVel;
    private Quaternion defaultRotation = Quaternion.Euler(45, 45, 0);
    public HudCamera hudCamera;

    protected float RoomCheckTimer = 0.3f;
    protected float _roomTimer;

    void Start()
    {
        // The parent is both the orbit centre and the position sent to the shaders.
        target = this.transform.parent;

        defaultForwardVector = defaultRotation * Vector3.forward;
    }

    void LateUpdate()
    {
		if (LevelNode1.MapOutlineMaterial != null)
            LevelNode1.MapOutlineMaterial.SetVector("_PlayerPosition", target.position);

        if (LevelNode1.MapOutlineMaterial_MonsterCloset != null)
            LevelNode1.MapOutlineMaterial_MonsterCloset.SetVector("_PlayerPosition", target.position);

		if(hudCamera != null && hudCamera.InMapView)
		{
	        // Each unit of scroll moves the distance by DistanceScrollSensitivity, kept between 10
	        // and 100.
	        distance = Mathf.Clamp(distance - Input.GetAxis("Mouse ScrollWheel") * DistanceScrollSensitivity, 10, 100);

	        if(Input.GetMouseButton(0))
	        {
		        mapRotation = Mathf.MoveTowardsAngle(mapRotation, mapRotation + Input.GetAxis("Mouse X"), 180f);
		        // A left-button drag turns yaw freely and tilts pitch within ±75 degrees.
		        mapPitch = Mathf.Clamp(mapPitch + Input.GetAxis("Mouse Y"), -75, 75);
	        }
		}
		else
		{
			if(!Mathf.Approximately(distance, DefaultDistance))
			{
				// Outside map view, distance eases to DefaultDistance over about half the HUD
				// transition. Distance starts at 0, so the camera pulls out over the first frames,
				// then snaps exactly once it is approximately equal.
				distance = Mathf.SmoothDamp(distance, DefaultDistance, ref distanceSmoothDampVel, hudCamera.ViewTransitionDuration * .5f);
			}
			else
			{
				distance = DefaultDistance;
			}

	        // Yaw and pitch both ease back to 45 degrees, the same angles as defaultRotation.
	        if(!Mathf.Approximately(mapRotation, 45))
				{
					mapRotation = Mathf.SmoothDampAngle(mapRotation, 45, ref mapRotationSmoothDampVel, hudCamera.ViewTransitionDuration * .5f);
				}
	        else
				{
				mapRotation = 45;
				}
			
	        if(!Mathf.Approximately(mapPitch, 45))
			{
				mapPitch = Mathf.SmoothDampAngle(mapPitch, 45, ref mapPitchSmoothDampVel, hudCamera.ViewTransitionDuration * .5f);
			}
	        else
				{
				mapPitch = 45;
				}
		}

		_roomTimer += Time.deltaTime;
		// Outlines are only switched on here, never off, and are checked once per RoomCheckTimer
		// seconds.
		if(_roomTimer > RoomCheckTimer)
		{
			_roomTimer = 0f;
			
			LevelNode1 currentRoom = StrafeMan_Controller.playerComponent.CurrentRoom;
			if(currentRoom != null && currentRoom.MapUIOutline != null && !currentRoom.MapUIOutline.activeInHierarchy)
			{
				currentRoom.MapUIOutline.SetActive(true);
			}
		}

	    transform.rotation = Quaternion.Euler(mapPitch, mapRotation, 0);
	    // The camera sits distance units back along its own view direction: with yaw 45, pitch 45
	    // and distance 40, it is 40 units up and behind the target, looking at it.
	    transform.position = target.position + (transform.rotation * Vector3.forward) * -distance;
    }
}
