/*
 * Base for menu pages that drives keyboard and controller selection through a Unity EventSystem.
 * Start gives every Header under the menu, inactive ones included, a reference to this controller.
 * Update makes the initial selection once, fires the first header whose hotkey was pressed, and
 * falls back to DeselectProxy whenever nothing is selected.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Rewired;

public class BaseMenuController : MonoBehaviour
{
    [SerializeField]
    public EventSystem EventSystem;
    [SerializeField]
    public GameObject DeselectProxy;
    [SerializeField]
    public GameObject FirstSelected;
    protected Header[] headers;
    protected bool firstFramePassed = false;
	protected virtual void Start ()
    {
        headers = GetComponentsInChildren<Header>(true);
        for (int i = 0; i < headers.Length; i++)
        {
            headers[i].CurrentMenuController = this;
        }
    }
    private void Update()
    {
        // This runs once, on the first frame that has an EventSystem assigned.
        if (!firstFramePassed && EventSystem != null)
        {
            PerformInitialSelection();
            Header h = FirstSelected.GetComponent<Header>();
            firstFramePassed = true;
        }
        if(headers != null && headers.Length > 0)
        {
            for (int i = 0; i < headers.Length; i++)
            {
                // Hotkeys are ignored while PauseAnimator disallows them or while
                // ControlsSubMenuController.keybindTimeLast is above zero; the break lets at most
                // one header fire per frame.
                if (headers[i].gameObject.activeInHierarchy && Input.GetKeyDown(headers[i].HotKey, true) && headers[i].Controllable
                    && PauseAnimator.AllowHeaderKeys && ControlsSubMenuController.keybindTimeLast <= 0)
                {
                    Header h = headers[i];
                    EventSystem.SetSelectedGameObject(h.gameObject);
                    if (h.OnSubmit != null)
                    {
                        h.OnSubmit.Invoke();
                    }
                    break;
                }
            }
        }

        // Falling back to DeselectProxy means the EventSystem never stays with nothing selected.
        if (EventSystem != null && EventSystem.currentSelectedGameObject == null)
        {
            EventSystem.SetSelectedGameObject(DeselectProxy);
        }
    }
    public virtual void Deselect()
    {
        EventSystem.SetSelectedGameObject(DeselectProxy);
    }
    public virtual void PerformInitialSelection()
    {
        // With no joystick counted by Rewired, nothing is selected here and the proxy fallback in
        // Update takes over.
        if (ReInput.controllers.joystickCount > 0)
        {
            EventSystem.SetSelectedGameObject(FirstSelected);
        }
    }
}
