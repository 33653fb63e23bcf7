/*
 * Resolves a double-barrel pellet hit. It moves the pellet to the hit point, raises aggro noise,
 * and counts hits on enemy layers. It places a decal unless the layer is excluded, sends damage,
 * detaches fracture chunks, and pushes rigidbodies and enemies. Then it reflects the pellet at a
 * quarter speed with its child renderers hidden. Under cleave, a hit on an Enemy_Controller or
 * JellyFishAi root returns before TryDestroy.
 */
using UnityEngine;
using System.Collections.Generic;
public class DoubleBarrelBullet : ShotgunBullet {
	
	public override void HasHit(Ray ray, RaycastHit hitInfo)
	{
		transform.position = hitInfo.point;
		Strafe_Utils.applyAudioAggro(transform.position,20f,3f,null,"Default",-1);
		// Only colliders on the Enemies or EnemiesFlying layers add to the level's hit count and
		// receive shotgunHit.
		if(hitInfo.collider.gameObject.layer == LayerNumber.EnemiesFlying || hitInfo.collider.gameObject.layer == LayerNumber.Enemies){
			vp_Value<int> hits = StrafeMan_Controller.playerComponent.myEventHandler.HitsThisLevel;
			hits.Set(hits.Get()+1);
			
			Enemy_Controller targetController = Enemy_Controller.GetEnemyController(hitInfo.collider.gameObject);
			if(targetController != null){
				targetController.shotgunHit(hitInfo);
			}
		}
		// Builds a list from NoDecalOnTheseLayers so Contains can be used; the list is rebuilt on
		// every hit.
		List <int>Layers = new List<int>(NoDecalOnTheseLayers);
		if(!Layers.Contains(hitInfo.collider.gameObject.layer)){
			var impact = (GameObject)vp_Utility.Instantiate(m_ImpactPrefab, hitInfo.point,
			                                                Quaternion.LookRotation(hitInfo.normal));
			impact.transform.Translate(Vector3.forward*.01f);
			impact.transform.parent = hitInfo.collider.gameObject.transform;
		}
		HealthHandler HH;
		HH = HealthHandler.getHandler(hitInfo.collider.gameObject);
		if(HH!=null){
			// The cast to int drops the fractional part; Damage 7.9 sends 7.
			HH.sendDamage(this.gameObject,HH,DamageMethodName,(int)Damage,false);
		}
		FracturedChunk Frac = hitInfo.collider.GetComponent<FracturedChunk>();
		if(Frac!=null){Frac.DetachFromObject(true);}
		if(hitInfo.collider.attachedRigidbody!=null){
			// Lerp clamps its fraction, so currentT 0.05 or less leaves a tenth of Force and
			// currentT 1.05 or more keeps all of it. The result is written back to the Force
			// field.
			Force=Mathf.Lerp(Force,Force/10,1-(currentT-.05f));
			
			Vector3 forceDir = transform.forward+Vector3.up*.7f;
			Rigidbody rb =hitInfo.collider.attachedRigidbody;
			rb.AddForceAtPosition(forceDir.normalized*Force,hitInfo.point);
		}
		// Enemies get 30% of the current Force along the same forward-and-up direction, whether or
		// not a rigidbody was hit.
		Vector3 forceDir2 = transform.forward+Vector3.up*.7f;
		Enemy_Controller.AttemptAddForce(forceDir2.normalized*(Force*.3f),hitInfo.point,hitInfo.collider.transform,hitInfo.collider);
	
		// Reflects about the surface normal so the pellet bounces away from the hit.
		transform.rotation = Quaternion.LookRotation(Vector3.Reflect(ray.direction,hitInfo.normal)); 
		bulletspeed/=4f;
		shouldLerp = false;
		playImpact();
		foreach(Transform t in transform){
			t.gameObject.GetComponent<Renderer>().enabled=false;
		}
		// With cleave, the pellet survives hits on enemies and jellyfish and carries on along its
		// reflected path.
		if(cleave){
			if(hitInfo.collider.gameObject.transform.root.gameObject.GetComponent<Enemy_Controller>()!=null){return;}
			if(hitInfo.collider.gameObject.transform.root.gameObject.GetComponent<JellyFishAi>()!=null){return;}
		}
		
		TryDestroy();
	}
}
