/*
 * Drives a pop-up turret that rises while active and alive, fires bullet patterns, and sinks when
 * inactive or dead. Update turns health into the Dead flag and chooses between GoUp and GoDown.
 * GoUp waits PatternUpDelay, launches a grounded player standing within 2.5 units upward, and
 * plays the rise tweens. After a further delay it starts the Fire coroutine, while GoDown reverses
 * the tweens and stops the coroutines. riseCount tags each rise so a timer left from an older rise
 * cannot start firing.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;
using System.Collections;

public class TurretController : MonoBehaviour, IHandlesHealth
{
    /// <summary>
    /// Indexed by currentPattern; GoUp and Fire both read pattern[currentPattern].
    /// </summary>
    public BulletPattern[] pattern;
    //0 is the canon base, 1 is the canon itself
    public Transform[] AnimatingTransforms;
    public Collider myCollider;
    public float PatternUpDelay = 0.2f;
    public float deathCoolDown = 20;


    /// <summary>
    /// Tweens gathered from both animating transforms in Start; only the first two entries are
    /// played forward and backward.
    /// </summary>
    protected List<DOTweenAnimation> Anims;
    public int currentPattern;
    
    

    //rotating
    protected int currentPatternPos;
    /// <summary>
    /// currentPatternIndexRot offsets which flag each emission point reads, and startRotDrift is
    /// added to every projectile angle; both grow each time a looping pattern wraps and are not
    /// reset here.
    /// </summary>
    protected int currentPatternIndexRot;
    protected float startRotDrift;

    

    /// <summary>
    /// Seconds spent dead during an active phase; reaching deathCoolDown restores health and
    /// revives the turret.
    /// </summary>
    protected float _CurrentcoolDown;
    /// <summary>
    /// Counts rises; each GoUp captures its own value so delayed callbacks can tell whether they
    /// still belong to the latest rise.
    /// </summary>
    private int riseCount;

    public float RocketJumpForce;
    public GameObject SmokeFire;
    public bool fire;
    public bool activePhase;
    public bool Dead;
    public bool Up;
    /// <summary>
    /// Starts lowered; GoUp and GoDown set Up and Down as a pair.
    /// </summary>
    public bool Down = true;

    public float verticalOffsetFiring = 0.4f;

    protected HealthHandler HH;
    protected float startHealth;

    public GameObject Spark;

    public AudioClip[] UpSFX;
    public AudioClip[] DownSFX;

    public AudioSource WarningSource;
    public AudioSource MovingSource;

    public AudioSource RocketAlertSource;
    


    private void Start()
    {
        Anims = new List<DOTweenAnimation>();
        Anims.AddRange(AnimatingTransforms[0].GetComponentsInChildren<DOTweenAnimation>());
        Anims.AddRange(AnimatingTransforms[1].GetComponentsInChildren<DOTweenAnimation>());

        HH = GetComponent<HealthHandler>();
        // Registers this component with the HealthHandler; startHealth is read after this as the
        // value restored on revival.
        HH.declareInterest(this, 0);

        // The collider is a trigger while lowered; GoUp makes it solid and GoDown turns it back
        // into a trigger.
        myCollider.isTrigger = true;
        startHealth = HH.health;

    }

    private void Update()
    {

        // Death is only marked in this frame; revival is checked on later frames. While dead, the
        // cooldown advances only in an active phase, and an inactive phase restores health at
        // once. With deathCoolDown 20, the turret stays down through 20 s of active time before
        // coming back.
        if (!Dead && HH.health <= 0)
        {
            Dead = true;
        }
        else if (Dead)
        {
            if (activePhase)
            {
                _CurrentcoolDown += Time.deltaTime;
            }

            if(!activePhase || _CurrentcoolDown >= deathCoolDown)
            {
                HH.health=startHealth;
                _CurrentcoolDown = 0;
            }

            // Clears Dead as soon as health is positive again, which happens in the same frame the
            // health is restored above.
            if(HH.health >0)
            {
                Dead =false;
            }

            //when cooldown is up or player jumps down
        }


        // Up and Down make lowering and raising edge-triggered, so each runs once per transition
        // rather than every frame.
        if (Dead || !activePhase)
        {
            if(!Down)
            {
                //go down
                GoDown();
            }
        }

        if(!Dead && activePhase && !Up)
        {
            GoUp();
        }
    }

    void GoDown()
    {
        Down = true;
        Up = false;
        // Playing the rise tweens backward lowers the turret.
        Anims[0].DOPlayBackwards();
        Anims[1].DOPlayBackwards();
        if (DownSFX != null && DownSFX.Length > 0)
        {
            MovingSource.clip = DownSFX[Random.Range(0, DownSFX.Length)];
            MovingSource.Play();
        }
        myCollider.isTrigger = true;

        // Stops a running Fire coroutine; the vp_Timer callbacks are not coroutines, so they check
        // Down, Up and riseId themselves.
        StopAllCoroutines();
        //Stop the audio cue

        if (RocketAlertSource != null)
        {
            RocketAlertSource.Stop();
        }
    }

    void GoUp()
    {
        Up = true;
        Down = false;
        SmokeFire.SetActive(true);
        // Pre-increment, so the first rise gets id 1.
        int riseId = ++riseCount;

        WarningSource.Play();
    
        // After PatternUpDelay the rise goes on only if the turret is still active, alive and not
        // lowered in the meantime.
        vp_Timer.In(PatternUpDelay, delegate () {

            if (activePhase && !Dead && !Down)
            {
                // A grounded player within 2.5 units has fall speed zeroed and is thrown upward by
                // RocketJumpForce.
                if (StrafeMan_Controller.playerComponent.Grounded && Vector3.Distance(StrafeMan_Controller.playerComponent.transform.position,transform.position) < 2.5f)
                {
                    StrafeMan_Controller.playerComponent.setFallSpeed(0);
                    StrafeMan_Controller.playerComponent.setMotorThrottleY(RocketJumpForce);
                    
                }

                Anims[0].DOPlayForward();
                Anims[1].DOPlayForward();

                if (UpSFX != null && UpSFX.Length > 0)
                {
                    MovingSource.clip = UpSFX[Random.Range(0, UpSFX.Length)];
                    MovingSource.Play();
                }

                

                myCollider.isTrigger = false;

                // Firing starts 0.7 s plus the pattern's InitialTimeDelay after the tweens, e.g.
                // 0.2 + 0.7 + 0.5 = 1.4 s after GoUp with a 0.5 s delay. The riseId check drops
                // timers from an earlier rise.
                vp_Timer.In(0.7f + pattern[currentPattern].InitialTimeDelay, delegate() { if (riseId == riseCount && activePhase && !Dead && Up) StartCoroutine(Fire()); });
            }

        });



    }

    IEnumerator Fire()
    {

        // The pattern is captured once, so changing currentPattern mid-burst does not affect this
        // run.
        BulletPattern curPat = pattern[currentPattern];
        bool _fire = true;

        float timeSpent = 0;

        // timeSpent grows by FireRate per row, so a 3 s totalLength at 0.5 s FireRate allows at
        // most 6 rows; a non-looping pattern also stops when its rows run out.
        while (_fire && timeSpent < curPat.totalLength)
        {
            timeSpent += curPat.FireRate;

            // Flags are read with an offset of currentPatternIndexRot modulo
            // PossibleEmissionPoints. With 4 points and rotation 1, point i fires if flag (i+1)%4
            // is set, while its projectile still uses point i's angle.
            for (int i = 0; i < curPat.Points[currentPatternPos].Ps.Length; i++)
            {
                if (curPat.Points[currentPatternPos].Ps[(i + currentPatternIndexRot) % (curPat.PossibleEmissionPoints)])
                {
                    // Spawned verticalOffsetFiring above the turret, turned about world up
                    // relative to the turret's own rotation.
                    GameObject go = Instantiate(curPat.Projectile, transform.position + Vector3.up * verticalOffsetFiring, transform.rotation * Quaternion.AngleAxis(GetYRotation(curPat.PossibleEmissionPoints, i, curPat.Position0YRot), Vector3.up)) as GameObject;
                }
            }


            currentPatternPos++;

            // Non-looping patterns stop after the last row; looping ones restart from row 0 and
            // shift both the index rotation and the angle drift.
            if (currentPatternPos >= curPat.Points.Length)
            {
                if (!curPat.loop)
                {
                    currentPatternPos = 0;
                    _fire = false;
                }
                else
                {
                    currentPatternPos = 0;
                    currentPatternIndexRot += curPat.PatternIndexRotation;
                    startRotDrift += curPat.RotationDrift;
                }
            }

            if (RocketAlertSource != null)
            {
                // Schedules the rocket alert 2.5 s before the next shot; it is skipped if the
                // turret has died or lowered by then.
                vp_Timer.In(curPat.FireRate - 2.5f, delegate () {

                    if (!Dead && Up)
                    {
                        RocketAlertSource.Play();
                    }
                });

            }



            yield return new WaitForSeconds(curPat.FireRate);

        }

    }

    /// <summary>
    /// Angle = point × 360/points + StartRot + drift; e.g. 8 points, point 3, start 10 and drift 5
    /// give 135 + 10 + 5 = 150 degrees.
    /// </summary>
    float GetYRotation(int points, int point, float StartRot)
    {
        float angle = 360f / points;
        float currentAngle = point * angle;
        return currentAngle + StartRot + startRotDrift;
    }

    public void handleDamage(ref HealthHandler.DamageInfo damageInfo)
    {
        // Spawns a spark at the damage sender, facing opposite to the sender's forward direction.
        Instantiate(Spark, damageInfo.Sender.transform.position, Quaternion.LookRotation(-damageInfo.Sender.transform.forward));
    }

    [System.Serializable]
    public struct BulletPattern
    {
        public int PossibleEmissionPoints;
        public float Position0YRot; //start Rotation
        public float FireRate;
        public GameObject Projectile;
        /// <summary>
        /// Rows of emission flags, one row per shot.
        /// </summary>
        public twoDEnabler[] Points;
        public int PatternIndexRotation;
        public bool loop;
        public float totalLength;
        public float RotationDrift;
        public float InitialTimeDelay;
    }

    [System.Serializable]
    public struct twoDEnabler
    {
        public bool[] Ps;
    }
}
