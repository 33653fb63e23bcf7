/*
 * Shows one consumable icon's state from the shared ConsumablesController. It uses the on material
 * while its currentNum is the held consumable, and fades its alpha to 1 while any consumable is
 * held and back to 0.4 otherwise.
 */
using UnityEngine;

public class ConsumablesIcon : MonoBehaviour {

    public ConsumablesController controller;
    public int currentNum;
    public MeshRenderer mesh;
    public Material off;
    public Material on;
    public bool onSetting;
    public bool visible;
    /// <summary>
    /// This field, not the GameObject's name, holds the inventory string that ConsumablesController
    /// passes to SetWeaponByName.
    /// </summary>
    public string name = string.Empty;
    private float targetAlpha = 0.4f;
    void Start(){
        mesh = GetComponent<MeshRenderer>();
        mesh.material.color = new Color(mesh.material.color.r, mesh.material.color.g, mesh.material.color.b, (0.4f));
    }

    void Update(){
        if (currentNum == controller.heldConsumable && controller.holdingConsumable && !onSetting) {
            onSetting = true;
            mesh.material = on;
        }
        if (!controller.holdingConsumable || currentNum != controller.heldConsumable) {
            if (onSetting) {
                onSetting = false;
                mesh.material = off;
            }
        }
        if (controller.holdingConsumable && visible == false) {
            visible = true;
            targetAlpha = 1;
        }
        if (!controller.holdingConsumable && visible == true) {
            visible = false;
            targetAlpha = (0.4f);
        }
        if (mesh.material.color.a != targetAlpha) {
            // Each frame closes 20% of the remaining gap to targetAlpha, so the fade speed depends
            // on the frame rate.
            mesh.material.color = new Color(mesh.material.color.r, mesh.material.color.g, mesh.material.color.b, Mathf.Lerp(mesh.material.color.a, targetAlpha, 0.2f));
        }
    }
}
