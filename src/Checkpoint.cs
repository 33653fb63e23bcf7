/*
 * Trigger volume that reacts to an object whose root has a StrafeMan_Controller. On entry it plays
 * the checkpoint sound without spatial blending, stores CheckpointPosition in
 * ReturnToCheckpoint.Checkpoint and increments the jump map's CurrentCheckpoint. It can also
 * remove up to two items and switch to weapon 0.
 */
using UnityEngine;

public class Checkpoint : MonoBehaviour
{
	public Transform CheckpointPosition;
	public string ItemToTakeAway = string.Empty;
	public string OtherItemToTakeAway = string.Empty;
	[HideInInspector]
	public bool Used = false;
	/// <summary>
	/// This is private and always true, so the first qualifying entry sets Used and every later
	/// entry is ignored.
	/// </summary>
	private bool UsableOnlyOnce = true;

	void OnTriggerEnter(Collider other)
	{
		if (other.transform.root.GetComponent<StrafeMan_Controller>() == null || Used) return;
		AudioSource src = Strafe_Utils.PlayAudioAt(JumpMapController.TheController.CheckpointSFX, transform.position, 0.8f, 1f, 0f, JumpMapController.TheController.SFXMixer);
		src.spatialBlend = 0f;
		ReturnToCheckpoint.Checkpoint = CheckpointPosition;
		JumpMapController.TheController.CurrentCheckpoint++;

		if (ItemToTakeAway != string.Empty)
		{
			StrafeMan_Controller.playerComponent.myEventHandler.RemoveItem.Try(ItemToTakeAway, 1);
			StrafeMan_Controller.playerComponent.myEventHandler.SetWeapon.TryStart(0);
			// OtherItemToTakeAway is checked only when ItemToTakeAway is set.
			if (OtherItemToTakeAway != string.Empty)
			{
				StrafeMan_Controller.playerComponent.myEventHandler.RemoveItem.Try(OtherItemToTakeAway, 1);
			}
		}
		if (UsableOnlyOnce)
		{
			Used = true;
		}
	}
}
