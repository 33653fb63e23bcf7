using UnityEngine;

/// <summary>
/// this takes inventory items away from the player!
/// </summary>

public class InvetoryItemStrip : MonoBehaviour
{

    public string ItemName;
    private PlayerTrigger Trigger;

    //true to remove ammo but not entire item    
    public bool StripToZero = true;

    //-1 by default for older calls to this script
    public int RemoveCount = -1;

    // Use this for initialization
    void Start()
    {
        Trigger = GetComponent<PlayerTrigger>();
        // Needs a PlayerTrigger on the same object; without one Start throws.
        Trigger.triggerCallbacks += new PlayerTrigger.TriggerCallBack(RemoveItem);
    }

    void RemoveItem() //strips player!
    {
        // Removes the whole current count, whatever it is, so the item goes to zero; RemoveCount
        // is then unused.
        if (StripToZero)
        {
                   StrafeMan_Controller.playerComponent.myEventHandler.RemoveItem.Try(this.ItemName, StrafeMan_Controller.playerComponent.myEventHandler.GetItemCount.Send(this.ItemName)); //remove player's item
        }
        else
        {
            // With StripToZero false, RemoveCount is passed as is, including its default of -1.
            StrafeMan_Controller.playerComponent.myEventHandler.RemoveItem.Try(this.ItemName, RemoveCount); //remove player's item      
        }
    }
}
