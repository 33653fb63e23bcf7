/*
 * Turns changes in the player's health and shield into screen-overlay fades, hit cries and
 * head-impact kicks. FixedUpdate compares current health and shield with the values saved at the
 * previous physics step. A gain of more than 5 health starts Heal; any health loss sends a head
 * impact and starts Damage; a shield loss sends a smaller impact. Update keeps a minimum
 * damage-overlay alpha from health bands, and the Damage fade stops at that floor. In the Vampire
 * run mod, the Vamp coroutine flags a drain every VampDrainTime seconds, FixedUpdate applies it as
 * one point of health, and new kills restore HealthPerKill each. Start needs screenEffects in a
 * fixed order of at least ten entries.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Pathfinding;
using UnityEngine.UI;
using UnityEngine.Audio;

public class TempHealthAnimator: MonoBehaviour {
	
	public AudioClip[] healthHitSounds;
	public AudioClip[] healthHitSoundsFemale;
	public AudioClip[] HealthHitSoundsJoby;
	public AudioMixerGroup group;
	
	private HealthHandler health;
	private PkShield shield;
	private GUIText healText;
	/// <summary>
	/// Start expects a fixed order: 0 to 5 are the directional overlays (back left, back right,
	/// left, right, bottom, top), then 6 heal, 7 damage, 8 shield and 9 ammo.
	/// </summary>
	public GUITexture[] screenEffects;
	private GUITexture backLeftGUI,backRightGUI,leftGUI,rightGUI,bottomGUI,topGUI,shieldGUI,ammoGUI;
	[HideInInspector]
	public GUITexture healGUI;
	private GUITexture damageGUI;
	public string[] groundPainSources;
	public bool debugDirDamage = false;
	/// <summary>
	/// These snapshots are taken at the end of each FixedUpdate. SilenceNextIncrease overwrites
	/// prevHealth so the next step sees no gain.
	/// </summary>
	float prevHealth;
	float prevShield;
    private vp_FPPlayerEventHandler myEventHandler = null;
	public Color HealthGUIBaseColor;
	public Color KeyCardBlue = new Color(0.050980393f, 0.27058825f, 0.57254905f, 1f);
	public Color KeyCardGreen = new Color(0.16470589f, 0.44705883f, 0.44705883f, 1f);
	public Color KeyCardRed = new Color(0.54509807f, 0.16078432f, 0.16078432f, 1f);
	
	// Use this for initialization
	void Start () {
        // The event handler is taken from the global player component, not from this object.
        myEventHandler = StrafeMan_Controller.playerComponent.myEventHandler;
		health = GetComponent<HealthHandler>();
		prevHealth = health.health;
		shield = GetComponent<PkShield>();
		prevShield = shield.shield;
		
		backLeftGUI = screenEffects[0];
		backRightGUI = screenEffects[1];
		leftGUI = screenEffects[2];
		rightGUI = screenEffects[3];
		bottomGUI = screenEffects[4];
		topGUI = screenEffects[5];
		
		healGUI = screenEffects[6];
		damageGUI = screenEffects[7];
		shieldGUI = screenEffects[8];
		ammoGUI = screenEffects[9];
		// Captured so that FixedUpdate can restore full colour on the heal overlay before each
		// Heal fade begins.
		HealthGUIBaseColor = healGUI.color;
		
		
		// Each overlay is whitelisted with the level generator and detached from its parent. It is
		// then placed at the screen centre, in GUITexture viewport coordinates. Only overlays not
		// tagged DirectionalDamageIndicators are moved to the World layer.
		foreach(GUITexture GUI in screenEffects){
			
			GameObject NewPanel = GUI.gameObject;
			LevelGenManager.AddToWhiteList(NewPanel);
			
			NewPanel.transform.parent = null;
			NewPanel.transform.position = new Vector3(0.5f,0.5f,0);
			if(NewPanel.tag != "DirectionalDamageIndicators"){
				NewPanel.layer = LayerNumber.World;
			}
		}
		
	}
	
	void OnEnable(){
		// The drain starts only in the Vampire mod and only for the original strafeman. It does
		// not depend on anything Start sets up.
		if(LevelGenManager.CurrentMod == LevelGenManager.RunMod.Vampire && StrafeMan_Controller.playerComponent == StrafeMan_Controller.OriginalStrafeman){
			StartVamp();
		}
	}
	
	public void SilenceNextIncrease(){
		prevHealth = health.health;
	}
	
	public void StartVamp(){
		StartCoroutine(Vamp());
	}
	
	public float VampDrainTime = 2f;
	public float HealthPerKill = 2f;
	protected float VampTimer = 0f;
	protected bool VampDamage = false;
	/// <summary>
	/// Waits for the end of each frame and adds frame time, except while the level is generating or
	/// unloading. Subtracting the interval instead of zeroing keeps the overshoot: with
	/// VampDrainTime 2 and the timer at 2.03, it leaves 0.03 and raises the flag for FixedUpdate.
	/// </summary>
	private IEnumerator Vamp(){
		while(true){
			yield return new WaitForEndOfFrame();
			if(LevelGenManager.TheLevelGenManager.isGenerating || LevelGenManager.TheLevelGenManager.isUnloading){
				continue;
			}
			
			VampTimer += Time.deltaTime;
			if(VampTimer >= VampDrainTime){
				VampTimer -= VampDrainTime;
				VampDamage = true;
			}
		}
	}
	
	public GameObject Vampire;
	protected float CurrentMinDamageAlpha = 0f;
    private void Update()
    {
        // The damage overlay keeps a minimum alpha as health drops: 0.3 at 30 or less, 0.45 at 20,
        // and 0.6 at 10. On rising above 30 the leftover overlay is cleared.
        if (health.health > 30f) {
			if(damageGUI.color.a > 0 && CurrentMinDamageAlpha > 0f){
				damageGUI.color = new Color(damageGUI.color.r,damageGUI.color.g,damageGUI.color.b,0f);
			}
			CurrentMinDamageAlpha = 0f;
		}
		// These checks build on each other, so the lowest matching band wins. At health 15 the
		// floor becomes 0.3 and is then overwritten with 0.45.
		if(health.health <= 30f){
			CurrentMinDamageAlpha = 0.3f;
		}
		if (health.health <= 20f) {
			CurrentMinDamageAlpha = 0.45f;
		}
		if (health.health <= 10f) {
			CurrentMinDamageAlpha = 0.6f;
		}
    }
    void FixedUpdate () {
		
		// Only gains of more than 5 count as a heal, so a rise from 50 to 54 gives no effect.
		if(health.health > prevHealth + 5f){
			healGUI.color = HealthGUIBaseColor;
			
			StartCoroutine("Heal");
			StrafeMan_Controller.playerComponent.DoPickUpPulse();
		}
		
		if(health.health < prevHealth){
			
            Vector3 hitDir = new Vector3(0.1f, 5f, 1.4f);
			// Builds a random kick away from zero. A random value in [0,1] maps to [-1,1], then to
			// [-0.1,0.1], then 0.06 is added in its own sign. For example, 0.75 becomes 0.5, then
			// 0.05, then 0.11.
			float addHitPitch = UnityEngine.Random.value * 2f;
			addHitPitch -= 1f;
			addHitPitch /= 10f;
			addHitPitch += (addHitPitch/Mathf.Abs(addHitPitch))*0.06f;
			
			// A hit of exactly one point shrinks the kick tenfold, so 0.11 becomes 0.011.
			if(prevHealth - health.health == 1f){
				addHitPitch /= 10f;
			}
			
			myEventHandler.HeadImpact.Send(addHitPitch);
			
			StartCoroutine("Damage");
			
		}
		if(shield.shield < prevShield){
			
            Vector3 hitDir = new Vector3(0.1f, 5f, 1.4f);
			
			// The shield kick is smaller. A random value in [0,1] maps to [-0.5,0.5], then to
			// [-0.025,0.025], then 0.02 is added in its own sign. For example, 0.9 becomes 0.4,
			// then 0.02, then 0.04.
			float addShieldLDmg = UnityEngine.Random.value;
			addShieldLDmg -= 0.5f;
			addShieldLDmg /= 20f;
			addShieldLDmg += (addShieldLDmg/Mathf.Abs(addShieldLDmg))*0.02f;
			
			if(prevShield - shield.shield == 1f){
				addShieldLDmg /= 10f;
			}
			
			myEventHandler.HeadImpact.Send(addShieldLDmg);
		}
		
		// The drain removes one point and clamps to at least 1, so it never kills. The Vampire
		// object is shown only when health really dropped, which does not happen at 1.
		if(VampDamage){
			float PrevHealth = health.health;
			health.health--;
			health.health = Mathf.Clamp(health.health, 1f, health.MaxHealth);
			if(PrevHealth != health.health){
				Vampire.gameObject.SetActive(true);
			}
			VampDamage = false;
		}
		
		// Each new kill since the last step adds HealthPerKill; with 2 per kill, two kills give
		// +4. Resetting VampTimer delays the next drain by a full interval.
		if(LevelGenManager.CurrentMod == LevelGenManager.RunMod.Vampire){
			int Kills = StrafeMan_Controller.playerComponent.myEventHandler.TotalKills.Get();
			if(prevKills < Kills){
				health.health += (Kills - prevKills) * HealthPerKill;
				health.health = Mathf.Clamp(health.health, 1f, health.MaxHealth);
				VampTimer = 0f;
			}
			prevKills = Kills;
		}
		
		// Saving the snapshots last means this step's drain and kill healing are not read as
		// damage or healing at the next step.
		prevHealth = health.health;
		prevShield = shield.shield;
			
	}
	protected float prevKills = 0f;
	
	/// <summary>
	/// Plays one hit cry, with the IAmJoby set checked before gender. It then fades the damage
	/// overlay from 1 by 0.02 per physics step and stops at the current floor. With a floor of 0
	/// this takes about 50 steps. Without a damage overlay, it tints the _TintColor of the renderer
	/// under the object named "Damage".
	/// </summary>
	public IEnumerator Damage(){
		
		if(healthHitSounds != null){
			float pitch = SettingsController.voicePitch;
			if(transform.root == StrafeMan_Controller.OriginalStrafeman.transform && LevelGenManager.CurrentMod == LevelGenManager.RunMod.IAmJoby){
				Strafe_Utils.PlayAudioAt(HealthHitSoundsJoby[UnityEngine.Random.Range(0,HealthHitSoundsJoby.Length)],transform.position,1f,1f,0f,group,true,1,1);	
			}else if(SettingsController.gender == "Male"){
				Strafe_Utils.PlayAudioAt(healthHitSounds[UnityEngine.Random.Range(0,healthHitSounds.Length)],transform.position,1f,1f,0f,group,true,SettingsController.voicePitch,SettingsController.voicePitch);
			}else{
				Strafe_Utils.PlayAudioAt(healthHitSoundsFemale[UnityEngine.Random.Range(0,healthHitSoundsFemale.Length)],transform.position,1f,1f,0f,group,true,SettingsController.voicePitch,SettingsController.voicePitch);
			}
		}
		
		
		if(damageGUI != null){
			damageGUI.enabled = true;
			float alphaStart = 1f;
			while(alphaStart >= CurrentMinDamageAlpha){
				Color c = damageGUI.color;
				
				c.a = alphaStart;
				damageGUI.color = c;
				yield return new WaitForFixedUpdate();
				alphaStart-=0.02f;
			}
		}else{
			Renderer r = GameObject.Find("Damage").GetComponentInChildren<Renderer>();
			float alphaStart = 1f;
			while(alphaStart >= CurrentMinDamageAlpha){
				Color c = r.material.GetColor("_TintColor");
				
				c.a = alphaStart;
				r.material.SetColor("_TintColor", c);
				yield return new WaitForFixedUpdate();
				alphaStart-=0.02f;
			}
		}
	}
	
	/// <summary>
	/// Picks the overlay for the hit direction, with back left as the default. If that overlay is
	/// already fading, alpha is set back to 1. The running loop sees the 1 and restarts at 0.99, so
	/// a repeat hit extends the fade rather than starting a second one. A full fade takes about 100
	/// steps at 0.01 each, then the overlay is hidden.
	/// </summary>
	public IEnumerator DirectionalDamage(StrafeMan_Controller.hitDir dir){
		GUITexture effectUse = backLeftGUI;
		if(dir == StrafeMan_Controller.hitDir.backLeft){
			effectUse = backLeftGUI;
		}else if(dir == StrafeMan_Controller.hitDir.backRight){
			effectUse = backRightGUI;
		}else if(dir == StrafeMan_Controller.hitDir.left){
			effectUse = leftGUI;
		}else if(dir == StrafeMan_Controller.hitDir.right){
			effectUse = rightGUI;
		}else if(dir == StrafeMan_Controller.hitDir.bottom){
			effectUse = bottomGUI;
		}else if(dir == StrafeMan_Controller.hitDir.top){
			effectUse = topGUI;
		}
		if(effectUse.enabled){
			Color c = effectUse.color;
			c.a = 1;
			effectUse.color = c;
		}else{
			effectUse.enabled = true;
			float alphaStart = 1f;
			while(alphaStart >= 0){
				Color c = effectUse.color;
				if(c.a == 1 && alphaStart < 0.98f){
					alphaStart = 0.99f;
				}
				c.a = alphaStart;
				effectUse.color = c;
				yield return new WaitForFixedUpdate();
				alphaStart-=0.01f;
			}
			effectUse.enabled = false;
		}
			
		
	}
	
	/// <summary>
	/// At low health, sets the damage overlay and its floor to 0.2, 0.35 or 0.6 by band. It then
	/// fades the heal overlay by 0.01 per step and afterwards restores the camera field of view
	/// read at the start.
	/// </summary>
	public IEnumerator Heal(){
		
		if(health.health <= 30f){
			damageGUI.color = new Color(damageGUI.color.r,damageGUI.color.g,damageGUI.color.b,0.2f);
			CurrentMinDamageAlpha = 0.2f;
		}
		if(health.health <= 20f){
			damageGUI.color = new Color(damageGUI.color.r,damageGUI.color.g,damageGUI.color.b,0.35f);
			CurrentMinDamageAlpha = 0.35f;
		}
		if (health.health <= 10f) {
			damageGUI.color = new Color(damageGUI.color.r,damageGUI.color.g,damageGUI.color.b,0.6f);
			CurrentMinDamageAlpha = 0.6f;
		}
		
		if(healGUI != null){
			healGUI.enabled = true;
			vp_FPCamera cam = gameObject.GetComponentInChildren<vp_FPCamera>();
			float prevFOV = cam.RenderingFieldOfView;
			float alphaStart = 1f;
			while(alphaStart >= 0){
				Color c = healGUI.color;
				c.a = alphaStart;
				healGUI.color = c;
				yield return new WaitForFixedUpdate();
				alphaStart-=0.01f;
			}
			healGUI.enabled = false;
			cam.GetComponent<Camera>().fieldOfView = prevFOV;
		}else{
			Renderer r = GameObject.Find("Heal").GetComponentInChildren<Renderer>();
			float alphaStart = 1f;
			while(alphaStart >= 0){
				float zoomFactor = 0;
				
				Color c = r.material.GetColor("_TintColor");
				
				c.a = alphaStart;
				r.material.SetColor("_TintColor", c);
				yield return new WaitForFixedUpdate();
				alphaStart-=0.01f;
			}
		}
	}
	
	/// <summary>
	/// Both wrappers start their coroutines by name, which lets Unity stop them by the same name.
	/// </summary>
	public void getAmmo(){
		StartCoroutine("Ammo");
	}
	
	public void getSheild(){
		StartCoroutine("Shield");
	}
	
	/// <summary>
	/// Fades the ammo overlay three times faster than Heal, in about 34 steps. Without an ammo
	/// overlay, it fades the renderer under the object named "PickUpAmmo" instead.
	/// </summary>
	public IEnumerator Ammo(){
		if(ammoGUI != null){
			ammoGUI.enabled = true;
			vp_FPCamera cam = gameObject.GetComponentInChildren<vp_FPCamera>();
			float prevFOV = cam.RenderingFieldOfView;
			float alphaStart = 1f;
			while(alphaStart >= 0){
				Color c = ammoGUI.color;
				c.a = alphaStart;
				ammoGUI.color = c;
				yield return new WaitForFixedUpdate();
				alphaStart-=0.03f;
			}
			ammoGUI.enabled = false;
		}else{
			Renderer r = GameObject.Find("PickUpAmmo").GetComponentInChildren<Renderer>();
			float alphaStart = 1f;
			while(alphaStart >= 0){
				float zoomFactor = 0;
				
				Color c = r.material.GetColor("_TintColor");
				
				c.a = alphaStart;
				r.material.SetColor("_TintColor", c);
				yield return new WaitForFixedUpdate();
				alphaStart-=0.01f;
			}
		}
	}
	
	/// <summary>
	/// Fades the shield overlay in about 34 steps and restores the saved field of view. Without a
	/// shield overlay, it fades the renderer under "PickUpshield" instead.
	/// </summary>
	public IEnumerator Shield(){
		if(shieldGUI != null){
			shieldGUI.enabled = true;
			vp_FPCamera cam = gameObject.GetComponentInChildren<vp_FPCamera>();
			float prevFOV = cam.RenderingFieldOfView;
			float alphaStart = 1f;
			while(alphaStart >= 0){
				Color c = shieldGUI.color;
				c.a = alphaStart;
				shieldGUI.color = c;
				yield return new WaitForFixedUpdate();
				alphaStart-=0.03f;
			}
			shieldGUI.enabled = false;
			cam.GetComponent<Camera>().fieldOfView = prevFOV;
		}else{
			Renderer r = GameObject.Find("PickUpshield").GetComponentInChildren<Renderer>();
			float alphaStart = 1f;
			while(alphaStart >= 0){
				float zoomFactor = 0;
				
				Color c = r.material.GetColor("_TintColor");
				
				c.a = alphaStart;
				r.material.SetColor("_TintColor", c);
				yield return new WaitForFixedUpdate();
				alphaStart-=0.01f;
			}
		}
	}
	
	/// <summary>
	/// Runs the same fade as Shield on the same overlay or fallback object.
	/// </summary>
	public IEnumerator ShieldPowerup(){
		if(shieldGUI != null){
			shieldGUI.enabled = true;
			vp_FPCamera cam = gameObject.GetComponentInChildren<vp_FPCamera>();
			float prevFOV = cam.RenderingFieldOfView;
			float alphaStart = 1f;
			while(alphaStart >= 0){
				Color c = shieldGUI.color;
				c.a = alphaStart;
				shieldGUI.color = c;
				yield return new WaitForFixedUpdate();
				alphaStart-=0.03f;
			}
			shieldGUI.enabled = false;
			cam.GetComponent<Camera>().fieldOfView = prevFOV;
		}else{
			Renderer r = GameObject.Find("PickUpshield").GetComponentInChildren<Renderer>();
			float alphaStart = 1f;
			while(alphaStart >= 0){
				float zoomFactor = 0;
				
				Color c = r.material.GetColor("_TintColor");
				
				c.a = alphaStart;
				r.material.SetColor("_TintColor", c);
				yield return new WaitForFixedUpdate();
				alphaStart-=0.01f;
			}
		}
	}
	
}
