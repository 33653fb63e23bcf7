/*
 * Scales incoming player damage, drains the shield with it, and passes on only the part the shield
 * could not absorb. handleDamage rewrites DamageInfo in place in this order: per-source caps,
 * multipliers for loop, difficulty and run mode, per-source overrides, shield use, then a short
 * window that merges overlapping hits. Update publishes the max shield and starts the Damage flash
 * whenever the shield dropped since the last frame. BlockDamage plays a separate blocked flash.
 */
using UnityEngine;
using UnityEngine.Audio;
using System.Collections;

public class PkShield : vp_Component, IHandlesHealth {

	public AudioClip[] shieldHitSounds;
    public AudioClip BlockedDamageSFX;
    public AudioMixerGroup group;
    /// <summary>
    /// These two fields track the hit-merging window; mFrameLength is its length in seconds.
    /// </summary>
    protected float lastHitTime = -1f;
    protected float lastHitDamage = -1f;
    protected float mFrameLength = .3f;

    protected static float Modifier = 1f;

    protected bool died;

    protected Color DefaultShieldDamageColor;
    public Color SecondShieldColor;

    private GUITexture damageGUI;

    private float S = 100f;
    public float shield { 
        get{ return S;}
        set { S = value;}
        }
    public float maxShield = 100f;

    public int shieldIncreasePer;

    public int burnsrelativetohealth = 2;

    protected float prevShield = 100f;

    public void handleDamage(ref HealthHandler.DamageInfo info)
    {
        float emptyBars = 0f;
        
        if (info.Source.Equals("Barrel") && info.Damage > 40) {
            info.Damage = 40;
        }
        if (info.Source.Equals("C4") && info.Damage > 20) {
            info.Damage = 20;
        }
		if (info.Source == "AirBud") {
			info.Damage = 0;
		}
		// Each loop multiplies damage by 1.25, so two loops give 1.5625. A capped 40-damage barrel
		// at loop 0 becomes 15 after the 0.375 factor, and 11.25 if explosive.
		if (LevelGenManager.TheLevelGenManager.loops > 0) {
			float multiplier = Mathf.Pow (1.25f, LevelGenManager.TheLevelGenManager.loops);
			info.Damage *= multiplier;
		}
		
        info.Damage *= 0.375f;
		
		if (info.Explosive) {
			info.Damage *= 0.75f;
		}
		
		if(LevelGenManager.Easy){
			info.Damage *= 0.5f;
		}

		if (LevelGenManager.CurrentMod == LevelGenManager.RunMod.Condensed ){
			info.Damage *= 4f;
		}
		if (LevelGenManager.CurrentMod == LevelGenManager.RunMod.HardCore ){
			info.Damage *= 3f;
		}
		
		// The static Modifier applies after every multiplier, and source rules later on can still
		// overwrite the result.
		info.Damage *= PkShield.Modifier;
		
		if (LevelGenManager.CurrentMod == LevelGenManager.RunMod.RocketArena) {
			if (info.Source.Equals ("PlayerExplosion")) {
				info.Damage = 0;
			}
		}
		
		if (info.Source.Equals ("HMG")) {
			info.Damage = 1;
		}
		
		if (info.Source.Equals ("Bazooka")) {
			info.Damage /= 3;
		}
		
		if (info.Source.Equals ("Flak") || info.Source.Equals ("Reflect") || info.Source.Equals ("HMG")) {
			info.Damage = 0;
		}
        // In InstaGib, every source except the four listed becomes float.MaxValue, which the code
        // below treats as lethal and passes straight through.
        if (LevelGenManager.CurrentMod == LevelGenManager.RunMod.InstaGib)
        {
            switch (info.Source)
            {
                case "Orange":
                case "OrangeFloor":
                case "Fall Damage":
                case "Fire":
                    break;
                default:
                    info.Damage = float.MaxValue;
                    break;
            }
        }
		

		bool FortifiedArmor = StrafeMan_Controller.playerComponent.myEventHandler.GetItemCount.Send ("FortifiedShield") > 0;

		// The loop runs once per started damage point. Each pass takes 2 shield while any remains;
		// otherwise it counts one point of overflow. With 10 shield and 8 damage, five passes
		// empty the shield and three become overflow.
		if (info.Damage != float.MaxValue) {
			for (int i = 0; i < info.Damage; i++) {
				if (shield > 0) {
					shield -= 2f;
				} else {
					emptyBars++;
				}
				if (shield < 0) {
					shield = 0;
				}
			}
		} else {
			emptyBars = float.MaxValue;
		}

		// A hit within mFrameLength of the last counted hit passes on only what exceeds the
		// running total. After an overflow of 5, a hit of 7 passes 2 and raises the total to 7,
		// while a hit of 3 passes 0.
		if (lastHitTime < Time.time - mFrameLength) {
			lastHitDamage = emptyBars;
		} else {
			emptyBars = Mathf.Max (emptyBars, lastHitDamage) - lastHitDamage;
			lastHitDamage += emptyBars;
		}
		info.Damage = emptyBars;
		// Only results above 1 restart the window.
		if (info.Damage > 1f) {
			lastHitTime = Time.time;
		}
		// died limits the death analytics event to one send per instance.
		if (HealthHandler.getHandler(this.gameObject).health - info.Damage <= 0f && !died) {
			died = true;
			UnityEngine.Analytics.Analytics.CustomEvent("StatsOnDeath", new System.Collections.Generic.Dictionary<string, object>
			{
				{ "Killing Blow", info.Source },
				{ "Level On Death", LevelGenManager.CurrentLevel },
				{ "Time in Level", LevelGenManager.TheLevelGenManager.MostRecentTime() }
			});
		}
    }
    /// <summary>
    /// Registers with the sibling HealthHandler, then detaches the damage overlay and centres it at
    /// viewport point (0.5, 0.5); both overlays are added to LevelGenManager's whitelist.
    /// </summary>
    protected override void Start()
    {
        prevShield = shield;
        GetComponent<HealthHandler>().declareInterest(this,0);
        damageGUI = GameObject.Find("Shield_damage").GetComponent<GUITexture>();
        DefaultShieldDamageColor = damageGUI.color;
        LevelGenManager.AddToWhiteList(damageGUI.gameObject);
        LevelGenManager.AddToWhiteList(GameObject.Find("Damage"));

        GameObject go = damageGUI.gameObject;
        go.transform.parent = null;
        go.transform.position = new Vector3(.5f, .5f, 0);
        go.layer = LayerNumber.World;
    }
	
