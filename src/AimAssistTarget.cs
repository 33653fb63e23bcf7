/*
 * Exposes a look-speed factor: one minus the inspector-set reduction.
 */
using UnityEngine;

internal class AimAssistTarget : MonoBehaviour
{
	public float LookSpeed
	{
		get
		{
            return 1 - lookSpeedReduction;
		}
	}

    [Range(0, 1)]
	[SerializeField]
	private float lookSpeedReduction = 0.5f;
}
