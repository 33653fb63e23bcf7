/*
 * Destructible rubble wall that also acts as a KeyDoor. Damage reported through HealthHandler
 * moves it through staged rubble sets as health falls, with dust, sounds and a shake of the
 * current rocks. Damage per frame is capped by MaxDamagePerFrame, and Update clears the running
 * total. The first hit opens the controlled portal. When level generation finishes, InitAfterGen
 * sets the rubble layer, lowers rocks to follow the ground slope and shows or hides the tutorial
 * props.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Audio;

public class CanyonBlockade : KeyDoor, IHandlesHealth {

	HealthHandler myHealth;
    protected float startHealth;
	public GameObject[] rubble;
    public GameObject[] rubblePlanes;
	public AudioClip hitSFX;
	public AudioClip[] damageSFX;
	public AudioClip finishedSFX;
	public AudioClip[] AttachingSFX;
	public AudioMixerGroup group;
	public GameObject AttachPosition;
	public GameObject currentRubble;
	public float ShakeLength = 0;
	public float ShakeAmplitude = 0;
	public float ShakeRate = 0;
	protected bool Rumbling;
	protected float _timeSpent;
	protected List<Vector3> _rockPos;
	protected bool _opened;
	public GameObject NormalTransitionDust;
	public GameObject FinishTransitionDust;

	public float MaxDamagePerFrame = 50.0f;
	private float damagePitch = 0.8f;
	/// <summary>
	/// Running total of damage accepted this frame; Update resets it, so the cap applies per frame.
	/// </summary>
	protected float damageThisFrame = 0.0f;

	// tutorial objects
	public bool Tutorial;
	public GameObject Tut_Corpse;
	public GameObject Tut_Barrel;
	public GameObject Tut_GhostBarrel;

	public Light VisionLight;

	/// <summary>
	/// Clamps each hit so the frame total never passes the cap. Example: 40 already taken, cap 50,
	/// hit of 30 becomes 30 - (70 - 50) = 10, and any later hit that frame is set to 0.
	/// </summary>
	public void handleDamage(ref HealthHandler.DamageInfo damageInfo){
		if (this.damageThisFrame >= MaxDamagePerFrame){
			damageInfo.Damage = 0.0f;
			return;
		}
		else if (damageThisFrame < MaxDamagePerFrame && damageThisFrame + damageInfo.Damage >= MaxDamagePerFrame){
			damageInfo.Damage -= (damageThisFrame + damageInfo.Damage) - MaxDamagePerFrame;
		}
		this.damageThisFrame += damageInfo.Damage;
        if (!_opened) {
            Open();
            _opened = true;
        }


		// A FusionBarrel hit sets health straight to 0, so the stage check below selects the final
		// rubble set.
		if (damageInfo.Source == "FusionBarrel") {
			myHealth.health = 0.0f;
		}
		if (myHealth.health == 0 && VisionLight != null && VisionLight.isActiveAndEnabled){
			VisionLight.enabled = false;
		}
		for (int i = 0; i < rubble.Length; i++) {
            // Active stage is (n-1) - ceil(health/startHealth * (n-1)). With 4 sets: full health
            // gives 0, half health gives 3 - ceil(1.5) = 1, zero health gives 3, the last set.
            if (i == (rubble.Length - 1) - (Mathf.CeilToInt((myHealth.health / startHealth) * (rubble.Length - 1)))) {
                if (i < rubblePlanes.Length) {
                    rubblePlanes[i].SetActive(true);
                }
				rubble[i].SetActive (true);
				if (currentRubble != rubble [i]) {
					
					// Moving to any stage except the last plays normal dust and a random damage
					// sound; the last stage plays the finish dust and sound instead.
					if (i != rubble.Length - 1) {
						Instantiate (NormalTransitionDust, transform.position, transform.rotation);
						if (damageSFX != null){
							Strafe_Utils.PlayAudioAt(SeededRandom.GetSeededRandom(this.damageSFX, (double)Random.value),transform.position,1.0f,1.0f,0.0f,group,true,1.0f,1.01f);
						}
					} else {
						Instantiate (FinishTransitionDust, transform.position, transform.rotation);

						Strafe_Utils.PlayAudioAt (finishedSFX, transform.position, 1.0f, 6.0f, 0.0f, group, true, 1.0f, 1.01f);
					}
					currentRubble = rubble [i];
					// Positions of the new set are recorded so Shake jitters around them and
					// restores them afterwards.
					RecordCurrentRockPositions ();
					this.StopCoroutine ("Shake");
				}
			} else {
                if (i < rubblePlanes.Length) {
                    rubblePlanes[i].SetActive(false);
                }
				rubble [i].SetActive (false);
			}
		}
		// A hit while already shaking only resets the timer, which lengthens the current shake
		// rather than starting a second one.
		if (Rumbling == false) {
			this.StartCoroutine (Shake(this.ShakeLength, this.ShakeAmplitude, this.ShakeRate)); 
		} else {
			this._timeSpent = 0;
			}
		if (hitSFX != null) {
			Strafe_Utils.PlayAudioAt (hitSFX, transform.position, 1.0f, 1.0f, 0.0f, group, true, this.damagePitch, 1.01f);
			// Each hit raises the pitch of the hit sound by 0.025, so repeated hits climb in
			// pitch.
			damagePitch += 0.025f;
		}
		}
	void Start () {
		this._rockPos = new List<Vector3> ();
		myHealth = GetComponent<HealthHandler>();

        myHealth.declareInterest(this);
        // Only the first rubble set starts visible; its rock positions are recorded as the
        // baseline for shaking.
        for (int i = 0; i < rubble.Length; i++) {
			if (i != 0) {
                if (i < rubblePlanes.Length) {
                    rubblePlanes[i].SetActive(false);
                }
                rubble [i].SetActive (false);
			} else {
				this.currentRubble = rubble [i];
				this.RecordCurrentRockPositions ();
                if(i < rubblePlanes.Length) {
                    rubblePlanes[i].SetActive(true);
                }
                rubble [i].SetActive (true);
			}
		}
        // startHealth is taken here, so the stage formula measures health against its value at
        // Start.
        startHealth = myHealth.health;
        // Unsubscribed in OnDestroy so the manager does not call back into a destroyed blockade.
        LevelGenManager.TheLevelGenManager.DoneGenerating += InitAfterGen;
	}
    private void OnDestroy() {
        LevelGenManager.TheLevelGenManager.DoneGenerating -= InitAfterGen;
    }
	void Update(){
		this.damageThisFrame = 0.0f;
	}
	protected void InitAfterGen(){
		this.setLayer();
		this.AdjustRockHeights();
		this.SetUpTutorial();
	}
	public void PlayAttach(){
		Strafe_Utils.PlayAudioAt(AttachingSFX[Random.Range(0,AttachingSFX.Length)],AttachPosition.transform.position,1.0f,1.0f,0.0f,group,true,1.0f,1.01f);
		}
    protected void SetUpTutorial() {
        if (this.Tut_Barrel == null || this.Tut_Corpse == null || this.Tut_GhostBarrel == null) { return; }
        if (Tutorial) {
            Tut_Barrel.SetActive(true);
            Tut_Corpse.SetActive(true);
        } else {
            Tut_Corpse.SetActive(false);
            Tut_Barrel.SetActive(false);
        }
    }

    /// <summary>
    /// Each step adds shakeRate to _timeSpent and waits shakeRate seconds, so length 1 with rate
    /// 0.05 gives 20 jitters. _rockPos is indexed by child order and must match currentRubble's
    /// children.
    /// </summary>
    IEnumerator Shake(float length, float amplitude, float shakeRate) {
		this._timeSpent = 0.0f;
		this.Rumbling = true;
		while (this._timeSpent < length) {
			this._timeSpent += shakeRate;
			for(int i = 0; i < this.currentRubble.transform.childCount;i++){
				this.currentRubble.transform.GetChild(i).position = this._rockPos[i] + (Random.insideUnitSphere * amplitude);
			}
			yield return new WaitForSeconds(shakeRate);
		}

		// Rocks return to their recorded positions once the shake ends.
		for(int i = 0; i < this.currentRubble.transform.childCount;i++){
			this.currentRubble.transform.GetChild(i).position = this._rockPos[i];
		}
		this.Rumbling = false;

	}
	/// <summary>
	/// Opening only clears the Closed flag on the controlled portal, if one is set.
	/// </summary>
	public override void Open()
	{
		if(this.ControlledPortal != null)
		{
			this.ControlledPortal.SetFlag(SECTR_Portal.PortalFlags.Closed, false);
		}
	}
	protected void RecordCurrentRockPositions(){
		this._rockPos.Clear();
		for(int i = 0; i < this.currentRubble.transform.childCount; i++){
			_rockPos.Add(this.currentRubble.transform.GetChild(i).position);
		}
	}
	protected void setLayer(){
		foreach(GameObject rock in this.rubble){
			rock.layer = LayerNumber.EnemiesFlying;
		}
	}
	/// <summary>
	/// Casts down at rubble[0] and 7 units along its forward axis; the difference in hit distance
	/// is the ground drop over that span. Either miss leaves the rocks unchanged. Every child rock
	/// is then lowered in proportion to how far along that span it sits.
	/// </summary>
	protected void AdjustRockHeights(){
		float dist1 = 0.0f;
		float dist2 = 0.0f;
		Ray downRay = new Ray (this.rubble[0].transform.position + Vector3.up, Vector3.down);
		RaycastHit hit;
		if(Physics.Raycast(downRay,out hit,4f,Strafe_Utils.OnlyTheseLayers(new int[] { LayerNumber.World }))){
			dist1 = hit.distance;
		}
		else {
			return;
		}
		downRay = new Ray (this.rubble[0].transform.position + this.rubble[0].transform.forward * 7f + Vector3.up, Vector3.down);
		if(Physics.Raycast(downRay,out hit,10f,Strafe_Utils.OnlyTheseLayers(new int[] { LayerNumber.World }))){
			dist2 = hit.distance;
		}
		else {
			return;
		}
		float groundDiff = (dist2 - dist1);
		Plane centerPlane = new Plane (rubble[0].transform.right, rubble[0].transform.position);
		for (int i = 0; i < this.rubble.Length; i++) {
			for(int j = 0; j < rubble[i].transform.childCount;j++){
				Transform rock = rubble[i].transform.GetChild(j);
				rock.gameObject.SetActive(true);
				float distance = 0.0f;
				// The plane runs through rubble[0] with its right vector as normal, so each rock
				// casts toward it from whichever side it is on.
				bool side = centerPlane.GetSide(rock.transform.position);
				Vector3 dir = Vector3.zero;
				if(side == true){
					dir = -this.rubble[0].transform.right; }
				else {
					dir = this.rubble[0].transform.right;
				}
 				Ray testRay = new Ray(rock.transform.position, dir); 
				if(centerPlane.Raycast (testRay, out distance)){
					// The hit point, flattened to rubble[0]'s height, gives the rock's distance
					// along the span. Example: drop of 1 and a rock 3.5 units along gives percent
					// 0.5, so a 0.5 drop plus 0.3.
					Vector3 hitPos = testRay.GetPoint(distance);
					hitPos.y = rubble[0].transform.position.y;
					float distR = Vector3.Distance (rubble[0].transform.position, hitPos);
					float percent = distR / 7.0f;
					Vector3 EvenOut = Vector3.down * 0.3f;
					// Sets 1 and 2 are lowered a further 0.4 on top of the 0.3 base.
					if(i == 1 || i == 2){
						EvenOut.y -= 0.4f;
					}
					rock.transform.position += Vector3.down * groundDiff * percent + EvenOut;
				}
				else {
					Debug.Log ("some kinda error rubble:" + i + " child:" + j);
				}
			}
		}
	}
}
