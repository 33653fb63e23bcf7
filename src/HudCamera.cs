/*
 * Moves the view between the normal first-person pose and two helmet screens: stats, shown while
 * its button is held, and map, toggled by its button. helmScreen records the open screen, and
 * inMapView records which way the current transition runs. Each toggle moves this transform,
 * MainCamera and WeaponCamera together over ViewTransitionDuration of unscaled time. The map
 * camera or stats camera is switched on when a transition opens and off when a closing transition
 * ends. The player's LookingAtHUD flag is set from this state every frame.
 */
using UnityEngine;
using System.Collections;


/// <summary>
/// Handles viewing the HUD in stats mode and map mode.
/// Attaches to a copy of the main game camera. Moves both itself and the copy into map mode.
/// </summary>
public class HudCamera : MonoBehaviour {
	
	[SerializeField]
	private Transform MapViewTarget;

	[SerializeField]
	private Transform StatsViewTarget;
	
	[SerializeField]
	private Transform MainCamera;

	[SerializeField]
	private Transform WeaponCamera;

	[SerializeField]
	public float ViewTransitionDuration = 0.5f;
	
	protected Transform localTransform;
	protected Transform transitionTargetTransform;
	protected Transform cameraParent;
	
	protected bool inMapView;
	protected bool inTransition;
	
	protected float endTransitionTime;
	
	private const string NONE = "None";
	private const string MAP = "Map";
	private const string STATS = "Stats";
	
	private string helmScreen = NONE;

	private float statsKeyCounter;
	private bool statsKey;
	private bool statsKeyDown;
	
	public bool InMapView {
		get { return inMapView && !inTransition; }
	}

	
	GameObject mapCamera;
	private GameObject statsCamera;
	protected Camera mapCameraComponent;
	
	/// <summary>
	/// Only the object named HudCam looks up the map and stats cameras, and it switches both off
	/// one second later.
	/// </summary>
	void Start()
	{
		if (gameObject.name == "HudCam") {
			mapCamera = GameObject.Find ("MapCameraBoom");
			mapCameraComponent = mapCamera.GetComponent<Camera> ();
            statsCamera = GameObject.Find ("StatsScreenCamera");

            StartCoroutine(DisableCameras());
        }
	}

	private IEnumerator DisableCameras()
    {
        yield return new WaitForSeconds(1f);
        if (mapCamera != null) {
			mapCameraComponent.enabled = false;
		}

		if (statsCamera != null) {
            statsCamera.SetActive(false);

        }

	}
	
	/// <summary>
	/// b lets the reparenting run on the first enable only, so later enables leave the current pose
	/// alone.
	/// </summary>
	bool b=false;
	void OnEnable ()
	{
		if (!b) {
			b = true;
			// Parents this object under the vp_FPCamera object in the same hierarchy at zero
			// offset, and caches localTransform for Update.
			GameObject raggedyCam = transform.root.GetComponentInChildren<vp_FPCamera> ().gameObject;
			cameraParent = raggedyCam.transform;
			transform.parent = cameraParent;
			transform.localPosition = Vector3.zero;
			transform.localRotation = Quaternion.Euler (Vector3.zero);
			localTransform = transform;
		}
	}
	
