/*
 * Tints this skinned mesh's second material green, with alpha following the player's loaded
 * StrafeSkeletor ammo.
 */
using UnityEngine;

public class SkeletorGlow : MonoBehaviour
{
	private void Start()
	{
		this.Rend = base.GetComponent<SkinnedMeshRenderer>();
	}

	private void Update()
	{
		// Alpha = ammo / 40 × 194 / 255 in float math, so 20 ammo gives 0.5 × 0.761 ≈ 0.38 and 40
		// ammo gives ≈ 0.76.
		this.Rend.materials[1].SetColor("_TintColor", new Color(0.07450981f, 0.36078432f, 0.019607844f, (float)StrafeMan_Controller.playerComponent.myEventHandler.GetLoadedAmmo.Send.Invoke("StrafeSkeletor") / 40f * 194f / 255f));
	}

	private SkinnedMeshRenderer Rend;
}
