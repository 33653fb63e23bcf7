/*
 * Drives one HUD item icon. Its alpha drops from 1 toward baseOpacity at fadeSpeed per second.
 * Each frame the case for its use sets the alpha back to 1 while the matching player flag is on.
 * The regenerating, usingReloadBlast, usingShoulderCannon and usingScrapCollector flags are
 * cleared after being read, so each event gives one flash. A GluttonTelefrag icon also shrinks
 * vertically in 1/32 steps to show telefrag cooldown. While enabled, the icon is listed in
 * controller.actives, so controller must be assigned before it is enabled.
 */
using UnityEngine;

public class ItemIconUse : MonoBehaviour
{

    MeshRenderer mesh;
    Material[] mats;
    [Range(0, 1)]
    public float baseOpacity;

    public ItemIconController controller;

    public float fadeSpeed;
    private float opacity;

    [HideInInspector]
    public ItemIconController.useCase use;
    private StrafeMan_Controller strafeman;

    public float startYPos;

    private float cooldownScale = 1.0f;
    private float lastCooldownScale = 1.0f;

    void OnEnable()
    {
        controller.actives.Add(gameObject);

    }

    void OnDisable()
    {
        controller.actives.Remove(gameObject);

    }

    void Start()
    {
        mesh = this.GetComponent<MeshRenderer>();
        // A copy of the materials, whose alpha is edited each frame and written back to the mesh.
        mats = mesh.materials;
        opacity = baseOpacity;
        strafeman = StrafeMan_Controller.playerComponent;
    }

    void Update()
    {
        // Fade, then clamp. For example, with opacity 1, baseOpacity 0.3 and fadeSpeed 2, the icon
        // reaches 0.3 after 0.35 s.
        if (opacity > baseOpacity)
        {
            opacity -= fadeSpeed * Time.deltaTime;
        }
        if (opacity < baseOpacity)
        {
            opacity = baseOpacity;
        }

        switch (use)
        {

            case ItemIconController.useCase.AlwaysOn:
                opacity = 1;
                break;

            case ItemIconController.useCase.None:
                break;

            case ItemIconController.useCase.DoubleJump:
                if (StrafeMan_Controller.doubleJumped)
                {
                    opacity = 1;
                }

                break;

            case ItemIconController.useCase.Jetpack:
                if (StrafeMan_Controller.floating)
                {
                    opacity = 1;
                }
                break;

            case ItemIconController.useCase.Regen:
                if (StrafeMan_Controller.regenerating)
                {
                    opacity = 1;
                    // Cleared here, so one regeneration event gives a single flash that then
                    // fades.
                    StrafeMan_Controller.regenerating = false;
                }
                break;

            case ItemIconController.useCase.Claymore:
                break;

            case ItemIconController.useCase.MindControl:
                break;

            case ItemIconController.useCase.SpikeBoots:
                if (StrafeMan_Controller.goombaStomped)
                {
                    opacity = 1;
                }
                break;

            case ItemIconController.useCase.SecondShield:
                if (strafeman.usingSecondShield)
                {
                    opacity = 1;
                }
                break;

            case ItemIconController.useCase.Thrusters:
                if (StrafeMan_Controller.thrusting)
                {
                    opacity = 1;
                }
                break;

            case ItemIconController.useCase.Poncho:
                if (StrafeMan_Controller.ponchoing)
                {
                    opacity = 1;
                }
                break;

            case ItemIconController.useCase.GluttonTelefrag:
                if (StrafeMan_Controller.playerComponent.usingTelefrag)
                {
                    opacity = 1;
                }

                if (StrafeMan_Controller.playerComponent.telefragTimer > 0)
                {
                    // The fraction of cooldown elapsed. A timer of 3 with a cooldown of 4 gives
                    // 0.25.
                    cooldownScale = 1 - StrafeMan_Controller.playerComponent.telefragTimer
                        / StrafeMan_Controller.playerComponent.telefragCooldown;
                }
                else
                {
                    cooldownScale = 1;
                }
                break;

            case ItemIconController.useCase.AmmoGrenade:
                if (strafeman.myEventHandler.CurrentWeaponName.Get() == "AmmoThrow")
                {
                    opacity = 1;
                }
                break;

            case ItemIconController.useCase.ReloadBlast:
                if (strafeman.usingReloadBlast)
                {
                    opacity = 1;
                    strafeman.usingReloadBlast = false;
                }
                break;

            case ItemIconController.useCase.ShoulderCannon:
                if (strafeman.usingShoulderCannon)
                {
                    opacity = 1;
                    strafeman.usingShoulderCannon = false;
                }
                break;

            case ItemIconController.useCase.ElectroMagneticGloves:
                if (strafeman.barrelGrabbed != null)
                {
                    opacity = 1;
                }
                break;
            case ItemIconController.useCase.ScrapCollector:
                if (strafeman.usingScrapCollector)
                {
                    opacity = 1;
                    strafeman.usingScrapCollector = false;
                }
                break;
            default://in case there's a null that can happen
                break;


        }

        // Only alpha changes, and the material's colour is kept.
        mats[0].color = new Color(mats[0].color.r, mats[0].color.g, mats[0].color.b, opacity);
        mesh.materials = mats;

        //stepped-cooldown animation

        if (Mathf.Abs(cooldownScale-lastCooldownScale)>=1f/32f||(cooldownScale==1&&lastCooldownScale!=1))//if there is a fairly significant step change or it finishes
        {
            // Updates only after a change of at least 1/32 or on return to full. The height is
            // floored to 32nds, so 0.3 becomes 9/32. Position and texture offset move by 0.25 −
            // height/4, so a full icon sits at startYPos and a half icon sits 0.125 lower.
            transform.localScale = new Vector3(1,Mathf.Floor(32*cooldownScale)/32,1);
            transform.localPosition = new Vector3(transform.localPosition.x, startYPos-(0.25f - Mathf.Floor(32 * cooldownScale) / 32 / 4f), transform.localPosition.z);
            mesh.material.SetTextureScale("_MainTex", new Vector2(1, Mathf.Floor(32 * cooldownScale) / 32));
            mesh.material.SetTextureOffset("_MainTex", new Vector2(0, 0.25f - Mathf.Floor(32 * cooldownScale) / 32/4f));
            lastCooldownScale = cooldownScale;
        }
    }
}
