using System.Collections;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Melee variant that plants a model in the enemy it stabs and deals a fixed 1000 damage.
/// </summary>
public class BreakableGunStab : BreakableGunSwing
{

    [SerializeField]
    GameObject ModelToStab;
    [SerializeField]
    GameObject BloodSquirt;
    public float TimeUntilSwitchBack = 1f;


    protected override IEnumerator DealDamage()
    {
        // wait .2 seconds so they swingin' animation can play out a little
        yield return new WaitForSeconds(0.2f);

        // Short range sphere cast
        Ray R = new Ray(StrafeMan_Controller.playerComponent.myCameraComponent.transform.position, StrafeMan_Controller.playerComponent.CameraForward);
        RaycastHit hit;
        // Reaches 4 units with a 0.5 radius and only hits layer 14.
        if (Physics.SphereCast(R, 0.5f, out hit, 4, Strafe_Utils.OnlyTheseLayers(new int[] { LayerNumber.Enemies })))
        {
            // The first box collider in the hit object's children is taken as the enemy's body for
            // damage, model placement and the blood effect.
            BoxCollider estimatedRoot = hit.collider.GetComponentInChildren<BoxCollider>();
            // Try it on the enemy
            if (estimatedRoot != null)
            {
                // Caching the Damageable Health Script
                HealthHandler HH = HealthHandler.getHandler(estimatedRoot.gameObject);

                // The stabbed model is placed on the box's surface and tilted slightly upward,
                // then kept attached as the enemy moves.
                GameObject go = Instantiate(ModelToStab, estimatedRoot.ClosestPointOnBounds(hit.point), Quaternion.LookRotation(-R.direction + Vector3.up * .2f)) as GameObject;
                go.transform.SetParent(estimatedRoot.transform, true);
                // Gun replacement animation
                if (ToggleableModel != null)
                {
                    Invoke("SwitchBack", TimeUntilSwitchBack);
                    ToggleableModel.gameObject.SetActive(false);
                }
                // Damage the enemy and create a hit/impact effect
                if (HH != null)
                {
                    HH.sendDamage(gameObject, HH, "HomingMachinegunStab", 1000);

                    GameObject impact = Instantiate(BloodSquirt, estimatedRoot.bounds.center, Quaternion.identity) as GameObject;
                }
            }
        }
    }
}
