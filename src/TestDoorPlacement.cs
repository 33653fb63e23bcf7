/*
 * At start, places a DOORBLOCKER copy two units below every DoorWay1, turned 180 degrees about Y,
 * and logs what its KeyDoor returns when spawning a scanner for that doorway.
 */
using UnityEngine;

public class TestDoorPlacement : MonoBehaviour
{
    public GameObject DOORBLOCKER;

    private void Start()
    {
        DoorWay1[] doorways = Object.FindObjectsOfType<DoorWay1>();
        foreach (DoorWay1 doorWay in doorways)
        {
            GameObject blocker = Object.Instantiate<GameObject>(DOORBLOCKER, doorWay.transform.position + Vector3.down * 2f, doorWay.transform.rotation * Quaternion.Euler(0f, 180f, 0f));
            Debug.Log(blocker.GetComponentInChildren<KeyDoor>().SpawnScanner(doorWay), doorWay.gameObject);
        }
    }

    private void Update()
    {
    }
}
