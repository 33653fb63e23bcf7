/*
 * Deals damage to objects with a HealthHandler inside the trigger, once every damageCooldown
 * seconds on the fixed timestep. If RequiresVisibility is set, it only does so while
 * VisibilityRenderer is enabled. Trigger enter and exit keep GOs up to date. On each tick, each
 * distinct HealthHandler is damaged at most once, even when several tracked colliders lead to the
 * same handler.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class PainTouch : MonoBehaviour {

	public string DamageName = "Default";
	public int damage = 1;
	public float damageCooldown = 1f;

	protected float nextDamageTick;

	public HashSet<Transform> GOs;
    protected HashSet<HealthHandler> beenDealt;

    public bool RequiresVisibility;
    public Renderer VisibilityRenderer;

	void Start () {
		nextDamageTick = Time.fixedTime;
		GOs = new HashSet<Transform>();
        beenDealt = new HashSet<HealthHandler>();
	}

	protected virtual void FixedUpdate(){
        // If RequiresVisibility is set but there is no renderer, damage still goes ahead.
        if (RequiresVisibility)
        {
            if (VisibilityRenderer != null)
            {
                // Returning here skips the tick without moving the timer forward, so damage can
                // land as soon as the renderer is enabled again.
                if (!VisibilityRenderer.enabled)
                    return;
            }
        }

        if (Time.fixedTime > nextDamageTick){
            if (GOs.Count > 0){
                if (GOs == null)
                    GOs = new HashSet<Transform>();
                // Removes entries whose objects were destroyed while inside the trigger.
                GOs.RemoveWhere(t => t == null);
                beenDealt.Clear();
                foreach(Transform t in GOs){
                    if (null == t)
                        continue;
                    if (null == t.gameObject)
                        continue;
                    HealthHandler h = HealthHandler.getHandler(t.gameObject);
                    if(null != h){
                        if (beenDealt.Contains(h))
                            continue;

						h.sendDamage(gameObject,h,DamageName,(float)(damage),false);
                        beenDealt.Add(h);
					}
                }
            }
			// The timer is reset even when the set is empty, so a new arrival can wait up to
			// damageCooldown for its first hit.
			nextDamageTick = Time.fixedTime + damageCooldown;
		}
	}

	protected virtual void OnTriggerEnter(Collider other){
		if (!GOs.Contains(other.transform)){
			// Only colliders that lead to a HealthHandler are tracked.
			if (HealthHandler.getHandler(other.gameObject) != null){
				GOs.Add(other.transform);
			}
		}
	}

	protected virtual void OnTriggerExit(Collider other){
		if (GOs.Contains(other.transform)){
			GOs.Remove(other.transform);
		}
	}
}
