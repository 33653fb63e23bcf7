/*
 * Lets item placement be checked in edit mode as well as in play mode. Ticking doTest spawns entry
 * testItemSlot from itemPool's storeItems at spawnPoint and destroys the item spawned before it.
 * It then applies the position, scale and rotation offsets for the chosen zone. For the
 * Murderzone, the offsets are applied relative to spawnPoint instead of the item itself.
 */
using UnityEngine;

[ExecuteInEditMode]
public class TestItemPlacements : MonoBehaviour
{
    public enum zoneNames
    {
        Icarus = 0,
        Canyon = 1,
        Burbs = 2,
        Complex = 3,
        Murderzone = 4
    }

    public zoneNames zone;

    public ItemsPool itemPool;

    public int testItemSlot;

    public GameObject spawnPoint;

    public bool doTest;

    /// <summary>
    /// Only the most recent item is tracked, so an item is removed only by the next test.
    /// </summary>
    private GameObject lastItem;

    private void Update()
    {
        if (doTest)
        {
            // doTest is cleared at once so that each tick of the box spawns exactly one item.
            doTest = false;
            if (lastItem != null)
            {
                // DestroyImmediate is used because Destroy cannot be called in edit mode.
                Object.DestroyImmediate(lastItem);
            }
            Vector3 position = spawnPoint.transform.position;
            // testItemSlot must be a valid index into storeItems, or this lookup throws.
            ItemsPool.StoreItems storeItems = itemPool.storeItems[testItemSlot];
            GameObject item = Object.Instantiate<GameObject>(storeItems.obj, position, storeItems.obj.transform.rotation);
            lastItem = item;
            if (zone == zoneNames.Icarus)
            {
                // A scale offset of zero is read as "unset" and replaced with 1, so the item does
                // not spawn at zero size.
                if (storeItems.IcarusScaleOffset == 0f)
                {
                    storeItems.IcarusScaleOffset = 1f;
                }
                // Translate and Rotate work in the item's local space by default. The position
                // offset therefore follows the prefab's own rotation, and the rotation offset is
                // added on top of it.
                item.transform.Translate(storeItems.IcarusPositionalOffset);
                item.transform.localScale = new Vector3(storeItems.IcarusScaleOffset, storeItems.IcarusScaleOffset, storeItems.IcarusScaleOffset);
                item.transform.Rotate(storeItems.IcarusRotationalOffset);
            }
            else if (zone == zoneNames.Canyon)
            {
                if (storeItems.CanyonScaleOffset == 0f)
                {
                    storeItems.CanyonScaleOffset = 1f;
                }
                item.transform.Translate(storeItems.CanyonPositionalOffset);
                item.transform.localScale = new Vector3(storeItems.CanyonScaleOffset, storeItems.CanyonScaleOffset, storeItems.CanyonScaleOffset);
                item.transform.Rotate(storeItems.CanyonRotationalOffset);
            }
            else if (zone == zoneNames.Burbs)
            {
                if (storeItems.BurbsScaleOffset == 0f)
                {
                    storeItems.BurbsScaleOffset = 1f;
                }
                item.transform.Translate(storeItems.BurbsPositionalOffset);
                item.transform.localScale = new Vector3(storeItems.BurbsScaleOffset, storeItems.BurbsScaleOffset, storeItems.BurbsScaleOffset);
                item.transform.Rotate(storeItems.BurbsRotationalOffset);
            }
            else if (zone == zoneNames.Complex)
            {
                if (storeItems.ComplexScaleOffset == 0f)
                {
                    storeItems.ComplexScaleOffset = 1f;
                }
                item.transform.Translate(storeItems.ComplexPositionalOffset);
                item.transform.localScale = new Vector3(storeItems.ComplexScaleOffset, storeItems.ComplexScaleOffset, storeItems.ComplexScaleOffset);
                item.transform.Rotate(storeItems.ComplexRotationalOffset);
            }
            else if (zone == zoneNames.Murderzone)
            {
                if (storeItems.MurderzoneScaleOffset == 0f)
                {
                    storeItems.MurderzoneScaleOffset = 1f;
                }
                item.transform.localScale = new Vector3(storeItems.MurderzoneScaleOffset, storeItems.MurderzoneScaleOffset, storeItems.MurderzoneScaleOffset);
                // The item is parented to spawnPoint before its local position and rotation are
                // set, so the offsets are measured from spawnPoint. The rotation offset replaces
                // the prefab's rotation instead of adding to it.
                item.transform.parent = spawnPoint.transform;
                item.transform.localPosition = storeItems.MurderzonePositionalOffset;
                item.transform.localRotation = Quaternion.Euler(storeItems.MurderzoneRotationalOffset);
            }
        }
    }
}
