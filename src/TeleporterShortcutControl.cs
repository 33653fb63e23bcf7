/*
 * Drives one slot of a shortcut teleporter: it shows a translucent "ghost" until the save marks
 * the slot as filled, then swaps to normal materials, restores full scale and enables the linked
 * objects. Start reads the save once, and Update keeps polling it, so a slot filled later switches
 * over on the next frame. While a slot is a ghost and the player holds the matching part, looks at
 * the parent object from within 6 units and holds Interact, a shared install counter fills with
 * looping fill and drain sounds. When it reaches 1.5, the slot is written to the save and the part
 * is used up. Trigger callbacks set a reminder flag, and Update turns that flag into text shown on
 * the player's description display.
 */
using UnityEngine;

public class TeleporterShortcutControl : MonoBehaviour
{
    /// <summary>
    /// Starts true and is only ever set to false, either in Start or when Update sees the save
    /// flag.
    /// </summary>
    private bool ghost = true;
    public PartID teleporterID;
    /// <summary>
    /// Slots 0 to 2 are matched against inventory items in itemParts; slot 3 instead checks the
    /// part the player is carrying through the tele component.
    /// </summary>
    public int thisPart; //which part of the teleporter this is

    Renderer rend;
    public Material normalShader;
    public Material ghostShader;
    /// <summary>
    /// Two-slot arrays so that assigning rend.materials replaces two material slots at once.
    /// </summary>
    private Material[] ghostMats = new Material[2];
    private Material[] normalMats = new Material[2];

    public GameObject[] objectsToToggle;

    public enum PartID
    {
        Canyon,
        Burbs,
        Complex
    }

    /// <summary>
    /// Row is chosen by (int)teleporterID and column by thisPart, so only slots 0 to 2 index into
    /// it; slot 3 never reads this table.
    /// </summary>
    string[][] itemParts = {
	    new string[] {"IcarusTeleporterPart1", "IcarusTeleporterPart2", "IcarusTeleporterPart3"},
	    new string[] {"CanyonTeleporterPart1", "CanyonTeleporterPart2", "CanyonTeleporterPart3"},
        new string[] {"BurbsTeleporterPart1", "BurbsTeleporterPart2", "BurbsTeleporterPart3"}
    };

    DescriptionTextController description; 
    private string popupText = "0204"; //text key ids

    private string reminderText = "0205";

    public PlayerTrigger reminderEnterTrigger;
    public PlayerTrigger reminderExitTrigger;
    bool showReminder;
    bool showingPrompt;
    bool showingReminder;

