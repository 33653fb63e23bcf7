/*
 * Resolves a pistol bullet's impact. It moves the bullet to the hit point, alerts nearby enemies
 * by sound, counts enemy hits, places a decal, and deals Damage through a HealthHandler. It then
 * detaches any fractured chunk it struck, pushes rigidbodies and enemies, plays the impact effect
 * and tries to destroy itself.
 */
using UnityEngine;
using System.Collections.Generic;

public class PistolBullet : ReliableBullet
{
    
    public override void HasHit(Ray ray, RaycastHit hitInfo) 
    {
        transform.position = hitInfo.point;
        
        Strafe_Utils.applyAudioAggro(transform.position, 20, 3);
        if (hitInfo.collider.gameObject.layer == LayerNumber.EnemiesFlying || hitInfo.collider.gameObject.layer == LayerNumber.Enemies){ // enemy
            // A hit on either enemy layer raises the level's hit count even when no enemy
            // controller is found.
            StrafeMan_Controller.playerComponent.myEventHandler.HitsThisLevel.Set(StrafeMan_Controller.playerComponent.myEventHandler.HitsThisLevel.Get() + 1);
            var enemy = Enemy_Controller.GetEnemyController(hitInfo.collider.gameObject);
            if (enemy != null){
                enemy.bulletHit(hitInfo);
            }
        }
   
        shouldLerp = false;
        

        var NoHitList = new List<int>(NoDecalOnTheseLayers);
        // Layers in NoDecalOnTheseLayers get no decal; otherwise the decal is nudged 0.01 along
        // the surface normal and parented to the hit object so it moves with it.
        if (!NoHitList.Contains(hitInfo.collider.gameObject.layer)){
            var impact = (vp_Utility.Instantiate(m_ImpactPrefab,hitInfo.point,Quaternion.LookRotation(hitInfo.normal)) as GameObject);
            impact.transform.Translate(Vector3.forward * 0.01f);
            impact.transform.parent = hitInfo.collider.gameObject.transform;
        }
        var hb = HealthHandler.getHandler(hitInfo.collider.gameObject);
        if (hb != null){
            hb.sendDamage(gameObject, hb, DamageMethodName, (int)Damage);
        }
        var fc = hitInfo.collider.GetComponent<FracturedChunk>();
        if (fc != null){
            fc.DetachFromObject(true);
        }

        if (hitInfo.collider.attachedRigidbody != null) {
            hitInfo.collider.attachedRigidbody.AddForceAtPosition(transform.forward * Force, hitInfo.point);
        }

        // Both the direct rigidbody push and Enemy_Controller's force attempt use the same vector,
        // transform.forward times Force.
        Enemy_Controller.AttemptAddForce(transform.forward * Force, hitInfo.point, hitInfo.transform, hitInfo.collider);
        playImpact();
        TryDestroy();
    }
}
