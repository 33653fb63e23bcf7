/*
 * Water volume trigger that tracks the colliders inside it and, each physics step, applies its
 * MotorDampInside damping to the player while the player's collider is among them. Entering
 * records the volume as the player's inWater, with a splash and reset on entry from dry ground.
 * Leaving restores damping to 0.45, at once when grounded or 0.6 seconds later when airborne.
 */
using System.Collections.Generic;
using UnityEngine;

public class CaveWater : MonoBehaviour {
    protected Transform playerTransform;
    protected StrafeMan_Controller playerComponent;


    protected HashSet<Collider> insideColliders;

    protected List<Collider> toRemove;

    public bool flow = false;
    public float FlowForce;
    public Vector3 localDir;

    [HideInInspector]
    public float MotorDampInside = 1;

    protected int nulls = 0;

    void OnEnable() {
        this.gameObject.layer = LayerNumber.LockedDoors;
    }

    void Start() {
        playerComponent = StrafeMan_Controller.playerComponent;
        playerTransform = playerComponent.transform;
        localDir = localDir.normalized;
        // Converted to world space once here, so rotating the object afterwards doesn't change the
        // stored direction.
        localDir = this.transform.TransformDirection(localDir);


        insideColliders = new HashSet<Collider>();
        toRemove = new List<Collider>();
        this.gameObject.layer = LayerNumber.LockedDoors;


    }

    protected void FixedUpdate() {
        foreach (var col in insideColliders) {
            // Destroyed colliders compare equal to null; they are counted and purged from the set
            // only when more than 10 are seen in one step.
            if (col == null) {
                nulls++;
                continue;
            }
            if (col.transform == playerTransform) {
                playerComponent.MotorDamping = MotorDampInside;

            }
        }

        if (nulls > 10) {
            insideColliders.RemoveWhere(s => s == null);
        }
        nulls = 0;
        for (int i = 0; i < toRemove.Count; i++) {
            insideColliders.Remove(toRemove[i]);
        }
        if (toRemove.Count > 0) {
            toRemove.Clear();
        }
    }

    public void OnDrawGizmosSelected() {
        if (flow) {
            var center = transform.GetComponent<Renderer>().bounds.center;
            Gizmos.color = Color.red;
            Gizmos.DrawSphere(center + Vector3.up, 0.25f);
            Gizmos.color = Color.green;
            Gizmos.DrawRay(new Ray(center + Vector3.up, this.transform.TransformDirection(localDir.normalized)));
        }
    }

    public void OnTriggerEnter(Collider other) {
        insideColliders.Add(other);

        if (other.transform == playerTransform) {
            playerComponent.waitingForWaterReset = true;
            // Moving straight from one volume into another removes the player from the previous
            // volume's set, so only the newest volume keeps applying its damping.
            if (playerComponent.inWater != null) //there was already a helper in playerComponent's inWater
            {
                playerComponent.inWater.insideColliders.Remove(other);
            }
            else//we were the only trigger in playerComponent's inWater, so we can reset their last ground hit
            {

                playerComponent.setLastGroundHitY(playerTransform.position.y);
                if (!playerComponent.Grounded) {
                    Strafe_Utils.PlayAudioAt(playerComponent.sounds.waterLand, playerComponent.transform.position + Vector3.down, 1f, 1f, 0, playerComponent.sounds.group, true, .95f, 1.05f);
                }
                playerComponent.ResetStrafeJump();
            }
            playerComponent.inWater = this;

        }
    }

    public void OnTriggerExit(Collider other) {
        insideColliders.Remove(other);

        if (other.transform == playerTransform) {
            // Cleared only if this volume still owns it, since a volume entered later may already
            // have taken over.
            if (playerComponent.inWater == this) {
                playerComponent.inWater = null;
            }
            if (!playerComponent.Grounded) {
                // Airborne exits delay the reset; when volumes overlap, the newer volume's
                // FixedUpdate reapplies its own damping every step anyway.
                vp_Timer.In(0.6f, resetPlayer);
                Strafe_Utils.PlayAudioAt(playerComponent.sounds.waterOut, playerComponent.transform.position + Vector3.down, 1f, 1f, 0, playerComponent.sounds.group, true, .95f, 1.05f);
            }
            else {
                resetPlayer();
            }


        }
    }
    private void resetPlayer() {
        playerComponent.MotorDamping = 0.45f;
    }
}
