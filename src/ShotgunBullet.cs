/*
 * Plain shotgun pellet that moves in a straight line. On contact it counts enemy hits, places a
 * decal, deals damage and knocks back physics objects and enemies. It then turns to the reflected
 * direction at a quarter of its speed and hides its child renderers. Unless cleave lets it pass an
 * enemy or jellyfish, it is then handed to TryDestroy, and ResetBullet and ReBirth show the child
 * renderers again.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using cakeslice;



public class ShotgunBullet : ReliableBullet
{
    public bool cleave;
    public override void HasHit(Ray ray, RaycastHit hitInfo)
    {
        transform.position = hitInfo.point;
        Strafe_Utils.applyAudioAggro(transform.position, 20f, 3f, null, "Default", -1);
        if (hitInfo.collider.gameObject.layer == LayerNumber.EnemiesFlying || hitInfo.collider.gameObject.layer == LayerNumber.Enemies)
        {

            vp_Value<int> hitcounter = StrafeMan_Controller.playerComponent.myEventHandler.HitsThisLevel;
            // Every enemy contact increments the level hit counter.
            hitcounter.Set(hitcounter.Get() + 1);
            Enemy_Controller ec = Enemy_Controller.GetEnemyController(hitInfo.collider.gameObject);

            if (ec != null)
            {
                ec.shotgunHit(hitInfo);
            }
        }

        List<int> breakOnThese = new List<int>(NoDecalOnTheseLayers);
        if (!breakOnThese.Contains(hitInfo.collider.gameObject.layer))
        {
            // The decal faces along the surface normal, is offset 0.01 along that facing, and is
            // parented to the struck object.
            var bulletHole = vp_Utility.Instantiate(m_ImpactPrefab, hitInfo.point, Quaternion.LookRotation(hitInfo.normal)) as GameObject;

            bulletHole.transform.Translate(Vector3.forward * 0.01f);
            bulletHole.transform.parent = hitInfo.collider.gameObject.transform;
        }

        
        // here is the standard stuff that happens regardless of what 
        HealthHandler hh = HealthHandler.getHandler(hitInfo.collider.gameObject); // we just want the handler, not the root
        if (hh != null) // deal dmg
        {
            hh.sendDamage(gameObject, hh, DamageMethodName, Damage, false);
        }
        FracturedChunk chunkIfExists = hitInfo.collider.GetComponent<FracturedChunk>();
        if (chunkIfExists != null)
            chunkIfExists.DetachFromObject(true);
        if (hitInfo.collider.attachedRigidbody != null) // force shit forward on bulletdir
        {
            hitInfo.collider.attachedRigidbody.AddForceAtPosition(transform.forward * Force, hitInfo.point);
        }
        // Knockback goes both to any attached rigidbody and through Enemy_Controller for the
        // collider's transform.
        Enemy_Controller.AttemptAddForce(transform.forward * Force, hitInfo.point, hitInfo.collider.transform, hitInfo.collider);

        transform.rotation = Quaternion.LookRotation(Vector3.Reflect(ray.direction, hitInfo.normal));

        // Example: a speed of 80 drops to 20 after a hit.
        bulletspeed /= 4;
        shouldLerp = false;
        playImpact();
        // Show "Bullet on wall", for effect.
        foreach (Transform child in transform)
        {
            child.gameObject.GetComponent<Renderer>().enabled = false;
        }

        // With cleave, an enemy or jellyfish root returns before TryDestroy, so the pellet carries
        // on along its reflected path; any other surface ends it.
        if (cleave)
        {
            if (hitInfo.collider.gameObject.transform.root.gameObject.GetComponent<Enemy_Controller>() != null)
            {
                return;
            }

            if(hitInfo.collider.gameObject.transform.root.gameObject.GetComponent<JellyFishAi>() != null)
            {
                return;
            }
        }

        
        TryDestroy();
    }

    public override void CustomMovement()
    {
        // A straight-line step of one physics tick, with no collision check.
        float moveDistance = Time.fixedDeltaTime * bulletspeed;
        transform.position = transform.position + transform.forward * moveDistance;
    }

    public override void ResetBullet()
    {
        base.ResetBullet();

        // The child count is read once, and every child must have a Renderer.
        int numberOfChildren = transform.childCount;

        for (int childNumber = 0; childNumber < numberOfChildren; childNumber++)
        {
            Transform child = transform.GetChild(childNumber);
            child.gameObject.GetComponent<Renderer>().enabled = true;
        }
    }

    public override void ReBirth()
    {
        base.ReBirth();

        // Show "Bullet on wall", for effect.
        foreach (Transform child in transform)
        {
            Debug.Log("Rebirth");
            child.gameObject.GetComponent<Renderer>().enabled = true;
        }
    }


    public override void releaseToPool()
    {
        base.releaseToPool();
        Debug.Log("Release");
    }
}
