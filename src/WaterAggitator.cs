/*
 * Every count physics steps, makes one splash of the set radius and force at a random point within
 * the DynamicWater found on the same object.
 */
using UnityEngine;
using IxdaRen.DynamicWaterSystem;

public class WaterAggitator : MonoBehaviour {

    private int curCount;

    public int count = 50;

    public float radius;

    public float force;

    private DynamicWater water;
    // Use this for initialization
    void Start () {
        water = GetComponent<DynamicWater>();
    }
    void FixedUpdate()
    {
        curCount++;
        if (curCount >= count)
        {
            curCount = 0;
            // Random.value runs from 0 to 1, so x lands within Size.x and z within Size.y, just
            // below the surface at -0.2.
            water.CreateLocalSplash(new Vector3(Random.value * water.Size.x, -0.2f, Random.value * water.Size.y), radius, force);
        }
    }
}
