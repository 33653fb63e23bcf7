/*
 * A world button the player selects by looking at it from close enough and then presses with the
 * Interact input. Update polls the current selection each frame and fires select and deselect
 * events only when that state changes. It shows a description text, charges credits on a press,
 * and starts a cooldown. A single timer covers both the delay before first use and the cooldown;
 * while it runs, Update does nothing else. Success and Failure are coroutines that flash a layer
 * and hide the highlight while they play.
 */
using UnityEngine;
using System.Collections;

public class StrafeButton : MonoBehaviour
{
    public delegate void Selected();
    public delegate void Deselected();
    public delegate void Pressed();

    public string Description = string.Empty;
    public int CreditsCost = 0;

    public bool DisableAfterUse = false;
    public float DelayBeforeUsable = 0f;
    public float CooldownAfterUse = 0f;
    private float CooldownTimer;

    public bool ShowDescription = false;
    private bool ShowingDescription = false;

    public float MaxDescriptionDistance = 2f;
    public float MaxInteractDistance = 1.5f;

    private StrafeMan_Controller player;
    private PizzaManController pizza;

    public bool highlightable = false;
    public GameObject mainLayer;
    public GameObject highlightLayer;

    public bool animated = false;
    public enum AnimStyle { Flash, Depress, Texture };
    public AnimStyle AnimationStyle = AnimStyle.Flash;
    private bool animating;
    public GameObject flashLayer;

    private bool selected = false;
    private bool pressed = false;
    private bool disabled = false;
    private bool LookingAtThis;

    public event Selected onSelected;
    public event Deselected onDeselected;
    public event Pressed onPressed;
    public UnityEngine.Events.UnityEvent OnPressedEvent;
    public UnityEngine.Events.UnityEvent OnSelectedEvent;
    public UnityEngine.Events.UnityEvent OnDeselectedEvent;

    public bool isDisabled { get { return disabled; } }

    /// <summary>
    /// The first use waits for DelayBeforeUsable through the same timer as the cooldown. Each NLINE
    /// marker in the description becomes a line break.
    /// </summary>
    protected virtual void Start()
    {
        CooldownTimer = DelayBeforeUsable;

        Description = Description.Replace("NLINE", "\n");
    }
    /// <summary>
    /// The player and pizza references are fetched again every frame. While the timer is positive
    /// the rest is skipped, so selection, description and highlight stay as they were until it runs
    /// out.
    /// </summary>
    protected virtual void Update()
    {
        player = StrafeMan_Controller.playerComponent;
        pizza = PizzaManController.ThePizzaMan;

        CooldownTimer -= Time.deltaTime;
        if (CooldownTimer > 0)
            return;

        if (!disabled)
        {
            LookingAtThis = false;

            // When a PizzaManController exists, its selection and camera decide; otherwise the
            // player's do. In either case the button must also be within MaxInteractDistance of
            // that camera.
            if ((pizza != null && pizza.selectedButton == gameObject && Vector3.Distance(pizza.myCamera.transform.position, transform.position) <= MaxInteractDistance) ||
                (pizza == null && player.selectedButton == gameObject && Vector3.Distance(player.myCamera.transform.position, transform.position) <= MaxInteractDistance))
                LookingAtThis = true;

            // Fires once when selection begins and once when it ends, each time through both the
            // C# event and the UnityEvent.
            if (LookingAtThis && !selected)
            {
                selected = true;
                if (onSelected != null)
                    onSelected();
                OnSelectedEvent.Invoke();
            }
            if (selected && !LookingAtThis)
            {
                selected = false;
                if (onDeselected != null)
                    onDeselected();
                OnDeselectedEvent.Invoke();
            }

            // ShowingDescription makes the text show once and stop once. OnDestroy stops it if the
            // button goes away while the text is shown.
            if (pizza == null)
            {
                if (ShowDescription && selected && Vector3.Distance(StrafeMan_Controller.playerComponent.myCamera.transform.position, transform.position) <= MaxDescriptionDistance)
                {
                    if (!ShowingDescription)
                    {
                        StrafeMan_Controller.playerComponent.MyDescriptionText.ShowText(Description, false);
                        ShowingDescription = true;
                    }
                }
                else if (ShowingDescription)
                {
                    StrafeMan_Controller.playerComponent.MyDescriptionText.StopShowingMyText(Description);
                    ShowingDescription = false;
                }
            }


            if (selected && Input.GetButtonDown("Interact"))
            {
                bool validPurchase = true;
                // Credits are removed only when the count covers the cost. Otherwise nothing fires
                // and the cooldown is not reset, so a press can be tried again next frame.
                if (CreditsCost > 0)
                {
                    if (StrafeMan_Controller.playerComponent.myEventHandler.GetItemCount.Send("Credit") >= CreditsCost)
                        StrafeMan_Controller.playerComponent.myEventHandler.RemoveItem.Try("Credit", CreditsCost);
                    else
                        validPurchase = false;
                }


                if (validPurchase)
                {
                    if (onPressed != null)
                        onPressed();
                    OnPressedEvent.Invoke();
                    // Destroy(this) removes only this component and takes effect after the current
                    // update, so the cooldown below is still set.
                    if (DisableAfterUse)
                        Destroy(this);

                    CooldownTimer = CooldownAfterUse;
                }
            }

            // The highlight stays hidden while a Success or Failure flash is playing.
            if (highlightable && highlightLayer != null)
            {
                if (selected && !animating)
                    highlightLayer.SetActive(true);
                else
                    highlightLayer.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Each wait is one physics step. The layer is on for 5 steps and off for 5, three times over,
    /// then on for 4 more: 34 fixed steps in all.
    /// </summary>
    public IEnumerator Success()
    {
        animating = true;

        flashLayer.SetActive(true);
        for (int i = 0; i < 3; i++)
        {
            for (int t = 0; t < 5; t++)
                yield return new WaitForFixedUpdate();

            flashLayer.SetActive(false);

            for (int t = 0; t < 5; t++)
                yield return new WaitForFixedUpdate();

            flashLayer.SetActive(true);
        }

        for (int t = 0; t < 4; t++)
            yield return new WaitForFixedUpdate();

        flashLayer.SetActive(false);

        animating = false;
    }

    /// <summary>
    /// Holds the flash layer on for 10 fixed steps and keeps the highlight suppressed meanwhile.
    /// </summary>
    public IEnumerator Failure()
    {
        animating = true;

        flashLayer.SetActive(true);

        for (int t = 0; t < 10; t++)
            yield return new WaitForFixedUpdate();

        flashLayer.SetActive(false);

        animating = false;
    }

    /// <summary>
    /// Setting disabled stops Update's logic. This also hides the layers, clears the player's
    /// selection if it points here, and turns off the collider.
    /// </summary>
    private void DisableButton()
    {
        disabled = true;

        if (player.selectedButton == gameObject)
            player.selectedButton = null;

        mainLayer.SetActive(false);
        if (flashLayer != null)
            flashLayer.SetActive(false);
        if (highlightLayer != null)
            highlightLayer.SetActive(false);

        GetComponent<Collider>().enabled = false;
    }

    void OnDestroy()
    {
        if (ShowingDescription)
        {
            StrafeMan_Controller.playerComponent.MyDescriptionText.StopShowingMyText(Description);
        }
    }
}
