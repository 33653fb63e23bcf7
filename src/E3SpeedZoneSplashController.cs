/*
 * Runs a two-stage splash: one image shows while a randomly picked stinger clip plays, then a main
 * panel with a name field replaces it once level generation has finished. The Start coroutine
 * controls the timing and stores the instance that the static accessors read. Update handles keys
 * only while the main panel is active: Return closes the splash and starts the wipe, and other
 * keys move focus to the name field.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class E3SpeedZoneSplashController : MonoBehaviour
{
    [SerializeField] private RawImage PTSplash;
    [SerializeField] private WeightedRandom RandomStinger;
    [SerializeField] private GameObject MainSplash;
    [SerializeField] private InputField nameInputField;
    [SerializeField] private DoomStyleWipe MainWipe;
    /// <summary>
    /// False until Start has stored an instance, and false while that instance is inactive or
    /// disabled.
    /// </summary>
    public static bool ActiveAndEnabled {
        get
        {
            if (instance == null) return false;
            return instance.isActiveAndEnabled;
        }
    }
    static E3SpeedZoneSplashController instance;

    public static string SpeedZoneName
    {
        // Reads the instance that Start assigns.
        get { return instance.nameInputField.text; }
    }

    private IEnumerator Start()
    {
        instance = this;

        PTSplash.gameObject.SetActive(true);
        MainSplash.SetActive(false);

        // Picks from the WeightedRandom on this same object and casts the pick to AudioClip. The
        // wait below uses that clip's length.
        var stinger = GetComponent<WeightedRandom>().RandomObject(Random.value) as AudioClip;

        Strafe_Utils.PlayAudioAt(stinger, StrafeMan_Controller.playerComponent.transform.position, SettingsController.MusicVolume*.7f);

        yield return new WaitForSeconds(stinger.length + 2);

        // Checks once per frame until a level generator exists and is no longer generating.
        while(LevelGenManager.TheLevelGenManager == null || LevelGenManager.TheLevelGenManager.isGenerating)
        {
            yield return null;
        }

        PTSplash.gameObject.SetActive(false);
        MainSplash.SetActive(true);

        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
    }

    void Update()
    {
        if(MainSplash.activeInHierarchy)
        {
            // Shoot and Secondary presses are ignored, so firing neither closes the splash nor
            // moves focus.
            if(Input.anyKeyDown && !Input.GetButtonDown("Shoot") && !Input.GetButtonDown("Secondary"))
            {
                if(Input.GetKeyDown(KeyCode.Return))
                {
                    transform.parent.gameObject.SetActive(false);
                    Cursor.lockState = CursorLockMode.Locked;
                    Cursor.visible = false;
                    MainWipe.DoIt(-1);
                }
                else if(!nameInputField.isFocused)
                {
                    nameInputField.Select();
                }
            }
        }
    }
}
