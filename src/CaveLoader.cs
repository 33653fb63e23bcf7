/*
 * Runs the cave's train exit and the zone's lighting changes. Entering this object's PlayerTrigger
 * starts the train once: doors close, music switches to track 8 of the Icarus zone, the train is
 * put on the current level's last placed node, and it departs three seconds later. A second
 * trigger switches music once the player has reached a new level, and in zone level 2 it also
 * fades the cave lights to a powered-off state; a later flag fades them back on. Once the moving
 * train is far enough from the start, the current level is unloaded and the next one is built.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

public class CaveLoader : MonoBehaviour {
    public TrackDataRider Train;

    protected PlayerTrigger StartTrainTrigger;
    public PlayerTrigger NextLevelMusicTrigger;

    /// <summary>
    /// Distance in world units, 250 by default, that the train must travel from startTrainPos
    /// before Unload runs.
    /// </summary>
    public float DistanceToStartUnloading = 250;
    /// <summary>
    /// Set to this loader's position, not the train's, when the train starts.
    /// </summary>
    protected Vector3 startTrainPos;

    protected bool _unloading = false;
    protected bool switchedMusic = false;
    protected bool trainStarted = false;
    protected bool lightsBackOn = false;

    public CaveLightSettings Level1Lights;
    public CaveLightSettings Level2PowerOff;
    public CaveLightSettings Level23PowerOn;

    /// <summary>
    /// Presets copied into the cave generator's phase and colour fields by SetLevelLights;
    /// Level1Lights fades to Level2PowerOff when zone level 2 is entered, and Level2PowerOff fades
    /// to Level23PowerOn when the generator flag is set.
    /// </summary>
    [System.Serializable]
    public struct CaveLightSettings
    {
        public float PhaseRate;
        public float PhaseDivisor;
        public float PhaseBase;
        public float PhaseFlicker;
        public float PerLightFlicker;
        public float ChanceforPhaseShift;
        public float PhaseRateDrift;
        public float MinPhaseRate;
        public Vector3 ColorBend;
        public float AmbientIntensity;
    }


    protected bool registeredToEventHandler = false;

    /// <summary>
    /// Level index when this loader started, or -1 if no LevelGenManager existed; comparing it with
    /// CurrentLevel tells whether the player is still on that level.
    /// </summary>
    protected int levelOnLoad = -1;

    void Start() {
        StartTrainTrigger = GetComponent<PlayerTrigger>();
        StartTrainTrigger.triggerCallbacks += StartTrain;
        NextLevelMusicTrigger.triggerCallbacks += SwitchMusic;
        if(LevelGenManager.TheLevelGenManager != null)
        {
            levelOnLoad = LevelGenManager.CurrentLevel;
        }

    }


    void StartTrain()
    {
        // The trigger can fire repeatedly; this flag limits the start sequence to one run.
        if (trainStarted)
        {
            return;
        }
        trainStarted = true;
        KeyCardIcons.FuseCount = 0;//prefer it set to 0 rather than starting at 1
        // Started on the train's own MonoBehaviour, so the coroutine belongs to the train rather
        // than to this loader.
        Train.StartCoroutine(Train.CloseDoors(Train.Entrance, 1f));

        //we need to set the raider's strafeman thing:

        Train.strafeman = StrafeMan_Controller.playerComponent;

        //we need to make sure the train track is always caveTrack:

        if (MusicController.TheMusicController.CurrentTrack!=8)
        {
            MusicController.TheMusicController.setTrack(MusicController.Zone.Icarus, 8);
            MusicController.TheMusicController.Play(true);
        }

        startTrainPos = this.transform.position;

        Train.InitializeFirstTrack();

        //we have to set the first track's connected tracks to null, otherwise it'll move onto the connected second track:
        LevelNode1 firstTrack = LevelGenManager.TheLevelGenManager.CurrentGeoGenerator.PlacedNodes[0][LevelGenManager.TheLevelGenManager.CurrentGeoGenerator.PlacedNodes[0].Count - 1];
           
        

        // Every door marked attached on that node has its dimension zeroed; indexSelf runs on each
        // pass, after each door is handled.
        for (int i = 0; i < firstTrack.readonlyDoors.Count; i++)
        {
            if(firstTrack.readonlyDoors[i].attached)
            {
                firstTrack.readonlyDoors[i].Dimension = Vector2.zero;
            }
            firstTrack.indexSelf();
        }

        // Uses the same last node of PlacedNodes[0] as firstTrack, taking its child TrackData.
        Train.AddNextTrack(LevelGenManager.TheLevelGenManager.CurrentGeoGenerator.PlacedNodes[0][LevelGenManager.TheLevelGenManager.CurrentGeoGenerator.PlacedNodes[0].Count - 1].GetComponentInChildren<TrackData>());
        // Movement begins three seconds later, after the one-second door close has had time to
        // finish.
        vp_Timer.In(3, ()=> { Train.StartMoving(); });
        LevelGenManager.AddToWhiteList(Train.transform.root.gameObject);
       
        

    }

    void SwitchMusic()
    {
        // The two blocks together run only once, and only after CurrentLevel differs from
        // levelOnLoad; the first matching zone, Cave or Complex, sets switchedMusic and so blocks
        // the other.
        if(!switchedMusic)
        {
            if(LevelGenManager.CurrentLevel != levelOnLoad)
            {
                if (LevelGenManager.CurrentZone == LevelGenManager.eCurrentZone.Cave)
                {
                    switchedMusic = true;
                    MusicController.TheMusicController.setAndPlayTrackByLevel(MusicController.Zone.Cave, LevelGenManager.zoneLevel);
                    MusicController.TheMusicController.PlayAmbience(MusicController.Zone.Cave, 0, true);
                    if(LevelGenManager.zoneLevel == 2)
                    {

                        // Random.Range with two int arguments returns an int from 1 to 9, so the
                        // fade lasts 3 to 11 seconds.
                        float delay = UnityEngine.Random.Range(1, 10);
                        StartCoroutine(SetLevelLights((2+delay), Level1Lights, Level2PowerOff, DG.Tweening.Ease.InOutQuad, true));
                    }
                }
            }
        }

        if (!switchedMusic)
        {
            if (LevelGenManager.CurrentLevel != levelOnLoad)
            {
                if(LevelGenManager.CurrentZone == LevelGenManager.eCurrentZone.Complex)
                {
                    switchedMusic = true;
                    MusicController.TheMusicController.setAndPlayTrackByLevel(MusicController.Zone.Complex, LevelGenManager.zoneLevel);
                    MusicController.TheMusicController.PlayAmbience(MusicController.Zone.Complex, 0, true);

                }
            }
        }
    }
   
    
    
    public void SetLightsForZonelevel2()
    {
        float delay = UnityEngine.Random.Range(1, 10);
        StartCoroutine(SetLevelLights((2 + delay), Level1Lights, Level2PowerOff, DG.Tweening.Ease.InOutQuad, true));

    }

    IEnumerator SetLevelLights(float seconds, CaveLightSettings SettingsFrom, CaveLightSettings SettingsTo, DG.Tweening.Ease easeType, bool lightOff)
    {
        // Keeps the full duration while seconds counts down, and percentage = 1 -
        // seconds/startTime; with 5 seconds, 1 second in leaves 4 and gives 0.2.
        float startTime = seconds;
        float percentage = 0;
        var CaveGen = LevelGenManager.TheLevelGenManager.CurrentGeoGenerator as LevelGeoGeneratorCave;
        // Fires two seconds after the call, whether or not the fade is paused.
        vp_Timer.In(2, () =>
        {
            StrafeMan_Controller.playerComponent.TurnOnHudLight();
        });

        // The fade waits frame by frame while RatsMapController.TheController exists, both before
        // it starts and inside each step, so time spent then does not advance it.
        while(RatsMapController.TheController != null)
        {
            yield return new WaitForEndOfFrame();
        }



        while(seconds > 0)
        {
            while (RatsMapController.TheController != null)
            {
                yield return new WaitForEndOfFrame();
            }
            seconds -= Time.deltaTime;
            // On the last pass seconds can drop below zero, pushing percentage slightly past 1;
            // the block after the loop then sets the exact end values.
            percentage = 1 - (seconds / startTime);
            yield return new WaitForSeconds(Time.deltaTime);

            // DOVirtual.EasedValue maps percentage through the ease curve between the two preset
            // values; elastic eases can overshoot past either end partway through.
            CaveGen.phaseRate = DG.Tweening.DOVirtual.EasedValue(SettingsFrom.PhaseRate, SettingsTo.PhaseRate, percentage, easeType);
            CaveGen.phaseDivisor = DG.Tweening.DOVirtual.EasedValue(SettingsFrom.PhaseDivisor, SettingsTo.PhaseDivisor, percentage, easeType);
            CaveGen.phaseBase = DG.Tweening.DOVirtual.EasedValue(SettingsFrom.PhaseBase, SettingsTo.PhaseBase, percentage, easeType);
            CaveGen.phaseFlicker = DG.Tweening.DOVirtual.EasedValue(SettingsFrom.PhaseFlicker, SettingsTo.PhaseFlicker, percentage, easeType);
            CaveGen.perLightPhaseFlicker = DG.Tweening.DOVirtual.EasedValue(SettingsFrom.PerLightFlicker, SettingsTo.PerLightFlicker, percentage, easeType);
            CaveGen.chanceforPhaseFlicker = DG.Tweening.DOVirtual.EasedValue(SettingsFrom.ChanceforPhaseShift, SettingsTo.ChanceforPhaseShift, percentage, easeType);
            CaveGen.phaseRateDrift = DG.Tweening.DOVirtual.EasedValue(SettingsFrom.PhaseRateDrift, SettingsTo.PhaseRateDrift, percentage, easeType);
            CaveGen.minPhaseRate = DG.Tweening.DOVirtual.EasedValue(SettingsFrom.MinPhaseRate, SettingsTo.MinPhaseRate, percentage, easeType);
            CaveGen.phaseRate = DG.Tweening.DOVirtual.EasedValue(SettingsFrom.PhaseRate, SettingsTo.PhaseRate, percentage, easeType);
            CaveGen.colorBend.x = DG.Tweening.DOVirtual.EasedValue(SettingsFrom.ColorBend.x, SettingsTo.ColorBend.x, percentage, easeType);
            CaveGen.colorBend.y = DG.Tweening.DOVirtual.EasedValue(SettingsFrom.ColorBend.y, SettingsTo.ColorBend.y, percentage, easeType);
            CaveGen.colorBend.z = DG.Tweening.DOVirtual.EasedValue(SettingsFrom.ColorBend.z, SettingsTo.ColorBend.z, percentage, easeType);

            // With lightOff, ambient colours move from the cave render settings toward black;
            // otherwise lerpVal is inverted so they move from black back to those settings.
            // Color.Lerp clamps its factor to 0..1, so overshooting eases stop at either colour.
            float lerpVal = DG.Tweening.DOVirtual.EasedValue(0, 1, percentage, easeType);
            if(!lightOff)
            {
                lerpVal = 1 - lerpVal;
            }

            RenderSettings.ambientGroundColor = Color.Lerp(LightingSceneAdjuster.TheLightingSceneAdjuster.CaveRenderSettings.AmbientGroundColor, Color.black, lerpVal);
            RenderSettings.ambientSkyColor = Color.Lerp(LightingSceneAdjuster.TheLightingSceneAdjuster.CaveRenderSettings.AmbientSkyColor, Color.black, lerpVal);
            RenderSettings.ambientEquatorColor = Color.Lerp(LightingSceneAdjuster.TheLightingSceneAdjuster.CaveRenderSettings.AmbientEquatorColor, Color.black, lerpVal);
        }

        // Snaps every value to its target, since the loop stops on time and may end just short of
        // 1 or past it.
        percentage = 1;

        CaveGen.phaseRate = DG.Tweening.DOVirtual.EasedValue(SettingsFrom.PhaseRate, SettingsTo.PhaseRate, percentage, easeType);
        CaveGen.phaseDivisor = DG.Tweening.DOVirtual.EasedValue(SettingsFrom.PhaseDivisor, SettingsTo.PhaseDivisor, percentage, easeType);
        CaveGen.phaseBase = DG.Tweening.DOVirtual.EasedValue(SettingsFrom.PhaseBase, SettingsTo.PhaseBase, percentage, easeType);
        CaveGen.phaseFlicker = DG.Tweening.DOVirtual.EasedValue(SettingsFrom.PhaseFlicker, SettingsTo.PhaseFlicker, percentage, easeType);
        CaveGen.perLightPhaseFlicker = DG.Tweening.DOVirtual.EasedValue(SettingsFrom.PerLightFlicker, SettingsTo.PerLightFlicker, percentage, easeType);
        CaveGen.chanceforPhaseFlicker = DG.Tweening.DOVirtual.EasedValue(SettingsFrom.ChanceforPhaseShift, SettingsTo.ChanceforPhaseShift, percentage, easeType);
        CaveGen.phaseRateDrift = DG.Tweening.DOVirtual.EasedValue(SettingsFrom.PhaseRateDrift, SettingsTo.PhaseRateDrift, percentage, easeType);
        CaveGen.minPhaseRate = DG.Tweening.DOVirtual.EasedValue(SettingsFrom.MinPhaseRate, SettingsTo.MinPhaseRate, percentage, easeType);
        CaveGen.phaseRate = DG.Tweening.DOVirtual.EasedValue(SettingsFrom.PhaseRate, SettingsTo.PhaseRate, percentage, easeType);
        CaveGen.colorBend.x = DG.Tweening.DOVirtual.EasedValue(SettingsFrom.ColorBend.x, SettingsTo.ColorBend.x, percentage, easeType);
        CaveGen.colorBend.y = DG.Tweening.DOVirtual.EasedValue(SettingsFrom.ColorBend.y, SettingsTo.ColorBend.y, percentage, easeType);
        CaveGen.colorBend.z = DG.Tweening.DOVirtual.EasedValue(SettingsFrom.ColorBend.z, SettingsTo.ColorBend.z, percentage, easeType);


        // lightOff leaves ambient light fully black; otherwise the colours from the cave render
        // settings are restored exactly.
        if (lightOff)
        {

            RenderSettings.ambientGroundColor = Color.Lerp(LightingSceneAdjuster.TheLightingSceneAdjuster.CaveRenderSettings.AmbientGroundColor, Color.black, 1);
            RenderSettings.ambientSkyColor = Color.Lerp(LightingSceneAdjuster.TheLightingSceneAdjuster.CaveRenderSettings.AmbientSkyColor, Color.black, 1);
            RenderSettings.ambientEquatorColor = Color.Lerp(LightingSceneAdjuster.TheLightingSceneAdjuster.CaveRenderSettings.AmbientEquatorColor, Color.black, 1);
        }
        else
        {
            RenderSettings.ambientGroundColor = Color.Lerp(LightingSceneAdjuster.TheLightingSceneAdjuster.CaveRenderSettings.AmbientGroundColor, Color.black, 0);
            RenderSettings.ambientSkyColor = Color.Lerp(LightingSceneAdjuster.TheLightingSceneAdjuster.CaveRenderSettings.AmbientSkyColor, Color.black, 0);
            RenderSettings.ambientEquatorColor = Color.Lerp(LightingSceneAdjuster.TheLightingSceneAdjuster.CaveRenderSettings.AmbientEquatorColor, Color.black, 0);
        }
        while (RatsMapController.TheController != null)
        {
            yield return new WaitForEndOfFrame();
        }

    }

    void Update() {
        // Restores power once: only in zone level 2, only while still on the level this loader
        // started on, and only after KeyCardIcons.caveGenerator turns true. The fade takes 3
        // seconds with an elastic ease, and the HUD light goes off 6 seconds after it starts.
        if(!lightsBackOn)
        {
            if(LevelGenManager.zoneLevel == 2)
            {
                if (levelOnLoad == LevelGenManager.CurrentLevel)
                {
                    if(KeyCardIcons.caveGenerator)
                    {
                        lightsBackOn = true;
                        StartCoroutine(SetLevelLights(3, Level2PowerOff, Level23PowerOn, DG.Tweening.Ease.InOutElastic, false));
                        vp_Timer.In(6, () =>
                        {
                            StrafeMan_Controller.playerComponent.TurnOffHudLight();
                        });
                    }
                }
            }
        }
        // Unloading runs once, as soon as the moving train is farther than
        // DistanceToStartUnloading from startTrainPos; with the default, 250.1 units is enough.
        if (!_unloading && Train.isMoving)
        {
            if(Vector3.Distance(Train.transform.position, startTrainPos) > DistanceToStartUnloading)
            {
                Unload();
            }
        }
    }


    void Unload()
    {

        _unloading = true;
       

        
        // Reports the finished level, the player's health and shield, the level and total play
        // times and the primary gun name as a custom analytics event before anything is unloaded.
        Analytics.CustomEvent("Level Completed", new Dictionary<string, object>
        {
            {"Completed Level", LevelGenManager.CurrentLevel },
            {"Health", HealthHandler.getHandler(StrafeMan_Controller.playerGameObject).health},
            {"Shield", StrafeMan_Controller.playerGameObject.GetComponent<PkShield>().shield},
            {"Completed Time", LevelGenManager.TheLevelGenManager.MostRecentTime()},
            { "Total Time",LevelGenManager.TheLevelGenManager.TotalPlayTime() },
            { "PlayerPrimary", StrafeMan_Controller.playerComponent.GetPrimaryGunName() }

        });
        LevelGenManager.DestroyPreviousLevelEndComponent = false;
        LevelGenManager.TheLevelGenManager.UnloadLevel();
        LevelGenManager.TheLevelGenManager.BuildNextLevel();
        // RotateAndSnapToEnd is attached to DoneGenerating only after BuildNextLevel has been
        // called.
        LevelGenManager.TheLevelGenManager.DoneGenerating += Train.RotateAndSnapToEnd;

    }
}
