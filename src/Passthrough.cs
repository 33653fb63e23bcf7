/*
 * Forwards a call to the nearest MurderZoneAnimController up the parent chain, telling it to go to
 * the murder zone.
 */
using UnityEngine;

public class Passthrough : MonoBehaviour
{
    public void PassthroughFunction()
    {
        this.GetComponentInParent<MurderZoneAnimController>().GoToMurderZone();
    }
}
