/*
 * Sorts vp_SimpleInventory.InventoryWeaponStatus entries by Name, using the same ranking as
 * STRAFE_InventoryOrder. Listed names go by their list position, unlisted names come last, and two
 * unlisted names compare alphabetically, ignoring case.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class STRAFE_InventoryOrderInv : IComparer {
    /// <summary>
    /// The comparer's own STRAFE_InventoryOrder, whose ranking list is built once on first use and
    /// then reused.
    /// </summary>
    STRAFE_InventoryOrder invInst = new STRAFE_InventoryOrder();
    int IComparer.Compare(object x, object y) {
        string rx = ((vp_SimpleInventory.InventoryWeaponStatus)x).Name;
        string ry = ((vp_SimpleInventory.InventoryWeaponStatus)y).Name;

        int ix = invInst.IdealizedInventory.IndexOf(rx);
        int iy = invInst.IdealizedInventory.IndexOf(ry);

        if(ix == -1 && iy == -1) {
            return (new CaseInsensitiveComparer()).Compare(rx, ry);
        }
        if (ix == -1)
            ix = Int32.MaxValue;
        if (iy == -1)
            iy = Int32.MaxValue;

        if (iy == ix)
            return 0;
        else if (ix < iy)
            return -1;
        else
            return 1;
    }
}
