using UnityEngine;

public class ThingTester : MonoBehaviour
{
    public GameObject ThingToTest;
    // Update is called once per frame
    void Update()
    {
        // Left Shift spawns ThingToTest at this object's position.
        if (Input.GetKeyDown(KeyCode.LeftShift))
        {
            Instantiate(ThingToTest, transform.position, Quaternion.identity);
        }
	}
}
