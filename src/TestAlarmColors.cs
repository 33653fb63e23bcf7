/*
 * Drives a repeating alarm pulse in the ambient lighting, the fire and sprinkler ambience sounds,
 * and a one-time sprinkler event that puts the fires out. A coroutine started on enable checks
 * every half second what lies below this object, and over a class C room in the Complex zone it
 * switches the lighting, fades in a looping fire sound and turns on the embers, and once schedules
 * the sprinkler 45 to 89 seconds later. Update fades those sounds and starts the alarm setup,
 * either on level 11 after 60 to 90 seconds or through ForceSetUp. It then swings phase between 0
 * and 1, pausing at each end, and writes the blended colour, intensity and _FadeToBlood into the
 * render settings. ActivateSprinkler sets Extinguished, which ends the polling loop, and runs
 * PutOutFires.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Rendering;

public class TestAlarmColors : MonoBehaviour
{
    public float phaseRate = 1f;

    public float minPhaseRate = 1;

    public AudioClip[] steamSFX;

    public AudioClip[] fireSFX;

    public AudioClip sprinklerSFX;

    public AudioClip alarmSFX;

    private AudioSource sprinkler;

    private AudioSource alarm;

    private AudioSource steam;

    private AudioSource fire;

    private bool FireOn;

    private bool FireFading;

    public bool usePhase;

    /// <summary>
    /// Blend factor from 0 to 1: 0 gives StartColor and startIntensity with _FadeToBlood at 1, and
    /// 1 gives Dest and DestIntensity with _FadeToBlood at 0.
    /// </summary>
    protected float phase;

    public float currentPhaseRate;

    public float WaitBetween;

    protected Color StartColor;

    public Color Dest;

    protected float startIntensity;

    public float DestIntensity;

    /// <summary>
    /// Indexed by LevelGenManager.zoneLevel - 1 every frame, so zone level 1 reads entry 0, and the
    /// array needs at least as many entries as the highest zone level.
    /// </summary>
    public Color[] FloorColors;

    public bool ResetValues;

    public bool didAutoSetUp;

    public ParticleSystem Embers;

    public bool ForceSetUp;

    public bool Extinguished;

    /// <summary>
    /// True during the WaitBetween pause at either end of the swing; the phase is held still while
    /// it is set.
    /// </summary>
    private bool currentlyWaiting;

    private float _WaitTimer;

    private int nextWait = 1;

    private bool BeenInFireRoom;

    /// <summary>
    /// Chooses the direction of the swing: true makes phase climb toward Dest, false makes it fall
    /// back toward StartColor.
    /// </summary>
    private bool isRed;

    private AudioSource Alarm;

    public bool turningOff;

    private void OnEnable()
    {
        StartCoroutine(CheckFireRoom());
    }

    public void Start()
    {
        // A value of 1 matches phase 0, so the shader starts in the same state as the ambient
        // colours.
        Shader.SetGlobalFloat("_FadeToBlood", 1f);
        phase = 0f;
    }

    public void resetFireRoom()
    {
        Extinguished = false;
        // Extinguished is cleared first so that the new loop's while condition holds; otherwise
        // the coroutine would exit at once.
        StartCoroutine(CheckFireRoom());
    }

    private IEnumerator CheckFireRoom()
    {
        while (!Extinguished)
        {
            yield return new WaitForSeconds(0.5f);
            if (Extinguished)
            {
                yield break;
            }
            if (LevelGenManager.TheLevelGenManager != null && LevelGenManager.CurrentZone == LevelGenManager.eCurrentZone.Complex)
            {
                Ray CheckRoom = new Ray(transform.position, Vector3.down);
                RaycastHit hit;
                if (Physics.Raycast(CheckRoom, out hit, 20f, Strafe_Utils.OnlyTheseLayers(new int[1])))
                {
                    // The LevelNode1 is read from the root of the hit collider, so a hit on any
                    // child collider of a room still finds that room.
                    LevelNode1 room = hit.collider.transform.root.GetComponent<LevelNode1>();
                    if (room != null)
                    {
                        if (room.nodeClass == LevelNode1.NodeClass.C)
                        {
                            // BeenInFireRoom makes the sprinkler timer start only once, however
                            // often the player comes back into a class C room.
                            if (!BeenInFireRoom)
                            {
                                BeenInFireRoom = true;
                                // The integer overload of Random.Range leaves out its maximum, so
                                // the delay is a whole number of seconds from 45 to 89.
                                vp_Timer.In((float)Random.Range(45, 90), () =>
                                {
                                    ActivateSprinkler();
                                    Sprinkler.On = true;
                                    usePhase = false;
                                    ComplexAlarm.On = false;
                                });
                            }
                            LightingSceneAdjuster.TheLightingSceneAdjuster.StartSwitch(LightingSceneAdjuster.TheLightingSceneAdjuster.ComplexFireSettings, 5f);
                            // Only one fire source is created. Update raises its volume by
                            // deltaTime/5 each frame, so it takes about 5 seconds to reach full
                            // volume.
                            if (fire == null)
                            {
                                // fireSFX must hold at least one clip, because an empty array
                                // gives index 0 and the lookup throws.
                                AudioClip firefx = fireSFX[Random.Range(0, fireSFX.Length)];
                                if (firefx != null)
                                {
                                    fire = Strafe_Utils.PlayAudioAt(firefx, transform.position, 0f, 1f, 0f, StrafeMan_Controller.playerComponent.sounds.AmbienceMixer);
                                    fire.spatialBlend = 0f;
                                    fire.loop = true;
                                }
                            }
                            FireOn = true;
                            FireFading = false;
                            if (Embers != null)
                            {
                                if (!Embers.gameObject.activeInHierarchy)
                                {
                                    Embers.gameObject.SetActive(true);
                                }
                                ParticleSystem.EmissionModule emission = Embers.emission;
                                emission.enabled = true;
                            }
                        }
                        else
                        {
                            // Outside a fire room the fire sound is not stopped. Setting
                            // FireFading lets Update fade it out over about 5 seconds, and a later
                            // visit fades it back in.
                            LightingSceneAdjuster.TheLightingSceneAdjuster.StartSwitch(LightingSceneAdjuster.TheLightingSceneAdjuster.ComplexRenderSettings, 3f);
                            FireOn = false;
                            FireFading = true;
                            if (Embers != null)
                            {
                                ParticleSystem.EmissionModule emission2 = Embers.emission;
                                emission2.enabled = false;
                            }
                        }
                    }
                }
            }
        }
    }

    private void DoAutoSetUp()
    {
        RenderSettings.ambientMode = AmbientMode.Flat;
        currentPhaseRate = phaseRate;
        StartColor = RenderSettings.ambientLight;
        startIntensity = RenderSettings.ambientIntensity;
        usePhase = true;
    }

    public void TurnOffAlarm()
    {
        turningOff = true;
    }

    private IEnumerator PutOutFires()
    {
        float timeelapsed = 0f;
        // The fires are collected once when the coroutine starts, so fires spawned later are not
        // shrunk or destroyed.
        FloorFire[] floorFires = Object.FindObjectsOfType<FloorFire>();
        WallFire[] wallFires = Object.FindObjectsOfType<WallFire>();
        ComplexFire[] complexFires = Object.FindObjectsOfType<ComplexFire>();
        timeelapsed = 0f;
        // Over 20 seconds every size is scaled by 1 - timeelapsed/20. At 5 seconds that is 0.75,
        // so floor and wall fire heights drop to 0.75 and complex fire emission drops to 56.25. If
        // the level begins unloading, the loop stops early and the clean-up below runs.
        while (timeelapsed < 20f)
        {
            if (LevelGenManager.TheLevelGenManager.isUnloading)
            {
                break;
            }
            yield return new WaitForEndOfFrame();
            if (fire != null)
            {
                FireOn = false;
                FireFading = false;
                fire.volume = 1f - timeelapsed / 20f;
                if (fire.volume <= 0f)
                {
                    // This destroys only the AudioSource component, not its GameObject.
                    Object.Destroy(fire);
                }
            }
            foreach (FloorFire floorFire in floorFires)
            {
                floorFire.transform.localScale = new Vector3(1f, 1f - timeelapsed / 20f, 0.35f);
            }
            foreach (WallFire wallFire in wallFires)
            {
                if (wallFire != null)
                {
                    wallFire.transform.localScale = new Vector3(1f, 1f - timeelapsed / 20f, 0.35f);
                }
            }
            foreach (ComplexFire complexFire in complexFires)
            {
                EllipsoidParticleEmitter emitter = complexFire.GetComponentInChildren<EllipsoidParticleEmitter>();
                if (emitter != null)
                {
                    emitter.maxEmission = 75f * (1f - timeelapsed / 20f);
                    emitter.maxSize = 11f * (1f - timeelapsed / 20f);
                }
            }
            timeelapsed += Time.deltaTime;
        }
        if (fire != null)
        {
            Object.Destroy(fire);
        }
        foreach (FloorFire floorFire in floorFires)
        {
            if (floorFire != null)
            {
                Object.Destroy(floorFire.gameObject);
            }
        }
        foreach (WallFire wallFire in wallFires)
        {
            if (wallFire != null)
            {
                Object.Destroy(wallFire.gameObject);
            }
        }
        foreach (ComplexFire complexFire in complexFires)
        {
            if (complexFire != null)
            {
                Object.Destroy(complexFire.gameObject);
            }
        }
        if (Embers != null)
        {
            // This destroys only the ParticleSystem component on Embers.
            Object.Destroy(Embers);
        }
    }

    public void Update()
    {
        if (fire != null)
        {
            // FireOn and FireFading are always set as opposites where the fire is in use;
            // PutOutFires clears both so that Update does not fight its own volume fade.
            if (FireOn && fire.volume < 1f)
            {
                fire.volume += Time.deltaTime / 5f;
            }
            if (FireFading && fire.volume > 0f)
            {
                fire.volume -= Time.deltaTime / 5f;
            }
        }
        if (ForceSetUp)
        {
            ForceSetUp = false;
            DoAutoSetUp();
            ComplexAlarm.On = true;
        }
        if (sprinklerSFX != null)
        {
            if (Sprinkler.On)
            {
                if (sprinkler == null)
                {
                    sprinkler = Strafe_Utils.PlayAudioAt(sprinklerSFX, transform.position, 0f, 1f, 0f, StrafeMan_Controller.playerComponent.sounds.AmbienceMixer);
                    sprinkler.spatialBlend = 0f;
                    sprinkler.loop = true;
                }
                // The sprinkler sound fades in and out at deltaTime per frame, so each fade takes
                // about one second. A destroyed source compares equal to null, so the next time
                // the sprinkler turns on a new one is created.
                if (sprinkler.volume < 1f)
                {
                    sprinkler.volume += Time.deltaTime;
                }
            }
            else if (sprinkler != null && !Sprinkler.On)
            {
                sprinkler.volume -= Time.deltaTime;
                if (sprinkler.volume <= 0f)
                {
                    Object.Destroy(sprinkler);
                }
            }
        }
        // The alarm sound plays from the moment the phase reaches 1 and isRed flips to false. It
        // is restarted if it ends during that pause. It is stopped only once the phase starts
        // climbing again.
        if (!isRed && currentlyWaiting && alarmSFX != null)
        {
            if (alarm == null)
            {
                alarm = Strafe_Utils.PlayAudioAt(alarmSFX, transform.position, 1f, 1f, 0f, StrafeMan_Controller.playerComponent.sounds.AmbienceMixer);
                alarm.spatialBlend = 0f;
            }
            else if (!alarm.isPlaying)
            {
                alarm.Play();
            }
        }
        if (isRed && !currentlyWaiting && alarm != null && alarm.isPlaying)
        {
            alarm.Stop();
        }
        Shader.SetGlobalColor("_TintMaskColor", FloorColors[LevelGenManager.zoneLevel - 1]);
        // Runs only once, and only after level generation finishes; the delay is 60 to 90 seconds.
        if (LevelGenManager.CurrentLevel == 11 && !didAutoSetUp && !LevelGenManager.TheLevelGenManager.isGenerating)
        {
            didAutoSetUp = true;
            vp_Timer.In(60f + Random.value * 30f, () =>
            {
                DoAutoSetUp();
                ComplexAlarm.On = true;
            });
        }
        // While ResetValues stays true, Start runs every frame, so the phase is held at 0.
        if (ResetValues)
        {
            Start();
        }
        if (!usePhase)
        {
            return;
        }
        // During the pause the lighting is written from the held phase. Unlike the moving branch
        // below, this branch does not check Enemy_Controller._Frozen.
        if (currentlyWaiting)
        {
            _WaitTimer += Time.deltaTime;
            if (_WaitTimer > WaitBetween)
            {
                _WaitTimer = 0f;
                currentlyWaiting = false;
            }
            RenderSettings.ambientLight = Color.Lerp(StartColor, Dest, phase);
            RenderSettings.ambientEquatorColor = RenderSettings.ambientLight;
            RenderSettings.ambientGroundColor = RenderSettings.ambientLight;
            RenderSettings.ambientSkyColor = RenderSettings.ambientLight;
            RenderSettings.ambientIntensity = Mathf.Lerp(startIntensity, DestIntensity, phase);
            Shader.SetGlobalFloat("_FadeToBlood", 1f - phase);
            return;
        }
        if (isRed)
        {
            phase += currentPhaseRate * Time.deltaTime;
        }
        else
        {
            phase -= currentPhaseRate * Time.deltaTime;
        }
        phase = Mathf.Clamp01(phase);
        // Reaching an end flips the direction and starts a pause. For example, with
        // currentPhaseRate 1 at 60 frames per second, the phase needs about 60 frames to go from 0
        // to 1, then waits WaitBetween seconds before falling.
        if (phase == 1f && isRed)
        {
            isRed = false;
            currentlyWaiting = true;
        }
        if (phase == 0f && !isRed)
        {
            isRed = true;
            currentlyWaiting = true;
        }
        // Turning off sets the phase to 0, so this frame writes StartColor back. It then clears
        // usePhase so that later frames return early; turningOff itself is never cleared here.
        if (turningOff)
        {
            phase = 0f;
            currentlyWaiting = false;
            usePhase = false;
        }
        if (!Enemy_Controller._Frozen)
        {
            RenderSettings.ambientLight = Color.Lerp(StartColor, Dest, phase);
            RenderSettings.ambientEquatorColor = RenderSettings.ambientLight;
            RenderSettings.ambientGroundColor = RenderSettings.ambientLight;
            RenderSettings.ambientSkyColor = RenderSettings.ambientLight;
            RenderSettings.ambientIntensity = Mathf.Lerp(startIntensity, DestIntensity, phase);
            Shader.SetGlobalFloat("_FadeToBlood", 1f - phase);
        }
    }

    public void ActivateSprinkler()
    {
        Extinguished = true;
        StartCoroutine(PutOutFires());
        Sprinkler[] sprinklers = Object.FindObjectsOfType<Sprinkler>();
        for (int i = 0; i < sprinklers.Length; i++)
        {
            sprinklers[i].Activate();
        }
        // The long 35-second switch makes the fire lighting fade back to the normal Complex
        // settings gradually while the fires shrink.
        LightingSceneAdjuster.TheLightingSceneAdjuster.StartSwitch(LightingSceneAdjuster.TheLightingSceneAdjuster.ComplexRenderSettings, 35f);
        if (Embers != null)
        {
            ParticleSystem.EmissionModule emission = Embers.emission;
            emission.enabled = false;
        }
    }
}
