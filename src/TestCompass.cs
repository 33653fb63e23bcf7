/*
 * Parents itself to the player camera at offset Pos and turns each frame to point from the player
 * toward Target plus targetOffset. Target is a random DoorWay1, picked at start when
 * randomizeDoorOnStart is set and again on each O press.
 */
using UnityEngine;
using System;

public class TestCompass : MonoBehaviour
{
    public DoorWay1 Target;
    public Vector3 Pos = Vector3.forward * 3;
    public bool randomizeDoorOnStart = true;
    public Vector3 targetOffset = Vector3.zero;

	void Start ()
    {
        transform.parent = StrafeMan_Controller.playerComponent.myCameraComponent.transform;
        transform.localPosition = Pos;
        if (randomizeDoorOnStart)
        {
            Target = RandomDoor();
        }
	}
	
	
	void Update ()
    {
        // Reapplies Pos every frame, so inspector edits take effect while playing.
        transform.localPosition = Pos;
        if (Input.GetKeyDown(KeyCode.O))
        {
            Target = RandomDoor();
        }
        transform.rotation = Quaternion.LookRotation((Target.transform.position + targetOffset - StrafeMan_Controller.playerComponent.transform.position).normalized);
    }

    DoorWay1 RandomDoor()
    {
        DoorWay1[] dws = FindObjectsOfType<DoorWay1>();
        // Uses UnityEngine.Random.value as the seed, so each pick differs from run to run.
        return SeededRandom.GetSeededRandom(dws, UnityEngine.Random.value);
    }
}
