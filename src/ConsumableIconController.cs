/*
 * Builds and arranges the row of consumable icons. Start clones iconObject once per Items entry,
 * setting each clone's materials and inventory name, registers this object as the
 * ConsumablesController's icons and destroys the template. CheckIcons shows the icons whose item
 * count is at least one, keeps actives in display order, renumbers them and gives the controller
 * the highest valid index. Update reruns it three seconds after a consumable is fired.
 */
using UnityEngine;
using System.Collections.Generic;

public class ConsumableIconController : MonoBehaviour
{
    public ConsumablesController controller;
    public GameObject iconObject;
    private StrafeMan_Controller strafeman;
    public Items[] items;
    public List<ConsumablesIcon> objects;
    public float iconGap = 0.7f;
    private float CheckTimer = 0;
    private int lastHeld = -100;
    /// <summary>
    /// Visible icons in display order; each index becomes the icon's currentNum and is the slot
    /// that heldConsumable selects.
    /// </summary>
    public List<ConsumablesIcon> actives = new List<ConsumablesIcon>();

    void Start()
    {
        strafeman = StrafeMan_Controller.playerComponent;
        StrafeMan_Controller.playerComponent.GetComponent<ConsumablesController>().icons = this;
        for (int i = 0; i < items.Length; i++)
        {
            GameObject g = (GameObject)Instantiate(iconObject);
            g.transform.parent = iconObject.transform.parent;
            g.transform.position = iconObject.transform.position;
            g.transform.rotation = iconObject.transform.rotation;
            g.transform.localScale = iconObject.transform.localScale;
            MeshRenderer m = g.GetComponent<MeshRenderer>();
            Material[] mats = m.materials;
            // Only the first material slot is replaced. The array is assigned back because
            // materials returns a copy.
            mats[0] = items[i].material;
            m.materials = mats;
            ConsumablesIcon icon = g.GetComponent<ConsumablesIcon>();
            icon.name = items[i].inventoryString;
            icon.off = items[i].material;
            icon.on = items[i].materialOn;
            objects.Add(g.GetComponent<ConsumablesIcon>());
        }
        CheckIcons();
        AdjustPositions();
		Destroy(iconObject);
    }

    void Update()
    {
        string cur = StrafeMan_Controller.playerComponent.myEventHandler.CurrentWeaponName.Get();
        // Each press restarts the timer, so the icons refresh 3 seconds after the last use.
        if (cur == "StrafeBloodbag" || cur == "StrafeTripBomb" || cur == "StrafeAggroStick" || cur == "StrafeMindBall" || cur == "StrafeTurretBuddy")
        {
            if (Input.GetButtonDown("Shoot") || Input.GetButtonDown("Secondary"))
            {
                CheckTimer = 3;
            }
        }
        if (CheckTimer > 0)
        {
            CheckTimer -= Time.deltaTime;
            if (CheckTimer <= 0)
            {
                CheckIcons();
            }
        }
    }

    public void CheckIcons()
    {
        if (strafeman.myEventHandler == null)
        {
            return;
        }
        // objects and items share indices, so objects[i] is the icon for items[i].
        for (int i = 0; i < items.Length; i++)
        {
            if (strafeman.myEventHandler.GetItemCount.Send(items[i].inventoryString) >= 1)
            {
                if (!objects[i].gameObject.activeSelf && !objects[i].gameObject.activeSelf)
                {
                    objects[i].gameObject.SetActive(true);
                    // Newly available items are added to the end of actives, so the display order
                    // follows when items became available.
                    actives.Add(objects[i]);
                }
            }
            else
            {
                if (objects[i].gameObject.activeSelf)
                {
                    objects[i].gameObject.SetActive(false);
                    actives.Remove(objects[i]);
                }
            }
        }
        AdjustPositions();
        for (int i = 0; i < actives.Count; i++)
        {
            actives[i].currentNum = i;
        }
        // totalConsumables is the last valid index into actives, or -1 when none are shown, which
        // ConsumablesController treats as nothing to select.
        controller.totalConsumables = actives.Count - 1;
    }

    private void AdjustPositions()
    {
        // Icons are placed from 0.5 plus half. For example, 3 actives with a gap of 0.7 give half
        // = -0.7 and x values of -0.2, 0.5 and 1.2. From 10 icons on, the offset stays at nine
        // gaps, so any further icons extend to the right.
        float half = ((actives.Count - 1) * iconGap) / 2 * -1;
        if (actives.Count >= 10)
        {
            half = ((9) * iconGap) / 2 * -1;
        }
        for (int a = 0; a < actives.Count; a++)
        {
            actives[a].transform.localPosition = new Vector3((0.5f + half) + (iconGap * a), actives[a].transform.localPosition.y, actives[a].transform.localPosition.z);
        }
    }
    [System.Serializable]
    public struct Items
    {
        public string inventoryString;
        public Material material;
        public Material materialOn;

    }
}
