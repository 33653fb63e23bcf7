using UnityEngine;

public class HMGBullet : ShotgunSecondaryBullet {
	protected float endRange;
	// Use this for initialization
	protected override void Start () {
		base.Start ();
		//start at a little forward offset, to avoid hitting the player
		transform.position +=transform.forward*.3f;
		// Lifetime is compared against Range minus rangeImpactReduction.
		endRange = Range-rangeImpactReduction;
	}
	
	public override void Update () {
		if(Range<0f){
			lifetime-=Time.deltaTime;
		}
		// Lifetime only counts down once Range is negative.
		if(lifetime<endRange){
			vp_Utility.Destroy(this.gameObject);
		}
	}
}
