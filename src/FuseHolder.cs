/*
 * Runs a fuse box that opens a door once all four fuse slots are filled. SetInitialFuseCount
 * closes the door's portal, pre-fills random slots, and hooks each empty slot's trigger to
 * TryAddFuse, which spends one fuse from KeyCardIcons.FuseCount. Pressing the nearby button, or
 * the doit toggle, calls TryPress. With a slot still empty it spawns sparks and plays a failure,
 * and in zone 2 it also needs KeyCardIcons.caveGenerator. Otherwise the button stays down, the
 * portal reopens and the door tween plays.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class FuseHolder : MonoBehaviour {

    public PlayerTrigger[] FuseTriggers;
    public GameObject[] Electricity;
    public Renderer[] Buttons;
    public Transform[] Sparks;
    public GameObject[] Fuses;
    public AudioClip buttonPress;
    public AudioClip buttonFail;
    public AudioClip buttonSuccess;
    public AudioClip doorOpening;
    public int FusesInLevel = 2;
    public AudioMixerGroup group;
    public AudioMixerGroup groupTwo;

    public GameObject SparksPrefab;
    public GameObject Button;
    public GameObject Door;
    public bool doit;
    protected DOTweenAnimation Press;
    protected DOTweenAnimation OpenDoor;

    /// <summary>
    /// Number of filled slots, changed only by SetFuseActive and SetAllFuseActive and polled by
    /// FuseboxAmbiChange.
    /// </summary>
    public int FusesActive { get; protected set; }
    public DoorWay1 DoorTocontrolVision;
    protected SECTR_Portal portal;

    // Use this for initialization
    void Start() {
        Press = Button.GetComponent<DOTweenAnimation>();
        Press.hasOnComplete = true;
        // Until a successful press clears this listener, each press animation reverses on
        // completion, so the button springs back out.
        Press.onComplete.AddListener(delegate { Press.tween.PlayBackwards(); });
        Press.CreateTween();
        OpenDoor = Door.GetComponent<DOTweenAnimation>();
        // Overrides the inspector value, so a later SetInitialFuseCount pre-fills 4 - 1 = 3 slots
        // and leaves one for the player.
        FusesInLevel = 1;
    }

    // Update is called once per frame
    void Update()
    {
        if (doit)
        {
            doit = false;
            TryPress();
        }
        // Interact counts only within 7 units of the button and with the button in front of the
        // camera, where its screen-space z is positive.
        if (Input.GetButtonDown("Interact") &&
            Vector3.Distance(StrafeMan_Controller.playerComponent.transform.position, Button.transform.position) < 7)
        {
            if (StrafeMan_Controller.playerComponent.myCameraComponent.WorldToScreenPoint(Button.transform.position).z > 0)
            {
                    TryPress();
            }
        }
    }

    public void SetInitialFuseCount()
    {
        // Uses the door's own portal when it is active and enabled, otherwise the portal of the
        // door it is attached to. That portal stays closed until a successful press.
        if (DoorTocontrolVision != null && DoorTocontrolVision.myPortal != null)
        {
            if (DoorTocontrolVision.myPortal.isActiveAndEnabled)
            {
                portal = DoorTocontrolVision.myPortal;
            } else
            {
                portal = DoorTocontrolVision.attachedTo.myPortal;
            }
            portal.SetFlag(SECTR_Portal.PortalFlags.Closed, true);
        }
        int fusesToAdd = 4 - FusesInLevel;
        // Clamping bounds out-of-range FusesInLevel: 5 gives 0 pre-filled slots and -1 gives 4.
        fusesToAdd = Mathf.Clamp(fusesToAdd, 0, 4);
        SetAllFuseActive(false);
        // Draws random slots 0 to 3 until enough distinct empty ones are filled; a pick that lands
        // on a filled slot is retried, so this needs at least four slots.
        while (fusesToAdd > 0)
        {
            int k = Random.Range(0, 4);
            if (!Fuses[k].activeSelf)
            {
                SetFuseActive(k, true);
                fusesToAdd--;
            }
        }
        for (int i = 0; i < Fuses.Length; i++)
        {
            // Copies i because a for-loop variable is shared by all iterations; capturing i
            // directly would make every callback use the value left after the loop.
            int val = i;
            if (!Fuses[i].activeSelf)
            {
                FuseTriggers[i].triggerCallbacks += delegate { TryAddFuse(val); };
            }
        }
    }

    void SetFuseActive(int fuseNumber, bool on)
    {
        // The counter moves only on a real change, so turning an already lit slot on again does
        // not count it twice.
        if (Fuses[fuseNumber].activeSelf != on)
        {
            if (on)
            {
                FusesActive++;
            }
            else
            {
                FusesActive--;
            }
        }
        Electricity[fuseNumber].SetActive(on);
        Fuses[fuseNumber].SetActive(on);
        // Shifts the button texture by 0.16 in V for an empty slot and by 0 for a filled one.
        Buttons[fuseNumber].material.SetTextureOffset("_MainTex", new Vector2(0, System.Convert.ToInt32(!on) * .16f));
    }
    void SetAllFuseActive(bool on)
    {
        // Sets the counter to 0 or 4 directly, regardless of the current state or the array
        // length.
        if (on)
            FusesActive = 4;
        else
            FusesActive = 0;
        for (int i = 0; i < Fuses.Length; i++)
        {
            Electricity[i].SetActive(on);
            Fuses[i].SetActive(on);
            Buttons[i].material.SetTextureOffset("_MainTex", new Vector2(0, System.Convert.ToInt32(!on) * .16f));
        }
    }

    void TryAddFuse(int k)
    {
        // Does nothing for a filled slot or when no fuses are held, so one pickup fills one slot.
        if (!Fuses[k].activeSelf && KeyCardIcons.FuseCount > 0)
        {
            KeyCardIcons.FuseCount--;
            SetFuseActive(k, true);
        }
    }

    bool TryActivatePower()
    {
        // Sparks appear only at the first empty slot found, and the press fails.
        if (FusesActive < 4)
        {
            for (int i = 0; i < Fuses.Length; i++)
            {
                if (!Fuses[i].activeSelf)
                {
                    Instantiate(SparksPrefab, Sparks[i].transform.position, Sparks[i].transform.rotation);
                    return false;
                }
            }
        }
        // In zone 2 the cave generator flag, set by GeneratorButton, is also required.
        if (LevelGenManager.zoneLevel == 2)
        {
            if (!KeyCardIcons.caveGenerator)
                return false;
        }
        return true;
    }

    public void TryPress()
    {
        if (TryActivatePower())
        {
            PressSuccess();
        }
        else
        {
            PressFailure();
        }
    }

    void PressFailure()
    {
        //button fail
        Press.DORestart();
        var audSourcea = Strafe_Utils.PlayAudioAt(buttonPress, transform.position, .5f, 2f, 120f, group);
        var audSourceb = Strafe_Utils.PlayAudioAt(buttonFail, transform.position, .5f, 2f, 180f, group);
    }
    void PressSuccess()
    {
        // Clearing the listener stops the reverse play, so after success the button stays pressed.
        if (Press.onComplete != null) Press.onComplete = null;
        var audSourcea = Strafe_Utils.PlayAudioAt(buttonPress, transform.position, .5f, 2f, 120f, group);
        var audSourceb = Strafe_Utils.PlayAudioAt(buttonSuccess, transform.position, .8f, 3f, 180f, group);
        // Doubles the duration and switches to OutBack, then rebuilds the tween so these settings
        // apply to the press.
        Press.duration *= 2f;
        Press.easeType = Ease.OutBack;
        Press.CreateTween();
        Press.tween.Play();
        if (portal != null) portal.SetFlag(SECTR_Portal.PortalFlags.Closed, false);
        OpenDoor.tween.Play();
        var audSourcec = Strafe_Utils.PlayAudioAt(doorOpening, OpenDoor.transform.position, .6f, 4f, 0f, groupTwo);
        audSourcec.spatialBlend = 1;

    }
}
