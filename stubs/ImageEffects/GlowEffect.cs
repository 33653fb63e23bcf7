// Stand-in for the legacy Unity Pro GlowEffect camera script: keeps its settings; nothing is rendered.
using UnityEngine;

public class GlowEffect : MonoBehaviour
{
	public float glowIntensity = 1.5f;
}
