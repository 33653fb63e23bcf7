/*
 * Turns a group of buttons green together: pressing one marks it pushed, then presses each
 * unpushed ButtonColorSwitcher under the same parent in turn, which spreads through the rest
 * before each swaps its mesh's shared material.
 */
using UnityEngine;

public class ButtonColorSwitcher : MonoBehaviour {
    public Material greenButton;

    public bool pushed = false;

    //each button should have one of these, and each button should call the child buttons with "Button1, Button2"

    public void Button1()
    {
        var previousButtons = transform.parent.GetComponentsInChildren<ButtonColorSwitcher>();
        // Set before the loop so the recursive calls skip this button; nothing here resets the
        // flags.
        pushed = true;
        foreach(var button in previousButtons)
        {
            if(button.pushed)
            {
                continue;
            }
            button.Button1();
        }
        GetComponentInChildren<MeshRenderer>().sharedMaterial = greenButton;
    }
    public void Button2()
    {
        var previousButtons = transform.parent.GetComponentsInChildren<ButtonColorSwitcher>();
        pushed = true;
        foreach (var button in previousButtons)
        {
            if (button.pushed)
            {
                continue;
            }
            button.Button2();
        }
        GetComponentInChildren<MeshRenderer>().sharedMaterial = greenButton;
    }

}
