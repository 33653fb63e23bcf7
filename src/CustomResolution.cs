/*
 * Two seconds after start, and only when Enabled, it spawns the render-texture prefab far from the
 * scene, resizes the texture on its child renderer to myResolution, and makes every scene camera
 * found at start draw into that texture.
 */
using UnityEngine;

public class CustomResolution : MonoBehaviour 
{
	public GameObject renderTexturePrefab;
	
	public Vector2 myResolution;
	
	private Camera[] cams;
	
	private GameObject ourNewCam;
	
	public bool Enabled;
	
	// Use this for initialization
	void Start () 
	{
		if(Enabled)
		{
			cams = FindObjectsOfType<Camera>();
			ourNewCam = Instantiate(renderTexturePrefab, new Vector3(2000f,2000f,2000f),Quaternion.identity) as GameObject;
		
			Invoke("ChangeRes",2);
		}
	}
	
	void ChangeRes()
	{
		RenderTexture tempTexture = ourNewCam.GetComponentInChildren<Renderer>().material.GetTexture(0) as RenderTexture;
		tempTexture.height =(int)myResolution.y;
		tempTexture.width =(int)myResolution.x;
			
		foreach(Camera c in cams)
		{
			// A camera on an object named exactly like this literal keeps its own render target.
			if(c.gameObject.name=="Camera enter name")
				continue;
			
			c.targetTexture = tempTexture;
		}
	}
}
