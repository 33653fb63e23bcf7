using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

[System.Serializable]
[ExecuteInEditMode]
public class ScriptedMovement : MonoBehaviour {
    protected bool _isPlaying = false;
    public Action onStoppedPlaying;
    public bool isPlaying
    {
        get { return _isPlaying; }
        set
        {
            _isPlaying = value;
            // onStoppedPlaying fires on every assignment of false, even if the lift was already
            // stopped.
            if (!value && onStoppedPlaying != null) {
                onStoppedPlaying();
            }
        }
    }
    public GameObject target;
    public float playStep = 0.0f;
    public bool requireSpecialScripting;
    public bool playOnStart;

    private int playHead = 1; //the point we are currently going to (not the point we are at)
    public int myPlayHead
    {
        get { return playHead; }
        set { playHead = value; }
    }
    public float SpeedMultiplier = 1f;
    public int steps = 100; //how quickly we move to the playhead

    public List<HeadlessTransform> Points = new List<HeadlessTransform>(); //each point we need to go to
    private bool NeverBeenUsed = true;

    private Camera playerCam;


    private bool doneGenerating = false;

    protected GameObject TopForRaster;
    protected GameObject BottomForRaster;


    protected WaitForSeconds waitTime;

    protected static GameObject _ElevatorMesh;
    public static GameObject ElevatorMesh
    {
        get
        {
            if (_ElevatorMesh == null) {
                _ElevatorMesh = Resources.Load("ElevatorMesh") as GameObject;
            }
            return _ElevatorMesh;
        }
    }

    void Start() {
        if ( GetComponent<MonsterCloset>() == null ) {
	        BloodMapUVHelper bh = GetComponent<BloodMapUVHelper>();
	        if ( bh != null ) {
		        Destroy( bh );
	        }
        }

        TryGetCamera();
        target = gameObject;
        // Head 0 is always overwritten with where the object is at start.
        Points[0].deepCopyPosition(gameObject.transform.position);
        Points[0].deepCopyRotation(gameObject.transform.rotation);

        if (playOnStart) {
            play();
        }
        waitTime = new WaitForSeconds(1f);

        if (!doneGenerating) {
            StartCoroutine(CheckForLevelGenCompletion());
        }
    }

    protected bool Reverse = false;
    private IEnumerator CheckForLevelGenCompletion() {
        if (!requireSpecialScripting && !doneGenerating) {
            doneGenerating = true;
            if (this.GetComponent<LiftSFX>() == null) {
                this.gameObject.AddComponent<LiftSFX>();
            }
        }

        bool levelgenComplete = false;
        while (!levelgenComplete) {
            yield return waitTime;
            if (LevelGenManager.TheLevelGenManager != null) {
                if (!LevelGenManager.TheLevelGenManager.isGenerating) {
                    levelgenComplete = true;
                }
            }
            else {
                levelgenComplete = true;
            }

            if (!levelgenComplete) {
            }
            else {
                if (NeverBeenUsed) {
                    if ( Points[ 0 ].position != gameObject.transform.position ) {
                        // If level generation moved the object before it was ever played, Start
                        // runs again to re-anchor head 0.
                        Start();
                    }
                }
            }
        }
    }

    //This function gets the player camera
    private void TryGetCamera() {
        StrafeMan_Controller player = StrafeMan_Controller.playerComponent;
        if (player != null) {
            playerCam = player.myCameraComponent;
        }
        //if we need to repair it
        if (playerCam == null || !(playerCam.isActiveAndEnabled)) {
            if (PizzaManController.ThePizzaMan != null) {
                playerCam = PizzaManController.ThePizzaMan.myCamera.GetComponent<Camera>();
            }
            if ( LuftMan.TheLuftMan != null ) {
                playerCam = LuftMan.TheLuftMan.GetComponent<Camera>();
            }
        }
    }

