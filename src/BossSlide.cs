/*
 * Runs an enemy-spawning chute in a boss fight: when spawn is set and the door is idle, Update
 * opens the door and shakes the chute for three seconds, spawns the current enemy pattern after 3
 * s and closes the door after 7 s. SpawnEnemies starts blood particles and a flow sound and
 * creates the pattern's enemies inactive near the start of the attached spline. It may drop ammo
 * or a gun at the spline's midpoint, then activates the enemies one at a time, each forced into
 * aggro and handed to the SplineRider. Open and Close share the Moving and IsOpen flags.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BossSlide : MonoBehaviour {

    protected float delay;
    protected SplineRider rider;
    public EnemyPattern[] EnemyPatterns;
    /// <summary>
    /// Index into EnemyPatterns used by SpawnEnemies; it must be a valid index when the spawn timer
    /// fires.
    /// </summary>
    public int currentPattern;

	// Use this for initialization
    void Start()
    {
        rider = GetComponent<SplineRider>();
        BloodFlowFader = BloodFlowSFX.GetComponent<FadeAudio>();
    }

	// Update is called once per frame
    public bool spawn=false;
    public EllipsoidParticleEmitter emitter;
    public EllipsoidParticleEmitter emiiter2;
    public float bloodTurnOffTimer = 0.0f;
    public float activationTimer = 0.2f;
    void Update()
    {
        if (spawn)
        {
            // Moving blocks a new spawn while the door is animating; spawn stays set and is
            // retried each frame until the door stops.
            if (!Moving)
            {
                StartCoroutine(Open());
                // center is captured before Shake starts, because Shake jitters the chute around
                // it and restores it there at the end.
                center = transform.position;
                StartCoroutine(Shake());
                spawn = false;
                vp_Timer.In(3, delegate()
                {
                    SpawnEnemies();
                    // delay is reset after SpawnEnemies has already scheduled its activations, so
                    // the next spawn's stagger starts from zero again.
                    delay = 0;
                });
                vp_Timer.In(7, delegate()
                {
                    StartCoroutine(Close());
                });
            }
        }
    }

    public float rotationSpeed=0.0f;

    public Transform Door;
    protected bool rotating=false;
    public float AmmoChance = 0.2f;
    protected Vector3 center;
    public GameObject ContextAmmoDrop;
    public GameObject ContextGunDrop;
    public bool SpawnGun=false;
    
    void SpawnEnemies()
    {
        emitter.emit = true;
        vp_Timer.In(0.35f, delegate()
                                   {
                                       emiiter2.emit = true;
                                       if (BloodFlowClips != null && BloodFlowClips.Length > 0)
                                       {
                                           BloodFlowSFX.clip = BloodFlowClips[Random.Range(0, BloodFlowClips.Length)];
                                           BloodFlowFader.FadeIn(1);
                                       }

                                   });
        List<GameObject> objs=new List<GameObject>();
        for (int i = 0; i < EnemyPatterns[currentPattern].Enemy.Length; i++) 
        {
            // Enemies are created inactive at a random point within 3 units of the spline start;
            // they are moved and enabled later.
            var gameObj = Instantiate(EnemyPatterns[currentPattern].Enemy[i],
                rider.GetComponent<PlaygroundSplines.PlaygroundSpline>().GetPoint(0.00001f) + Random.insideUnitSphere*3,
                                                Quaternion.identity)
                                    as GameObject;
            objs.Add(gameObj);
            gameObj.SetActive(false);
        }
        // With AmmoChance 0.2, about one spawn in five drops ammo at the spline midpoint.
        if (Random.value <= AmmoChance)
        {
            Instantiate(ContextAmmoDrop,
                        rider.GetComponent<PlaygroundSplines.PlaygroundSpline>().GetPoint(0.5f),
                        Quaternion.identity);
        }
        if (SpawnGun)
        {
            Instantiate(ContextGunDrop,
                        rider.GetComponent<PlaygroundSplines.PlaygroundSpline>().GetPoint(0.5f),
                        Quaternion.identity);
            // The gun drop is one-shot: the flag is cleared after the first spawn that uses it.
            SpawnGun = false;
        }
        vp_Timer.In(bloodTurnOffTimer, delegate()
        {
            emitter.emit = false;
            emiiter2.emit = false;
        });
        vp_Timer.In(bloodTurnOffTimer + 0.1f, delegate()
        {
            BloodFlowFader.FadeOut(1);
        });
        foreach (GameObject obj in objs)
        {
            // Staggers activation: with activationTimer 0.2 and three enemies, they appear 0.2,
            // 0.4 and 0.6 s after this call.
            delay += activationTimer;
            vp_Timer.In(delay, delegate()
                        {
                            if (obj != null)
                            {
                                print(obj);
                                obj.transform.position =
                                    rider.GetComponent<PlaygroundSplines.PlaygroundSpline>().GetPoint(0.00001f);
                                // Offsets each enemy sideways by a random amount between -3 and +3
                                // units along the chute's right axis.
                                obj.transform.position += Random.value*6*transform.right - transform.right*3;
                                obj.SetActive(true);
                                Enemy_Controller enemyController = Enemy_Controller.GetEnemyController(obj);
                                if (enemyController != null)
                                {
                                    enemyController.ForceAggro(null);
                                    rider.StartRide(enemyController);
                                }
                            }
                        });
        }
    }

    public bool IsOpen=false;
    private bool Moving = false;
    IEnumerator Open()
    {
        if (!IsOpen)
        {
            Moving = true;
            IsOpen = true;
            if (OpenSFX != null)
            {
                MyAudioSource.volume = 1;
                MyAudioSource.spatialBlend = 0.75f;
                MyAudioSource.clip = OpenSFX;
                MyAudioSource.Play();
            }
            float summedAngles = 0.0f;
            // Rotates the door in its local space about its right axis until about 115 degrees
            // have been summed; Close runs the same loop in reverse.
            while (summedAngles < 115.0f)
            {
                Door.rotation *= Quaternion.AngleAxis(rotationSpeed * Time.deltaTime, Vector3.right);
                yield return new WaitForEndOfFrame();
                summedAngles += Time.deltaTime * rotationSpeed;
            }
            Moving = false;
        }
    }

    public AudioClip OpenSFX;
    public AudioClip CloseSFX;
    public AudioSource MyAudioSource;
    public AudioSource BloodFlowSFX;
    private FadeAudio BloodFlowFader;
    public AudioClip[] BloodFlowClips;

    IEnumerator Close()
    {
        if (IsOpen)
        {
            Moving = true;
            IsOpen = false;
            if (CloseSFX != null)
            {
                MyAudioSource.volume = 0.75f;
                MyAudioSource.spatialBlend = 0.9f;
                MyAudioSource.clip = CloseSFX;
                MyAudioSource.Play();
            }
            float summedAngles = 0.0f;
            while (summedAngles < 115.0f)
            {
                Door.rotation *= Quaternion.AngleAxis(-rotationSpeed * Time.deltaTime, Vector3.right);
                yield return new WaitForEndOfFrame();
                summedAngles += Time.deltaTime * rotationSpeed;
            }
            Moving = false;
        }

    }

    public void CloseChute()
    {
        StartCoroutine(Close());
    }


    IEnumerator Shake()
    {
        
        float time = 0;
        while (time<3f)
        {
            yield return new WaitForSeconds(0.05f);
            // Every 0.05 s the chute jumps to a random offset of up to 1/8 unit either way along
            // its right and up axes, 60 times over three seconds.
            transform.position = center + Random.value*transform.right/4 - transform.right/8 + Random.value*transform.up/4 - transform.up/8;
            time += 0.05f;
        }
        transform.position = center;
    }

    [System.Serializable]
    public struct EnemyPattern
    {
        public GameObject[] Enemy;
        public bool Randomize;
    }
}
