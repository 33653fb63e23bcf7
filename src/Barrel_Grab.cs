using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Carried barrel built on vp_Grab: it sways with player speed, footsteps and mouse movement, and
/// is armed to explode on its next collision when thrown with the Shoot button.
/// </summary>
public class Barrel_Grab : vp_Grab
{
	/// <summary>
	/// Layer the barrel had before grabbing, restored by resetLayer after it is dropped or thrown.
	/// </summary>
	private int myLayer = -1; 

	protected override void UpdatePosition()
	{

		// Player velocity pushes the barrel back against the direction of travel; the force is
		// subtracted from the target position.
		m_CurrentSwayForce += (m_Player.Velocity.Get() * 0.005f);
		m_CurrentSwayForce.y += m_CurrentFootstepForce; // always add sway even if idle
		// Vertical mouse movement sways the barrel less (0.015 instead of 0.05) once the player's
		// pitch passes the camera's lower pitch limit.
		m_CurrentSwayForce += m_Camera.Transform.TransformDirection(new Vector3(m_CurrentMouseMove.x * 0.05f,
		                                                                        m_Player.Rotation.Get().x > m_Camera.RotationPitchLimit.y ? (m_CurrentMouseMove.y * 0.015f) : (m_CurrentMouseMove.y * 0.05f),
		                                                                        0));

	 
			// While fetching, progress itself is the lerp factor so the barrel travels from where
			// it was picked up; after that it follows with Stiffness * 60 * deltaTime.
			m_Transform.position = Vector3.Lerp(m_Transform.position,
				                                    m_Camera.Transform.position - m_CurrentSwayForce
				                                    + m_Camera.Transform.right * CarryingOffset.x
				                                    + (m_Camera.Transform.up * m_Transform.localScale.y) * (CarryingOffset.y + (m_CurrentShake.y * 0.5f))
				                                    + m_Camera.Transform.forward * CarryingOffset.z,
				                                    m_FetchProgress < 1 ? m_FetchProgress : Time.deltaTime * (Stiffness * 60));

		// This is the quaternion's raw z component, not an angle, yet it is passed to Euler below
		// as degrees.
		float m_Z = m_Transform.localRotation.z;

		
		// The barrel is eased toward a fixed tilted hold pose relative to the camera.
		m_Transform.localRotation = Quaternion.Lerp(m_Transform.localRotation,
			                                            Quaternion.Euler(new Vector3(325, 100, m_Z)),
			                                            m_FetchProgress < 1 ? m_FetchProgress : Time.deltaTime * (Stiffness * 60));
		
		

	}

	protected override void UpdateRotation()
	{
		// Pitch limit is eased toward CameraPitchDownLimit as the fetch progresses; StopGrab
		// restores the saved original.
		m_Camera.RotationPitchLimit = Vector2.Lerp(m_Camera.RotationPitchLimit,
			                                           new Vector2(m_Camera.RotationPitchLimit.x, CameraPitchDownLimit),
			                                           m_FetchProgress);
		// No angle sway is applied while the fetch timer set in Fetch is still running.
		if (m_DisableAngleSwayTimer.Active)
			return;

		m_CurrentSwayTorque += (m_Player.Velocity.Get() * 0.005f);
		m_CurrentRotationSway = m_Camera.Transform.InverseTransformDirection(m_CurrentSwayTorque * 1.5f);
		// The components are swapped and mixed so that forward/back sway becomes tilt; this order
		// matters because each line reads a value the line before just wrote.
		m_CurrentRotationSway.y = m_CurrentRotationSway.z;
		m_CurrentRotationSway.z = m_CurrentRotationSway.x;
		m_CurrentRotationSway.x = -m_CurrentRotationSway.y * 0.5f;
		m_CurrentRotationSway.y = 0;
		
		Quaternion m_Rotation = m_Transform.localRotation;

	}


	/// <summary>
	/// Moves the barrel to the hold position over a time that depends on distance, e.g. 6 units
	/// away gives 3 seconds.
	/// </summary>
	protected override IEnumerator Fetch()
	{
		
		//This Prop is busy!
		m_IsFetching = true;
		
		// reset sway
		m_CurrentSwayForce = Vector3.zero;
		m_CurrentSwayTorque = Vector3.zero;
		m_CurrentFootstepForce = 0.0f;
		
		m_FetchProgress = 0.0f;
		
		//Figure out how long this will take.
		duration = (Vector3.Distance(m_Camera.Transform.position, m_Transform.position) * 0.5f);

		// The empty timer only marks the fetch time plus one second, during which angle sway is
		// held off.
		vp_Timer.In(this.duration + 1, delegate() { ; }, m_DisableAngleSwayTimer);
		
		// Ensure fetching is complete, if not then continue fetching
		while (m_FetchProgress < 1.0f)
		{
			// A zero distance would make duration zero and progress infinite, which still ends the
			// loop on the first pass.
			m_FetchProgress += Time.deltaTime / this.duration;
			
			yield return new WaitForEndOfFrame();
		}
		
		//Once Fetching is done, let the rest of the code know it's chill
		m_IsFetching = false;
	}
	
