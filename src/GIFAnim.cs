using UnityEngine;

//add this script to an object that has an animated character.
//as well as the Material for said character has already
//been set-up with the rarely used SetTextureScale and SetTextureOffset properties

public class GIFAnim : MonoBehaviour {

	public int XTiles = 24;
	public int YTiles = 1;
	public float framesPerSecond = 10.0f;
	public bool DontChangeTextureScale =false;
	Renderer MyRend;
	float Timer = 0;

	// Use this for initialization
	void Start () {
		MyRend = GetComponent<Renderer> ();
	}
	
	// Update is called once per frame
	void Update () {
		//timer is used instead of Time to allow for
		//frame rate changes
		Timer += Time.unscaledDeltaTime;

		//calculate index
		int index = (int)(Timer * framesPerSecond);

		//repeat when exhausting all frames
		index = index % (XTiles * YTiles);

		// Size of every tile
		Vector2 size = new Vector2 (1.0f / XTiles, 1.0f / YTiles);
		
		// split into horizontal and vertical index
		int uIndex = index % XTiles;
		// Rows count from the top: with 4x2 tiles, index 5 is column 1, row 1.
		int vIndex = index / XTiles;

		// build offset
		// v coordinate is the bottom of the image in opengl so we need to invert.
		Vector2 offset = new Vector2 (uIndex * size.x, 1.0f - size.y - vIndex * size.y);

		// Material creates a per-renderer instance, so other objects using this material stay
		// unaffected.
		MyRend.material.SetTextureOffset ("_MainTex", offset);

		//optional, modify the texture tiling to increase or reduce the scale of the character
		if (!DontChangeTextureScale)
			MyRend.material.SetTextureScale("_MainTex", size);
	}
	//call this to change framerate
	public void ChangeFramerate(float FPS)
	{
		framesPerSecond = FPS;
		// Resetting the timer restarts from frame 0 and avoids a jump to another frame.
		Timer = 0;
	}
}
