/*
 * Drives a mod selection screen: it lays out mod buttons across pages, unlocks them for coins held
 * in the cached STRAFESave, and toggles the chosen mods into the static ModToSet, which outlives
 * the screen. OnEnable resets the visuals from ModToSet. SetUnlocked then counts the saved unlocks
 * to decide how many slots show, and writes back any slot unlocked since the last save. Button
 * events call ToggleMod, ToggleSeed, the hover methods and the page methods; a locked entry routes
 * to TryUnlock, which spends coins and calls SetUnlocked again. The list On mirrors which button
 * objects are lit and limits how many can be on at once.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public class ModMachine : MonoBehaviour
{
    #region public members
    /// <summary>
    /// Digit sequence that IncrementSeed cycles through; a label not in this list becomes "0" on
    /// its next increment, because IndexOf returns -1 and the increment makes it 0.
    /// </summary>
    public static List<string> pkHex = new List<string>() { "0", "1", "2", "3", "4", "5", "6", "7", "8", "9", "A", "B", "C", "D", "E", "F" };

    public AudioClip ToggleOnAudio;
    public AudioClip ToggleOffAudio;
    public AudioClip HoverAudio;
    public AudioClip UnlockSFX;
    public AudioClip FailUnlockSFX;

    public Text AmountOfCoins;
    public Text Title;
    public Text Description;
    public TranslationHook TitleTranslation;
    public TranslationHook DescTranslation;

    /// <summary>
    /// Maximum number of mods that may be on together; OnEnable overwrites it from the save, and a
    /// value of 1 means a new pick replaces the old one.
    /// </summary>
    public int AmountAtOnce = 1;
    /// <summary>
    /// Number of slots made visible; SetUnlocked recomputes it on every enable and unlock.
    /// </summary>
    public int AmountUnlocked = 20;

    /// <summary>
    /// Fraction added to a button's scale on hover, so 0.15 makes it 1.15 times its size.
    /// </summary>
    public float HoverIncreasePercentage = 0.15f;

    public AudioMixerGroup Mixer;
    public GameObject[] Pages;
    #endregion

    #region protected members
    /// <summary>
    /// Button objects currently lit; its count is checked against AmountAtOnce, and in single-pick
    /// mode On[0] is the entry to switch off.
    /// </summary>
    protected List<GameObject> On;
    /// <summary>
    /// Index of the visible page, which also decides which page arrows are shown.
    /// </summary>
    protected int Page;
    public GameObject PageBack;
    public GameObject PageForward;
    /// <summary>
    /// Crown set loaded from the save; each visible unlocked slot whose mod matches it through
    /// ModSet's == operator gets its crown mesh, child 2, shown.
    /// </summary>
    protected ModSet _crowns;
    /// <summary>
    /// Count of true entries in save.ModUnlocks from the last SetUnlocked pass.
    /// </summary>
    protected int Continuous;

    private static ModSet _ModToSet;
    /// <summary>
    /// Mods picked for the run, shared by every ModMachine and kept across enables; the getter
    /// creates an empty ModSet on first use, so it never returns null.
    /// </summary>
    public static ModSet ModToSet
    {
        get
        {
            if (_ModToSet == null)
            {
                _ModToSet = new ModSet();
            }

            return _ModToSet;
        }
        set
        {
            _ModToSet = value;
        }
    }
    #endregion

    /// <summary>
    /// Order matters here: the translation hooks are fetched before any ShowText call, the screen
    /// state is reset from ModToSet, and SetUnlocked runs last because the arrows set by SetPage(0)
    /// still use the previous AmountUnlocked.
    /// </summary>
    void OnEnable()
    {
        //Get String Key Maps
        TitleTranslation = Title.gameObject.GetComponent<TranslationHook>();
        DescTranslation = Description.gameObject.GetComponent<TranslationHook>();

        if (ModToSet == null)
        {
            ModToSet = new ModSet();
        }
        InitializeScreenState();

        _crowns = new ModSet();
        _crowns.modset = STRAFESave.GetCachedSave().crowns;

        // Each value win raises the limit by one: 0 wins allows 1 mod and 3 wins allows 4, while 4
        // or more wins gives 5, which the next check turns into no practical limit.
        AmountAtOnce = STRAFESave.GetCachedSave().ValueWins + 1;

        if (AmountAtOnce > 4)
        {
            AmountAtOnce = int.MaxValue;
        }

        SetUnlocked();
    }

    /// <summary>
    /// Rebuilds slot visibility from the save, showing every unlocked slot plus a group of locked
    /// ones with their cost, and marks crowns; it also refreshes the coin label.
    /// </summary>
    void SetUnlocked()
    {
        Continuous = 0;

        STRAFESave save = STRAFESave.GetCachedSave();
        for (int i = 0; i < save.ModUnlocks.Length; i++)
        {
            if (save.ModUnlocks[i])
            {
                Continuous++;
            }
        }

        // Rounds up to the next multiple of 4 strictly above the count, so one more group of
        // locked slots is shown: 6 unlocked gives 6 + 4 - 2 = 8, 8 gives 12, and 0 gives 4.
        AmountUnlocked = Continuous + 4 - (Continuous % 4);

        // Twenty unlocks would give 24; that is bumped to 25, which is also the cap applied below.
        if (AmountUnlocked == 24)
        {
            AmountUnlocked = 25;
        }

        AmountUnlocked = Mathf.Clamp(AmountUnlocked, 0, 25);

        AmountOfCoins.text = save.CurrentCoinz.ToString();

        for (int i = 0; i < AmountUnlocked; i++)
        {
            // Ten slots per page, so slot 13 is page 1, child 3.
            int page = i / 10;

            GameObject go = Pages[page].transform.GetChild(i - (page * 10)).gameObject;
            go.SetActive(true);

            if (save.ModUnlocks[i])
            {
                ModType mod = go.GetComponent<ModType>();
                mod.Unlocked = true;

                if (_crowns == mod.Mod)
                {
                    go.transform.GetChild(2).GetComponent<MeshRenderer>().enabled = true;
                }
            }
            else
            {
                // A slot whose component says unlocked while the save does not, as after
                // TryUnlock, is written to the save and saved; the whole pass then restarts so the
                // counts include it, and the return stops the stale pass from finishing.
                if (go.GetComponent<ModType>().Unlocked)
                {
                    save.ModUnlocks[i] = true;
                    STRAFESave.SaveCachedSave();
                    SetUnlocked();
                    return;
                }
                else
                {
                    SetLockedIcon(go);
                }
            }
        }

        // Same arrow rules as SetPage, repeated here because AmountUnlocked has just changed.
        if (Page == 0)
        {
            PageBack.SetActive(false);
            PageForward.SetActive(AmountUnlocked > 10);
        }

        if (Page == 1)
        {
            if (AmountUnlocked > 20)
            {
                PageBack.SetActive(true);
                PageForward.SetActive(true);
            }
            else
            {
                PageBack.SetActive(true);
                PageForward.SetActive(false);
            }
        }

        if (Page == 2)
        {
            PageBack.SetActive(true);
            PageForward.SetActive(false);
        }
    }

    /// <summary>
    /// Shows page 0, clears both texts, and relights every ModType button, inactive ones included,
    /// whose mod matches ModToSet, rebuilding On from them.
    /// </summary>
    void InitializeScreenState()
    {
        SetPage(0);
        Title.text = string.Empty;
        Description.text = string.Empty;

        On = new List<GameObject>();

        var mods = GetComponentsInChildren<ModType>(true);
        foreach (var mod in mods)
        {
            MeshRenderer disableMr = mod.GetComponent<MeshRenderer>();
            MeshRenderer EnableMr = mod.transform.GetChild(0).GetComponent<MeshRenderer>();

            bool enabled = ModToSet == mod.Mod;

            if (enabled)
            {
                On.Add(mod.gameObject);
            }

            // Objects whose name contains S1 are still added to On but keep their renderers as
            // they are.
            if (mod.gameObject.name.Contains("S1"))
            {
                continue;
            }

            EnableMr.enabled = enabled;
            disableMr.enabled = !enabled;
        }

        // Children 5 to 12 of page 2 are eight seed digit labels, filled from
        // LevelGenManager.lastSeed[0] through [7].
        for (int i = 5; i < 13; i++)
        {
            Pages[2].transform.GetChild(i).transform.GetChild(3).GetComponent<Text>().text = LevelGenManager.lastSeed[i-5].ToString();
        }
    }

    /// <summary>
    /// Works like ToggleMod for the seed button, but also shows or hides its sibling digit objects,
    /// children 5 to 12 of its parent, together with the selection.
    /// </summary>
    public void ToggleSeed(GameObject go)
    {
        ModType modType = go.GetComponent<ModType>();
        LevelGenManager.RunMod mod = modType.Mod;

        if (!modType.Unlocked)
        {
            TryUnlock(modType);
            return;
        }

        Transform parentTransform = go.transform.parent;
        MeshRenderer disableMr = go.GetComponent<MeshRenderer>();
        MeshRenderer EnableMr = go.transform.GetChild(0).GetComponent<MeshRenderer>();

        if (ModToSet == mod)
        {
            disableMr.enabled = true;
            EnableMr.enabled = false;
            On.Remove(go);
            RemoveMod(mod);
            parentTransform.GetChild(5).gameObject.SetActive(false);
            parentTransform.GetChild(6).gameObject.SetActive(false);
            parentTransform.GetChild(7).gameObject.SetActive(false);
            parentTransform.GetChild(8).gameObject.SetActive(false);
            parentTransform.GetChild(9).gameObject.SetActive(false);
            parentTransform.GetChild(10).gameObject.SetActive(false);
            parentTransform.GetChild(11).gameObject.SetActive(false);
            parentTransform.GetChild(12).gameObject.SetActive(false);
        }
        else
        {
            // In single-pick mode the current pick is toggled first, through ToggleSeed when it is
            // the seed so that its digits hide too; in other modes a full On blocks the new pick
            // without any feedback.
            if (AmountAtOnce == 1)
            {
                if (On.Count > 0)
                {
                    if (On[0].GetComponent<ModType>().Mod !=  LevelGenManager.RunMod.Seed)
                        ToggleMod(On[0]);
                    else
                        ToggleSeed(On[0]);
                }
            }
            else
            {
                if (On.Count >= AmountAtOnce)
                {
                    return;
                }
            }

            EnableMr.enabled = true;
            disableMr.enabled = false;
            On.Add(go);
            SetMod(mod);
            parentTransform.GetChild(5).gameObject.SetActive(true);
            parentTransform.GetChild(6).gameObject.SetActive(true);
            parentTransform.GetChild(7).gameObject.SetActive(true);
            parentTransform.GetChild(8).gameObject.SetActive(true);
            parentTransform.GetChild(9).gameObject.SetActive(true);
            parentTransform.GetChild(10).gameObject.SetActive(true);
            parentTransform.GetChild(11).gameObject.SetActive(true);
            parentTransform.GetChild(12).gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Handles a click on a mod button: a locked mod tries to buy it, a selected one is switched
    /// off and removed from ModToSet, and any other is switched on if the AmountAtOnce limit
    /// allows.
    /// </summary>
    public void ToggleMod(GameObject go)
    {
        ModType modType = go.GetComponent<ModType>();
        LevelGenManager.RunMod mod = modType.Mod;

        if (!modType.Unlocked)
        {
            TryUnlock(modType);
            return;
        }

    MeshRenderer disableMr = go.GetComponent<MeshRenderer>();
            MeshRenderer EnableMr = go.transform.GetChild(0).GetComponent<MeshRenderer>();

            if (ModToSet == mod)
            {
                disableMr.enabled = true;
                EnableMr.enabled = false;
                On.Remove(go);
                RemoveMod(mod);
            }
            else
            {
                // Same limit rules as in ToggleSeed.
                if (AmountAtOnce == 1)
                {
                    if (On.Count > 0)
                    {
                        if (On[0].GetComponent<ModType>().Mod !=  LevelGenManager.RunMod.Seed)
                            ToggleMod(On[0]);
                        else
                            ToggleSeed(On[0]);
                    }
                }
                else
                {
                    if (On.Count >= AmountAtOnce)
                    {
                        return;
                    }
                }

                EnableMr.enabled = true;
                disableMr.enabled = false;
                On.Add(go);
                SetMod(mod);
            }
    }

    /// <summary>
    /// Adds the mod to the shared ModToSet and plays the on sound; only the toggle methods also
    /// update On and the renderers.
    /// </summary>
    public void SetMod(LevelGenManager.RunMod mod)
    {
        ModToSet.addMod(mod);

        PlayAudio(ToggleOnAudio);
    }

    public void RemoveMod(LevelGenManager.RunMod mod)
    {
        ModToSet.removeMod(mod);

        PlayAudio(ToggleOffAudio);
    }

    void ClearMod()
    {
        ModToSet.Clear();
    }

    /// <summary>
    /// Advances a seed digit label to the next pkHex entry and wraps at the end: "F" at index 15
    /// becomes 16 % 16 = 0, which is "0".
    /// </summary>
    public void IncrementSeed(GameObject go)
    {
        Text text = go.transform.GetChild(3).GetComponentInChildren<Text>();

        int index = pkHex.IndexOf(text.text);
        index++;
        index %= pkHex.Count;
        text.text = pkHex[index];
    }

    /// <summary>
    /// Grows the button, shows its title and description if it carries a ModType, and plays the
    /// hover sound; HoverOff is what shrinks it back.
    /// </summary>
    public void HoverOver(GameObject go)
    {
        go.transform.localScale *= (1 + HoverIncreasePercentage);

        ModType modType = go.GetComponent<ModType>();

        if (modType != null)
        {
            ShowText(modType);
        }

        PlayAudio(HoverAudio);
    }

    /// <summary>
    /// Seed variant with a fixed 0.15 growth, paired with HoverOffSeed.
    /// </summary>
    public void HoverOverSeed(GameObject go)
    {
        go.transform.localScale *= (1.15f);

        ModType modType = go.GetComponent<ModType>();

        if (modType != null)
        {
            ShowText(modType);
        }

        PlayAudio(HoverAudio);
    }

    /// <summary>
    /// An empty override uses the translation key and refreshes it; otherwise the override text is
    /// written straight to the hooked Text, and locked mods show their title with a blank
    /// description.
    /// </summary>
    void ShowText(ModType modType)
    {
        // The title choice checks OverrideTitle.
        if (modType.OverrideTitle == string.Empty)
        {
            TitleTranslation.Key = modType.Title;
            TitleTranslation.Refresh();
        }
        else
        {
            TitleTranslation.myText.text = modType.OverrideTitle;
        }

        if (modType.Unlocked)
        {
            if (modType.OverrideDescription == string.Empty)
            {
                DescTranslation.Key = modType.Description;
                DescTranslation.Refresh();
            }
            else
            {
                DescTranslation.myText.text = modType.OverrideDescription;
            }
        }
        else
        {
            Description.text = string.Empty;
        }
    }

    /// <summary>
    /// Multiplies by the factor Strafe_Utils derives from the same percentage HoverOver used, so
    /// changing HoverIncreasePercentage between the two calls would leave the scale off.
    /// </summary>
    public void HoverOff(GameObject go)
    {
        go.transform.localScale *= Strafe_Utils.DecreaseFromPercentageIncrease(HoverIncreasePercentage);
    }

    public void HoverOffSeed(GameObject go)
    {
        go.transform.localScale *= Strafe_Utils.DecreaseFromPercentageIncrease(0.15f);
    }

    public void SetPageRelative(int amount)
    {
        SetPage(Page + amount);
    }

    /// <summary>
    /// Activates only page p and sets the arrows: page 0 shows forward only if more than 10 slots
    /// are visible, page 1 shows forward only if more than 20 are, and page 2 shows back only.
    /// </summary>
    public void SetPage(int p)
    {
        Page = p;

        for (int i = 0; i < Pages.Length; i++)
        {
            Pages[i].SetActive(p == i);
        }

        if (Page == 0)
        {
            PageBack.SetActive(false);
            PageForward.SetActive(AmountUnlocked > 10);
        }

        if (Page == 1)
        {
            if (AmountUnlocked > 20)
            {
                PageBack.SetActive(true);
                PageForward.SetActive(true);
            }
            else
            {
                PageBack.SetActive(true);
                PageForward.SetActive(false);
            }
        }

        if (Page == 2)
        {
            PageBack.SetActive(true);
            PageForward.SetActive(false);
            // With the seed selected, toggling its button off and on again leaves it selected and
            // reactivates its digit children; GetComponentsInChildren here finds only active
            // buttons, which page 2 now is.
            if (ModToSet == LevelGenManager.RunMod.Seed)
            {
                ModType[] mods = Pages[2].GetComponentsInChildren<ModType>();
                foreach (var mod in mods)
                {
                    if (mod.Mod == LevelGenManager.RunMod.Seed)
                    {
                        ToggleSeed(mod.gameObject);
                        ToggleSeed(mod.gameObject);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Skips a missing clip; the other arguments go straight to Strafe_Utils.PlayAudioAt.
    /// </summary>
    void PlayAudio(AudioClip clip)
    {
        if (clip == null)
        {
            return;
        }

        Strafe_Utils.PlayAudioAt(clip, transform.position, 1, 5, 0, Mixer, true, 1f, 1.01f, 0ul);
    }

    /// <summary>
    /// Gives the button its locked look: hides the normal renderer and the lit one on child 0, and
    /// shows the locked renderer on child 1 with its cost label.
    /// </summary>
    void SetLockedIcon(GameObject go)
    {
        MeshRenderer unknown = go.GetComponent<MeshRenderer>();
        MeshRenderer enabledMR = go.transform.GetChild(0).GetComponent<MeshRenderer>();
        MeshRenderer disabledMR = go.transform.GetChild(1).GetComponent<MeshRenderer>();

        Text text = go.transform.GetChild(1).GetComponentInChildren<Text>();
        text.text = go.GetComponent<ModType>().cost.ToString();
        text.enabled = true;

        unknown.enabled = false;
        enabledMR.enabled = false;
        disabledMR.enabled = true;
    }

    /// <summary>
    /// Buys the mod when coins cover the cost, so 5 coins and a cost of 3 leave 2; the coins change
    /// only on the cached save here, and SaveCachedSave is called when SetUnlocked, reached via
    /// Unlock, finds the slot unlocked only in its component.
    /// </summary>
    bool TryUnlock(ModType modType)
    {
        if (STRAFESave.GetCachedSave().CurrentCoinz >= modType.cost)
        {
            STRAFESave.GetCachedSave().CurrentCoinz -= modType.cost;
            modType.Unlocked = true;
            ShowText(modType);
            Unlock(modType.gameObject);
            return true;
        }
        else
        {
            FailUnlock(modType.gameObject);
            return false;
        }
    }

    /// <summary>
    /// Switches the button to its unlocked, unselected look, hides the cost label, plays the unlock
    /// sound, and reruns SetUnlocked so the unlock is saved and more slots can appear.
    /// </summary>
    void Unlock(GameObject go)
    {
        MeshRenderer unknown = go.GetComponent<MeshRenderer>();
        MeshRenderer enabledMR = go.transform.GetChild(0).GetComponent<MeshRenderer>();
        MeshRenderer disabledMR = go.transform.GetChild(1).GetComponent<MeshRenderer>();

        unknown.enabled = true;
        enabledMR.enabled = false;
        disabledMR.enabled = false;

        disabledMR.GetComponentInChildren<Text>().enabled = false;

        PlayAudio(UnlockSFX);

        SetUnlocked();
    }

    /// <summary>
    /// DOTween shake for 0.5 seconds, 0.3 units along x only, with an InElastic ease, followed by
    /// the fail sound.
    /// </summary>
    void FailUnlock(GameObject go)
    {
        go.transform.DOShakePosition(0.5f, new Vector3(0.3f, 0, 0), 10, 90, false).SetEase(Ease.InElastic);

        PlayAudio(FailUnlockSFX);
    }
}
