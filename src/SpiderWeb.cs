/*
 * Slows whatever stays inside this trigger by multiplying its speeds by RemainingSpeedPercent on
 * every physics step, so the effect compounds. At 0.5, three steps leave 12.5% of the original
 * speed. It also runs in the editor, where ticking Do randomizes the yaw once.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SpiderWeb : MonoBehaviour
{
    public bool Do;
    public float RemainingSpeedPercent = 1;

    public void Update()
    {
        if (Do)
        {
            Do = false;
            transform.rotation = Quaternion.Euler(transform.rotation.eulerAngles.x, Random.value * 360, transform.rotation.eulerAngles.z);
        }
    }

    public void OnTriggerStay(Collider other)
    {
        if (other.transform.root == StrafeMan_Controller.playerGameObject.transform)
        {
            StrafeMan_Controller.playerComponent.MotorThrottle *= RemainingSpeedPercent;
            // The player's external forces are zeroed rather than scaled, unlike an enemy's.
            StrafeMan_Controller.playerComponent.ExternalForces = Vector3.zero;
            StrafeMan_Controller.playerComponent.FallSpeed *= RemainingSpeedPercent;
            // The player returns early. An enemy falls through, so its rigidbody, if any, is
            // slowed as well.
            return;
        }
        Enemy_Controller myEnemy = Enemy_Controller.GetEnemyController(other.gameObject);
        if (myEnemy != null)
        {
            myEnemy.MotorThrottle *= RemainingSpeedPercent;
            myEnemy.ExternalForces *= RemainingSpeedPercent;
            myEnemy.FallSpeed *= RemainingSpeedPercent;
        }

        Rigidbody body = other.GetComponent<Rigidbody>();
        if (body != null)
        {
            // A body under mass 2 that is moving slower than 0.5 is made kinematic, which stops
            // physics from moving it.
            if (body.mass < 2)
            {
                if (body.velocity.magnitude < 0.5)
                {
                    body.isKinematic = true;
                }
            }
            body.velocity *= RemainingSpeedPercent;
            body.angularVelocity *= RemainingSpeedPercent;
        }
    }
}
