/*
 * Stores one brush preset's settings: name, texture, scale, distance, spacing, detail and a
 * stop-painting flag.
 */
using UnityEngine;

public class PlaygroundBrushPresetC : MonoBehaviour
{
	public string presetName = "Brush";
	public Texture2D texture;
	public float scale = 1f;
	public float distance = 10000f;
	public float spacing = 0.1f;
	public ParticlePlayground.BRUSHDETAILC detail;
	public bool exceedMaxStopsPaint;
}
