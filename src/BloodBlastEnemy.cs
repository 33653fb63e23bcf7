/*
 * One-shot blast added to an enemy: on its second Update it gives each child rigidbody, with
 * chance ChanceOfGibbing, a random push of up to Force, sends that body Damage through its
 * HealthHandler, then removes itself.
 */
using UnityEngine;

public class BloodBlastEnemy : MonoBehaviour
{
    public float Force = 50;
    public float Damage = 50;
    public float ChanceOfGibbing = 0.5f;

    private bool firstFrame;

    private void Update()
    {
        if (firstFrame == false)
        {
            firstFrame = true;
        }
        else
        {
            var comps = GetComponentsInChildren<Rigidbody>();
            foreach (var c in comps)
            {
                if (c == null || Random.value > ChanceOfGibbing)
                {
                    continue;
                }

                c.AddForce(Random.insideUnitSphere * Force);

                if (c.gameObject != null)
                {
                    HealthHandler hand = HealthHandler.getHandler(c.gameObject);
                    if (hand != null && gameObject != null)
                        hand.sendDamage(gameObject, hand, "Blaster", Damage);
                }
            }

            Destroy(this);
        }
    }
}
