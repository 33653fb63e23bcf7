/*
 * Debug helper: pressing T spawns meat chunks from the player's camera along its view direction,
 * with zero angle spread and both ends of SpawnVelocityRange set to 15.
 */
using UnityEngine;

public class ThrowGib : MonoBehaviour
{
    public GameObject chunk;
    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.T))
        {
            MeatChunkSpawnParams spawn = new MeatChunkSpawnParams(StrafeMan_Controller.playerComponent.myCameraComponent.transform.position, Quaternion.LookRotation(StrafeMan_Controller.playerComponent.myCameraComponent.transform.forward), 1, false);
            spawn.AngleSpread = 0f;
            spawn.SpawnVelocityRange.x = 15;
            spawn.SpawnVelocityRange.y = 15;
            UberGoreUtil.SpawnChunks(ref spawn);
        }
	}
}
