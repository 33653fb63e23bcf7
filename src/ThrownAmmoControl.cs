/*
 * Visual for the thrown ammo. At start it picks the mesh and material that match the player's
 * primary weapon. Copies marked fromHand register with the player's event handler while enabled,
 * and show the renderer again on enable. OnStop_SuccessFire starts a 0.5 second countdown, and
 * Update hides the renderer when it runs out.
 */
using UnityEngine;

public class ThrownAmmoControl : MonoBehaviour
{
    public bool fromHand = false;

    public Mesh[] meshes;
    public Material[] materials;
    public MeshRenderer rend;
    public MeshFilter mesh;

    StrafeMan_Controller player;
    /// <summary>
    /// -1 means no countdown is running; any higher value is the seconds left before hiding.
    /// </summary>
    float timer = -1f;

	void Start () 
    {
        player = StrafeMan_Controller.playerComponent;

        // Entries 0, 1 and 2 of meshes and materials go with Machinegun, Railgun and Shotgun. Any
        // other weapon keeps the prefab's own mesh and material.
        switch(player.PrimaryWeapon)
        {
            case StrafeMan_Controller.primaryGun.Machinegun:
                mesh.mesh = meshes[0];
                rend.material = materials[0];
                break;

            case StrafeMan_Controller.primaryGun.Railgun:
                mesh.mesh = meshes[1];
                rend.material = materials[1];
                break;

            case StrafeMan_Controller.primaryGun.Shotgun:
                mesh.mesh = meshes[2];
                rend.material = materials[2];
                break;
        }
	}

    void OnEnable()
    {
        // Re-enabling also sets timer back to -1, which cancels a hide that was still pending.
        if (fromHand)
        {
            StrafeMan_Controller.playerComponent.myEventHandler.Register(this);
            rend.enabled = true;
            timer = -1;
        }
    }

    void OnDisable()
    {
        if (fromHand)
        { 
            StrafeMan_Controller.playerComponent.myEventHandler.Unregister(this);
        }
    }
    void OnStop_SuccessFire()
    {
        timer = 0.5f;
    }
	
	// Update is called once per frame
	void Update () 
    {
        // Example: at 60 fps a 0.5 timer reaches zero after about 30 frames. The renderer then
        // hides, and timer goes back to -1 so this block stops running.
        if (timer > -1.0f)
        {
            timer -= Time.deltaTime;

            if (timer <= 0.0f)
            {
                rend.enabled = false;
                timer = -1.0f;
            }
        }
	}
}