    void Start()
    {
        // The parent gets a trigger collider on the Interactable layer if it has none, so that it
        // can become the player's selectedButton, which Update compares with
        // transform.parent.gameObject.
        if (transform.parent.GetComponent<BoxCollider>() == null)
        {
            var col = transform.parent.gameObject.AddComponent<BoxCollider>();
            col.isTrigger = true;
            transform.parent.gameObject.layer = LayerNumber.Interactable;
        }
        rend = GetComponent<Renderer>();
        ghostMats[0] = ghostShader;
        ghostMats[1] = ghostShader;
        normalMats[0] = normalShader;
        normalMats[1] = normalShader;
        // Each teleporter owns four consecutive save flags, one per slot: for example Burbs (1),
        // slot 2 reads index 1*4+2 = 6.
        if (STRAFESave.GetCachedSave().teleporterParts[(int)teleporterID * 4 + thisPart]) //if it is on, turn it on
        {
            ghost = false;
            // With a non-empty material list, both slots are replaced from the array; otherwise
            // only the single material is set.
            if (rend.materials.Length > 0)
            {
                rend.materials = normalMats;
            }
            else
            {
                rend.material = normalShader;
            }
            for (int i = 0; i < objectsToToggle.Length; i++)
            {
                objectsToToggle[i].SetActive(true);
            }

            transform.localScale = Vector3.one;
        }
        else
        { 
            if (rend.materials.Length > 0)
            {
                rend.materials = ghostMats;
            }
            else
            {
                rend.material = ghostShader;
            }
            // Ghost slots are shrunk to 95% and brought back to full scale once installed.
            transform.localScale = Vector3.one * .95f;
        }

        // Any "NLINE" marker in either stored text becomes a real line break before it is shown.
        popupText = popupText.Replace("NLINE", "\n");
        reminderText = reminderText.Replace("NLINE", "\n");

        // Either trigger may be left unassigned; without them showReminder is never set to true,
        // so no reminder text appears.
        if (reminderEnterTrigger != null)
        {
            reminderEnterTrigger.triggerCallbacks += EnterTrigger;
        }

        if (reminderExitTrigger != null)
        {
            reminderExitTrigger.exitTriggerCallbacks += LeaveTrigger;
        }
    }
    /// <summary>
    /// Sets the reminder flag only while this slot is still a ghost and the player holds the part
    /// that fits it, using the same item tests as the install code in Update.
    /// </summary>
    void EnterTrigger()
    {
        if (ghost)
        {
            if (thisPart == 3)
            {
                if((StrafeMan_Controller.playerComponent.myEventHandler.GetItemCount.Send("TeleporterPartInHand") > 0 && StrafeMan_Controller.playerComponent.tele._part != null) && StrafeMan_Controller.playerComponent.tele._part.PartID == (int)teleporterID)
                {
                    showReminder = true;
                }
            }
            else if ((StrafeMan_Controller.playerComponent.myEventHandler.GetItemCount.Send(itemParts[(int)teleporterID][thisPart]) > 0))
            {
                showReminder = true;
            }
        }
    }
    /// <summary>
    /// Clears the flag unconditionally; Update then removes any reminder that is showing.
    /// </summary>
    void LeaveTrigger()
    {
        showReminder = false;
    }
    /// <summary>
    /// Withdraws both texts so that neither stays on screen after this object is disabled.
    /// </summary>
    void OnDisable()
    {
        if (description != null)
        {
            description.StopShowingMyText(popupText);
        }
        if (description != null)
        {
            description.StopShowingMyText(reminderText);
        }
    }

    /// <summary>
    /// Handles to the install-bar fill and drain sounds; WasFilling records that a fill started, so
    /// that releasing Interact can switch over to the drain sound.
    /// </summary>
    AudioSource Filling;
    AudioSource Draining;
    bool WasFilling;

