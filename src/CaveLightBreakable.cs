/*
 * Controls a breakable cave light made of child Light components and renderers whose materials
 * have an _Illum property. Other scripts toggle it through SetOn, SetOff and SetFlicker, or
 * through the inspector booleans on and off. Break ends it with a short bright flash and is called
 * directly or when the child HealthHandler reports death. After that, every state change is
 * ignored.
 */
using System.Collections.Generic;
using UnityEngine;

public class CaveLightBreakable : MonoBehaviour, IBreakableLight{
    private List<Renderer> worthWhileMats;

    private Light[] myLights;

    protected bool _Flickering = false;

    public bool on;
    public bool off;

    protected bool _actuallyOff = false;
    protected bool _broken = false;


    public static void CheckAllCaveLights()
    {
        var lights = FindObjectsOfType<CaveLightBreakable>();
        // An exception from any light ends the loop silently, leaving the lights after it in the
        // array unchecked.
        try
        {
            for (int i = 0; i < lights.Length; i++)
            {
                lights[i].CheckLight();
            }
        }
        catch { }

    }

    /// <summary>
    /// Function returns true if the light can be safely lit (not moved away from attachment point or destroyed), and false if it cannot be, and has been removed entirely to save performance.
    /// </summary>
    protected bool CheckLight()
    {
        if (name.Contains("Cave_Wall_light"))
        {
            // Looks for colliders within 0.4 units; only ones other than its own and not belonging
            // to another wall light count.
            var colliders = Physics.OverlapSphere(transform.position, 0.4f);
            var myColl = GetComponent<Collider>();
            bool removeMe = false;
            for (int i = 0; i < colliders.Length; i++)
            {
                if (colliders[i] != myColl && !colliders[i].name.Contains("Cave_Wall_light"))
                {
                    removeMe = true;
                    break;
                }

            }


            // A wall light with no such collider nearby is destroyed, and false tells the caller
            // to stop using it.
            if (!removeMe)
            {
                
                Destroy(gameObject);

                return false;
            }
        }

        return true;
    }

    public void Break()
    {
        if (!CheckLight())
        {
            return;
        }
        HealthHandler health = GetComponentInChildren<HealthHandler>();
        // A HealthHandler that exists but is disabled makes Break do nothing.
        if (health != null && !health.enabled)
        {
            return;
        }
        if (health != null)
        {
            health.sendDamage(gameObject, health, "B", 1000000);
        }
        _broken = true;
        if (myLights == null)
        {
            return;
        }
        // Each light is detached from the fixture, given six times its range and intensity 8, and
        // destroyed 0.15 seconds later; the null check covers a light already gone before the
        // timer fires.
        foreach (var l in myLights)
        {
            l.enabled = true;
            l.gameObject.transform.parent = null;
            l.range *= 6;
            l.intensity = 8;
            vp_Timer.In(0.15f, () => { if (l != null) { Destroy(l.gameObject); } });
        }

    }

    public void SetFlicker()
    {
        if (_broken)
            return;
        if (_actuallyOff)
            return;
        _Flickering = true;
    }
    public void SetOff()
    {
        if (_broken)
            return;
        _actuallyOff = true;
        TurnOff();
    }

    public void TurnOff()
    {
        // TurnOn and TurnOff use the lists filled in Start, so they must not run before it; they
        // leave _actuallyOff alone, so flicker can swap visuals without changing the requested
        // state.
        for (int i = 0; i < worthWhileMats.Count; i++)
        {
            worthWhileMats[i].material.SetTextureScale("_Illum",Vector2.zero);
        }
        for (int i = 0; i < myLights.Length; i++)
        {
            myLights[i].enabled = false;
        }
    }
    public void SetOn()
    {
        if (_broken)
            return;
        _actuallyOff = false;
        TurnOn();
    }

    public void TurnOn()
    {
        for (int i = 0; i < worthWhileMats.Count; i++)
        {
            worthWhileMats[i].material.SetTextureScale("_Illum", Vector2.one);
        }
        for (int i = 0; i < myLights.Length; i++)
        {
            myLights[i].enabled = true;
        }
    }

    // Use this for initialization
    void Start() {
        if (GetComponentInChildren<HealthHandler>() == null)
        {
            // Without a HealthHandler the component removes itself, though the rest of Start still
            // runs this frame.
            Destroy(this);
        }
        else
        {
            GetComponentInChildren<HealthHandler>().DiedCallbacks += Break;
        }

        myLights = GetComponentsInChildren<Light>();


        worthWhileMats = new List<Renderer>();
        var renderers = GetComponentsInChildren<Renderer>();
        for (int i = 0; i < renderers.Length; i++)
        {
            if (renderers[i].sharedMaterial.HasProperty("_Illum"))
            {
                worthWhileMats.Add(renderers[i]);
            }
        }
    }
    // Update is called once per frame
    void Update() {
        // The inspector flags act as one-shot triggers: each is cleared as soon as it is handled.
        if(on)
        {
            on = false;
            SetOn();
        }
        if(off)
        {
            off = false;
            SetOff();
        }
    }

    void FixedUpdate() {
        if (_Flickering && !_actuallyOff && !_broken)
        {
            // Each physics step while flickering has a 7% chance to switch, split evenly, so about
            // 3.5% of steps turn the light off and 3.5% turn it on.
            if(Random.value > 0.93f)
            {
                if(Random.value >= 0.5f)
                {
                    TurnOff();
                }
                else
                {
                    TurnOn();
                }
            }
        }
    }
}
