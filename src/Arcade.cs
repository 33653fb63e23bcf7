/*
 * Runs a hidden arcade machine as a secret. When the player presses Interact while looking at it,
 * Update counts the secret, freezes enemies and starts the luftIntro coroutine. That coroutine
 * removes level nodes, spawns the intro prefab and letterboxes it. It then steps through its
 * screens and a randomly paced load bar, enables the LuftMan object and finally schedules
 * removeIntro to destroy the prefab. AlreadyLoading keeps the sequence to a single start per
 * instance.
 */
using UnityEngine;
using System.Collections;

public class Arcade : MonoBehaviour {

	Ray ray;
	RaycastHit hit;
	Camera playerCam;
	public float activateDistance = 1.5f;

	public AudioClip sound;

	GUITexture getPumped;
	GUITexture getPumpedLoadBar;
	GUITexture getPumpedHide;
	GUITexture splash;
	GUITexture pc13;
	GameObject luftintrostart;

	protected bool AlreadyLoading = false;

	// Use this for initialization
	void Start () {

		playerCam = Camera.main;
	}
	
	// Update is called once per frame
	void Update () {
		// The root check stops interaction while the player rig is inactive, for example while the
		// intro has it disabled.
		if (Input.GetButtonDown ("Interact") && playerCam.gameObject.transform.root.gameObject.activeInHierarchy && !AlreadyLoading) 
		{
			ray = new Ray (playerCam.transform.position, playerCam.transform.forward);
			if (Physics.Raycast (ray, out hit, activateDistance))
			{

				// Only a ray hitting this object's own collider counts, so a closer object in
				// between blocks activation.
				if (hit.collider == gameObject.GetComponent<Collider>())
				{
					AlreadyLoading = true;
					LevelGenManager.TheLevelGenManager.SecretsFoundThisLevel = LevelGenManager.TheLevelGenManager.SecretsFoundThisLevel + 1;

					AudioSource.PlayClipAtPoint(sound, transform.position);
					Enemy_Controller.Freeze();
					StartCoroutine("luftIntro");


				}
			}
		}

	}

	IEnumerator luftIntro()
	{		
        // Removes the LevelNode components, leaving their GameObjects in place.
        LevelNode[] nodes = FindObjectsOfType<LevelNode>();
        foreach (LevelNode ln in nodes)
        {
            Destroy(ln);
        }

		yield return new WaitForSeconds (0.3f);
		
		luftintrostart = Instantiate(Resources.Load ("luftIntro"), new Vector3 (0.5f, 0.5f, 4), Quaternion.identity) as GameObject;
		pc13 = luftintrostart.GetComponent<GUITexture>();

		Rect screen = new Rect(0, 0, Screen.width, Screen.height);
		
		Rect ourRect = new Rect(0, 0, 0, 0);
		
		// On wider-than-tall screens the intro gets a 4:3 area centred horizontally. For example,
		// at 1920x1080 the width is 1436.4, the offset is 241 px, and the normalized rect is about
		// (0.126, 0, 0.748, 1).
		if (screen.width > screen.height) {
			ourRect.height = screen.height;
			ourRect.width = screen.height * 1.33f;
			
			int xoffset = (int)(screen.width - ourRect.width) / 2;
			float oldL = (float)xoffset / screen.width;
			float percemtDiff = (float)ourRect.width / screen.width;
			
			luftintrostart.GetComponent<SafeAreaCameraAdjuster> ().UnscaledRect = new Rect (oldL, 0, percemtDiff, 1);
			AudioListener.volume = 0;

			ourRect.x = xoffset;
		}
		
		
		
		Component[] guis = luftintrostart.GetComponentsInChildren (typeof(GUITexture));
		foreach (Component c in guis) {
			GUITexture gT = ((GUITexture)c);
			// Each child GUITexture's role is chosen by its local z position truncated to an int,
			// so the prefab must place them at z 0 to 3.
			switch ((int)c.gameObject.transform.localPosition.z)
			{
			case 0:
			{
				getPumped = gT;
				break;
			}
			case 1:
			{
				getPumpedLoadBar = gT;
				break;
			}
			case 2:
			{
				getPumpedHide = gT;
				break;
			}
			case 3:
			{
				splash = gT;
				break;
			}
				
			}
				
		}


		StrafeMan_Controller.playerComponent.DisablePlayerForSecret(null);
		yield return new WaitForSeconds (1.5f);
		pc13.enabled = false; 
		yield return new WaitForSeconds (2f);
		splash.enabled = false; 
		yield return new WaitForSeconds (2f);
		float diff = -0.6f;
		// Each step moves the bar right by up to 1.2 after a wait of up to 0.2 s, so it takes at
		// least one step to go from -0.6 past 0.
		while (diff < 0) {
			getPumpedLoadBar.transform.localPosition = new Vector3 (diff, getPumpedLoadBar.transform.localPosition.y, getPumpedLoadBar.transform.localPosition.z);
			yield return new WaitForSeconds (Random.value * 0.2f);
			diff = diff + Random.value * 1.2f;
		}

		yield return new WaitForSeconds (0.5f);

		FindObjectOfType<SceneNodeManager>().LuftMan.gameObject.SetActive(true);
		AudioListener.volume = 1;
		Invoke ("removeIntro", 0.1f);

	}
	public void startLuft()
	{
		Application.LoadLevelAdditive ("Luftenstein");
	}
	public void removeIntro()
	{
		Destroy (luftintrostart);
	}

}
