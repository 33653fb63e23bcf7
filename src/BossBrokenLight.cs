/*
 * Drives a breakable light. Start finds the child Light and the first child renderer whose
 * material has an _Illum property, and SetOn and SetOff switch both together. Once SetFlicker is
 * called, FixedUpdate toggles them at random, and Break switches them off and removes only this
 * component.
 */
using UnityEngine;

public class BossBrokenLight : MonoBehaviour, IBreakableLight {

	public MeshRenderer selfIllumMesh; //Attaches automatically
	public Light myLight; //Attaches automatically

	protected bool flickering;
	protected bool on = true;

	public void Break()
	{
		SetOff();
		Destroy (this);
	}

	public void SetFlicker()
	{
		flickering = true;
	}

	public void SetOff()
	{
		if  (myLight != null && selfIllumMesh != null)
		{
			myLight.enabled = false;
			selfIllumMesh.material.SetTextureScale("_Illum", Vector2.zero); //Sets the Illum lightmap off
		}
	}

	public void SetOn()
	{
		if  (myLight != null && selfIllumMesh != null)
		{
			myLight.enabled = true;
			selfIllumMesh.material.SetTextureScale("_Illum", Vector2.one); //Sets the Illum lightmap on
		}
	}

	void Start()
	{
		myLight = GetComponentInChildren<Light> ();
		MeshRenderer[] rends = GetComponentsInChildren<MeshRenderer> ();
		foreach (MeshRenderer m in rends) 
		{
			if (m.material.HasProperty ("_Illum")) 
			{
				selfIllumMesh = m;
				break;
			}
		}
	}

	void FixedUpdate()
	{
		if (flickering) 
		{
			// About 7% of fixed steps pass this check and half of those toggle, so roughly 3.5% of
			// steps flip the light.
			if (Random.value > 0.93f) 
			{
				if (Random.value >= 0.5) 
				{
					if (on) 
					{
						on = false;
						SetOff ();
					} else 
					{
						on = true;
						SetOn ();
					}
				}
			}
		}
	}


}
