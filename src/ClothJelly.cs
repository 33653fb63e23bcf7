/*
 * Records the object's world position and rotation once at start and resets an assumed direction
 * to zero, keeping all three in fields.
 */
using UnityEngine;

public class ClothJelly : MonoBehaviour
{
    Vector3 assumedDirection;
    Quaternion fromDir;
    Vector3 fromSpot;
    Quaternion toDir;
    float t;

    public float forceScale = 1;

    int assumeTimer = 2;

    void Start()
    {
        fromSpot = transform.position;
        fromDir = transform.rotation;

        assumedDirection = Vector3.zero;
    }

    void Update()
    {

    }
}
