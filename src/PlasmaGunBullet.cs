/*
 * A reusable plasma bullet whose child objects are shown by ResetBullet and hidden after each
 * impact. HasHit spawns an impact effect, counts enemy hits, places a decal and alerts nearby
 * enemies. It also detaches fractured chunks and applies damage and force. If any collider on
 * layer 30 lies within PlasmaClimbRadius of the hit point, it adds PlasmaClimbForce to the
 * player's fall speed.
 */
using UnityEngine;
using System.Linq;

public class PlasmaGunBullet : ReliableBullet {
    public float PlasmaClimbRadius;
    public float PlasmaClimbForce;

    public GameObject ImpactAll;

    public override void ResetBullet(){
        base.ResetBullet();
        foreach (Transform t in transform){
            t.gameObject.SetActive(true);
        }
    }

    public override void HasHit(Ray ray, RaycastHit hitInfo) {
        shouldLerp = false;

        transform.position = hitInfo.point;

        if (ImpactAll != null)
        {
            var impact = (Instantiate(ImpactAll, hitInfo.point, Quaternion.LookRotation(hitInfo.normal)) as GameObject);
            // ImpactAll is pushed 0.25 along the surface normal and, unlike the decal, is not
            // parented to the hit object.
            impact.transform.position += impact.transform.forward * 0.25f;
        }
        if (hitInfo.collider.gameObject.layer == LayerNumber.EnemiesFlying || hitInfo.collider.gameObject.layer == LayerNumber.Enemies){ // enemy
            StrafeMan_Controller.playerComponent.myEventHandler.HitsThisLevel.Set(StrafeMan_Controller.playerComponent.myEventHandler.HitsThisLevel.Get() + 1);
            var enemy = Enemy_Controller.GetEnemyController(hitInfo.collider.gameObject);
            if (enemy != null){
                enemy.bulletHit(hitInfo);
            }
        }
        var NoHitList = new System.Collections.Generic.List<int>(NoDecalOnTheseLayers);
        // Skipped on NoDecalOnTheseLayers or when no impact prefab is set; the decal is parented
        // to the hit object so it moves with it.
        if (!NoHitList.Contains(hitInfo.collider.gameObject.layer) && m_ImpactPrefab != null)
        {
            var impact = (vp_Utility.Instantiate(m_ImpactPrefab, hitInfo.point, Quaternion.LookRotation(hitInfo.normal)) as GameObject);
            impact.transform.Translate(Vector3.forward * 0.01f);
            impact.transform.parent = hitInfo.collider.gameObject.transform;
        }

        Strafe_Utils.applyAudioAggro(transform.position, 20, 3);
        var fc = hitInfo.collider.GetComponent<FracturedChunk>();
        if (fc != null){
            fc.DetachFromObject(true);
        }
        var hb = HealthHandler.getHandler(hitInfo.collider.gameObject);
        if (hb != null)
        {
            hb.sendDamage(gameObject, hb, DamageMethodName, (int)Damage);
        }

        if (hitInfo.collider.attachedRigidbody != null)
        {
            hitInfo.collider.attachedRigidbody.AddForceAtPosition(transform.forward * Force, hitInfo.point);
        }
        Enemy_Controller.AttemptAddForce(transform.forward * Force, hitInfo.point, hitInfo.transform, hitInfo.collider);

        // Is anyone close?
        if (Physics.CheckSphere(hitInfo.point, PlasmaClimbRadius, Strafe_Utils.OnlyTheseLayers(30))) // just powerups
        {
            StrafeMan_Controller.playerComponent.setFallSpeed(StrafeMan_Controller.playerComponent.getFallSpeed() + PlasmaClimbForce);
        }

        playImpact();
        TryDestroy();
        // The children are switched off after TryDestroy, and ResetBullet turns them back on when
        // the bullet is reused.
        for (int i = 0; i < transform.childCount; i++){
            transform.GetChild(i).gameObject.SetActive(false);
        }
    }
}
