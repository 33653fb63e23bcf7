/*
 * Handles the held bloodbag consumable. Pressing Shoot while the player has a loaded bag and is
 * below full health uses one bag, starts a gradual heal and starts removing the weapon. After a
 * short delay it spawns the squeeze effect and toggles the consumable off.
 */
using UnityEngine;

public class BloodbagSqueeze : MonoBehaviour {

    public float healthToRecover = 50f;
    public float secondsItTakes = 1.5f;

    private StrafeMan_Controller player;

    private float healPerFrame;
    private float remainingHeal = 50f;
    private float vanish = 0.7f;
    /// <summary>
    /// This starts far above vanish, so the countdown in Update stays idle until a squeeze resets
    /// it to 0.
    /// </summary>
    private float vanishTimer = 1000;
    private Animator anim;
    public GameObject Squeezeplosion;
    private ConsumableAnimation consumable;
    protected int InitialBags;
    // Use this for initialization
    void Start() {
        player = StrafeMan_Controller.playerComponent;
        // With the defaults this is 50 / (1.5 * 50) ≈ 0.67 health per step.
        healPerFrame = healthToRecover / (secondsItTakes * 50f);
        InitialBags = player.myEventHandler.GetLoadedAmmo.Send("StrafeBloodbag");
    }

    void OnEnable() {
        // On the first enable, OnEnable runs before Start, so player is still null and the ammo
        // restore is skipped.
        if (player != null) {
            // clever little fix for bloodbag enabling
            if (player.myEventHandler.GetLoadedAmmo.Send("StrafeBloodbag") == 0) {
                // If the loaded count has dropped to zero, it is restored to the count recorded in
                // Start.
                StrafeMan_Controller.playerComponent.myEventHandler.SetLoadedAmmo.Try(new object[] { "StrafeBloodbag", InitialBags });
            }
        }
        if (anim == null) {
            anim = GetComponentInChildren<Animator>(true);
        }
        consumable = GetComponentInChildren<ConsumableAnimation>();
    }
    // Update is called once per frame
    void Update() {
        if (Input.GetButtonDown("Shoot") && player.myEventHandler.GetLoadedAmmo.Send("StrafeBloodbag") > 0 &&
            player.GetHealthPercentage() < 1f) {
            anim.SetTrigger("Squeeze");
            StrafeMan_Controller.playerComponent.myEventHandler.SetLoadedAmmo.Try(new object[] { "StrafeBloodbag",
                StrafeMan_Controller.playerComponent.myEventHandler.GetLoadedAmmo.Send("StrafeBloodbag") - 1 });
            remainingHeal = healthToRecover;
            StartCoroutine(consumable.RemoveWeapon(0.95f));
            player.GraduallyHealPlayer(healthToRecover, secondsItTakes, 0.73f);

            vanishTimer = 0;
            StrafeMan_Controller.consumableController.useDelay = 1.6f;
        }
        // 0.7 seconds after a squeeze, the effect spawns at the first sequence object and the
        // consumable is toggled. This fires once, because the timer then stays at or above vanish.
        if (vanishTimer < vanish) {
            vanishTimer += Time.deltaTime;
            if (vanishTimer >= vanish) {
                Instantiate(Squeezeplosion, consumable.sequenceConditions[0].obj.transform.position, Quaternion.identity);
                consumable.ForceToggle();
            }
        }
    }
}
