/*
 * Runs a weapon-slot HUD that fades in when the player switches weapon and fades out after
 * fadeTime seconds of unscaled time at full opacity. Start registers with the player's event
 * handler and caches the rows under the first child's CanvasGroup; OnStart_SetWeapon forwards
 * switches to UpdateActive. BuildGroups runs when FadeNow is set. It fills WeaponIcons by matching
 * each row's icons to weapon names, and rearranges icons for the all-primaries run mode.
 * UpdateActive then highlights the current weapon, dims or hides weapons the player lacks, and can
 * collapse empty rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;


public class GunKeysUI : MonoBehaviour
{
    /// <summary>
    /// Its alpha drives every fade; the row transforms are its children.
    /// </summary>
    protected CanvasGroup MainGroup;

    /// <summary>
    /// One row per child of MainGroup, in child order; BuildGroups reads the names for key m+1 into
    /// row m.
    /// </summary>
    protected Transform[] Groups;

    /// <summary>
    /// Maps weapon names to icon objects. BuildGroups rebuilds it, and UpdateActive ignores weapons
    /// missing from it.
    /// </summary>
    public Dictionary<string, GameObject> WeaponIcons= new Dictionary<string, GameObject>();

    public float fadeTime = 2f;

    /// <summary>
    /// Set from outside; the next Update clears it, fades in and rebuilds the icon map.
    /// </summary>
    public bool FadeNow;

    /// <summary>
    /// The icon highlighted by the last UpdateActive; it is used to detect whether the weapon
    /// actually changed.
    /// </summary>
    protected GameObject prevSelect;

    /// <summary>
    /// Seconds the HUD has stayed at full alpha since the last switch.
    /// </summary>
    protected float fadeout;

    private vp_FPPlayerEventHandler player;

    /// <summary>
    /// Stops the one-time reparenting in BuildGroups from running again on the already moved icons.
    /// </summary>
    private bool primariesMoved;

    public bool HideRows;
    public bool HideImpossible;
    public bool HideIfNotPresent;

    private void Start()
    {
        this.player = StrafeMan_Controller.playerComponent.myEventHandler;
        if (this.player != null)
        {
            this.player.Register(this);
        }
        this.MainGroup = base.transform.GetChild(0).GetComponent<CanvasGroup>();
        this.Groups = new Transform[this.MainGroup.transform.childCount];
        for (int i = 0; i < this.MainGroup.transform.childCount; i++)
        {
            this.Groups[i] = this.MainGroup.transform.GetChild(i).transform;
        }
    }

    private void Update()
    {
        // While paused the HUD is forced invisible; the timers below use unscaled time.
        if (Time.timeScale == 0)
        {
            this.MainGroup.alpha = 0;
        }
        // The player may not exist yet at Start, so registration is retried each frame until it
        // succeeds.
        if (this.player == null )
        {
            this.player = StrafeMan_Controller.playerComponent.myEventHandler;
            if (this.player != null)
            {
                this.player.Register(this);
            }
        }
        if (LevelGenManager.TheLevelGenManager != null && !LevelGenManager.TheLevelGenManager.isWhiteListed(this.gameObject))
        {
            LevelGenManager.AddToWhiteList(this.gameObject);
        }
        if (this.FadeNow)
        {
            this.FadeNow = false;
            this.Fade(true);
            this.BuildGroups();
        }
        // Counting starts only once the 0.4 second fade-in reaches exactly 1. With the default
        // fadeTime of 2, fading out begins about 2.4 seconds after a switch.
        if (this.MainGroup.alpha == 1f)
        {
            this.fadeout += Time.unscaledDeltaTime;
        }
        if (this.fadeout > this.fadeTime)
        {
            this.fadeout = 0f;
            this.Fade(false);
        }
    }

    public void Fade(bool visible)
    {
        float from = this.MainGroup.alpha;
        float to = (!visible) ? 0f : 1f;
        // The tween starts from the current alpha, so a fade requested mid-fade continues from
        // where the previous one left off.
        DG.Tweening.Tweener t = DG.Tweening.DOVirtual.Float(from, to, 0.4f, new DG.Tweening.TweenCallback<float>(this.SetAlpha));
    }

    protected void SetAlpha(float f)
    {
        this.MainGroup.alpha = f;
    }

    public void BuildGroups()
    {
        List<string[]> weaponNames = new List<string[]>();
        this.WeaponIcons.Clear();
        // Keys 1 to 6 map to weaponNames indices 0 to 5, so rows are matched to keys by position.
        for (int i = 1; i < 7; i++)
        {
            weaponNames.Add(STRAFE_InventoryOrder.KeyToWeaponName(i, true));
        }
        // The first time through, row 0's child 2 becomes its first child, and children 3, 4 and 0
        // move to the front of rows 1, 2 and 3. Each of the first four rows then starts with a
        // primary icon. Repeating the move would shuffle different objects, because the child
        // indices would by then point elsewhere.
        if (LevelGenManager.CurrentMod == LevelGenManager.RunMod.AllPrimariesNothingElse)
        {
            if (!this.primariesMoved)
            {
                Transform slot0 = this.Groups[0].GetChild(0);
                Transform slot2 = this.Groups[0].GetChild(2);
                Transform slot3 = this.Groups[0].GetChild(3);
                Transform slot4 = this.Groups[0].GetChild(4);
                slot2.transform.SetAsFirstSibling();
                slot3.transform.SetParent(this.Groups[1].transform);
                slot3.transform.SetAsFirstSibling();
                slot4.transform.SetParent(this.Groups[2].transform);
                slot4.transform.SetAsFirstSibling();
                slot0.transform.SetParent(this.Groups[3].transform);
                slot0.transform.SetAsFirstSibling();
                this.primariesMoved = true;
            }
            for (int j = 0; j < 4; j++)
            {
                this.WeaponIcons.Add(weaponNames[j][0], this.Groups[j].GetChild(0).gameObject);
            }
            // Every other WeaponUI icon is hidden: in rows 0 to 3 from child 1 on, and in rows 4
            // and 5 from child 0. This assumes exactly six rows.
            for (int k = 0; k < 6; k++)
            {
                int start = 0;
                if (k < 4)
                {
                    start = 1;
                }
                for (int l = start; l < this.Groups[k].childCount; l++)
                {
                    if (this.Groups[k].GetChild(l).GetComponent<WeaponUI>() != null)
                    {
                        this.Groups[k].GetChild(l).gameObject.SetActive(false);
                    }
                }
            }
        }
        else
        {
            // Icons are matched to names in order. Names containing "NoAmmo" get no icon of their
            // own, so childIndex advances only for the other names.
            for (int m = 0; m < this.Groups.Length; m++)
            {
                int childIndex = 0;
                string[] impossible = null;
                // Only row 0 is filtered. If the true list is A, B, C and the false list is A, C,
                // then B's icon is deactivated and left out of WeaponIcons.
                if (this.HideImpossible && m == 0)
                {
                    impossible = weaponNames[m].Except(STRAFE_InventoryOrder.KeyToWeaponName(m + 1, false)).ToArray<string>();
                }
                for (int n = 0; n < weaponNames[m].Length; n++)
                {
                    string weaponName = weaponNames[m][n];
                    if (!weaponName.Contains("NoAmmo"))
                    {
                        if (impossible != null && impossible.Length > 0 && impossible.Contains(weaponName))
                        {
                            this.Groups[m].transform.GetChild(childIndex).gameObject.SetActive(false);
                            childIndex++;
                        }
                        else
                        {
                            // Dictionary.Add throws on a repeated name; clearing WeaponIcons at
                            // the top lets BuildGroups run more than once.
                            this.WeaponIcons.Add(weaponName, this.Groups[m].transform.GetChild(childIndex).gameObject);
                            childIndex++;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Keeps only the first child of each row. DestroyImmediate is needed because the while test
    /// depends on childCount dropping at once; a deferred Destroy would leave the count unchanged
    /// and the loop would never end.
    /// </summary>
    protected void ResetUI()
    {
        for (int i = 0; i < this.Groups.Length; i++)
        {
            while (this.Groups[i].childCount > 1)
            {
                UnityEngine.Object.DestroyImmediate(this.Groups[i].GetChild(1).gameObject);
            }
        }
    }

    public void UpdateActive()
    {
        // In RocketArena the HUD never highlights or fades on weapon switches.
        if (LevelGenManager.CurrentMod == LevelGenManager.RunMod.RocketArena)
        {
            return;
        }
        vp_SimpleInventory inventory = StrafeMan_Controller.playerComponent.GetComponent<vp_SimpleInventory>();
        // The NoAmmo variant shares its base weapon's icon. The generic StrafePrimary id is
        // resolved to the actual primary gun's name before lookup.
        string current = inventory.GunIDToName((int)this.player.SetWeapon.Argument);
        current = current.Replace("NoAmmo", string.Empty);
        if (current == "StrafePrimary")
        {
            current = StrafeMan_Controller.playerComponent.GetPrimaryGunName();
        }
        // Reverse lookup of the last highlighted icon. If the weapon is unchanged, or has no icon,
        // the method returns without fading.
        string previous = (from kvp in this.WeaponIcons
                        where kvp.Value == this.prevSelect
                        select kvp.Key).FirstOrDefault<string>();
        if (previous == current)
        {
            return;
        }
        if (!this.WeaponIcons.ContainsKey(current))
        {
            return;
        }
        this.Fade(true);
        if (this.prevSelect != null)
        {
            this.SetSelected(this.prevSelect, false);
        }
        this.fadeout = 0f;
        this.SetSelected(this.WeaponIcons[current], true);
        this.prevSelect = this.WeaponIcons[current];
        // Each weapon counts as owned when its base and NoAmmo items together total exactly 1: 1 +
        // 0 and 0 + 1 show it, 0 dims it. The StrafePrimaryNoAmmo key is counted alone so no
        // NoAmmoNoAmmo name is queried.
        foreach (string key in this.WeaponIcons.Keys)
        {
            int count;
            if (key == "StrafePrimaryNoAmmo")
            {
                count = StrafeMan_Controller.playerComponent.myEventHandler.GetItemCount.Send(key);
            }
            else
            {
                count = StrafeMan_Controller.playerComponent.myEventHandler.GetItemCount.Send(key) + StrafeMan_Controller.playerComponent.myEventHandler.GetItemCount.Send(key + "NoAmmo");
            }
            this.SetInInventory(this.WeaponIcons[key], count == 1);
        }
        // A row stays shown if any active icon has alpha of at least 0.9; owned icons are 1 and
        // missing ones 0.2. Three visible rows resize the panel to 100 by 57.
        if (this.HideRows)
        {
            int visibleRows = 0;
            for (int i = 0; i < this.Groups.Length; i++)
            {
                WeaponUI[] componentsInChildren = this.Groups[i].GetComponentsInChildren<WeaponUI>(true);
                bool rowHasWeapon = false;
                for (int j = 0; j < componentsInChildren.Length; j++)
                {
                    if (componentsInChildren[j].gameObject.activeSelf)
                    {
                        if (componentsInChildren[j].GetComponent<Image>().color.a >= 0.9f)
                        {
                            rowHasWeapon = true;
                            break;
                        }
                    }
                }
                if (!rowHasWeapon)
                {
                    this.Groups[i].gameObject.SetActive(false);
                }
                else
                {
                    this.Groups[i].gameObject.SetActive(true);
                    visibleRows++;
                }
            }
            RectTransform mainRect = this.MainGroup.GetComponent<RectTransform>();
            mainRect.sizeDelta = new Vector2(100f, (float)(19 * visibleRows));
        }
    }

    /// <summary>
    /// Swaps the icon's sprite between its WeaponUI active and inactive sprites.
    /// </summary>
    public void SetSelected(GameObject go, bool isSelected)
    {
        if (isSelected)
        {
            go.GetComponent<Image>().sprite = go.GetComponent<WeaponUI>().active;
        }
        else
        {
            go.GetComponent<Image>().sprite = go.GetComponent<WeaponUI>().inactive;
        }
    }

    /// <summary>
    /// With HideIfNotPresent, missing weapons are deactivated; otherwise they stay visible at alpha
    /// 0.2, and owned ones at 1.
    /// </summary>
    public void SetInInventory(GameObject go, bool have)
    {
        if (this.HideIfNotPresent)
        {
            if (!have)
            {
                go.SetActive(false);
            }
            else
            {
                go.SetActive(true);
            }
        }
        else
        {
            Image image = go.GetComponent<Image>();
            Color color = image.color;
            color.a = ((!have) ? 0.2f : 1f);
            image.color = color;
        }
    }

    protected virtual void OnStart_SetWeapon()
    {
        this.UpdateActive();
    }
}
