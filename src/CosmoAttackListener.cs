/*
 * Registers with the HealthHandler on the same object and, on the first damage report, runs
 * Trigger, a one-shot set of level reactions. Trigger sets Speed to 1 on the door and other
 * animators and plays the scripted movements, tweens and texture animators. It enables and
 * unparents the turret behavior trees, destroys the listed colliders, activates the listed
 * objects, and locks the merchant doors or marks the merchant unhappy. Triggered stops further
 * damage from repeating this, but Trigger itself is public and does not check the flag.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;

public class CosmoAttackListener : MonoBehaviour, IHandlesHealth
{
    public Animator[] DoorsToOpen;
    public ScriptedMovement[] MovementToTrigger;
    public DG.Tweening.DOTweenAnimation[] TweensToTrigger;
    public GameObject MerchantDoor;
	public MerchantEntrance IcarusExitDoor;
    public BehaviorTree[] Turrets;
    public textureAnimator[] TextureAnimatorsToActivate;
    public GameObject[] ObjectsToToggleOn;
    public Collider[] collidersToDisable;
    public Animator[] OtherAnimatorsToTrigger;
    /// <summary>
    /// Set at the start of Trigger and never cleared.
    /// </summary>
    protected bool Triggered;

    public bool isTriggered { get { return Triggered; } }

    #region IHandlesHealth implementation

    /// <summary>
    /// The damage details are ignored, so any hit of any size starts the sequence.
    /// </summary>
    public void handleDamage(ref HealthHandler.DamageInfo damageInfo) {
        if (!Triggered) {
            Trigger();
        }
    }

    #endregion

    void Start() {
        // Requires a HealthHandler on this object, or Start fails here and damage never reaches
        // handleDamage.
        GetComponent<HealthHandler>().declareInterest(this);
    }

    public void Trigger() {
        Triggered = true;
        foreach (Animator door in DoorsToOpen) {
            door.SetFloat("Speed", 1f);
        }
        foreach (ScriptedMovement scriptedMove in MovementToTrigger) {
            scriptedMove.play();
        }
        foreach (BehaviorTree behaviorTree in Turrets) {
            // Null entries are skipped only in Turrets, OtherAnimatorsToTrigger and
            // ObjectsToToggleOn, so the other arrays must have every slot assigned.
            if (behaviorTree == null) { continue; }
            behaviorTree.enabled = true;
            behaviorTree.EnableBehavior();
            // Passing true keeps the turret's world position and rotation while detaching it from
            // its parent.
            behaviorTree.transform.SetParent(null, true);
        }
        foreach (var tween in TweensToTrigger) {
            tween.DOPlay();
        }
        foreach (var texAnim in TextureAnimatorsToActivate) {
            texAnim.Play();
        }
        foreach (var objectCol in collidersToDisable) {
            // Destroying a Collider removes only that component, and its GameObject stays in the
            // scene.
            Destroy(objectCol);
        }
        foreach (var animator in OtherAnimatorsToTrigger) {
            if (animator == null) { continue; }
            animator.SetFloat("Speed", 1f);
        }
        foreach (var objectToger in ObjectsToToggleOn) {
            if (objectToger == null) { continue; }
            objectToger.SetActive(true);
        }

        if (MerchantDoor != null) {
            // With an exit door assigned, MerchantDoor must carry a MerchantEntrance. Without one,
            // the code falls back to MerchantTriggers and only if that component is present.
            if (IcarusExitDoor != null) {
                MerchantDoor.GetComponent<MerchantEntrance>().MerchantHappy = false;
                MerchantDoor.GetComponent<MerchantEntrance>().Lock();
                IcarusExitDoor.Lock();
            } else if (MerchantDoor.GetComponent<MerchantTriggers>() != null) {
                MerchantDoor.GetComponent<MerchantTriggers>().MerchantHappy = false;
            }
        }
    }
}