    AudioSource ParentAmbience;
    void Update()
    {
        // The ambience source is created lazily on the parent for slot 3 only, using the broken or
        // fixed loop depending on ghost at that moment.
        if(thisPart == 3 && ParentAmbience == null)
        {
            ParentAmbience = transform.parent.gameObject.AddComponent<AudioSource>();
            if (!ghost)
            {
                ParentAmbience.clip = NoRefSFX.GetClip("ShortcutTele_FixedAmbience_Loopable");
            }
            else
            {
                ParentAmbience.clip = NoRefSFX.GetClip("ShortcutTele_BrokenAmbience_Loopable");
            }
            ParentAmbience.outputAudioMixerGroup = StrafeMan_Controller.playerComponent.sounds.EnvironmentReactions;
            ParentAmbience.loop = true;
            ParentAmbience.spatialBlend = 1;
            ParentAmbience.minDistance = 3;
            ParentAmbience.maxDistance = 20;
            ParentAmbience.volume = .75f;
            ParentAmbience.Play();
        }
        // The description display is fetched from the player each frame until it is found.
        if (description == null)
        {
            description = StrafeMan_Controller.playerComponent.MyDescriptionText;
        }
        if (description != null) //controls automatically showing the text about how to use it
        {
            // The reminder is shown only when no install prompt is up, so the two texts never show
            // together from this component.
            if (showReminder && !showingReminder && !showingPrompt)
            {
                if (description != null)
                {
                    description.ShowText(reminderText, false);
                }
                showingReminder = true;
            }

            // The reminder is dropped when the flag clears or a prompt takes over; in the prompt
            // case only the flag is reset and no stop call is made for the reminder text.
            if (showingReminder 
                && ((!showReminder || showingPrompt)))
            {
                if (!showingPrompt && description != null)
                {
                    description.StopShowingMyText(reminderText);
                }
                showingReminder = false;
            }
        }

        // This picks up a save flag set after Start, including the one written by the install code
        // below, and applies the same switch to normal materials.
        if (ghost && (STRAFESave.GetCachedSave().teleporterParts[(int)teleporterID * 4 + thisPart])) //if it is on, turn it on
        {
            ghost = false;
            if (rend.materials.Length > 0)
            {
                rend.materials = normalMats;
            }
            else
            {
                rend.material = normalShader;
            }
            for (int i = 0; i < objectsToToggle.Length; i++)
            {
                objectsToToggle[i].SetActive(true);
            }

            transform.localScale = Vector3.one;
        }

        // Releasing Interact during a fill swaps to the drain sound, starting at the mirrored
        // point: with installing at 0.6 the drain begins at 1.5 - 0.6 = 0.9 seconds into its clip.
        if (WasFilling && Input.GetButtonUp("Interact"))
        {
            if (Filling != null)
            {
                Destroy(Filling);
                Strafe_Utils.PlayAudioAt("ShortcutTele_InstallBar_TransitionToDrain", transform.position, .8f, 1, 0, StrafeMan_Controller.playerComponent.installBar.jingleMixer, true, 1, 1.01f, 0);
            }
            Draining = Strafe_Utils.PlayAudioAt("ShortcutTele_InstallBar_Drain", transform.position, 1, 1, 0, StrafeMan_Controller.playerComponent.installBar.jingleMixer, true, 1, 1.01f, 0);
            Draining.time = 1.5f - StrafeMan_Controller.playerComponent.installing;
            WasFilling = false;
        }

        if (ghost) //if not on, listen for inserting 
        {

            // The last slot takes the part the player is carrying, and it must match this
            // teleporter's PartID.
            if (thisPart == 3)
            {
                if ((StrafeMan_Controller.playerComponent.myEventHandler.GetItemCount.Send("TeleporterPartInHand") > 0 &&
                    StrafeMan_Controller.playerComponent.tele._part != null) && 
                    StrafeMan_Controller.playerComponent.tele._part.PartID == (int)teleporterID)
                {
                    if (StrafeMan_Controller.playerComponent.selectedButton == transform.parent.gameObject && Vector3.Distance(transform.parent.position, StrafeMan_Controller.playerComponent.myCamera.transform.position) < 6)
                    {
                        if (description != null)
                        {
                            description.ShowText(popupText, false);
                        }
                        showingPrompt = true;
                        if (Input.GetButton("Interact"))
                        {
                            // The counter on the player grows by twice the frame time, so about
                            // 0.75 seconds of holding reaches the 1.5 threshold.
                            StrafeMan_Controller.playerComponent.installing += Time.deltaTime * 2;
                            if (Filling == null)
                            {
                                if (Draining != null)
                                {
                                    Destroy(Draining);
                                    Strafe_Utils.PlayAudioAt("ShortcutTele_InstallBar_TransitionToInstall", transform.position, .8f, 1, 0, StrafeMan_Controller.playerComponent.installBar.jingleMixer, true, 1, 1.01f, 0);
                                }
                                Filling = Strafe_Utils.PlayAudioAt("ShortcutTele_InstallBar_Fill", transform.position, 1, 1, 0, StrafeMan_Controller.playerComponent.installBar.jingleMixer, true, 1, 1.01f, 0);
                                // The fill clip resumes at the current progress, so a fill that
                                // was interrupted and picked up again continues where it stopped.
                                Filling.time = StrafeMan_Controller.playerComponent.installing;
                                WasFilling = true;
                            }
                            // On completion the shared counter is reset to zero, the carried part
                            // is dropped as successful, the slot is saved, the ambience changes to
                            // the fixed loop and the achievement for this teleporter is unlocked.
                            if (StrafeMan_Controller.playerComponent.installing >= 1.5f)
                            {
                                if (Filling != null)
                                {
                                    Destroy(Filling);
                                    WasFilling = false;
                                }
                                StrafeMan_Controller.playerComponent.installBar.TurnOff();
                                Strafe_Utils.PlayAudioAt(StrafeMan_Controller.playerComponent.installBar.finalInstallJingle, transform.position, 1, 1, 0, StrafeMan_Controller.playerComponent.installBar.jingleMixer, true, 1, 1.01f, 0);
                                StrafeMan_Controller.playerComponent.installing = 0;
                                StrafeMan_Controller.playerComponent.tele.SuccessfulDrop(true);
                                // Setting the flag here is what makes the ghost check above switch
                                // the visuals on the next frame.
                                STRAFESave.GetCachedSave().teleporterParts[(int)teleporterID * 4 + thisPart] = true;
                                if(ParentAmbience != null)
                                {
                                    ParentAmbience.clip = NoRefSFX.GetClip("ShortcutTele_FixedAmbience_Loopable");
                                    ParentAmbience.Play();
                                }
                                if (teleporterID == PartID.Canyon)
                                {
                                    AchievementManager.UnlockAchievement(AchievementManager.AchievementId.HANDYMAN);
                                }
                                if (teleporterID == PartID.Burbs)
                                { 
                                    AchievementManager.UnlockAchievement(AchievementManager.AchievementId.MR_FIX_IT);
                                }
                                if (teleporterID == PartID.Complex)
                                {
                                    AchievementManager.UnlockAchievement(AchievementManager.AchievementId.ENGINEER);
                                }
                                STRAFESave.Save(STRAFESave.GetCachedSave(), "/Save.STRAFE");
                                if (description != null)
                                {
                                    description.StopShowingMyText(popupText);
                                }
                                showingPrompt = false;
                                showReminder = false;
                            }
                        }
                    }
                    else
                    {
                        description.StopShowingMyText(popupText);
                        showingPrompt = false;
                    }
                }
            }
            else if (StrafeMan_Controller.playerComponent.myEventHandler.GetItemCount.Send(itemParts[(int)teleporterID][thisPart]) > 0) 
            {
                // Same selection and distance test as the last slot, but the part comes from the
                // inventory entry named in itemParts.
                if (StrafeMan_Controller.playerComponent.selectedButton == transform.parent.gameObject && Vector3.Distance(transform.parent.position, StrafeMan_Controller.playerComponent.myCamera.transform.position) < 6)
                {
                    if (description != null)
                    {
                        description.ShowText(popupText, false);
                    }
                    showingPrompt = true;
                    if (Input.GetButton("Interact"))
                    {
                        StrafeMan_Controller.playerComponent.installing += Time.deltaTime * 2;
                        if (Filling == null)
                        {
                            if (Draining != null)
                            {
                                Destroy(Draining);
                                // Unlike the last slot, the transition sound here plays at full
                                // volume instead of 0.8.
                                Strafe_Utils.PlayAudioAt("ShortcutTele_InstallBar_TransitionToInstall", transform.position, 1, 1, 0, StrafeMan_Controller.playerComponent.installBar.jingleMixer, true, 1, 1.01f, 0);
                            }
                            Filling = Strafe_Utils.PlayAudioAt("ShortcutTele_InstallBar_Fill", transform.position, 1, 1, 0, StrafeMan_Controller.playerComponent.installBar.jingleMixer, true, 1, 1.01f, 0);
                            Filling.time = StrafeMan_Controller.playerComponent.installing;
                            WasFilling = true;
                        }
                        if (StrafeMan_Controller.playerComponent.installing >= 1.5f)
                        {
                            if (Filling != null)
                            {
                                Destroy(Filling);
                                WasFilling = false;
                            }
                            StrafeMan_Controller.playerComponent.installBar.TurnOff();
                            // The regular install jingle is used here; only the last slot plays
                            // the final jingle.
                            Strafe_Utils.PlayAudioAt(StrafeMan_Controller.playerComponent.installBar.installJingle, transform.position, 1, 1, 0, StrafeMan_Controller.playerComponent.installBar.jingleMixer, true, 1, 1.01f, 0);
                            StrafeMan_Controller.playerComponent.installing = 0;
                            // The save is written before the item is removed from the inventory.
                            STRAFESave.GetCachedSave().teleporterParts[(int)teleporterID * 4 + thisPart] = true;
                            STRAFESave.Save(STRAFESave.GetCachedSave(), "/Save.STRAFE");
                            StrafeMan_Controller.playerComponent.myEventHandler.RemoveItem.Try(itemParts[(int)teleporterID][thisPart], 1);
                            if (description != null)
                            {
                                description.StopShowingMyText(popupText);
                            }
                            showingPrompt = false;
                            showReminder = false;
                        }
                    }
                }
                else
                {
                    // Looking away or moving out of range hides the prompt, but the fill progress
                    // in installing is not reset.
                    if (description != null)
                    {
                    description.StopShowingMyText(popupText);
                    }
                    showingPrompt = false;
                }
            }
        }
    }
}
