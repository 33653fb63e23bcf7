/*
 * Drives both hands of the rig toward goal transforms taken from the player's current weapon
 * during the Animator's IK pass. OnAnimatorIK searches the weapon's children by name only when the
 * weapon ID changes to a non-zero value, and drops the found goals when the ID is 0. It then calls
 * getHandPosition, which copies the goals into the public fields or, if none were found, aims both
 * hands behind the rig.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class HandsIK : MonoBehaviour {

	protected Animator animator;
	
	public Transform leftHandGoal;
	public Transform rightHandGoal;

	public Vector3 posDebug;

	/// <summary>
	/// Weapon ID from the last IK pass, so the child search runs only on frames where the weapon
	/// changes.
	/// </summary>
	protected int currentWeapon;

	GameObject rHG;
	GameObject lHG;
	
	void Start () 
	{
		animator = GetComponent<Animator> ();
	}

	void OnAnimatorIK(int layerIndex) 
	{
		if(animator) 
		{
			if(StrafeMan_Controller.playerComponent.myEventHandler.CurrentWeaponID.Get() != currentWeapon && StrafeMan_Controller.playerComponent.myEventHandler.CurrentWeaponID.Get() != 0) 
			{
				if(StrafeMan_Controller.playerComponent == null) {
					return;
				}
				if(StrafeMan_Controller.playerComponent.myEventHandler == null) {
					return;
				}
				if (StrafeMan_Controller.playerComponent.myEventHandler.CurrentWeapon.Get() == null) {
					return;
				}

				Transform [] components = StrafeMan_Controller.playerComponent.myEventHandler.CurrentWeapon.Get().GetComponentsInChildren<Transform>();

				foreach(Transform child in components) 
				{
					if(child.name == "LeftHandGoal") 
					{
						rHG = child.gameObject;
					}
					if(child.name == "RightHandGoal") 
					{
						lHG = child.gameObject;
					}
				}
				
			}


            // With ID 0 both stored goals are cleared, so getHandPosition takes its no-goal
            // branch.
            if(StrafeMan_Controller.playerComponent.myEventHandler.CurrentWeaponID.Get() == 0)
            {
                rHG = null;
                lHG = null;
            }

            getHandPosition();

            currentWeapon = StrafeMan_Controller.playerComponent.myEventHandler.CurrentWeaponID.Get();

			animator.SetIKPositionWeight(AvatarIKGoal.RightHand,1);
			animator.SetIKRotationWeight(AvatarIKGoal.RightHand,1);  

			animator.SetIKPositionWeight(AvatarIKGoal.LeftHand,1);
			animator.SetIKRotationWeight(AvatarIKGoal.LeftHand,1);

			// Goal positions and rotations are applied only while the right goal is active; this
			// branch expects leftHandGoal to be set too.
			if(rightHandGoal != null && rightHandGoal.gameObject.activeInHierarchy) 
			{
				animator.SetIKPosition(AvatarIKGoal.RightHand,rightHandGoal.position);
				animator.SetIKRotation(AvatarIKGoal.RightHand,rightHandGoal.rotation);

				animator.SetIKPosition(AvatarIKGoal.LeftHand,leftHandGoal.position);
				animator.SetIKRotation(AvatarIKGoal.LeftHand,leftHandGoal.rotation);
			}
			
			else 
			{
                getHandPosition();
                animator.SetIKPositionWeight(AvatarIKGoal.RightHand,1);
                animator.SetIKRotationWeight(AvatarIKGoal.RightHand,1);  

                animator.SetIKPositionWeight(AvatarIKGoal.LeftHand,1);
                animator.SetIKRotationWeight(AvatarIKGoal.LeftHand,1);
            }
		}
	}
  
    public void getHandPosition()
    {

        // Goals are copied only when both were found; if only one was found, the previous goal
        // fields stay as they were.
        if (rHG && lHG != null)
        {
            rightHandGoal = rHG.transform;
            leftHandGoal = lHG.transform;
        }
        

        if (rHG == null && lHG == null)
        {
            // Puts each hand two units behind the rig, along its negative forward axis.
            animator.SetIKPosition(AvatarIKGoal.RightHand, transform.position + transform.forward * -2);
            animator.SetIKPosition(AvatarIKGoal.LeftHand, transform.position + transform.forward * -2);
        }

    }
}
