using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 
/// 1. Add Components BoxCollider and PainTouch to a new GameObject with the intent of representing the painful environment.
/// 2. PainTouch applies damage via HealthHandler to Objects inside the Collider.
/// 3. Make sure you place this GameObject as a child to a top-level GameObject to avoid any complications
/// 
/// </summary>
public class PainTouch : MonoBehaviour
{
    public string DamageName = "Pain";
    public int damage = 25;
    public float damageCooldown = 1;
    public bool DamageGroundedPlayer = false;

    protected HashSet<Transform> GOs = new HashSet<Transform>();
    protected HashSet<HealthHandler> beenDealt = new HashSet<HealthHandler>();
    protected float nextDamageTick = 0;
    protected Collider col;

    void Start ()
    {
        col = GetComponent<BoxCollider>();
    }
	
	/// <summary>
	/// Damage comes at most once per damageCooldown seconds, and only while something is inside the
	/// trigger. For example, cooldown 1 and damage 25 gives 25 per second.
	/// </summary>
	protected virtual void FixedUpdate ()
    {
        if(Time.fixedTime > nextDamageTick && GOs.Count > 0)
        {
            // An object destroyed while inside the trigger gets no OnTriggerExit, so its null
            // transform is dropped here.
            GOs.RemoveWhere(t => t == null);

            // Several colliders of one character share a HealthHandler, and beenDealt limits it to
            // one hit per tick.
            beenDealt.Clear();

            foreach (Transform t in GOs)
            {
                HealthHandler h = HealthHandler.getHandler(t.gameObject);
                if (beenDealt.Contains(h))
                    continue;

                if (h != null)
                {
                    h.sendDamage(this.gameObject, h, DamageName, damage, false);
                    beenDealt.Add(h);
                }
            }

            nextDamageTick = Time.fixedTime + damageCooldown;
        }    
	}

    void OnTriggerEnter(Collider coll)
    {
        GOs.Add(coll.transform);
    }

    void OnTriggerExit(Collider coll)
    {
        GOs.Remove(coll.transform);
    }
}
