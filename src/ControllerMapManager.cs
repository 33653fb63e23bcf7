using UnityEngine;

using System.Collections.Generic;

using Rewired;
using Rewired.Data.Mapping;

public class ControllerMapManager : MonoBehaviour
{
    /// <summary>
    /// Only the top entry is applied, so restrictions do not combine: pushing B over A re-enables
    /// A's maps until B is popped.
    /// </summary>
    private Stack<string> m_restrictionsStack = new Stack<string>();

    // Singleton instance
    private static ControllerMapManager ms_instance = null;

    #region Interface

    // Pushes down the current input restrictions and disables all maps in disabledCategory.
    // NOTE: all input actions with a currently bound key/button in the disabled category will stop working!
    //       you must remember to call PopRestriction to revert the current restriction
    public static void PushRestriction(string disabledCategory)
    {
        // Calls made before any manager has awoken do nothing and are not queued.
        if (ms_instance != null)
        {
            ms_instance.OnPushRestriction(disabledCategory);
        }
    }

    // Removes the current input restriction and restores to the previous one
    public static void PopRestriction()
    {
        if (ms_instance != null)
        {
            ms_instance.OnPopRestriction();
        }
    }

    #endregion

    #region Callbacks

    /// <summary>
    /// Subscribes before the duplicate check, and the duplicate's OnDestroy removes its own handler
    /// again.
    /// </summary>
    private void Awake()
    {
        // New controller connections need to have the restriction applied too
        ReInput.ControllerConnectedEvent += OnControllerConnected;

        // Record the singleton instance
        if (ms_instance == null)
        {
            ms_instance = this;

            // Applied here as well, so a stack filled before Awake would take effect, and the
            // first controllers are covered.
            ApplyCurrentRestriction();
        }
        else
        {
            Debug.LogError("Awoke object " + gameObject + " with instance of ControllerMapManager, but there was already an instance: " + ms_instance.gameObject);

            // Destroys only this component, not the GameObject that holds it.
            GameObject.Destroy(this);
        }
    }

    private void OnDestroy()
    {
        ReInput.ControllerConnectedEvent -= OnControllerConnected;
    }

    private void OnControllerConnected(ControllerStatusChangedEventArgs args)
    {
        ApplyCurrentRestriction();
    }

    private void OnPushRestriction(string disabledCategory)
    {
        // Add the new restriction to the stack
        m_restrictionsStack.Push(disabledCategory);

        // Apply the restriction so the input actions in the disabled category are now invalid
        ApplyCurrentRestriction();
    }

    private void OnPopRestriction()
    {
        if(m_restrictionsStack.Count == 0)
        {
            // An unmatched pop is logged and leaves the maps as they are.
            Debug.LogError("Tried to pop a restriction, but there are none on the stack");
        }
        else
        {
            // Remove the previously set restriction, going back one level
            m_restrictionsStack.Pop();

            // Now reapply which restriction is now active so the correct inputs are available
            ApplyCurrentRestriction();
        }
    }


    private string GetCurrentRestriction()
    {
        // Check for an empty stack
        if(m_restrictionsStack.Count > 0)
        {
            // Returns the top of the stack by peeking (without removing it, this needs to stay there until it's popped)
            return m_restrictionsStack.Peek();
        }

        // No restrictions currently set at all
        return null;
    }

    /// <summary>
    /// Affects only player 0.
    /// </summary>
    private void ApplyCurrentRestriction()
    {
        // Update all controllers on the player
        Rewired.Player.ControllerHelper.MapHelper player = ReInput.players.Players[0].controllers.maps;

        // Enable everything in all categories first just to wipe the previous restriction
        player.SetAllMapsEnabled(true);

        // Grab the current restriction from the top of the stack
        string disabledCategories = GetCurrentRestriction();

        // Make sure there is actually a category to disable
        if( !string.IsNullOrEmpty(disabledCategories) )
        {
            // Disable all of the controller maps in the given category
            player.SetMapsEnabled(false, disabledCategories);
        }
    }

#endregion
}