	protected override void StartGrab()
	{

		//Play the start sound
		vp_Utility.PlayRandomSound(m_Audio, GrabSounds, SoundsPitch);

		if (!string.IsNullOrEmpty(OnGrabText))
			m_Player.HUDText.Send(OnGrabText);
		
		// Move the camera back when footstepping, taking over from vp_FPCameraFootstep
		m_Camera.BobStepCallback += Footstep;
		
		// Save the currently wielded weapon (if any) so we can re-equip it when the item is released.
		m_LastWeaponEquipped = m_Player.CurrentWeaponID.Get();
		// Saved so StopGrab can return the camera to its own pitch limit.
		m_OriginalPitchDownLimit = m_Camera.RotationPitchLimit.y;
		
		// In vital cases (ex: start of a 'grab up' timer), reset movement
		m_FetchProgress = 0.0f;
		
		// Remove the weapon, if it really got disabled then start fetching.
		if (m_LastWeaponEquipped != 0)
			m_Player.SetWeapon.TryStart(0);
		else if (!m_IsFetching)
			StartCoroutine("Fetch");

		//Reset Rigidbody Physics stuff...seems to help with bouncing items after picking them up and them moving really weird
		if (m_Transform.GetComponent<Rigidbody>() != null){
		
			// High drag keeps the rigidbody from bouncing while it is parented to the camera.
			m_Transform.GetComponent<Rigidbody>().useGravity = false;
			m_Transform.GetComponent<Rigidbody>().drag = Stiffness * 60;
			m_Transform.GetComponent<Rigidbody>().angularDrag = Stiffness * 60;
		}

		if (IsInvoking("resetLayer"))
			CancelInvoke("resetLayer");
		else
			myLayer = this.gameObject.layer; 
		// Layer 29 is also the layer given to crate rewards when they spawn.
		this.gameObject.layer = LayerNumber.Static; 

		
		// Lock the transform's parent to the camera
		m_Transform.parent = m_Camera.Transform;
		
		//Store the rotation
		m_CurrentHoldAngle = m_Transform.localEulerAngles;
		
		//Let anything outside of this script know we've been setup as a grabbed prop, like BoltInteractable.cs
		m_IsGrabbed = true;
	}

	protected override void StopGrab()
	{
		// Cleared first so that code outside this script stops treating the prop as held before
		// the teardown below.
		m_IsGrabbed = false;
		
		// In vital cases (ex: end of a 'grab up' timer), reset movement
		m_FetchProgress = 1.0f;
		
		// return the camera back to normal when not in use
		m_Camera.BobStepCallback -= Footstep;
		
		// precaution in case player interrupts 'grab up' coroutine mid way
		m_Player.SetWeapon.TryStart(m_LastWeaponEquipped);
		
		//Reset rigidbody physics parameters
		if (m_Transform.GetComponent<Rigidbody>() != null){

		
			m_Transform.GetComponent<Rigidbody>().useGravity = m_DefaultGravity;
			m_Transform.GetComponent<Rigidbody>().drag = m_DefaultDrag;		
			m_Transform.GetComponent<Rigidbody>().angularDrag = m_DefaultAngularDrag;
		}
		
		// Delayed by half a second; it is skipped if the player has died.
		if (!m_Player.Dead.Active)
			this.Invoke ("resetLayer", 0.5f); //dunno why I need to delay this, but it's the only way I can seem to set the layer as we want


		//fixes a snap that happen when dropping the item
		Vector3 m_tempEulers = m_Transform.eulerAngles;
		// Unparenting changes world rotation unless the saved world angles are written back
		// straight away.
		m_Transform.parent = null;
		m_Transform.eulerAngles = m_tempEulers;
		
		// THIS IS PART 2: THROWING OBJECT ==================================
		if (m_Transform.GetComponent<Rigidbody>() != null){
			// Velocities are cleared so the throw or drop force alone decides the motion.
			m_Transform.GetComponent<Rigidbody>().velocity = Vector3.zero;
			m_Transform.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
		}

		// Thrown only if Shoot is pressed in this very frame; otherwise it is a gentle drop.
		if(Input.GetButtonDown("Shoot")){
			
			// Play the throw sound
			vp_Utility.PlayRandomSound(m_Audio, ThrowSounds, SoundsPitch);
			
			if (m_Transform.GetComponent<Rigidbody>() != null){
				m_Transform.GetComponent<Rigidbody>().AddForce(m_Controller.Velocity + m_Player.Forward.Get() * ThrowStrength, ForceMode.VelocityChange);
				// Assumes the barrel carries a Barrel component; it explodes on the next
				// collision.
				m_Transform.GetComponent<Barrel>().explodeNextCollision = true;
				if (AllowThrowRotation)
					m_Transform.GetComponent<Rigidbody>().AddTorque((m_Camera.Transform.forward * (Random.value > 0.5f ? 0.5f : -0.5f)) +
					                                                (m_Camera.Transform.right * (Random.value > 0.5f ? 0.5f : -0.5f)), ForceMode.VelocityChange);
			}
		}else{
			
			// Play the drop sound
			vp_Utility.PlayRandomSound(m_Audio, DropSounds, SoundsPitch);
			
			if (m_Transform.GetComponent<Rigidbody>() != null){
				m_Transform.GetComponent<Rigidbody>().AddForce(m_Controller.Velocity + m_Player.Forward.Get(), ForceMode.VelocityChange);
			}
			
		}
		
		//Reset the crosshair to default, in case the prop we just picked up somehow changed it.
		m_InteractManager.CrosshairTimeoutTimer = Time.time + 0.5f;
		
		// The pitch limit is restored 0.1 seconds later rather than at once.
		vp_Timer.In(0.1f, delegate()
		            {
			m_Camera.RotationPitchLimit.y = m_OriginalPitchDownLimit;
		});
	}
	public void resetLayer(){
		this.gameObject.layer = myLayer;
	}

}