	void Update ()
	{
		bool paused = MenuManager.Instance != null ? MenuManager.Instance.IsPaused () : false;
		
		if (MapViewTarget != null && StatsViewTarget != null) {
			
			// Screens respond while gameplay input is allowed or the game is paused, so pausing
			// can still close an open map.
			if (StrafeMan_Controller.playerComponent.myInput.AllowGameplayInput ||
				paused) {

				// Can open the map if:
				bool canUseMap = true;

				//   We are not regenerating
				if (LevelGenManager.TheLevelGenManager != null) {
					if (LevelGenManager.TheLevelGenManager.isUnloading ||
						LevelGenManager.TheLevelGenManager.isGenerating ||
						StrafeMan_Controller.playerComponent.PrimaryWeapon == StrafeMan_Controller.primaryGun.UnChoosen) {
						canUseMap = false;
					}
				}

				//   We are not in the menu
				//    handled by pause param
				
				bool mapKey = Input.GetButtonDown ("Map");

				if (canUseMap && Input.GetButton ("StatsScreen")) {
					// The stats button counts deltaTime, so the 0.4 threshold is in seconds of
					// holding.
					statsKeyCounter += Time.deltaTime;
				} else {
					statsKeyCounter = 0f;
				}

				// Holding past 0.4 seconds while unpaused turns stats mode on and freezes mouse
				// look. Releasing or pausing turns it off in the same frame.
				if (statsKeyCounter > 0.4f && !paused) {
					statsKey = true;	// stats mode
					StrafeMan_Controller.playerComponent.lookingAtStats = true;
					StrafeMan_Controller.playerComponent.myCamera.AllowMouseLook = false;
				} else {
					statsKey = false;	// not stats mode
					StrafeMan_Controller.playerComponent.lookingAtStats = false;
					StrafeMan_Controller.playerComponent.myCamera.AllowMouseLook = true;
				}

				// Opens stats from no screen once the key counts as held, and closes stats once it
				// no longer does.
				if ((helmScreen == NONE && statsKey) || (helmScreen == STATS && !statsKey)) {
					
					// Toggle view
					inMapView = !inMapView;
					
					// Toggle screen enum
					if (helmScreen == NONE) {
						helmScreen = STATS;
					} else {
						helmScreen = NONE;
					}
					
					// solve transition timing for view toggling
					if (inTransition) {
						// Reversing mid-transition mirrors the elapsed time. With a 0.5 s duration
						// reversed 0.2 s in, the new end lies 0.2 s ahead and percent resumes at
						// 0.6. Because from and to swap with inMapView, the pose continues from
						// where it was, and the target transform is kept.
						float completion_percent = Time.unscaledTime - (endTransitionTime - ViewTransitionDuration);
						endTransitionTime = Time.unscaledTime + completion_percent;
					} else {
						endTransitionTime = Time.unscaledTime + ViewTransitionDuration;
						inTransition = true;
						
						// Toggle camera. Handheld camera used for stats
						if (inMapView && statsCamera != null) {
							statsCamera.SetActive (true);
						}
						
						transitionTargetTransform = StatsViewTarget;
					}
				}


				// The map opens from no screen only when unpaused, allowed, and not partway toward
				// the stats target. An open map closes on the key, on pause, or as soon as map use
				// is no longer allowed.
				if ((helmScreen == NONE && mapKey && !paused && canUseMap && (!inTransition || transitionTargetTransform == MapViewTarget)) ||
					(helmScreen == MAP && (!canUseMap || mapKey || paused))) {
					
					// Toggle view
					inMapView = !inMapView;
					
					// Toggle screen enum
					if (helmScreen == NONE) {
						helmScreen = MAP;
					} else {
						helmScreen = NONE;
					}
					
					// solve transition timing for view toggling
					if (inTransition) {
						float completion_percent = Time.unscaledTime - (endTransitionTime - ViewTransitionDuration);
						endTransitionTime = Time.unscaledTime + completion_percent;
					} else {
						endTransitionTime = Time.unscaledTime + ViewTransitionDuration;
						inTransition = true;
						
						// Toggle camera. Fixed location camera used for map
						if (inMapView && mapCamera != null) {
							mapCameraComponent.enabled = true;
						}
						
						transitionTargetTransform = MapViewTarget;
					}
				}
				
				// Move camera if we are transitioning
				if (inTransition) {
					// Opening runs from the resting pose to the target's local pose. Closing runs
					// back to the resting pose, whose position sits slightly back on z.
					Quaternion from = inMapView ? Quaternion.identity : transitionTargetTransform.localRotation;
					Quaternion to = inMapView ? transitionTargetTransform.localRotation : Quaternion.identity;
					
					Vector3 fromPos = inMapView ? Vector3.zero : transitionTargetTransform.localPosition;
					Vector3 toPos = inMapView ? transitionTargetTransform.localPosition : new Vector3 (0f, 0f, -0.01999855f);

					float completion_percent = Time.unscaledTime
						- (endTransitionTime - ViewTransitionDuration);
					
					// percent passes 1 once the duration is over; Slerp and Lerp clamp it, so the
					// final frame lands exactly on the end pose before inTransition is cleared.
					float percent = completion_percent / ViewTransitionDuration;
					
					Quaternion _lerped = Quaternion.Slerp (from, to, percent);
					
					Vector3 _lerpedPos = Vector3.Lerp (fromPos, toPos, percent);
					
					localTransform.localRotation = _lerped;
					localTransform.localPosition = _lerpedPos;
					
					MainCamera.localRotation = _lerped;
					MainCamera.localPosition = _lerpedPos;
					
					WeaponCamera.localRotation = _lerped;
					WeaponCamera.localPosition = _lerpedPos;
					
					if (percent > 1f) {
						inTransition = false;
						
						// hide camera
						if (!inMapView) {
							if (mapCamera != null) {
								mapCameraComponent.enabled = false;
							}

							if (statsCamera != null)
                            {
                                statsCamera.SetActive(false);

                            }
						}
					}
				}
			} else {
				// When input is not allowed and the game is not paused, the stats flag is cleared
				// directly.
				StrafeMan_Controller.playerComponent.lookingAtStats = false;
			}
		}
		
		// This runs even without view targets and counts a transition in either direction as
		// looking at the HUD.
		if (inMapView || StrafeMan_Controller.playerComponent.lookingAtStats || inTransition) {
			StrafeMan_Controller.playerComponent.LookingAtHUD = true;
		} else {
			StrafeMan_Controller.playerComponent.LookingAtHUD = false;
		}
	}
	
}
