/*
 * Sticks a thrown plasma gun to level geometry. The first time this trigger touches a solid
 * world-layer collider whose root is neither the gun nor the player, it sets the gun's lock
 * position and plays a snap sound. It then destroys this component, so it fires only once.
 */
using UnityEngine;

public class StickyPoint : MonoBehaviour
{
	PlasmaGunThrow Thrower;
	public int DirectionOffset = -1;



	// Use this for initialization
	void Start ()
	{
		Thrower = transform.parent.parent.parent.GetComponent<PlasmaGunThrow>();
	}
	
	void OnTriggerStay(Collider col)
	{
		if (col.gameObject.layer == LayerNumber.World)
		{
			if (col.transform.root != Thrower.transform)
			{
				if (col.transform.root != StrafeMan_Controller.playerGameObject.transform)
				{
					if (col.isTrigger == false)
					{
						// The lock is 0.15 units along this point's forward axis, scaled by
						// DirectionOffset; the default of -1 puts it 0.15 behind.
						Thrower.LockPosition = Thrower.transform.position + (transform.forward * 0.15f * DirectionOffset);
						Strafe_Utils.PlayAudioAt("SciFiShotty_GroundSnap", transform.position, 1f, 1f, 0f, StrafeMan_Controller.playerComponent.sounds.EnvironmentReactions, true);
						Destroy(this);
					}
				}
			}
		}
	}
}
