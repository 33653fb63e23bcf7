/*
 * Clones the template iconObject once per items entry, giving each clone the entry's material and
 * useCase, then destroys the template. objects[i] always matches items[i]. CheckIcons, called
 * after pickups, shows icons for owned non-key items and updates the stats screen list and the
 * player's AllRunItems. Each ItemIconUse adds itself to actives on enable and removes itself on
 * disable, so actives holds the shown icons in activation order. AdjustPositions lays those out in
 * up to two columns.
 */
using UnityEngine;
using System.Collections.Generic;

public class ItemIconController : MonoBehaviour
{
    public GameObject iconObject;
    private StrafeMan_Controller strafeman;
    public StatsScreenItemIcon statsScreen;
    public float iconGap = 0.7f;

    [System.Serializable]
    public struct Items
    {
        public string inventoryString;
        public Material material;
        public Sprite statsScreenSprite;
        public bool isThisAKeyItem;
        public string itemDescription;
        public useCase use;
    }
    public Items[] items;

    public List<GameObject> objects;
    public List<GameObject> actives = new List<GameObject>();

    private Vector3 ResetPosition;

    public enum useCase
    {
        None,
        Claymore,
        DoubleJump,
        Thrusters,
        MindControl,
        Poncho,
        SecondShield,
        Regen,
        SpikeBoots,
        Jetpack,
        GluttonTelefrag,
        AlwaysOn,
        AmmoGrenade,
        ReloadBlast,
        ShoulderCannon,
        ElectroMagneticGloves,
        ScrapCollector,
    }


    // Use this for initialization
    void Start()
    {
        for (int i = 0; i < items.Length; i++)
        {
            // Underscores in descriptions become line breaks, and each space is doubled.
            items[i].itemDescription = items[i].itemDescription.Replace("_", "\n");
            items[i].itemDescription = items[i].itemDescription.Replace(" ", "  ");
        }

        strafeman = StrafeMan_Controller.playerComponent;
        // Registers as the shared icons controller only when there is no OriginalStrafeman or the
        // current player is that original.
        if (StrafeMan_Controller.OriginalStrafeman == null || strafeman == StrafeMan_Controller.OriginalStrafeman)
            StrafeMan_Controller.icons = this;
        ResetPosition = iconObject.transform.position;

        for (int i = 0; i < items.Length; i++)
        {

            GameObject newIcon = GameObject.Instantiate(iconObject);
            newIcon.transform.parent = iconObject.transform.parent;
            newIcon.transform.position = iconObject.transform.position;
            newIcon.transform.rotation = iconObject.transform.rotation;
            newIcon.transform.localScale = iconObject.transform.localScale;


            MeshRenderer mesh = newIcon.GetComponent<MeshRenderer>();
            //change mesh to array in previous version of unity
            Material[] mats = mesh.materials;
            // materials returns a copy, so slot 0 is changed in the array and the array is
            // assigned back.
            mats[0] = items[i].material;
            mesh.materials = mats;

            newIcon.GetComponent<ItemIconUse>().use = items[i].use;
            objects.Add(newIcon);
        }


        CheckIcons();
        AdjustPositions();
        Destroy(iconObject);
    }

    /// <summary>
    /// Moves the shown icons back to the template's start position and empties actives, without
    /// deactivating the icons.
    /// </summary>
    public void Reset()
    {
        for (int i = 0; i < actives.Count; i++)
        {
            actives[i].transform.position = ResetPosition;
        }
        actives.Clear();
    }

    public void CheckIcons()
    {
        strafeman = StrafeMan_Controller.playerComponent;
        // Returns before touching any icon while the player has no event handler.
        if (strafeman.myEventHandler == null)
        {
            Debug.Log("Strafeman doesn't have an event handler yet so I can't set the icons.");
            return;
        }

        for (int i = 0; i < items.Length; i++)
        {
            if (strafeman.myEventHandler.GetItemCount.Send(items[i].inventoryString) >= 1)
            {

                // Contains compares whole struct values, so an entry is added to the stats screen
                // only once.
                if (!statsScreen.items.Contains(items[i]))
                    statsScreen.items.Add(items[i]);

                // Key items reach the stats screen but keep their HUD icon hidden and are not
                // added to AllRunItems, which stores item indexes.
                if (items[i].isThisAKeyItem)
                    objects[i].SetActive(false);
                else
                {
                    objects[i].SetActive(true);
                    if (!StrafeMan_Controller.playerComponent.AllRunItems.Contains(i))
                        StrafeMan_Controller.playerComponent.AllRunItems.Add(i);
                }
            }
            else
            {
                objects[i].SetActive(false);
                if (statsScreen.items.Contains(items[i]))
                    statsScreen.items.Remove(items[i]);
            }
        }

        statsScreen.SetIcons();
        AdjustPositions();
        if (StrafeMan_Controller.consumableController.icons != null)
            StrafeMan_Controller.consumableController.icons.CheckIcons();
    }

    void AdjustPositions()
    {
        // Centres the first column. With 4 actives and a gap of 0.7, the offset is -1.05, giving y
        // values of -1.55, -0.85, -0.15 and 0.55. From 10 actives on, the offset is fixed as if
        // there were 10.
        float circleWidth = (actives.Count - 1) * iconGap / 2f * -1;
        if (actives.Count >= 10)
            circleWidth = 9f * iconGap / 2f * -1;

        for (int i = 0; i < actives.Count; i++)
        {
            if (i < 10)
            {
                actives[i].transform.localPosition = new Vector3(0.5f, -0.5f + circleWidth + iconGap * i, actives[i].transform.localPosition.z);
            }
            else
            {
                // Icons from index 10 on go to a second column at x 1.35. They run downward,
                // starting half a gap below the tenth slot.
                actives[i].transform.localPosition = new Vector3(1.35f, -0.5f + circleWidth + (iconGap * 9) - (iconGap/2f)- iconGap * (i - 10), actives[i].transform.localPosition.z);
            }
            // Stored so ItemIconUse can shift the icon during its cooldown shrink relative to this
            // base height.
            actives[i].GetComponent<ItemIconUse>().startYPos = actives[i].transform.localPosition.y;
        }
    }	
}
