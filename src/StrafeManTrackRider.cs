/*
 * Carries the view along a chute of track points and hands control back at its end. While riding,
 * a camera on this object follows the points in world space and steers toward a point further
 * ahead. On turns it swings sideways through a damped offset, and the current weapon is given the
 * rider's Velocity. Once the last point is passed, the player is moved to the rider's view and its
 * movement, camera and gravity are restored. This component then disables itself and switches the
 * music and the level timer.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class StrafeManTrackRider : MonoBehaviour
{
    public TrackData FirstTrack;
    public List<Vector3> currentTrackData;

    protected int currentPoint;

    public float MaxSpeed = 50;
    public float AccelSpeed = 10;
    public float DeccelSpeed = 10;
    public StrafeMan_Controller strafeman;

    protected float speed = 5;

    public float LookForwardDistance = 1;

    public float rotSpeed = 20;
    public float RotPerUnit = 1;

    public bool UseScalingRotSpeed;

    protected bool moving;

    public bool AutoSetUp = true;

    protected bool doneLoading;

    public float StrafeSpeed = 1;

    public Vector3 Velocity = Vector3.zero;


    public bool ForceSnapLoop;

    public Vector3 Offset = Vector3.zero;
    public Vector3 MaxOffset = Vector3.zero;

    public float offsetScale = 1;
    public float offsetDamp = 0.9f;

    public bool DebugRunStart;
    protected bool setUp;

    public int LookAheadCount;

    public bool isMoving { get { return moving; } }

    public float gravity;

    AudioSource Loop;

    /// <summary>
    /// Everything here runs only with DebugRunStart. The player's gravity modifier is saved to
    /// gravity and zeroed, to be restored on exit. Fog settings are copied from the player's
    /// camera, and this fog is enabled only when scene fog is on.
    /// </summary>
    void OnEnable()
    {
        if (DebugRunStart)
        {
            speed = 5;
            doneLoading = false;
            currentPoint = 0;

            gravity = StrafeMan_Controller.playerComponent.PhysicsGravityModifier;
            StrafeMan_Controller.playerComponent.PhysicsGravityModifier = 0;

            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;

            StrafeMan_Controller.playerComponent.myEventHandler.InputMoveVector.Set(Vector2.zero);
            StrafeMan_Controller.playerComponent.allowMovement = false;
            StrafeMan_Controller.playerComponent.myCamera.enabled = false;
            gameObject.GetComponent<Camera>().enabled = true;
            gameObject.GetComponent<Camera>().fieldOfView = SettingsController.FieldOfView;

            StartMoving();

            InitializeFirstTrack();


            GetComponent<BoxCollider>().enabled = true;

            UnityStandardAssets.ImageEffects.GlobalFog fog = StrafeMan_Controller.playerComponent.myCameraComponent.GetComponent<UnityStandardAssets.ImageEffects.GlobalFog>();
            UnityStandardAssets.ImageEffects.GlobalFog fog2 = GetComponent<UnityStandardAssets.ImageEffects.GlobalFog>();

            fog2.distanceFog = fog.distanceFog;
            fog2.excludeFarPixels = fog.excludeFarPixels;
            fog2.useRadialDistance = fog.useRadialDistance;
            fog2.heightFog = fog.heightFog;
            fog2.height = fog.height;
            fog2.heightDensity = fog.heightDensity;
            fog2.startDistance = fog.startDistance;
            fog2.fogShader = fog.fogShader;

            if (!RenderSettings.fog)
                return;
            fog2.enabled = true;
        }
    }

    public void StartMoving()
    {
        moving = true;
    }

    public void StopMoving()
    {
        moving = false;
    }

    /// <summary>
    /// With AccelSpeed 10 and a 0.02 s frame, speed rises by 0.2 and never passes MaxSpeed. Deccel
    /// lowers it the same way and never goes below 0.
    /// </summary>
    protected void Accel()
    {
        speed += AccelSpeed * Time.deltaTime;
        speed = Mathf.Clamp(speed, 0, MaxSpeed);
    }
    protected void Deccel()
    {
        speed -= DeccelSpeed * Time.deltaTime;
        speed = Mathf.Clamp(speed, 0, MaxSpeed);
    }


    /// <summary>
    /// Copies the track's local points and converts each to world space through the track's
    /// transform. The movement loop converts points itself; this list supplies the count and the
    /// start point used by ForceSnapLoop.
    /// </summary>
    public void InitializeFirstTrack()
    {
        currentTrackData = new List<Vector3>(FirstTrack.TrackPoints);

        for (int i = 0; i < currentTrackData.Count; i++)
        {
            currentTrackData[i] = FirstTrack.transform.TransformPoint(FirstTrack.TrackPoints[i]);
        }
    }

    void LateUpdate()
    {
        // The sideways offset added at the end of the previous frame is removed first, so
        // following and the exit check work on the centre line. It is added back at the end.
        transform.position -= transform.right * Offset.x;

        {
            // Each frame, the current weapon is told to use the rider's Velocity. The exit clears
            // this.
            if (StrafeMan_Controller.playerComponent.myEventHandler.CurrentWeapon.Get() != null)
            {
                StrafeMan_Controller.playerComponent.myEventHandler.CurrentWeapon.Get().useForcedVelocity = true;
                StrafeMan_Controller.playerComponent.myEventHandler.CurrentWeapon.Get().ForcedVelocity = Velocity;
            }
        }

        // currentPoint reaches the count once the closeness check below steps past the last point.
        // The handoff also waits while the level is unloading or generating.
        if (currentPoint >= FirstTrack.TrackPoints.Count && !LevelGenManager.TheLevelGenManager.isUnloading && !LevelGenManager.TheLevelGenManager.isGenerating)
        {
            Debug.Log("Exited from a complex chute");
            if (Loop != null && Loop.isActiveAndEnabled)
            {
                GameObject.Destroy(Loop);
            }
            // Adding the offset back gives the rider's visible position. Moving the player by the
            // gap to its camera puts the player's view where the rider's view was, and the rider's
            // rotation is handed to the player's camera.
            Vector3 diff = transform.position + transform.right * Offset.x - StrafeMan_Controller.playerComponent.myCamera.transform.position;

            Vector3 rotation = transform.rotation.eulerAngles;
            StrafeMan_Controller.playerComponent.transform.position += diff;

            if (StrafeMan_Controller.playerComponent.myEventHandler.CurrentWeapon.Get() != null)
            {
                StrafeMan_Controller.playerComponent.myEventHandler.CurrentWeapon.Get().useForcedVelocity = false;
                StrafeMan_Controller.playerComponent.myEventHandler.CurrentWeapon.Get().ForcedVelocity = Vector3.zero;
            }

            GetComponent<BoxCollider>().enabled = false;

            StrafeMan_Controller.playerComponent.allowMovement = true;
            StrafeMan_Controller.playerComponent.myCamera.enabled = true;
            StrafeMan_Controller.playerComponent.PhysicsGravityModifier = gravity;
            StrafeMan_Controller.playerComponent.myCamera.SetRotation(rotation, true, true);

            this.enabled = false;
            GetComponent<Camera>().enabled = false;

            GetComponent<UnityStandardAssets.ImageEffects.GlobalFog>().enabled = false;

            MusicController.TheMusicController.setAndPlayTrackByLevel(MusicController.Zone.Complex, LevelGenManager.zoneLevel);

            MusicController.TheMusicController.PlayAmbience(MusicController.Zone.Complex, 0);

            if(LevelGenManager.CurrentLevel == 13)
            {
                MusicController.TheMusicController.PlayOneOffTrack(MusicController.TheMusicController.BossTrack, true);
                MusicController.TheMusicController.ManualOnly = true;
                var colour = GameObject.FindObjectOfType<TestAlarmColors>();
                colour.usePhase = false;
                ComplexAlarm.On = false;
            }

            LevelGenManager.TheLevelGenManager.StartLevelTimer();
        }
        else
        {
            if (Loop == null || !Loop.isActiveAndEnabled)
            {
                Loop = Strafe_Utils.PlayAudioAt("ComplexLevelTransitionChute_Loopable", transform.position, .8f, 1f, 0f, StrafeMan_Controller.playerComponent.sounds.EnvironmentReactions, false, 1f, 1.01f);
                Loop.loop = true;
                Loop.transform.parent = transform;
                Loop.spatialBlend = 0;
            }

            Vector3 targetPoint = FirstTrack.TrackPoints[currentPoint];

            // Steers toward the point LookAheadCount ahead, clamped to the last one. At point 8,
            // with a look-ahead of 3 and 10 points, it aims at point 9.
            int targetPointLooper = Mathf.Clamp(currentPoint + LookAheadCount, 0, FirstTrack.TrackPoints.Count - 1);
            Vector3 targetPoint2 = FirstTrack.TrackPoints[targetPointLooper];

            targetPoint2 = FirstTrack.transform.TransformPoint(targetPoint2);

            // Outside a debug run, the first pass waits for level generation to finish before it
            // builds world points and starts moving.
            if (!setUp && !DebugRunStart && !LevelGenManager.TheLevelGenManager.isGenerating)
            {
                InitializeFirstTrack();
                StartMoving();
                setUp = true;
            }

            if (!moving)
            {
                Deccel();
            }
            else
            {
                Accel();
            }

            // Speed still changes before this, but nothing moves until the world points exist.
            if (currentTrackData == null)
            {
                return;
            }

            if (UseScalingRotSpeed)
                rotSpeed = speed * RotPerUnit;

            Vector3 oldPosition = transform.position;
            // The frame's budget is capped at 0.1; at speed 5 and 0.02 s it is exactly 0.1. Each
            // pass moves speed times frame time toward the current point, then subtracts the
            // distance from the frame's start position to that point. While budget remains,
            // currentPoint moves on, but never past the last point.
            float speedLeft = speed * Time.deltaTime;
            speedLeft = Mathf.Clamp(speedLeft, 0, .1f);
            while (speedLeft > 0)
            {
                targetPoint = FirstTrack.TrackPoints[currentPoint];
                targetPoint = FirstTrack.transform.TransformPoint(targetPoint);
                transform.position = Vector3.MoveTowards(transform.position, targetPoint, speed * Time.deltaTime);
                speedLeft -= Vector3.Distance(oldPosition, targetPoint);

                if (speedLeft > 0)
                {
                    if (currentPoint + 1 < FirstTrack.TrackPoints.Count)
                        currentPoint++;
                }
            }

            Quaternion oldRotation = transform.rotation;

            transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation((targetPoint2 - transform.position).normalized), rotSpeed * Time.deltaTime);

            Quaternion deltaRot = transform.rotation * Quaternion.Inverse(oldRotation);

            // The yaw change is read from 0 to 360, so values above 150 count as negative turns:
            // 355 becomes -5, and a tenth of that gives a Velocity.x of 0.5. A 5 degree turn gives
            // -0.5, and turns of 10 degrees or more saturate at 1.
            float deltaAngle = deltaRot.eulerAngles.y;
            if (deltaAngle > 150)
                deltaAngle -= 360;

            Velocity.x = -1 * (Mathf.Clamp(deltaAngle/10, -1f, 1f));

            Offset.x += -1 * (Mathf.Clamp(deltaAngle/10, -1f, 1f)) * offsetScale * Time.deltaTime;

            // Coming within LookForwardDistance of the target also advances currentPoint. This is
            // how it passes the last point and triggers the exit.
            if (Vector3.Distance(transform.position, targetPoint) < LookForwardDistance)
            {
                currentPoint++;
                if (currentPoint + 1 == currentTrackData.Count && ForceSnapLoop)
                {
                    transform.position = currentTrackData[0];
                }
            }

            // An offsetDamp of -1 turns damping off. With 0.9, the offset keeps 90 percent each
            // frame before it is clamped to plus or minus MaxOffset.x.
            if (offsetDamp != -1)
                Offset.x *= offsetDamp;

            Offset.x = Mathf.Clamp(Offset.x, -MaxOffset.x, MaxOffset.x);

            transform.position += transform.right * Offset.x;
        }
    }
}
