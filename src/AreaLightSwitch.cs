/*
 * Switches a light fixture on and off by swapping the on/off material slots of its illumination
 * renderer and toggling its child Lights, together with any RTAreaLight on them. OnEnable records
 * which material slots currently show the on or off texture. Start maps each child Light to its
 * RTAreaLight and applies the start mode. In flicker mode, Update advances a 0.02 s timer, and
 * each step toggles the state with about a 7% chance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AreaLightSwitch : MonoBehaviour, IBreakableLight
{
    public enum LightTypeOnStart
    {
        On,
        Off,
        Broken,
        Flickering
    }
    /// <summary>
    /// Filled in Start, with a null value for lights that have no RTAreaLight, which Off and On
    /// then skip.
    /// </summary>
    protected Dictionary<Light, RTAreaLight> LightToAreaLightDict = new Dictionary<Light, RTAreaLight>();
    public Material On_mat;
    public Material Off_mat;
    protected Material[] CopiedMaterials;
    protected bool _On = true;
    /// <summary>
    /// Indices into CopiedMaterials of the slots showing the on or off texture; only these slots
    /// are swapped.
    /// </summary>
    protected List<int> MatIndex = new List<int>();
    public Renderer R; //Renderer of the light illumination mesh
    public Light[] myLights;
    protected bool _Flicker = false;
    public LightTypeOnStart LightOnStart = LightTypeOnStart.On;

    protected float _DeltaBuildUp = 0;
    
    public void Update()
    {
        if (!_Flicker)
            return;
        _DeltaBuildUp += Time.deltaTime;
        // Fixed 0.02 s steps keep the flicker rate independent of frame rate. For example, a 0.05
        // s frame runs two steps and carries 0.01 s over to the next frame.
        while (_DeltaBuildUp >= (0.02f))
        {
            _DeltaBuildUp -= (0.02f);
            Flicker();
        }

    }
    private void Flicker()
    {
        // Values above 0.93 toggle the state, about 7% per step. Because each branch returns, one
        // step toggles at most once.
        if (UnityEngine.Random.value > 0.93f)
        {
            if(this._On)
            {
                this.Off();
                return;
            }
            if (!this._On)
            {
                this.On();
                return;
            }
        }
    }

    public void OnEnable()
    {
        if (R == null)
            R = GetComponent<Renderer>();
        // Renderer.materials returns this renderer's own instances, so edits assigned back do not
        // touch other objects using the same materials.
        CopiedMaterials = R.materials;
        for (int i = 0; i < CopiedMaterials.Length; i++)
        {
            // Slots are matched by mainTexture rather than by material reference, so On_mat and
            // Off_mat must both be assigned here.
            if (CopiedMaterials[i].mainTexture == On_mat.mainTexture|| CopiedMaterials[i].mainTexture == Off_mat.mainTexture)
            {
                MatIndex.Add(i);
            }

        }
    }

    public void Start()
    {
        myLights = GetComponentsInChildren<Light>();
        for (int i = 0; i < myLights.Length; i++)
        {
            LightToAreaLightDict.Add(myLights[i], myLights[i].GetComponent<RTAreaLight>());
        }

        // The On mode has no branch, so the fixture keeps its authored state.
        if (LightOnStart == LightTypeOnStart.Broken)
        {
            this.Break();
        }
        if(LightOnStart == LightTypeOnStart.Flickering)
        {
            this.SetFlicker();
        }
        if(LightOnStart == LightTypeOnStart.Off)
        {
            SetOff();
        }

    }
    public void Off()
    {
        _On = false;
        for (int i = 0; i < MatIndex.Count; i++)
        {
            // An unset Off_mat leaves the recorded slots unchanged, though the lights are still
            // disabled.
            if (Off_mat == null)
                continue;
            CopiedMaterials[MatIndex[i]] = Off_mat;
        }
        R.materials = CopiedMaterials;

        for (int i = 0; i < myLights.Length; i++)
        {
            Light L = myLights[i];
            L.enabled = false;
            RTAreaLight Aa = LightToAreaLightDict[L];
            if (Aa != null)
            {
                Aa.enabled = false;
            }
        }
    }
    public void On()
    {
        _On = true;
        for (int i = 0; i < MatIndex.Count; i++)
        {
            CopiedMaterials[MatIndex[i]] = On_mat;
        }
        R.materials = CopiedMaterials;

        for (int i = 0; i < myLights.Length; i++)
        {
            Light L = myLights[i];
            L.enabled = true;
            RTAreaLight Aa = LightToAreaLightDict[L];
            if (Aa != null)
            {
                Aa.enabled = true;
            }
        }
    }
    public void SetOff()
    {
        this.Off();
    }

    public void SetOn()
    {
        this.On();
    }

    public void SetFlicker()
    {
        _Flicker = true;
    }

    public void Break()
    {
    }
}
