/*
 * Times a speed-zone run and tracks what share of its enemies have been killed. StartSpeedZone
 * records the unscaled start time and starts a timer display that refreshes once per second. It
 * also takes one Enemy_Controller from each SectrSpawner, looking on the spawner or any child
 * including inactive ones, and subscribes to that enemy's death callback. Each death updates the
 * percentage text. EndSpeedZone records the end time, renders the active cameras into the
 * end-screen texture, hides the player's HUD and cameras, and activates the leaderboard. The
 * static entry points go through the instance set in Start, so Start must run before any of them
 * is called.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class E3SpeedZoneGameController : MonoBehaviour {
	[SerializeField]
	private GUIText timerText;
	[SerializeField]
	private GUIText enemyPercentageText;
	[SerializeField]
	private RenderTexture endScreenTexture;
	[SerializeField]
	private GameObject Leaderboard;

	private static E3SpeedZoneGameController instance;

	private bool started;
	private float startTime;
	private float endTime;
	private int deadEnemies;
	private float enemyDeathPercentage;
	private List<Enemy_Controller> allEnemies = new List<Enemy_Controller>();

	public static bool ActiveAndEnabled {
		get {
			// False before Start has assigned the instance, or while the component is disabled.
			return instance != null && instance.isActiveAndEnabled;
		}
	}
	
	// Use this for initialization
	void Start () {
		instance = this;
		
		started = false;
		startTime = endTime = 0f;
		deadEnemies = 0;
		enemyDeathPercentage = 0f;
	}
	
	public static void StartSpeedZone() {
		instance.StartSpeedZone_Impl();
	}
	
	public static void EndSpeedZone() {
		instance.EndSpeedZone_Impl();
	}

	public static float ElapsedTime {
		get {
			// Meaningful only after EndSpeedZone has set endTime, which happens just before the
			// leaderboard is activated and reads this value.
			return instance.endTime - instance.startTime;
		}
	}
	
	private void StartSpeedZone_Impl() {
		startTime = Time.unscaledTime;
		
		StartCoroutine(TimerCount());
		
		SectrSpawner[] spawners = UnityEngine.Object.FindObjectsOfType<SectrSpawner>();
		foreach (SectrSpawner spawner in spawners) {
			Enemy_Controller e = spawner.GetComponent<Enemy_Controller>();
			if (e == null) {
				e = spawner.GetComponentInChildren<Enemy_Controller>(true);
			}
			if (e != null) {
				allEnemies.Add(e);
			}
		}
		
		foreach (Enemy_Controller e in allEnemies) {
			e.DeathCallback += OnMobDeath;
		}
	}
	
	private void EndSpeedZone_Impl() {
		if (enemyDeathPercentage < 0.9f) {
			UnityEngine.Debug.Log("BOOP HERE OR SOMETHING");
		}
		
		endTime = Time.unscaledTime;
		
		//render everything on the currently OnScreen cameras to a render texture
		List<Camera> cameras = new List<Camera>(Camera.allCameras);
		// Lowest depth renders first, so higher-depth cameras draw over it in the shared texture,
		// as they do on screen.
		cameras.Sort(this.CameraCompare);
		foreach (Camera camera in cameras) {
			// Cameras that already render to their own texture are skipped. Resetting
			// targetTexture to null afterwards returns each camera to the screen.
			if (camera.isActiveAndEnabled && camera.targetTexture == null) {
				camera.targetTexture = endScreenTexture;
				camera.Render();
				camera.targetTexture = null;
			}
		}
		
		StrafeMan_Controller.playerComponent.HudGameObject.SetActive(false);
		
		Camera[] cams = StrafeMan_Controller.playerGameObject.GetComponentsInChildren<Camera>();
		foreach (Camera c in cams) {
			c.enabled = false;
		}

		Leaderboard.SetActive (true);
	}

	//sort cameras in ascending order of depth; i.e. lowest first
	private int CameraCompare(Camera a, Camera b) {
		if (a.depth == b.depth) {
			return 0;
		} else if (a.depth < b.depth) {
			return -1;
		} else {
			return 1;
		}
	}
	
	//someone died
	private void OnMobDeath(Enemy_Controller mob) {
		// Unsubscribing means a second death callback from the same mob is not counted again.
		mob.DeathCallback -= OnMobDeath;
		
		++deadEnemies;
		// For example, 9 dead out of 10 collected gives 0.9, which shows "%90" and crosses the 0.9
		// threshold that turns the text green.
		enemyDeathPercentage = (float)deadEnemies / (float)allEnemies.Count;

		enemyPercentageText.text = "%" + Mathf.RoundToInt(enemyDeathPercentage*100f);
		
		if (enemyDeathPercentage >= 0.9f) {
			Color c = enemyPercentageText.color;
			c.r = 0f;
			c.g = 1f;
			c.b = 0f;
			enemyPercentageText.color = c;
		}
	}
	
	private IEnumerator TimerCount() {
		// The loop ends once EndSpeedZone sets endTime to a nonzero value. Unscaled time keeps the
		// clock running at real speed whatever the time scale. For example, 125.4 s rounds to 125
		// and shows "2:05".
		while (endTime == 0f) {
			float elapsedTime = Time.unscaledTime - startTime;
			
			int roundedElapsedTime = Mathf.RoundToInt(elapsedTime);
			int min = roundedElapsedTime / 60;
			int secs = roundedElapsedTime % 60;
			
			timerText.text = min + ":" + secs.ToString("D2");
			
			yield return new WaitForSecondsRealtime(1f);
		}
	}
}