	protected virtual float OnValue_MaxShield{
		get{return maxShield;}
		set{ maxShield = value;}
	}
	
	/// <summary>
	/// The setter caps the value at maxShield, while the shield property itself has no cap.
	/// </summary>
	protected virtual float OnValue_Shield{
		get{return shield;}
		set{
			if (value < maxShield) {
				shield = value;
			} else {
				shield = maxShield;
			}
		}
	}
    /// <summary>
    /// Plays a random hit sound, then fades the overlay alpha from 0.25 by 0.005 per frame, about
    /// fifty frames, and hides it; without the overlay it fades the Damage object's tint from 1
    /// instead.
    /// </summary>
    public IEnumerator Damage()
    {
        Strafe_Utils.PlayAudioAt(shieldHitSounds[Random.Range(0, shieldHitSounds.Length)], transform.position, 1f, 1f, 0f, group, true, 0.92f, 1.08f);

        if (damageGUI != null) {
            damageGUI.enabled = true;
            damageGUI.color = DefaultShieldDamageColor;
            float f = 0.25f;
            while (f >= 0f) {
                Color c = damageGUI.color;
				c.a = f;
                damageGUI.color = c;
                yield return new WaitForEndOfFrame();
                f -= .005f;
            }
            damageGUI.enabled = false;
        } else {
            float f = 1;
            while (f >= 0f)
            {
                Color c = GameObject.Find("Damage").GetComponentInChildren<Renderer>().material.GetColor("_TintColor");
                c.a = f;
                GameObject.Find("Damage").GetComponentInChildren<Renderer>().material.SetColor("_TintColor", c);
                yield return new WaitForEndOfFrame();
                f -= .02f;
            }
        }
    }
    public void BlockDamage()
    {
        StartCoroutine(DamageBlocked());
    }
    /// <summary>
    /// The same fade as Damage, but in SecondShieldColor starting at 0.35, which is about seventy
    /// frames.
    /// </summary>
    protected IEnumerator DamageBlocked()
    {
        if (BlockedDamageSFX != null){
            Strafe_Utils.PlayAudioAt(BlockedDamageSFX, this.transform.position, 1f, 1f, 0f, group, true, .92f, 1.08f);    
        }
        
        if (damageGUI != null)
        {
            damageGUI.color = SecondShieldColor;
            damageGUI.enabled = true;
            float f = 0.35f;
            while (f >= 0f)
            {
                Color c = damageGUI.color;
                c.a = f; 
                damageGUI.color = c;
                yield return new WaitForEndOfFrame();
                f -= .005f;
            }
            damageGUI.enabled = false;
        }
        else
        {
            float f = 1;
            while (f >= 0f)
            {
                Color c = GameObject.Find("Damage").GetComponentInChildren<Renderer>().material.GetColor("_TintColor");
                c.a = f;
                GameObject.Find("Damage").GetComponentInChildren<Renderer>().material.SetColor("_TintColor", c);
                yield return new WaitForEndOfFrame();
                f -= .02f;
            }
        }

    }
    /// <summary>
    /// Modifier is static, so the setting applies to every shield: "1" stores 0, "0" stores 1, and
    /// anything else only logs the usage text.
    /// </summary>
    [Tilde.ConsoleCommand(null, "Turn on and off godmode  1/0")]
    static public void godMode(string[] args)
    {
        if (args.Length == 0)
        {
            Debug.Log("Specify 1/0 for on off");
            return;
        }
        if (args[0] == "1")
        {
            PkShield.Modifier = 0;
            return;
        }
        if (args[0] == "0")
        {
            PkShield.Modifier = 1;
            return;
        }
        Debug.Log("Specify 1/0 for on off");
    }
    /// <summary>
    /// Syncing prevShield means a drop that has already happened does not start the Damage flash on
    /// the next Update.
    /// </summary>
    public void SilenceNextIncrease()
    {
        prevShield = shield;
    }
    protected override void Update()
    {
        // Max shield is republished every frame as 100 plus ShieldStat × shieldIncreasePer.
        int AdditionalShield = StrafeMan_Controller.playerComponent.myEventHandler.ShieldStat.Get();
        AdditionalShield *= shieldIncreasePer;
        StrafeMan_Controller.playerComponent.myEventHandler.MaxShield.Set(100+AdditionalShield);
		// Any drop since the previous frame starts a new flash, so drops on consecutive frames run
		// overlapping coroutines.
		if (shield < prevShield) {
			float d = UnityEngine.Random.value;
			d -= .5f;
			d /= 20f;
			d += d / Mathf.Abs (d) * .02f;
			StartCoroutine ("Damage");
		}
        prevShield = shield;
    }
    
}
