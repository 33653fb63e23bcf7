/*
 * Damages only characters standing on top of the trigger: each tick, after the shared cooldown, it
 * keeps characters whose CharacterController is grounded, whose downward ray hits something in the
 * parent's hierarchy, and whose feet lie above the box's bottom face.
 */
using UnityEngine;

/// <summary>
/// 
/// 1. Use in place of PainTouch so that damage is only dealt to grounded characters standing on this object's parent.
/// 
/// </summary>
public class GroundedDamage : PainTouch
{
    protected override void FixedUpdate()
    {
        if (Time.fixedTime > nextDamageTick && GOs.Count > 0)
        {
            // Drops entries whose objects were destroyed while inside the trigger.
            GOs.RemoveWhere(t => t == null);

            // A handler reached through several colliders still takes damage once per tick.
            beenDealt.Clear();

            foreach (Transform t in GOs)
            {
                HealthHandler h = HealthHandler.getHandler(t.gameObject);
                if (beenDealt.Contains(h))
                    continue;

                if (h != null)
                {
                    CharacterController cc = h.GetComponent<CharacterController>();

                    if (cc == null)
                        continue;

                    if (!cc.isGrounded)
                        continue;

                    // The ray starts at the controller's centre in world space and reaches one
                    // full controller height down.
                    Ray ray = new Ray(cc.center + cc.transform.position, Vector3.down);
                    RaycastHit hit;

                    if (!Physics.Raycast(ray, out hit, cc.height))
                        continue;

                    if (!hit.collider.transform.IsChildOf(transform.parent))
                        continue;

                    Bounds b = cc.bounds;
                    Vector3 center = GetComponent<BoxCollider>().center;
                    Vector3 extents = GetComponent<BoxCollider>().size / 2;
                    // World position of the centre of the box collider's bottom face.
                    Vector3 bot = transform.TransformPoint(center - new Vector3(0, extents.y, 0));

                    Plane p = new Plane(transform.up, bot);

                    // GetSide is true when the foot point lies on the side transform.up points to,
                    // that is above that bottom face.
                    if (p.GetSide(b.center - new Vector3(0, b.extents.y, 0)))
                    {
                        h.sendDamage(this.gameObject, h, DamageName, damage, false);
                        beenDealt.Add(h);
                    }
                }
            }

            // The cooldown restarts even when no one was damaged this tick.
            nextDamageTick = Time.fixedTime + damageCooldown;
        }
    }
}
