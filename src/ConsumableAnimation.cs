/*
 * Plays a consumable's use sequence. On enable it applies startingConditions and registers with
 * the player's event handler. When the chosen fire button is pressed, it can fire an animator
 * trigger and starts one timed coroutine per sequenceConditions entry, each setting its object's
 * active state after a delay. One-shot use goes through OnStart_SuccessFire and also schedules
 * RemoveWeapon; repeatable use is polled in Update and rearms once all toggles finish.
 */
using UnityEngine;
using System.Collections;

public class ConsumableAnimation : MonoBehaviour {
	[System.Serializable]
	public struct Objects{
		public GameObject obj;
		public bool toggle;
		public float delay;
	}
	public enum WhichTrigger{Primary, Secondary};
	public WhichTrigger Trigger;
	public Objects[] startingConditions;
	public Objects[] sequenceConditions;
	private bool done = false;
	private StrafeMan_Controller player;
	public bool forceAnimation = false;
	public Animator animator;
	public string animationTrigger = string.Empty;
    public float removeWeaponDelay = 1;
	public bool repeatable;
	/// <summary>
	/// Counts ToggleSequence coroutines still waiting; repeatable use rearms only when this is
	/// zero.
	/// </summary>
	private int toggling = 0;
	void OnEnable(){
		player = StrafeMan_Controller.playerComponent;
		done = false;
		for(int i = 0; i < startingConditions.Length; i++){
			startingConditions[i].obj.SetActive(startingConditions[i].toggle);
		}
		StrafeMan_Controller.playerComponent.myEventHandler.Register(this);
	}
	void OnDisable(){
		StrafeMan_Controller.playerComponent.myEventHandler.Unregister(this);
	}
	void OnStart_SuccessFire(){
		if(!done && !repeatable){
			// && binds tighter than ||, so each trigger is paired with its own button.
			if(Trigger == WhichTrigger.Primary && Input.GetButtonDown("Shoot") || Trigger == WhichTrigger.Secondary && Input.GetButtonDown("Secondary")){
				done = true;
				if(forceAnimation && animationTrigger != string.Empty){
					animator.SetTrigger(animationTrigger);
				}
				for(int i = 0; i < sequenceConditions.Length; i++){
					StartCoroutine(ToggleSequence(i));
				}
				StartCoroutine (RemoveWeapon());
			}
		}
	}
	void Update () {
		if(repeatable){
			// Rearming also clears the removingWeapon flag that the coroutines set on the
			// consumable controller.
			if(done && toggling == 0){
				done = false;
				StrafeMan_Controller.consumableController.removingWeapon = false;
			}
		}
		if(!done && repeatable){
			if(Trigger == WhichTrigger.Primary && Input.GetButtonDown("Shoot") || Trigger == WhichTrigger.Secondary && Input.GetButtonDown("Secondary")){
				done = true;
				if(forceAnimation && animationTrigger != string.Empty){
					animator.SetTrigger(animationTrigger);
				}
				for(int i = 0; i < sequenceConditions.Length; i++){
					StartCoroutine(ToggleSequence(i));
				}
			}
		}
	}
	private IEnumerator ToggleSequence(int b){
		toggling ++;
		// removingWeapon stays set while a toggle waits, and ConsumablesController ignores item
		// switching while it is true.
		StrafeMan_Controller.consumableController.removingWeapon = true;
		yield return new WaitForSeconds(sequenceConditions[b].delay);
		sequenceConditions[b].obj.SetActive(sequenceConditions[b].toggle);
		toggling --;
	}

    /// <summary>
    /// A delay of -1 means removeWeaponDelay is used. After the wait it requests prevWeapon. If the
    /// current weapon then reports no loaded ammo, one of it is removed from the inventory and the
    /// icons are refreshed.
    /// </summary>
    public IEnumerator RemoveWeapon(float delay = -1) {
		StrafeMan_Controller.consumableController.removingWeapon = true;
		if (delay == -1) {
			delay = removeWeaponDelay;
		}
		yield return new WaitForSeconds(delay);
		StrafeMan_Controller.consumableController.holdingConsumable = false;
        player.myEventHandler.SetWeapon.TryStart( StrafeMan_Controller.consumableController.prevWeapon);
        if (player.myEventHandler.GetLoadedAmmo.Send(player.myEventHandler.CurrentWeaponName.Get()) <= 0) {
            player.myEventHandler.RemoveItem.Try(player.myEventHandler.CurrentWeaponName.Get(), 1);
            StrafeMan_Controller.consumableController.icons.CheckIcons();
        }
		StrafeMan_Controller.consumableController.removingWeapon = false;
	}
	/// <summary>
	/// Applies every sequence state at once with no delays and marks the use done, so one-shot use
	/// will not fire again.
	/// </summary>
	public void ForceToggle(){
		for(int i = 0; i < sequenceConditions.Length; i++){
			sequenceConditions[i].obj.SetActive(sequenceConditions[i].toggle);
		}
		done = true;
	}
}
