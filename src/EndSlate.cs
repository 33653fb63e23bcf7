/*
 * Fades an end-screen GUITexture in over FadeTime seconds while fading the global audio volume out
 * to match, so after 1 second the alpha is 0.5 and the volume is 0.5.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class EndSlate : MonoBehaviour 
{
	GUITexture texture;
	float FadeTime = 2.0f;
	float currentAlpha;
	protected float time = 0f;

	public bool unloading;

	// Use this for initialization
	void Start () 
	{
		texture = GetComponent<GUITexture>();
		texture.color = new Color(texture.color.r, texture.color.g, texture.color.b, currentAlpha);
	}
	
	// Update is called once per frame
	void Update () 
	{
		time += Time.deltaTime;
		currentAlpha += Time.deltaTime / FadeTime;
		currentAlpha = Mathf.Clamp01(currentAlpha);
		texture.color = new Color(texture.color.r, texture.color.g, texture.color.b, currentAlpha);
		AudioListener.volume = 1.0f - currentAlpha;
		// After 5 seconds any key returns to scene 0 once; unloading blocks repeats while the load
		// completes.
		if (time > 5 && Input.anyKeyDown && !unloading)
		{
			unloading = true;
			SceneManager.LoadScene(0);
			Strafe_Pooling.resetPools();
			Resources.UnloadUnusedAssets();
		}
	}
}
