/*
 * On each press of the Interact button, sphere-casts from the player camera and stabs the first
 * enemy hit. A ModelToStab is attached at the nearest point on the enemy's box collider, and 1000
 * damage is sent through the HealthHandler found for that collider. A BloodSquirt then spawns at
 * the collider's center.
 */
using UnityEngine;

public class HomingMachinegunKill : MonoBehaviour
{
    [SerializeField]
    private GameObject ModelToStab;
    [SerializeField]
    private GameObject BloodSquirt;

    // Update is called once per frame
    void Update()
    {
        if (Input.GetButtonDown("Interact"))
        {
            TriggerAttack();
        }
    }

    private void TriggerAttack()
    {
        Ray ray = new Ray(StrafeMan_Controller.playerComponent.myCameraComponent.transform.position, StrafeMan_Controller.playerComponent.CameraForward);
        RaycastHit hit;
        // Radius 0.5, range 4, Enemies layer only.
        if (Physics.SphereCast(ray, 0.5f, out hit, 4f, Strafe_Utils.OnlyTheseLayers(LayerNumber.Enemies)))
        {
            BoxCollider boxCollider = hit.collider.GetComponentInChildren<BoxCollider>();
            if (boxCollider != null)
            {
                HealthHandler health = HealthHandler.getHandler(boxCollider.gameObject);
                GameObject attack = Instantiate(ModelToStab, boxCollider.ClosestPointOnBounds(hit.point), Quaternion.LookRotation(-ray.direction)) as GameObject;
                // Parenting keeps the stab model moving with the enemy.
                attack.transform.parent = boxCollider.transform;
                if (health != null)
                {
                    health.sendDamage(gameObject, health, "HomingMachinegunStab", 1000f);
                    GameObject Blood = Instantiate(BloodSquirt, boxCollider.bounds.center, Quaternion.identity) as GameObject;
                }

            }
        }
    }
}
