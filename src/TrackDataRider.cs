/*
 * Carries a train and its rider along a world-space path built from track pieces. Each LateUpdate
 * steps and turns the train toward the next point, dragging the player's position and camera yaw
 * along. InitializeFirstTrack must run first. AddNextTrack appends pieces, which
 * PlayerHitLoadingTrigger places with a seeded random when the player nears the newest piece's end
 * trigger. RotateAndSnapToEnd joins the newest piece to the generated level and stops loading, and
 * the exit doors open once the path runs out after generation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SharpNeat.Utility;
using UnityEngine.SceneManagement;
public class TrackDataRider : MonoBehaviour{
    private AudioSource AmbienceAudio;


    public bool UseScalingRotSpeed;

    public TrackData FirstTrack;
    public float MaxSpeed = 50;
    public float AccelSpeed = 10;
    public float DeccelSpeed = 10;
    /// <summary>
    /// Starts at 5, so before StartMoving the rider brakes to 0 in half a second at the default
    /// DeccelSpeed of 10, with the ambience starting and then stopping.
    /// </summary>
    protected float speed = 5;

    public float LookForwardDistance = 1; 

    public float rotSpeed = 20;

    public float RotPerUnit = 1;
     
    /// <summary>
    /// Nearer end of the first piece minus the rider's start position; every target is a point
    /// minus this, so the rider follows the path shifted to begin where it stands.
    /// </summary>
    protected Vector3 immediateOffset = Vector3.zero;

    protected List<Vector3> currentTrackData;
    /// <summary>
    /// Index of the last point reached; the rider always heads for currentPoint + 1, and points are
    /// never removed, so indices stay valid.
    /// </summary>
    protected int currentPoint;
    public StrafeMan_Controller strafeman;

    protected bool moving;
    protected bool doneLoading = false;
    public GameObject TrackPrefab;
    public bool isMoving{
        get {return moving; }
    }

    private List<GameObject> inUseTrackPieces = new List<GameObject>();
    public TrainDoor Entrance, Exit;
    protected bool exitOpened;

    [System.Serializable]
    public struct TrainDoor {
        public Transform LeftDoor;
        public Transform RightDoor;
        /// <summary>
        /// OpenDoors turns the left door by 90 * signDoors degrees and the right door by the
        /// opposite amount; 0 leaves both still.
        /// </summary>
        public int signDoors;
    }

    public bool Open, Close;

    public Transform CenterForAggroCheck;

    protected bool isRegistered = false;

    public FastRandom TrackRandomizer;

    void Start() {
        // Seeded from the level seed plus the zone level, so the same seed and zone give the same
        // door choices in PlayerHitLoadingTrigger.
        TrackRandomizer = new FastRandom(Mathf.Clamp(LevelGenManager.TheLevelGenManager.InUseSeed + LevelGenManager.zoneLevel, int.MinValue, int.MaxValue));
        LevelGenManager.TheLevelGenManager.DoneGenerating += OpenDoorsOnLevelGen;
        member = GetComponentInChildren<SECTR_Member>();
    }

    /// <summary>
    /// Starts the level timer on the first DoneGenerating after Start, then unsubscribes so later
    /// generations don't restart it.
    /// </summary>
    private void OpenDoorsOnLevelGen() {
        LevelGenManager.TheLevelGenManager.StartLevelTimer();
        LevelGenManager.TheLevelGenManager.DoneGenerating -= OpenDoorsOnLevelGen;
    }

    void OnDisable() {
        LevelGenManager.TheLevelGenManager.DoneGenerating -= RotateAndSnapToEnd;
        // RotateAndSnapToEnd unregisters through strafeman and clears this flag, so OnDisable
        // skips its own unregister afterward.
        if (isRegistered) {
            StrafeMan_Controller.playerComponent.myEventHandler.Unregister(this);
        }
    }

    public void StartMoving() {
        moving = true;
        AudioSource a = Strafe_Utils.PlayAudioAt("BurbTrain_JingleNoFX_A", transform.position, 1, 1, 0, StrafeMan_Controller.playerComponent.sounds.EnvironmentReactions, true);
        a.spatialBlend = .75f;
        isRegistered = true;
        StrafeMan_Controller.playerComponent.myEventHandler.Register(this);
    }
    public void StopMoving() {
        moving = false;
        AudioSource a = Strafe_Utils.PlayAudioAt("BurbTrain_JingleNoFX_A", transform.position, 1, 1, 0, StrafeMan_Controller.playerComponent.sounds.EnvironmentReactions, true);
        a.spatialBlend = .75f;
    }

    protected void Deccel() {
        speed -= DeccelSpeed * Time.deltaTime;
        speed = Mathf.Clamp(speed, 0, MaxSpeed);
    }

    /// <summary>
    /// Speed stays within 0..MaxSpeed; with AccelSpeed 10 and MaxSpeed 50, a standstill reaches
    /// full speed in 5 seconds.
    /// </summary>
    protected void Accel() {
        speed += AccelSpeed * Time.deltaTime;
        speed = Mathf.Clamp(speed, 0, MaxSpeed);
    }

    SECTR_Member member;

    void LateUpdate() {
        if (member != null) {
            SECTR_CullingCamera.SetChildrenEnabled(member, true);
        }
        // Ambience lives only while speed is above zero. Its volume is speed/MaxSpeed, so 25 of 50
        // gives 0.5, and at zero the source is destroyed so the next start makes a new one.
        if (AmbienceAudio == null && speed > 0) {
            AmbienceAudio = Strafe_Utils.PlayAudioAt("BurbTrain_Ambience_A", transform.position, 0, 1, 0, StrafeMan_Controller.playerComponent.sounds.EnvironmentReactions, true);
            AmbienceAudio.loop = true;
        }

        if (AmbienceAudio != null) {
            if (speed <= 0) {
                Destroy(AmbienceAudio);
            }
            else {
                AmbienceAudio.volume = speed / MaxSpeed;
            }
        }

        if (Open) {
            Open = false;
            StartCoroutine(OpenDoors(Entrance, 1));
        }

        if (Close) {
            Close = false;
            StartCoroutine(CloseDoors(Entrance, 1));
        }


        if (!moving) {
            Deccel();
        }
        else {
            Accel();
        }

        if (currentTrackData == null) { return; }

        // At the last point, once generation is over, the exit opens a single time; while
        // generation runs, loading is retried every frame and ShouldLoadMore decides whether a
        // piece is added.
        if (currentTrackData.Count - 1 <= currentPoint) {
            if (!LevelGenManager.TheLevelGenManager.isGenerating) {
                if (!exitOpened) {
                    exitOpened = true;
                    StartCoroutine(OpenDoors(Exit, 1));
                }
            }
            else {
                PlayerHitLoadingTrigger();
            }
        }

        if (currentPoint + 1 >= currentTrackData.Count) { return; }

        if (UseScalingRotSpeed) {
            rotSpeed = speed * RotPerUnit;
        }
        Vector3 strafeManLocalCenterPos = Vector3.zero;

        // The player's position is kept in rider-local space across the move and restored after,
        // so the player rides along with the translation and the turn.
        if (strafeman != null) {
            strafeManLocalCenterPos = transform.InverseTransformPoint(strafeman.transform.position);
        }

        Vector3 prevPos = transform.position;
        // With immediateOffset (0,0,1), a point at (5,0,1) is approached at (5,0,0).
        transform.position = Vector3.MoveTowards(transform.position, currentTrackData[currentPoint + 1] - immediateOffset, speed * Time.deltaTime);
        prevPos -= transform.position;

        Quaternion startingRotation = transform.rotation;

        transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation((currentTrackData[currentPoint + 1] - immediateOffset - transform.position).normalized), rotSpeed * Time.deltaTime);

        // The y angle of the old rotation times the inverse of the new one is subtracted from the
        // camera yaw, so the view turns with the train.
        Quaternion deltaRotation = startingRotation * Quaternion.Inverse(transform.rotation);
        float EulerRotation = deltaRotation.eulerAngles.y;



        // With LookForwardDistance at zero or below, this test can never pass and the rider stops
        // at its first target.
        if (Vector3.Distance(transform.position, currentTrackData[currentPoint + 1] - immediateOffset) < LookForwardDistance) {
            currentPoint++;
        }


        if (strafeman != null) {
            strafeman.SetPosition(transform.TransformPoint(strafeManLocalCenterPos));
            strafeman.myCamera.Yaw -= EulerRotation;
        }
    }



    /// <summary>
    /// Builds the path so index 0 is the end nearer the rider. With the rider at the origin and
    /// ends at (10,0,0) and (0,0,1), the list is reversed and immediateOffset becomes (0,0,1).
    /// Unparenting keeps the rider's motion free of the piece's transform.
    /// </summary>
    public void InitializeFirstTrack() {
        inUseTrackPieces.Add(FirstTrack.transform.root.gameObject);
        LevelGenManager.AddToWhiteList(FirstTrack.transform.root.gameObject);
        currentTrackData = new List<Vector3>(FirstTrack.TrackPoints);
        for (int x = 0; x < currentTrackData.Count; x++) {
            currentTrackData[x] = FirstTrack.transform.TransformPoint(FirstTrack.TrackPoints[x]);
        }
        if (!StartIsZero(out immediateOffset)) {
            currentTrackData.Reverse();
        }
        transform.parent = null;
    }
    /// <summary>
    /// Wires the piece's triggers to PlayerHitLoadingTrigger, whitelists its root and appends its
    /// world points, flipped when its last point is nearer the current path end.
    /// </summary>
    public void AddNextTrack(TrackData td) {
        PlayerTrigger[] trigs = td.transform.root.gameObject.GetComponentsInChildren<PlayerTrigger>();
        for (int x = 0; x < trigs.Length; x++) {
            trigs[x].triggerCallbacks += PlayerHitLoadingTrigger;
        }
        td.transform.root.gameObject.GetComponent<LevelNode1>().nodeClass = LevelNode1.NodeClass.F;
        inUseTrackPieces.Add(td.transform.root.gameObject);

        LevelGenManager.AddToWhiteList(td.transform.root.gameObject);

        List<Vector3> td2 = new List<Vector3>(td.TrackPoints);
        for (int x = 0; x < td2.Count; x++) {
            td2[x] = td.transform.TransformPoint(td2[x]);
        }
        if (!StartIsZero(td2)) {
            td2.Reverse();
        }
        currentTrackData.AddRange(td2);
        // Only piece objects are destroyed; their points stay in currentTrackData.
        while (inUseTrackPieces.Count > 3) {
            GameObject dead = inUseTrackPieces[0];
            inUseTrackPieces.RemoveAt(0);
            Destroy(dead);
        }
    }

    /// <summary>
    /// Outputs the nearer end minus the rider's position; returns true when that end is the first
    /// point.
    /// </summary>
    protected bool StartIsZero(out Vector3 offset) {
        if (Vector3.Distance(transform.position, currentTrackData[0]) < Vector3.Distance(transform.position, currentTrackData[currentTrackData.Count - 1])) {
            offset = currentTrackData[0] - transform.position;
            return true;
        }
        offset = currentTrackData[currentTrackData.Count - 1] - transform.position;
        return false;
    }
    protected bool StartIsZero(List<Vector3> td) {
        if (Vector3.Distance(currentTrackData[currentTrackData.Count - 1], td[0]) < Vector3.Distance(currentTrackData[currentTrackData.Count - 1] , td[td.Count - 1])) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Two doubles are drawn per load, one per door, so the seeded sequence and the resulting
    /// layout depend on how many pieces have been loaded.
    /// </summary>
    protected void PlayerHitLoadingTrigger() {
        if (ShouldLoadMore()) {
            GameObject NextPiece = Instantiate(TrackPrefab);
            LevelNode1 nextLevel = NextPiece.GetComponent<LevelNode1>();
            nextLevel.nodeClass = LevelNode1.NodeClass.F;
            LevelNode1 lastLevel = inUseTrackPieces[inUseTrackPieces.Count - 1].GetComponent<LevelNode1>();
            nextLevel.indexSelf();
            lastLevel.SnapToMyDoor(lastLevel.getRandomUnattachedDoorOfTypeFromDouble(1, 1, TrackRandomizer.NextDouble()), nextLevel,  nextLevel.getRandomUnattachedDoorOfTypeFromDouble(1, 1, TrackRandomizer.NextDouble()));
            AddNextTrack(NextPiece.GetComponentInChildren<TrackData>());
        }

    }

    /// <summary>
    /// True only when the first trigger of the newest piece within 20 units of the player is also
    /// that piece's trigger nearest the path end. With triggers 5 and 30 units from the end,
    /// standing near the second gives false and standing near the first gives true. Once a piece is
    /// added, the check moves to its triggers.
    /// </summary>
    protected bool ShouldLoadMore() {
        if (doneLoading) { return false; }
        PlayerTrigger[] triggers = inUseTrackPieces[inUseTrackPieces.Count - 1].GetComponentsInChildren<PlayerTrigger>();
        for (int x = 0; x < triggers.Length; x++) {
            if (Vector3.Distance(strafeman.transform.position, triggers[x].transform.position) < 20) {
                float tempval = Vector3.Distance(triggers[x].transform.position , currentTrackData[currentTrackData.Count-1]);
                for (int y = 0; y < triggers.Length; y++) {
                    if (Vector3.Distance(triggers[y].transform.position,currentTrackData[currentTrackData.Count-1]) < tempval) {
                        return false;
                    }
                }
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Stops loading and joins the newest piece to the first node the generator placed. Older
    /// pieces, path points, the rider and the player's position are held relative to that piece
    /// across the snap, so whatever it does to the piece's transform carries them along. Whitelist
    /// removal follows AddNextTrack so the generated level's root is included.
    /// </summary>
    public void RotateAndSnapToEnd() {
        doneLoading = true;
        isRegistered = false;
        strafeman.myEventHandler.Unregister(this);
        LevelNode1 lastLevel = inUseTrackPieces[inUseTrackPieces.Count - 1].transform.root.GetComponent<LevelNode1>();
        LevelNode1 nextLevel = LevelGenManager.TheLevelGenManager.CurrentGeoGenerator.PlacedNodes[0][0];


        if (inUseTrackPieces.Count > 1) {
            for (int x = 0; x < inUseTrackPieces.Count-1; x++) {
                if (inUseTrackPieces[x] == null) { continue; }
                inUseTrackPieces[x].transform.root.parent = lastLevel.transform;
            }
        }


        for (int x = 0; x < currentTrackData.Count; x++) {
            currentTrackData[x] = lastLevel.transform.InverseTransformPoint(currentTrackData[x]);
        }


        Quaternion prevRot = transform.rotation;
        transform.parent = lastLevel.transform;
        Vector3 strafePos = lastLevel.transform.InverseTransformPoint(strafeman.transform.position);//Local strafeman position in oldroot space

        nextLevel.SnapToMyDoor(nextLevel.getRandomUnattachedDoorOfType(1, 1), lastLevel, lastLevel.getRandomUnattachedDoorOfType(1, 1));

        transform.parent = null;
        Quaternion deltaRotation = prevRot * Quaternion.Inverse(transform.rotation);
        float EulerRotation = deltaRotation.eulerAngles.y;


        strafeman.SetPosition(lastLevel.transform.TransformPoint(strafePos));
        strafeman.myCamera.Yaw -= EulerRotation;


        for (int x = 0; x < currentTrackData.Count; x++) {
            currentTrackData[x] = lastLevel.transform.TransformPoint(currentTrackData[x]);
        }

        AddNextTrack(nextLevel.GetComponentInChildren<TrackData>());

        for (int x = 0; x < inUseTrackPieces.Count; x++) {
            LevelGenManager.RemoveFromWhiteList(inUseTrackPieces[x]);
        }
        LevelGenManager.RemoveFromWhiteList(gameObject);

    }

    /// <summary>
    /// Re-enables the culled children, then destroys the SECTR_Member, which also ends the
    /// per-frame re-enable in LateUpdate.
    /// </summary>
    public void StartCheckingForRoomEnemiesToOpenDoor() {
        transform.parent = null;
        SceneManager.MoveGameObjectToScene(gameObject, StrafeMan_Controller.playerComponent.gameObject.scene);
        if (member != null) {
            SECTR_CullingCamera.SetChildrenEnabled(member, true);
        }
        Destroy(member);
        StartCoroutine(CheckRoom());
    }

    /// <summary>
    /// Checks the box around CenterForAggroCheck every 0.2 seconds and opens the entrance once a
    /// check finds no enemies; the wait follows each check, including the clear one.
    /// </summary>
    public IEnumerator CheckRoom() {
        bool EnemyFilled = true;
        while (EnemyFilled) {
                bool noenemies = !Strafe_Utils.CheckEnemiesInArea(CenterForAggroCheck.position, new Vector3(17.5f,3.22f, 13.5f),  CenterForAggroCheck.rotation);
            if (noenemies) {
                EnemyFilled = false;
            }
            yield return new WaitForSeconds(.2f);
        }
        StartCoroutine(OpenDoors(Entrance, 1));
    }

    /// <summary>
    /// Swings at 90/secsToOpen degrees per second, then snaps to exactly the start rotation times
    /// ±90 so frame-time error doesn't build up. With secsToOpen 0, the loop is skipped and the
    /// doors snap at once.
    /// </summary>
    public IEnumerator OpenDoors(TrainDoor doors, float secsToOpen) {
        Quaternion leftStart = doors.LeftDoor.rotation;
        Quaternion rightStart = doors.RightDoor.rotation;


        float time = secsToOpen;
        float deltaMovement = 90 / secsToOpen;
        Strafe_Utils.PlayAudioAt("BurbTrain_DoorOpen", doors.LeftDoor.transform.position, .5f, 1, 0, StrafeMan_Controller.playerComponent.sounds.EnvironmentReactions, true);
        Strafe_Utils.PlayAudioAt("BurbTrain_DoorOpen", doors.RightDoor.transform.position, .5f, 1, 0, StrafeMan_Controller.playerComponent.sounds.EnvironmentReactions, true);
        while (time > 0) {
            yield return new WaitForSeconds(Time.deltaTime);
            time -= Time.deltaTime;

            float delta = deltaMovement * Time.deltaTime;



            doors.LeftDoor.rotation *= Quaternion.AngleAxis(delta * doors.signDoors, Vector3.up);
            doors.RightDoor.rotation *= Quaternion.AngleAxis(delta * -doors.signDoors, Vector3.up);
        }
        doors.LeftDoor.rotation = leftStart * Quaternion.AngleAxis(90 * doors.signDoors, Vector3.up);
        doors.RightDoor.rotation = rightStart * Quaternion.AngleAxis(90 *-doors.signDoors, Vector3.up);
    }
    /// <summary>
    /// Rotates the other way, relative to the pose at the call, so closing doors that are already
    /// shut swings them a further 90 degrees.
    /// </summary>
    public IEnumerator CloseDoors(TrainDoor doors, float secsToOpen) {
        float time = secsToOpen;
        float deltaMovement = 90 / secsToOpen;
        Quaternion leftStart = doors.LeftDoor.rotation;
        Quaternion rightStart = doors.RightDoor.rotation;
        Strafe_Utils.PlayAudioAt("BurbTrain_DoorClose", doors.LeftDoor.transform.position, .5f, 1, 0, StrafeMan_Controller.playerComponent.sounds.EnvironmentReactions, true);
        Strafe_Utils.PlayAudioAt("BurbTrain_DoorClose", doors.RightDoor.transform.position, .5f, 1, 0, StrafeMan_Controller.playerComponent.sounds.EnvironmentReactions, true);
        while (time > 0) {
            time -= Time.deltaTime;

            float delta = deltaMovement * Time.deltaTime;
            delta = -delta;

            doors.LeftDoor.rotation *= Quaternion.AngleAxis(delta * doors.signDoors, Vector3.up);
            doors.RightDoor.rotation *= Quaternion.AngleAxis(delta * -doors.signDoors, Vector3.up);

            yield return new WaitForSeconds(Time.deltaTime);
        }
        doors.LeftDoor.rotation = leftStart * Quaternion.AngleAxis(90 * -doors.signDoors, Vector3.up);
         doors.RightDoor.rotation = rightStart * Quaternion.AngleAxis(90 * doors.signDoors, Vector3.up);
    }
    protected bool CanStart_Attack() {
        return false;
    }
    protected bool CanStart_Attack2() {
        return false;
    }
}
