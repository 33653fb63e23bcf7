/*
 * Turns on a set of objects when a successful fire event arrives, and stays registered with the
 * player's event handler only while enabled.
 */
using UnityEngine;

public class HomingShotgunMuzzle : MonoBehaviour
{
    public GameObject[] TurnOn;

    private void OnEnable()
    {
        StrafeMan_Controller.playerComponent.myEventHandler.Register(this);
    }
    private void OnDisable()
    {
        StrafeMan_Controller.playerComponent.myEventHandler.Unregister(this);
    }
    protected void OnStart_SuccessFire()
    {
        for(int i = 0; i < TurnOn.Length; i++)
        {
            TurnOn[i].SetActive(true);
        }
    }
}
