/*
 * Breaks scene lights and drops panels in stages. Start gathers every BossBrokenLight in the
 * scene, shuffles it and the panel list, and stores their starting counts. BreakStage then takes a
 * share of those counts from the end of each list, so each stage hits a fresh random subset. Stage
 * 3 handles everything still left.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class EndBossFlicker : MonoBehaviour
{
	public float[] PercentPerStage;

	public float[] FlickerPercentage;

	public List<BossBrokenLight> LightsToBreak = new List<BossBrokenLight>();

	protected int totalLights;

	public float[] PercentDropPerStage;

	public List<MeshRenderer> PanelsToDrop = new List<MeshRenderer>();

	protected int TotalPanels;

	private void Start()
	{
		this.LightsToBreak = UnityEngine.Object.FindObjectsOfType<BossBrokenLight>().ToList<BossBrokenLight>();
		vp_Utility.RandomizeList<BossBrokenLight>(this.LightsToBreak);
		this.totalLights = this.LightsToBreak.Count;
		vp_Utility.RandomizeList<MeshRenderer>(this.PanelsToDrop);
		this.TotalPanels = this.PanelsToDrop.Count;
	}

	public void BreakStage(int i)
	{
		if (i != 3)
		{
			// Share of the original total, not of what remains: with 0.25 and 40 lights,
			// RoundToInt(10) gives 10 lights this stage.
			int lightCount = Mathf.RoundToInt(this.PercentPerStage[i] * (float)this.totalLights);
			for (int j = 0; j < lightCount; j++)
			{
				if (this.LightsToBreak.Count == 0)
				{
					break;
				}
				// FlickerPercentage[i] is the chance a light flickers instead of breaking.
				if (UnityEngine.Random.value < this.FlickerPercentage[i])
				{
					this.LightsToBreak[this.LightsToBreak.Count - 1].SetFlicker();
				}
				else
				{
					this.LightsToBreak[this.LightsToBreak.Count - 1].Break();
				}
				this.LightsToBreak.RemoveAt(this.LightsToBreak.Count - 1);
			}
			int panelCount = Mathf.RoundToInt(this.PercentDropPerStage[i] * (float)this.TotalPanels);
			for (int k = 0; k < panelCount; k++)
			{
				if (this.PanelsToDrop.Count == 0)
				{
					break;
				}
				MeshRenderer meshRenderer = this.PanelsToDrop[this.PanelsToDrop.Count - 1];
				// Turning off isKinematic hands the panel to physics so it falls.
				meshRenderer.GetComponent<Rigidbody>().isKinematic = false;
				for (int l = 0; l < meshRenderer.materials.Length; l++)
				{
					// Unity's materials getter returns a copy, so the edited array is assigned
					// back; only the first material with _ReflectColor is blackened.
					Material[] materials = meshRenderer.materials;
					if (materials[l].HasProperty("_ReflectColor"))
					{
						materials[l].SetColor("_ReflectColor", Color.black);
						meshRenderer.materials = materials;
						break;
					}
				}
				this.PanelsToDrop.RemoveAt(this.PanelsToDrop.Count - 1);
			}
		}
		else
		{
			// The final stage acts on all remaining lights and panels without removing them, using
			// FlickerPercentage[3].
			for (int m = 0; m < this.LightsToBreak.Count; m++)
			{
				if (UnityEngine.Random.value < this.FlickerPercentage[i])
				{
					this.LightsToBreak[m].SetFlicker();
				}
				else
				{
					this.LightsToBreak[m].Break();
				}
			}
			for (int n = 0; n < this.PanelsToDrop.Count; n++)
			{
				MeshRenderer meshRenderer = this.PanelsToDrop[n];
				meshRenderer.GetComponent<Rigidbody>().isKinematic = false;
				for (int materialIndex = 0; materialIndex < meshRenderer.materials.Length; materialIndex++)
				{
					Material[] materials = meshRenderer.materials;
					if (materials[materialIndex].HasProperty("_ReflectColor"))
					{
						materials[materialIndex].SetColor("_ReflectColor", Color.black);
						meshRenderer.materials = materials;
						break;
					}
				}
			}
		}
	}
}
