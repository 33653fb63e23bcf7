/*
 * Drives a breakable light fixture. Start hooks the fixture's death to Die, collects its Light
 * components and emissive renderer, makes sure a child has a collider and applies the chosen start
 * state. Die plays glass and spark sounds, spawns a spark effect and briefly flares the lights
 * before internal_Break hides all children and shows one random variant from MyLights. While
 * flickering, Update ticks at a fixed step and randomly switches the lights on or off.
 */
using UnityEngine;
using System.Collections.Generic;

public class BrokenLight : MonoBehaviour, IBreakableLight {
    public enum LightTypeOnStart
    { 
        On,
        Off,
        Broken,
        Flickering
    }

    protected Light[] myLight;
    private Renderer MainLight;
    protected bool _Broken = false;
    protected bool _Flickering = false;
    protected float baseIntensity = 0.0f;
    protected float baseRange = 0.0f;

    public List<GameObject> MyLights = new List<GameObject>();
    public LightTypeOnStart LightOnStart = LightTypeOnStart.On;
	// Use this for initialization

    protected Color OffColor = new Color(0.117f, 0.117f, 0.117f);

    protected float _DeltaBuildUp = 0;

    void Update()
    {
        _DeltaBuildUp += Time.deltaTime;
        // Fixed 0.02 s tick with carry-over: a 0.05 s frame runs UpdateLight once and keeps 0.03
        // s, so the next frame ticks again even if it is short; at most one tick runs per frame.
        if (_DeltaBuildUp >= 0.02f)
        {
            _DeltaBuildUp -= 0.02f;
            UpdateLight();
        }
    }
    void UpdateLight()
    {
        if (_Flickering)
        {
            // Each tick has a 7% chance to change state, split evenly between off and on.
            if(Random.value >0.93f)
            {
                if (Random.value >= 0.5f)
                {
                    if (_Broken)
                    {
                        TurnOffBroken();
                    }
                    else
                    {
                        TurnOffUnbroken();
                    }
                }
                else
                {
                    if (_Broken)
                    {
                        TurnOnBroken();
                    }
                    else
                    {
                        TurnOnUnBroken();
                    }
                }
            }
        }

    }

    void Start()
    {
        // The Break and SetOff calls below run after myLight and MainLight are set in this
        // method.
        gameObject.layer = LayerNumber.Static;

        HealthHandler.getHandler(gameObject).DiedCallbacks += Die;

        myLight = GetComponentsInChildren<Light>();

        Collider c = null;
        // c ends up as the first collider found on a child; MainLight is the renderer of a child
        // named light_emit.
        foreach (Transform child in transform)
        {
            if (c == null)
            {
                c = child.gameObject.GetComponent<Collider>();
            }
            if (child.gameObject.name == "light_emit")
            {
                MainLight = child.gameObject.GetComponent<Renderer>();
            }
        }
        if (c == null)
        {
			// When no child has a collider, a MeshCollider is added to the first child that has a
			// MeshRenderer.
			foreach (Transform child in transform) {
				if(child.gameObject.GetComponent<MeshRenderer>() != null) {
					child.gameObject.AddComponent<MeshCollider>();
					break;
				}
			}
        }
        if (myLight.Length == 0 && MainLight == null)
        {
            Destroy(this);
        }

        if (LightOnStart == LightTypeOnStart.Broken)
        {
            Break();
        }
        if (LightOnStart == LightTypeOnStart.Flickering)
        {
            SetFlicker();
        }
        if (LightOnStart == LightTypeOnStart.Off)
        {
            SetOff();
        }
    }

    public AudioClip[] glassSFX;
    public AudioClip[] sparkSFX;
    public UnityEngine.Audio.AudioMixerGroup group;
    protected void Die()
    {
        Quaternion quat = Quaternion.LookRotation(transform.forward);
		
        try
        {
			if(glassSFX != null && glassSFX.Length !=0) {
				Strafe_Utils.PlayAudioAt(glassSFX[Random.Range(0, glassSFX.Length)], this.transform.position, 2.5f, 15, 0, group, true, 0.95f, 1.15f);
			}
			if(sparkSFX != null && sparkSFX.Length !=0) {
				Strafe_Utils.PlayAudioAt(sparkSFX[Random.Range(0, sparkSFX.Length)], this.transform.position, 1, 10, 0, group, true, 0.9f, 1.1f);
			}
        }
		catch(System.Exception e) {
			Debug.LogError(e);
		}
        if (gameObject.name.Contains("ceiling"))
        {
            quat *= Quaternion.AngleAxis(90, Vector3.right);
            // Ceiling fixtures get the spark effect tilted 90 degrees and are spun by 0, 90 or 180
            // degrees around their up axis, since the integer Random.Range excludes 3.
            transform.rotation *= Quaternion.AngleAxis(90*Random.Range(0, 3), Vector3.up);
        }
        Instantiate(Resources.Load("sparkFixtures"), transform.position, quat);
        _Broken = true;
        for (int i = 0; i < myLight.Length; i++)
        {
            baseRange = myLight[i].range;
            baseIntensity = myLight[i].intensity;
            // The flare lasts 0.15 s, until internal_Break restores range and intensity.
            myLight[i].intensity = 8;
            myLight[i].range = baseRange * 6;
        }
        Invoke("internal_Break", 0.15f);

    }

    protected void internal_Break()
    {
        for (int i = 0; i < myLight.Length; i++)
        {
            myLight[i].range = baseRange;
            myLight[i].intensity = baseIntensity;
        }


        // Every child is hidden, then one random MyLights entry is shown and MainLight is switched
        // to the renderer of a child named light under the active child.
        foreach (Transform child in transform)
        {
            child.gameObject.SetActive(false);
        }        
        vp_Utility.RandomObject(MyLights).SetActive(true);
        foreach (Transform child in transform)
        {
            if (child.gameObject.activeSelf)
            {
                foreach (Transform child2 in child)
                {
                    if (child2.gameObject.name == "light")
                    {
                        MainLight = child2.GetComponent<Renderer>();
                    }
                }
            }
        }


    }

    public void TurnOffUnbroken()
    {
        for (int i = 0; i < myLight.Length; i++)
        {
            myLight[i].enabled = false;
        }
        // Writing to material gives this renderer its own material instance; OffColor greys the
        // emissive surface.
        if (MainLight != null)
            MainLight.material.color = OffColor;
    }
    public void TurnOnUnBroken()
    {
        for (int i = 0; i < myLight.Length; i++)
        {
            myLight[i].enabled = true;
        }
        if (MainLight != null)
            MainLight.material.color = Color.white;
    }

    public void TurnOffBroken()
    {
        for (int i = 0; i < myLight.Length; i++)
        {
            myLight[i].enabled = false;
        }
        if (MainLight != null)
            MainLight.material.color = OffColor;
    }
    public void TurnOnBroken()
    {
        for (int i = 0; i < myLight.Length; i++)
        {
            myLight[i].enabled = true;
        }
        if (MainLight != null)
            MainLight.material.color = Color.white;
    }
	
	public bool Doorlight = false;
    public void SetOff()
    {
		// Door lights ignore SetOff.
		if(Doorlight) return;
        if (_Broken)
        {
            TurnOffBroken();
        }
        else
        {
            TurnOffUnbroken();
        }
    }

    public void SetOn()
    {
        if (_Broken)
        {
            TurnOnBroken();
        }
        else
        {
            TurnOnUnBroken();
        }
    }

    public void SetFlicker()
    {
        _Flickering = true;
    }

    public void Break()
    {
		// A door light flickers as well as breaking.
		if(Doorlight) {
			SetFlicker();
		}
        Die();
    }
}
