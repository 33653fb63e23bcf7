using UnityEngine;

/// <summary>
/// Behavior tasks that want the enemy's character-controller hits; the controller forwards them (AcidWretch_Controller).
/// </summary>
public interface OnControllerColliderHitHackFix
{
	void OnControllerColliderHitHACKFIX(ControllerColliderHit hit);
}
