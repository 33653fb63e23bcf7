/*
 * Keeps the first player's joystick bindings in line with SettingsController.ControllerLayout by
 * rebuilding them at runtime. A coroutine started in Start polls once a second. When the layout
 * differs from the one last applied, it reads which physical elements are bound to a set of
 * reference actions and deletes every binding of the five actions it manages. It then recreates
 * those bindings on the stored elements according to the chosen layout. The element ids are kept
 * in fields, so each rebuild overwrites the previous ones, and CurrentSetting records the layout
 * last applied.
 */
using UnityEngine;
using System.Collections;
using Rewired;

public class GamepadUpdater : MonoBehaviour {

    private void Start () {       
        StartCoroutine(WatchControls());
	}

    private IEnumerator WatchControls()
    {
        Rewired.Player player = ReInput.players.GetPlayer(0);

        while (true) {

            // The wait comes before the check, so the first rebuild happens one second after Start
            // rather than on the first frame.
            yield return new WaitForSeconds(1.0f);              // Wait a second, check for changes

            if (CurrentSetting != SettingsController.ControllerLayout) {

                // Only the joystick map with controller id, category id and layout id all 0 is
                // edited; any other maps this player has are left as they are.
                ControllerMap controller = player.controllers.maps.GetMap(ControllerType.Joystick, 0, 0, 0);

                // If no such map exists yet, CurrentSetting is left unchanged, so the same layout
                // is tried again on the next poll.
                if (controller != null) {

                    // Each reference action's element id is taken from its last element map. If an
                    // action has no maps, the field keeps its earlier value, which is 0 on the
                    // first pass. These reference actions are not among the ones deleted below, so
                    // their maps survive every rebuild and give the same physical elements each
                    // time.
                    ActionElementMap[] aCrossIds = controller.GetElementMapsWithAction(38);
                    for(int i = 0; i < aCrossIds.Length; i++) {
                        AIdentifier = aCrossIds[i].elementIdentifierId;
                    }

                    ActionElementMap[] bCircleIds = controller.GetElementMapsWithAction(39);
                    for (int i = 0; i < bCircleIds.Length; i++) {
                        BIdentifier = bCircleIds[i].elementIdentifierId;
                    }

                    ActionElementMap[] yTriangleIds = controller.GetElementMapsWithAction(40);
                    for (int i = 0; i < yTriangleIds.Length; i++) {
                        YIdentifier = yTriangleIds[i].elementIdentifierId;
                    }

                    ActionElementMap[] L1Ids = controller.GetElementMapsWithAction(41);
                    for (int i = 0; i < L1Ids.Length; i++) {
                        L1Identifier = L1Ids[i].elementIdentifierId;
                    }

                    ActionElementMap[] R1Ids = controller.GetElementMapsWithAction(42);
                    for (int i = 0; i < R1Ids.Length; i++) {
                        R1Identifier = R1Ids[i].elementIdentifierId;
                    }

                    ActionElementMap[] L2Ids = controller.GetElementMapsWithAction(48);
                    for (int i = 0; i < L2Ids.Length; i++) {
                        L2Identifier = L2Ids[i].elementIdentifierId;
                    }

                    ActionElementMap[] R2Ids = controller.GetElementMapsWithAction(47);
                    for (int i = 0; i < R2Ids.Length; i++) {
                        R2Identifier = R2Ids[i].elementIdentifierId;
                    }

                    ActionElementMap[] R3Ids = controller.GetElementMapsWithAction(37);
                    for(int i = 0; i < R3Ids.Length; i++) {
                        R3Identifier = R3Ids[i].elementIdentifierId;
                    }

                    ActionElementMap[] L3Ids = controller.GetElementMapsWithAction(46);
                    for (int i = 0; i < L3Ids.Length; i++) {
                        L3Identifier = L3Ids[i].elementIdentifierId;
                    }

                    // Actions 0, 13, 4, 2 and 3 are the ones this method rebinds; all their
                    // current maps are collected before any are deleted.
                    ActionElementMap[] jumpMaps = controller.GetElementMapsWithAction(0);
                    ActionElementMap[] PrevNextWeaponMaps = controller.GetElementMapsWithAction(13);
                    ActionElementMap[] InteractMaps = controller.GetElementMapsWithAction(4);
                    ActionElementMap[] ShootMaps = controller.GetElementMapsWithAction(2);
                    ActionElementMap[] AltFireMaps = controller.GetElementMapsWithAction(3);
                                                       
                    // Clearing the existing bindings first makes a layout switch replace them
                    // instead of adding to them. Without this step, going from layout 0 to layout
                    // 1 would leave both sets of buttons active.
                    for (int i = 0; i < jumpMaps.Length; i++) {         // Look at all mappings we need to change and remove them
                        controller.DeleteElementMap(jumpMaps[i].id);
                    }

                    for (int i = 0; i < PrevNextWeaponMaps.Length; i++) {
                        controller.DeleteElementMap(PrevNextWeaponMaps[i].id);
                    }

                    for (int i = 0; i < InteractMaps.Length; i++) {
                        controller.DeleteElementMap(InteractMaps[i].id);
                    }

                    for (int i = 0; i < ShootMaps.Length; i++) {
                        controller.DeleteElementMap(ShootMaps[i].id);
                    }

                    for (int i = 0; i < AltFireMaps.Length; i++) {
                        controller.DeleteElementMap(AltFireMaps[i].id);
                    }
                        
                    // Every handled case maps the same five actions onto the stored element ids;
                    // only which button or trigger drives each action changes. R2Identifier and
                    // L2Identifier are always bound as Axis elements, and all other ids as Button
                    // elements.
                    switch (SettingsController.ControllerLayout) {

                        // Default layout. Jump with A
                        // We want to change shots, alt shots, prev next weapons, interact, and jump

                        case (0):

                            controller.CreateElementMap(2, Pole.Positive, R2Identifier, ControllerElementType.Axis, AxisRange.Full, false);    // Change shots
                            controller.CreateElementMap(3, Pole.Positive, L2Identifier, ControllerElementType.Axis, AxisRange.Full, false);

                            controller.CreateElementMap(0, Pole.Positive, AIdentifier, ControllerElementType.Button, AxisRange.Full, false);           // Change jump

                            // Action 13 gets two buttons with opposite poles: L1 drives it in the
                            // negative direction and R1 in the positive one.
                            controller.CreateElementMap(13, Pole.Negative, L1Identifier, ControllerElementType.Button, AxisRange.Full, false);         // Change weapons
                            controller.CreateElementMap(13, Pole.Positive, R1Identifier, ControllerElementType.Button, AxisRange.Full, false);

                            // Action 4 is bound three times, so B, Y or R3 each trigger it.
                            controller.CreateElementMap(4, Pole.Positive, BIdentifier, ControllerElementType.Button, AxisRange.Full, false);          // Interact
                            controller.CreateElementMap(4, Pole.Positive, YIdentifier, ControllerElementType.Button, AxisRange.Full, false);
                            controller.CreateElementMap(4, Pole.Positive, R3Identifier, ControllerElementType.Button, AxisRange.Full, false);

                            break;

                        case (1):

                            // Layout 1 keeps jump and interact as in layout 0 but swaps the other
                            // pairs: action 13 moves to the L2/R2 axes, and actions 3 and 2 move
                            // to the L1 and R1 buttons.
                            controller.CreateElementMap(0, Pole.Positive, AIdentifier, ControllerElementType.Button, AxisRange.Full, false);              // Change jump

                            controller.CreateElementMap(13, Pole.Negative, L2Identifier, ControllerElementType.Axis, AxisRange.Full, false);          // Change weapons
                            controller.CreateElementMap(13, Pole.Positive, R2Identifier, ControllerElementType.Axis, AxisRange.Full, false);

                            controller.CreateElementMap(3, Pole.Positive, L1Identifier, ControllerElementType.Button, AxisRange.Full, false);           // Change shots

                            controller.CreateElementMap(2, Pole.Positive, R1Identifier, ControllerElementType.Button, AxisRange.Full, false);                  
      
                            controller.CreateElementMap(4, Pole.Positive, BIdentifier, ControllerElementType.Button, AxisRange.Full, false);          // Interact
                            controller.CreateElementMap(4, Pole.Positive, YIdentifier, ControllerElementType.Button, AxisRange.Full, false);
                            controller.CreateElementMap(4, Pole.Positive, R3Identifier, ControllerElementType.Button, AxisRange.Full, false);

                            break;

                        case (2):
                            
                            controller.CreateElementMap(2, Pole.Positive, R2Identifier, ControllerElementType.Axis, AxisRange.Full, false);        // Change shots

                            controller.CreateElementMap(3, Pole.Positive, L2Identifier, ControllerElementType.Axis, AxisRange.Full, false);

                            // In layout 2, action 4 sits on A and also on R1, jump moves to L1,
                            // and action 13 moves to B (positive) and Y (negative).
                            controller.CreateElementMap(4, Pole.Positive, AIdentifier, ControllerElementType.Button, AxisRange.Full, false);           // Interact

                            controller.CreateElementMap(0, Pole.Positive, L1Identifier, ControllerElementType.Button, AxisRange.Full, false);          // Change jump

                            controller.CreateElementMap(4, Pole.Positive, R1Identifier, ControllerElementType.Button, AxisRange.Full, false);

                            controller.CreateElementMap(13, Pole.Positive, BIdentifier, ControllerElementType.Button, AxisRange.Full, false);          // Change weapons
                            controller.CreateElementMap(13, Pole.Negative, YIdentifier, ControllerElementType.Button, AxisRange.Full, false);
                            

                            break;

                        case (3):
                            controller.CreateElementMap(2, Pole.Positive, R2Identifier, ControllerElementType.Axis, AxisRange.Full, false);        // Change shots

                            // Layout 3 differs from layout 2 in two ways: action 3 moves to R1,
                            // and the second action 4 binding moves to the L2 axis.
                            controller.CreateElementMap(3, Pole.Positive, R1Identifier, ControllerElementType.Button, AxisRange.Full, false);

                            controller.CreateElementMap(4, Pole.Positive, AIdentifier, ControllerElementType.Button, AxisRange.Full, false);           // Interact                         

                            controller.CreateElementMap(0, Pole.Positive, L1Identifier, ControllerElementType.Button, AxisRange.Full, false);          // Change jump

                            controller.CreateElementMap(4, Pole.Positive, L2Identifier, ControllerElementType.Axis, AxisRange.Full, false);

                            controller.CreateElementMap(13, Pole.Positive, BIdentifier, ControllerElementType.Button, AxisRange.Full, false);          // Change weapons
                            controller.CreateElementMap(13, Pole.Negative, YIdentifier, ControllerElementType.Button, AxisRange.Full, false);

                            break;

                        // Any other layout value only logs a message. The deleted maps are not
                        // recreated, and because CurrentSetting is still updated below, those
                        // actions stay unbound until the layout setting changes again.
                        default:
                            Debug.Log("Something is wrong here.");
                            break;
                    }

                    // This is set only after a map was found and rebuilt, which stops the loop
                    // from rebuilding on every poll.
                    CurrentSetting = SettingsController.ControllerLayout;
                }
            }
        }
    }

    // Unique IDs for gamepad buttons
    private int AIdentifier;
    private int BIdentifier;
    private int YIdentifier;

    private int L1Identifier;
    private int L2Identifier;

    private int R1Identifier;
    private int R2Identifier;

    private int L3Identifier;
    private int R3Identifier;

    /// <summary>
    /// -100 matches none of the layouts 0 to 3 handled by the switch, so the first successful poll
    /// always rebuilds.
    /// </summary>
    private int CurrentSetting = -100;  // So we only change when we have to
}
