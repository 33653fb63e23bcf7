/*
 * Moves a target transform through a chain of offsets when the player presses Interact while
 * looking at, or standing over, this object's collider. Update only detects activation: it casts a
 * forward ray, then a downward ray from the camera, and on a hit calls the current stage's
 * callback and sets active. FixedUpdate then interpolates from currentPos to targetPos and on
 * arrival advances, reverses or stops according to stage, countUp, autoReverse and
 * activateEachStage. Start must run first, since it builds the callback array and the first
 * target.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ActivateMovement : MonoBehaviour {
    /// <summary>
    /// Offsets, not positions: each stage's target is the previous end point plus, or when going
    /// back minus, the entry.
    /// </summary>
    public List<Vector3> Stages = new List<Vector3>();
    public List<int> Steps = new List<int>();
    public float activateDistance = 1.5f;

    //camera
    Camera playerCam;
    //ray for checking if player is looing at something
    Ray ray;
    RaycastHit hit;


    public bool active;
    private bool countUp = true;
    private bool notConnected = true;
    private Vector3 currentPos;
    private Vector3 targetPos;
    private int stepsTaken = 0;

    public bool autoReverse = false;
    public bool activateEachStage = false;
    int speed_steps = 0;
    public int stage;

    //the object I control
    public Transform whoToTrigger;

    public delegate void StageActivated();
    public StageActivated[] StageActivatedCallbacks;

    // Use this for initialization
    void Start( ) {
        gameObject.layer = 28;// make sure the collider on it is adjusted to be as busy as the trigger gameObjLayer in level gen manager

        // Steps are counted at a 0.02 s reference rate, so a stage lasts Steps*0.02 s: 100 steps
        // give 100 ticks at 0.02 and 200 ticks at 0.01.
        speed_steps = (int) (Steps[stage] * 0.02f / Time.fixedDeltaTime);

        playerCam = FindObjectOfType<Camera>();
        active = false;
        stepsTaken = 0;
        if (whoToTrigger == null) {
            whoToTrigger = transform;
        }
        setCurrentPos(new Vector3(whoToTrigger.position.x, whoToTrigger.position.y, whoToTrigger.position.z));
        setTargetPos(new Vector3(currentPos.x + Stages[stage].x, currentPos.y + Stages[stage].y, currentPos.z + Stages[stage].z));
        // Rebuilt here with one slot per stage, so callbacks assigned before Start are discarded.
        StageActivatedCallbacks = new StageActivated[Stages.Count];
    }
    private void setCurrentPos(Vector3 cP) {
        currentPos.x = cP.x;
        currentPos.y = cP.y;
        currentPos.z = cP.z;
    }
    private void setTargetPos(Vector3 tP) {
        targetPos.x = tP.x;
        targetPos.y = tP.y;
        targetPos.z = tP.z;
    }

    // Update is called once per frame
    void Update( ) {
        if (!active && Input.GetButtonDown("Interact") && notConnected && (playerCam != null)) {
            ray = new Ray(playerCam.transform.position, playerCam.transform.forward);
            if (Physics.Raycast(ray, out hit, activateDistance, -1820327957)) {
                if (hit.collider == gameObject.GetComponent<Collider>()) {
                    if (StageActivatedCallbacks[stage] != null) {                      
                        StageActivatedCallbacks[stage]();
                    }
                    active = true;
                }
            }
            ray = new Ray(playerCam.transform.position, Vector3.down);
            // Checked only when the forward ray did not activate, so one press calls the callback
            // at most once.
            if (!active && Physics.Raycast(ray, out hit, activateDistance, -1820327957)) {
                if (hit.collider == gameObject.GetComponent<Collider>()) {
                    if (StageActivatedCallbacks[stage] != null) {
                        StageActivatedCallbacks[stage]();
                    }
                    active = true;
                }
            }
        }
    }

    void FixedUpdate( ) {
        if (active) {

            // With a single Steps entry, the value from Start is reused for every stage.
            if (Steps.Count != 1) {
                speed_steps = (int) (Steps[stage] * 0.02f / Time.fixedDeltaTime);
            }

            if (stepsTaken < speed_steps) {
                stepsTaken++;
            }
            //move towards destination
            whoToTrigger.position = Vector3.Lerp(currentPos, targetPos, (float) (stepsTaken) / speed_steps);
            //at destination
            if (stepsTaken / speed_steps == 1) {
                //switch direction when counting up and count == stage length   OR   switch direction when counting down and the count is 0
                if (autoReverse) {
                    // Going back and reached stage 0: turn round, aim at the first offset again
                    // and stop.
                    if ((stage == 0) && (!countUp)) {//reverse state
                        countUp = true;
                        stepsTaken = 0;
                        setCurrentPos(new Vector3(targetPos.x, targetPos.y, targetPos.z));
                        setTargetPos(new Vector3(currentPos.x + Stages[stage].x, currentPos.y + Stages[stage].y, currentPos.z + Stages[stage].z));
                        active = false;
                        return;
                    }
                    else if (stage == (Stages.Count - 1) && countUp) {//forward state
                        // Reached the end of the last stage: aim back toward the previous end
                        // point, continuing unless activateEachStage is set.
                        countUp = false;
                        stepsTaken = 0;
                        setCurrentPos(new Vector3(targetPos.x, targetPos.y, targetPos.z));
                        setTargetPos(new Vector3(currentPos.x - Stages[stage].x, currentPos.y - Stages[stage].y, currentPos.z - Stages[stage].z));
                        if (activateEachStage) {
                            active = false;
                        }
                        return;
                    }
                }

                // && binds before ||, so this runs when counting up below the last stage or
                // whenever there is a single stage. With one stage, Stages[1] throws and the catch
                // undoes the increment and stops. With Stages [A,B,C] and no autoReverse, arrival
                // at C matches no branch, so the object stays there with active still true.
                if (stage < (Stages.Count - 1) && countUp || (((Stages.Count - 1) == 0))) {
                    stage++;
                    stepsTaken = 0;
                    try {
                        setCurrentPos(new Vector3(targetPos.x, targetPos.y, targetPos.z));
                        setTargetPos(new Vector3(currentPos.x + Stages[stage].x, currentPos.y + Stages[stage].y, currentPos.z + Stages[stage].z));
                        if (activateEachStage) {
                            active = false;
                        }
                    }
                    catch (Exception) {
                        stage--;
                        active = false;
                        return;
                    }
                }
                // Reached only after autoReverse clears countUp: with [A,B,C], the end of C leads
                // to stage 1 aiming at end-B, then stage 0 aiming at end-A.
                if (stage > 0 && !countUp) {
                    stage--;
                    stepsTaken = 0;
                    setCurrentPos(new Vector3(targetPos.x, targetPos.y, targetPos.z));
                    setTargetPos(new Vector3(currentPos.x - Stages[stage].x, currentPos.y - Stages[stage].y, currentPos.z - Stages[stage].z));
                    if (activateEachStage) {
                        active = false;
                    }
                }
            }
        }
    }
    public void setActiveMovement(bool b) {
        active = b;
    }
    /// <summary>
    /// Turns off the raycast activation, leaving setActiveMovement as the way to start.
    /// </summary>
    public void setConnected() {
        notConnected = false;
    }
    void OnTriggerStay(Collider collisionInfo) {
    }
    //internal. should be used when unpooled
    public void forceRestart() {
        // Resets activation, steps, start point and callbacks, but keeps stage and countUp.
        Start();
    }
} // class ActivateMovement
