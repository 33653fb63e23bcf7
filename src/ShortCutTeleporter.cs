/*
 * Runs a teleport when the player's root enters this trigger: it tints the shared warp material
 * for the destination, saves the camera fields of view and starts Teleport. Teleport may advance
 * the loop seed, destroys LevelNode1 components, stops any generation, unloads the level and
 * builds the destination. It then either waits for DoneGenerating and calls LevelComplete, or
 * waits for the object named transformName and moves the player. While both isTeleporting and
 * WarmUpCompletely are set, Update starts TeleporterEffects once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Audio;

public class ShortCutTeleporter : MonoBehaviour {
	public int levelToTeleportTo = 1;
	public float WarmUp;
	public bool WarmUpCompletely;
	public string transformName;
	public teleportActions standardTeleporter;
	bool isTeleporting;

    public Camera mainCam;
    public Camera weaponCam;

    public float maxMainFOV = 160;
    public float maxWeaponFOV = 110;

    float mainFOVStart;
    float weaponFOVStart;

    AudioSource startEffect;

    public AudioClip teleporterStartup;
    public AudioClip teleporterFinish;

    public AudioMixerGroup mixer;

    public Light padLight;
    public float lightSpeed;
    
    protected Color[] colors = new Color[]
    {
        new Color(133f/255f, 153f/255f, 255f/255f, 155f/255f)
        , new Color(131f/255f, 255f/255f, 135f/255f, 155f/255f)
        , new Color(255f/255f, 97f/255f, 97f/255f, 255f/255f)
    };

    bool effectsStarted;

    public int givePerks; 

    protected static Material _WarpSpeed = null;
    public static Material WarpSpeed
    {
        get
        {
            // The material is loaded once from Resources and shared by every teleporter, so
            // SetColor changes it for all of them.
            if (_WarpSpeed == null)
            {
                _WarpSpeed = Resources.Load<Material>("WarpEffect/StrafeWarpSpaceTest");
            }
            return _WarpSpeed;
        }
    }

    void Start()
    {
        mainCam = StrafeMan_Controller.playerComponent.myCamera.mainCamera;
        weaponCam = StrafeMan_Controller.playerComponent.myCamera.weaponCamera;
    }

    public bool loop;

    public void Update()
    { 
        if (isTeleporting && loop)
        {
            // In loop mode the hue sweeps from 0 to 1 and back, taking 5 seconds each way.
            WarpSpeed.SetColor("_Color", HSBColor.ToColor(new HSBColor(Mathf.PingPong(Time.time * 0.2f, 1.0f), 1, 1, 1)));
        }

        if(isTeleporting && WarmUpCompletely && !effectsStarted)
        {
            // effectsStarted keeps later frames from starting a second effects coroutine.
            StartCoroutine(TeleporterEffects());
        }
    }

    public IEnumerator TeleporterEffects()
    {
        effectsStarted = true;
        StrafeMan_Controller.playerComponent.allowMovement = false;
        
        startEffect = Strafe_Utils.PlayAudioAt(teleporterStartup, transform.position, 1, 1, 0, mixer);

        float teleTimer = 0;
        while(isTeleporting)
        {
            // The FOV grows linearly with teleTimer over the first second. For example, ramping
            // from 60 toward 160, half a second in gives 110.
            mainCam.fieldOfView = mainFOVStart + ((maxMainFOV - mainFOVStart) / 1 * (float)teleTimer);
            weaponCam.fieldOfView = weaponFOVStart + ((maxWeaponFOV - weaponFOVStart) / 1 * (float)teleTimer);

            if(padLight != null)
            {
                padLight.intensity += lightSpeed;
            }

            if(teleTimer < 1)
            {
                teleTimer += Time.deltaTime;
            }
            else
            {
                // Once teleTimer reaches 1, the warp effect is enabled every frame until
                // teleporting ends.
                StrafeMan_Controller.playerComponent.warpEffect.enabled = true;
            }

            yield return new WaitForEndOfFrame();
        }
    }

    public void OnTriggerEnter(Collider other)
	{
		if(other.transform.root != StrafeMan_Controller.playerGameObject.transform)
		{
			return;
		}

		// StartCoroutine runs Teleport up to its first yield straight away, so isTeleporting is
		// already true before another trigger event can arrive.
		if(isTeleporting)
		{
			return;
		}

        if(levelToTeleportTo == 1)
        {
            WarpSpeed.SetColor("_Color", Color.white);

            // Arriving at level 1 also destroys every enabled directional Light component in the
            // scene.
            Light[] itis2020 = FindObjectsOfType<Light>();

            foreach(Light I in itis2020)
            {
                if(I.type == LightType.Directional && I.enabled)
                {
                    Destroy(I);
                }
            }
        }

        // Levels 4, 7 and 10 use colors 0, 1 and 2; any other level except 1 leaves the material's
        // current colour.
        if (levelToTeleportTo == 4)
        {
            WarpSpeed.SetColor("_Color", colors[0]);
        }

        if (levelToTeleportTo == 7)
        {
            WarpSpeed.SetColor("_Color", colors[1]);
        }

        if (levelToTeleportTo == 10)
        {
            WarpSpeed.SetColor("_Color", colors[2]);
        }

        // The starting FOVs are saved here so TeleporterEffects can ramp from them and
        // LevelComplete can restore them.
        mainFOVStart = mainCam.fieldOfView;
        weaponFOVStart = weaponCam.fieldOfView;

        GivePerks();

		StartCoroutine(Teleport());
	}

    protected void GivePerks()
    {
    }

	protected IEnumerator Teleport()
	{
		if(loop)
		{
			//increment to next seed when teleporting using loops
			LevelGenManager.TheLevelGenManager.loops += 1;
			// Each loop raises the seed by one, and highestLoop is saved at once when the new loop
			// count exceeds it.
			LevelGenManager.TheLevelGenManager.SetSeed(LevelGenManager.TheLevelGenManager.InUseSeed + 1);

            //quickly save highest loop in case it went over your highest so far
            if (STRAFESave.GetCachedSave().highestLoop < LevelGenManager.TheLevelGenManager.loops)
            {
                STRAFESave.GetCachedSave().highestLoop = LevelGenManager.TheLevelGenManager.loops;
                STRAFESave.SaveCachedSave();
            }

            UpgradeSpawnable.ResetRNG();

			KeyCardIcons.caveGenerator = false;
            FindObjectOfType<TestAlarmColors>().resetFireRoom();

            LevelGenManager.TheLevelGenManager.LevelsUsed.Clear();
        }

        //clear out old influences
        LevelNode1[] PreviousNodes = GameObject.FindObjectsOfType<LevelNode1>();

        foreach (LevelNode1 node in PreviousNodes)
        {
            Destroy(node);
        }

        TravelingMerchant.Count += 1;

        isTeleporting = true;

		LevelGenManager levelGen = LevelGenManager.TheLevelGenManager;

        //cant unload while generating.
		if (levelGen.isGenerating)
		{
			levelGen.ForceStopLevelGen();
		}

		yield return new WaitForEndOfFrame();
        // The teleporter's root must have a BoxCollider; its bounds are stored in
        // ForceStayWhenUnloadingBounds before the unload call.
        LevelGenManager.ForceStayWhenUnloadingBounds = transform.root.GetComponent<BoxCollider>().bounds;
        levelGen.UnloadLevelForTeleport(false);

		// CurrentLevel is set one below the target before BuildNextLevel; for example, a target of
		// 4 sets 3.
		LevelGenManager.CurrentLevel = levelToTeleportTo - 1;

		levelGen.BuildNextLevel();

        if (WarmUpCompletely)
        {
            // This is the only path where Update starts TeleporterEffects, and LevelComplete
            // finishes it.
            levelGen.DoneGenerating += LevelComplete;
        }
        else
        {
            // Otherwise the player is moved without waiting for generation. The code polls each
            // frame for transformName, waits WarmUp seconds, then polls until that object's root
            // sits at x = 0.
            while (GameObject.Find(transformName) == null)
            {
                yield return new WaitForEndOfFrame();
            }

            yield return new WaitForSeconds(WarmUp);

            GameObject go = GameObject.Find(transformName);

            while (go.transform.root.position.x != 0)
            {
                yield return new WaitForEndOfFrame();
            }
            StrafeMan_Controller.playerGameObject.SendMessage("OnTeleport", SendMessageOptions.RequireReceiver);
            standardTeleporter.teleport();
        }
	}

    void LevelComplete()
    {
        if (loop)
        {
            MusicController.TheMusicController.CanSwitchToLoop = true;
            MusicController.TheMusicController.ManualOnly = false;
        }

        //weve loaded things
        LevelGenManager.TheLevelGenManager.DoneGenerating -= LevelComplete;

        Destroy(startEffect);

        // Clearing isTeleporting ends the TeleporterEffects loop and lets the trigger fire again.
        // The handler was unsubscribed above, so a later DoneGenerating does not rerun it.
        isTeleporting = false;

        StrafeMan_Controller.playerComponent.allowMovement = true;

        Strafe_Utils.PlayAudioAt(teleporterFinish, transform.position, 1, 1, 0, mixer); 

        weaponCam.fieldOfView = weaponFOVStart;
        mainCam.fieldOfView = mainFOVStart;

        StrafeMan_Controller.playerGameObject.SendMessage("OnTeleport", SendMessageOptions.RequireReceiver);
        standardTeleporter.teleport();

        StrafeMan_Controller.playerComponent.warpEffect.enabled = false;

        //unhold your pizza
        if(StrafeMan_Controller.playerComponent.myEventHandler.CurrentWeaponName.Get() == "PizzaHands")
        {
            StrafeMan_Controller.playerComponent.myEventHandler.SetWeapon.TryStart(0);
            StrafeMan_Controller.playerComponent.myEventHandler.RemoveItem.Try("PizzaHands", 1);
        }
    }
}
