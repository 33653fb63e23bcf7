/*
 * Armor piece that breaks when its own HealthHandler dies, and that can take damage on behalf of a
 * proxy HealthHandler. Start subscribes Break to myHealth's death callbacks and declares interest
 * in myHealthProxy. Break waits 0.15 s, revokes that interest, spawns the broken prefab and
 * destroys this object. handleDamage forwards each hit to myHealth and then zeroes the damage
 * passed by reference, unless it is exactly 100000.
 */
using System;
using UnityEngine;

public class ArmorBreak : MonoBehaviour, IHandlesHealth
{
    public HealthHandler myHealth;
    public HealthHandler myHealthProxy;
    protected bool broken;

    public GameObject SpawnOnBreak;
    public float addedPopOffUpForce;

    protected virtual void Start()
    {
        if (this.myHealth != null)
        {
            this.myHealth.DiedCallbacks += this.Break;
        }
        if(myHealthProxy!=null)
        {
            myHealthProxy.declareInterest(this, 0);
        }
    }

    protected virtual void Break()
    {
        broken = true;
        // Removal is deferred by 0.15 s, and any exception inside the callback is logged instead
        // of escaping the timer.
        vp_Timer.In(0.15f, delegate()
        {
            try
            {
                // Interest is only revoked when a proxy is set.
                if(myHealthProxy!=null)
                {
                    myHealthProxy.revokeInterest(this);
                }
                SpawnBroken();
                UnityEngine.Object.Destroy(gameObject);
            }
            catch(Exception e)
            {
                Debug.LogError(e);
            }
        }, null);
    }

    protected virtual void SpawnBroken()
    {
        if(SpawnOnBreak!=null)
        {
            GameObject SpawnObje = GameObject.Instantiate(SpawnOnBreak,gameObject.transform.position,gameObject.transform.rotation) as GameObject;
            Rigidbody rb = SpawnObje.GetComponent<Rigidbody>();
            if(rb!=null)
            {
                // The broken piece is sent straight up at addedPopOffUpForce units per second,
                // spinning about a random unit axis.
                rb.velocity = Vector3.up * this.addedPopOffUpForce;
                rb.angularVelocity = UnityEngine.Random.onUnitSphere;
            }
        }
    }
    
    public virtual void handleDamage(ref HealthHandler.DamageInfo damageInfo)
    {
        myHealth.sendDamage(damageInfo.Sender, damageInfo.Reciever, damageInfo.Source, damageInfo.Damage, false);

        // Damage of exactly 100000 keeps its value after forwarding, and any other amount is set
        // to 0 once myHealth has received it.
        if(damageInfo.Damage != 100000)
        {
            damageInfo.Damage = 0;

        }
    }
}