    void FixedUpdate( ) {
        if (!isPlaying) {
            return;
        }
        if (Points.Count <= 1) {
            return;
        }

        //if it is in, increment our frames, represented by playStep. Playinging a point will have it go from the lastPoint to playHead
        if (isPlaying) {
            float speedMul = SpeedMultiplier;
            if (DebugTimeStep.PS4RATE) {
                // Speed is scaled by 1.666 when that flag is set, so the per-tick step grows in
                // the same ratio.
                speedMul = SpeedMultiplier * 1.666f;
            }
            // A negative SpeedMultiplier makes playStep count down, which is how reverse play
            // moves back along the path.
            playStep +=  speedMul;
            
        }

        steps = Points[playHead].steps;


        // Fraction along the current segment, e.g. playStep 50 of 100 steps gives 0.5.
        float time = playStep / steps; //this is the progression along our line between points. A float between 0 and 1
        time = Mathf.Clamp01(time);

        if ( Mathf.FloorToInt( playHead ) == 1 ) {
            gameObject.transform.position = Vector3.Lerp( Points[ 0 ].position, getWorldPosition( Points[ playHead ] ), time );
        }
		else if ( Mathf.FloorToInt( playHead ) == 0 )    {
            // Reaching head 0 ends the run and resets to head 1 for the next play.
            isPlaying = false;
            playHead = 1;
        }
        else {
            gameObject.transform.position = Vector3.Lerp( getWorldPosition( Points[ playHead - 1 ] ), getWorldPosition( Points[ playHead ]), time );
        }

        if ( this.isPlaying )     {
            if (Mathf.FloorToInt( playHead ) == 0 ) {
                if ( ( SpeedMultiplier > 0 ) && ( Points[ playHead ].audio != null ) ){
				    Points [playHead].audio.Play ();
			    }
            }

            if (this.playStep >= this.steps) {
                if (this.Points [playHead].deleteAfterUse) {
				    //if we're about to kill playlist head 0 we need to push the plist gameObj location out of head 0, let's do it before we kill re-point head 0 at the plist position 
				    if (Mathf.FloorToInt (playHead) == 1) {
					    // Before head 1 is removed, the current position and rotation are saved
					    // into head 0 so the next segment starts from where the object stands.
					    Points [0].deepCopyPosition(gameObject.transform.position);
					    Points [0].deepCopyRotation(gameObject.transform.rotation);
				    }
				    this.Points.RemoveAt (playHead);
			    } 
                else {
				    playHead++;
			    }

			    if (playHead >= this.Points.Count) {
				    // After the last point, the path wraps to head 1 instead of running off the
				    // list.
				    playHead = 1;
			    }
                playStep = 0;
                if (Points[playHead].requireActivation) {
                    isPlaying = false;
                }
		    }

		    if (playStep < 0) {
                if (Points[playHead].deleteAfterUse) {
                    //if we're about to kill playlist head 0 we need to push the plist gameObj location out of head 0, let's do it before we kill re-point head 0 at the plist position 
                    if (Mathf.FloorToInt( playHead ) == 1) {
                        Points[0].deepCopyPosition(gameObject.transform.position);
                        Points[0].deepCopyRotation(gameObject.transform.rotation);
                    }
                    Points.RemoveAt(playHead);
                }
                else {
                    playHead--;
                    // Decrementing stops at 0, which the next tick treats as the end of reverse
                    // play.
                    playHead = Mathf.Clamp(playHead, 0, int.MaxValue);
                }


                playStep = Points[playHead].steps;
                if (Points[playHead].requireActivation) {

                }
            }
        }
    }

    public int getPlayhead() {
        return playHead;
    }
    public void addPoint() {
        Points.Add(generatePoint());
    }
    public void addPointAt(int i) {
        Points.Insert(i, generatePoint());
    }

    //point needs to be the head we're asking about. If we wanted the current world position of Lift[4], we'd pass in Lift[4],
    //it will then calculate from 1 to 4
    public Vector3 getWorldPosition(HeadlessTransform hT) {

        //we definitely don't want to rotate it's angles since we only care about position
        Vector3 totalRot = Vector3.zero;
        Vector3 position = Vector3.zero;
        int i = 0;

        // A temporary GameObject is used only to turn the summed Euler angles into right, up and
        // forward axes, and it is destroyed before returning.
        GameObject tempForTransform = new GameObject();
        tempForTransform.transform.position = Vector3.zero;

        for (i = 0; i < Points.Count; i++) {
            totalRot += Points[i].rotation.eulerAngles;
            tempForTransform.transform.rotation = Quaternion.Euler(totalRot);

            if (i == 0) {
                position = Points[i].position;
            }
            else {
                position += tempForTransform.transform.right * Points[i].position.x;
                position += tempForTransform.transform.up * Points[i].position.y;
                position += tempForTransform.transform.forward * Points[i].position.z;
                // The match is by reference, so the loop stops at the same HeadlessTransform
                // instance; if none matches, the sum covers every point.
                if (Points[i] == hT) {//once we are hT, we can break our loop
                    break;
                }
            }
        }
        DestroyImmediate(tempForTransform);
        return position;
    }

