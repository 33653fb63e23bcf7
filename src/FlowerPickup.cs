/*
 * Removes itself when the level manager's loops count is above zero. Otherwise, pressing Interact
 * while the player has this object selected stores it as the static Pickup, gives the player the
 * FirewatchHands item and equips it.
 */
using UnityEngine;

public class FlowerPickup : MonoBehaviour
{
  #region Static
  public static FlowerPickup Pickup = null;
  public static bool EmptyHands = false;
  #endregion

  bool Usable = true;

  void Start()
  {
    if(LevelGenManager.TheLevelGenManager.loops > 0)
      Destroy(gameObject);
  }

  // Update is called once per frame
  void Update()
  {
    if(Usable && Input.GetButtonDown("Interact") &&
      StrafeMan_Controller.playerComponent.selectedButton == gameObject)
    {
      // Cleared at once, so holding or repeating the button cannot add the item twice.
      Usable = false;
      Pickup = this;

      StrafeMan_Controller.playerComponent.myEventHandler.AddItem.Try("FirewatchHands", 1);
      StrafeMan_Controller.playerComponent.myEventHandler.SetWeaponByName.Try("FirewatchHands");
    }
  }
}
