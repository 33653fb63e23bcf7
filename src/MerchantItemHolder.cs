/*
 * Displays one store item on a hanger and releases it for pickup once bought. SetItem spawns the
 * item's prefab at PhysicsHook, locks pickup, applies Icarus or Complex offsets, removes its
 * Rigidbody and parents it to the hook. Purchase plays the hanger movement and the hook's audio,
 * marks the holder bought and unlocks pickup four seconds later. Update fades that audio after the
 * movement ends.
 */
using UnityEngine;

public class MerchantItemHolder : MonoBehaviour {

	public ScriptedMovement Movement;
	public GameObject PhysicsHook;
	AudioSource Audio;
	protected ItemsPool.StoreItems _Item;
	public ItemsPool.StoreItems Item{get{return _Item;}}
	public bool BeenPurchased;
	InventoryItem MyItem;

	// Use this for initialization
	void Start () {
		// Audio is cached here, so Purchase depends on Start having run first.
		Audio = PhysicsHook.GetComponent<AudioSource>();
	}

	public void Purchase(){
		Movement.play();
		Audio.Play();
		// MyItem is assigned only in SetItem, so the delayed unlock depends on SetItem having run.
		vp_Timer.In(4,()=>{
			MyItem.canPickup = true;
		});

BeenPurchased = true;
	}

	// Update is called once per frame
	void Update () {

		if(Audio == null){return;}
		if(Audio.isPlaying && !Movement.isPlaying){
			// Fades 2 volume units per second: from 1.0 the sound stops after about half a second.
			Audio.volume -= Time.deltaTime*2;
			if(Audio.volume <= 0){
				Audio.Stop();
			}
		}
       
        if(MyItem != null && Merchant_Controller.Angry && Merchant_Controller.Scared)
        {
            MyItem.canPickup = true;
        }
	}

	public void SetItem(ItemsPool.StoreItems item){
		_Item = item;
		GameObject ff = Instantiate(item.obj, PhysicsHook.transform.position,PhysicsHook.transform.rotation) as GameObject;
		ff.isStatic = false;
		MyItem = ff.GetComponentInChildren<InventoryItem>();
		MyItem.canPickup = false;
		if(StrafeMan_Controller.CurrentZone == StrafeMan_Controller.Zone.Icarus) {
			ff.transform.Translate(item.IcarusPositionalOffset);
			// An unset scale of 0 is replaced with 1 so the object keeps its prefab size.
			if(item.IcarusScaleOffset == 0){item.IcarusScaleOffset = 1;}
			ff.transform.localScale = new Vector3(item.IcarusScaleOffset,item.IcarusScaleOffset,item.IcarusScaleOffset);
			ff.transform.Rotate(item.IcarusRotationalOffset);
		} else if(StrafeMan_Controller.CurrentZone == StrafeMan_Controller.Zone.Complex){
			ff.transform.Translate(item.ComplexPositionalOffset);
			if(item.ComplexScaleOffset == 0){item.ComplexScaleOffset = 1;}
			ff.transform.localScale = new Vector3(item.ComplexScaleOffset,item.ComplexScaleOffset,item.ComplexScaleOffset);
			ff.transform.Rotate(item.ComplexRotationalOffset);
			MyItem.DescriptionDistanceMax = 6;
			MyItem.DescriptionTriggerRadius = 5;
		}
		Rigidbody foo = ff.GetComponentInChildren<Rigidbody>();
		// Without the Rigidbody the displayed item stays on the hook instead of falling.
		Destroy(foo);
		ff.transform.parent = PhysicsHook.transform;
	}
}