    public void playNext()
    {
        playHead++;
    }

    public void play() {
        NeverBeenUsed = false;
        isPlaying = true;
        if (SpeedMultiplier < 0) {
            SpeedMultiplier *= -1;
        }
    }

    public void Stop() {
        isPlaying = false;
    }

    public void PlayReverse() {
        playHead--;
        // Playhead never goes below 1, and playStep starts one step short of the segment end so
        // the object moves back from there.
        playHead = Mathf.Clamp(playHead, 1, int.MaxValue);
        playStep = Points[playHead].steps - 1;
        NeverBeenUsed = false;
        isPlaying = true;
        SpeedMultiplier *= -1;
        if (Points[1].audio != null) {
            Points[1].audio.Play();
        }
        MonsterCloset mctemp = GetComponent<MonsterCloset>();
        // This expects a MonsterCloset component; without one, the loop throws.
        foreach (Light l in mctemp.Lights) {
            l.gameObject.SetActive(false);
        }
    }

    //this outputs the headlessTransform[0], not their position
    public HeadlessTransform getHead() {
        return Points[0];
    }

    //internal
    private HeadlessTransform generatePoint() {
        HeadlessTransform tempPoint = new HeadlessTransform(Vector3.zero, Quaternion.identity);
        return tempPoint;
    }

    ////////just for doing drawings
    void OnDrawGizmos() {
    }
    public float getSpeed( int playhead ) {
        // Distance moved per step on the segment ending at playhead, which must be at least 1.
        Vector3 distance = Points[playhead-1].position - Points[playhead].position;
        float move_distance = distance.magnitude / Points[playhead].steps;

        return move_distance;
    }

    public void MakeRandomPathHappy() {
        MonsterCloset monster_comp = GetComponent<MonsterCloset>();
        MeshRenderer mesh_comp = GetComponent<MeshRenderer>();
        if ( !mesh_comp ) {
            return;
        }

        Bounds mesh_bounds = mesh_comp.bounds;

        // if it's not the randomShadow monster closet . . 
        if ( !monster_comp ) {
            // and if at least has a second step ..
            if ( Points.Count < 2 ) {
                return;
            }

            // get to know a little bit about who we are
            if ( Points[ 1 ].position.x == 0 && Points[ 1 ].position.z == 0 && Points[1].position.y < 0 ) {
                // we probably want to become a collideable probuilder elevator
                gameObject.layer = LayerNumber.LockedDoors;//real cool number here

                GameObject tempMesh = Instantiate( ElevatorMesh,
                                mesh_bounds.center + Vector3.up * mesh_bounds.extents.y,
                                Quaternion.identity) as GameObject;
                tempMesh.transform.localScale = mesh_bounds.size;
                TopForRaster = tempMesh;
                GameObject tempMesh2 = Instantiate( ElevatorMesh,
                                tempMesh.transform.position + Vector3.up * Points[ 1 ].position.y, 
                                Quaternion.identity) as GameObject;
                tempMesh2.transform.localScale = mesh_bounds.size;
                BottomForRaster = tempMesh2;
            }
        }
    }

    public void RemoveTempRasterHelpers()
    {
        if ( TopForRaster != null){
            // The helpers are parented and hidden rather than destroyed, so they stay with the
            // lift.
            TopForRaster.transform.parent = this.transform;
            TopForRaster.SetActive(false);
        }
        if ( BottomForRaster != null ) {
            BottomForRaster.transform.parent = this.transform;
            BottomForRaster.SetActive(false);
        }
    }
}
