/*
 * Rides a path of world-space points while keeping the rider itself still. Each LateUpdate
 * measures the step and turn the rider would take, undoes them, and applies the opposite
 * translation and the measured yaw to WorldRoot, moving the path points to match.
 * InitializeFirstTrack must run before anything moves, and AddNextTrack appends pieces joined end
 * to start. Speed is fixed, with no acceleration.
 */
using System.Collections.Generic;
using UnityEngine;
public class TrackInverseRider : MonoBehaviour{

    public bool UseSclaingRotSpeed;

    public TrackData FirstTrack;


    public float speed = 5; 

    public float LookForwardDistance = 1; 

    public float rotSpeed = 20;

    public float RotPerUnit = 1;

    protected Vector3 immediateOffset = Vector3.zero;

    protected List<Vector3> currentTrackData;
    protected int currentPoint;
    public StrafeMan_Controller strafeman;

    public Transform WorldRoot;

    void Start() {
    }


    void LateUpdate() {

        if (currentTrackData == null) { return; }

        if (currentPoint + 1 >= currentTrackData.Count) { return; }
        
        if (UseSclaingRotSpeed) {
            rotSpeed = speed * RotPerUnit;
        }
        Vector3 prevPos = transform.position;
            transform.position = Vector3.MoveTowards(transform.position, currentTrackData[currentPoint + 1]- immediateOffset, speed * Time.deltaTime);
        // difference is the reverse of the step, so a step of (0,0,0.1) gives (0,0,-0.1). Shifting
        // WorldRoot and every point by it brings the target nearer while the rider stays put.
        Vector3 difference = prevPos - transform.position;
        transform.position = prevPos;


        WorldRoot.transform.position += difference;

        for (int x = 0; x < currentTrackData.Count; x++) {
            currentTrackData[x] += difference;
        }


        Quaternion startingRotation = transform.rotation;

        transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation((currentTrackData[currentPoint + 1] -immediateOffset - transform.position).normalized), rotSpeed * Time.deltaTime);

        // The turn is measured and then undone. Points go to WorldRoot-local space before
        // WorldRoot rotates about the rider's position and back to world space after, so they turn
        // with it.
        Quaternion deltaRotation = startingRotation * Quaternion.Inverse(transform.rotation);
        float EulerRotation = deltaRotation.eulerAngles.y;

        transform.rotation = startingRotation;
        for (int x = 0; x < currentTrackData.Count; x++) {
            currentTrackData[x] = WorldRoot.transform.InverseTransformPoint(currentTrackData[x]);
        }
        WorldRoot.RotateAround(transform.position, Vector3.up, EulerRotation);


        for (int x = 0; x < currentTrackData.Count; x++) {
            currentTrackData[x] = WorldRoot.transform.TransformPoint(currentTrackData[x]);
        }
        Debug.DrawRay(transform.position, (Quaternion.LookRotation((transform.position - currentTrackData[currentPoint + 1] + FirstTrack.transform.position - immediateOffset).normalized)) * Vector3.forward, Color.green, 10000000000000);

        // Advances only when within LookForwardDistance; at zero or below, the rider stops at its
        // first target.
        if (Vector3.Distance(transform.position, currentTrackData[currentPoint + 1]- immediateOffset) < LookForwardDistance) {
            currentPoint++;
        }
    }



    /// <summary>
    /// Orders the path so index 0 is the end nearer the rider, and records that end minus the
    /// rider's position as immediateOffset.
    /// </summary>
    public void InitializeFirstTrack() {
        currentTrackData = new List<Vector3>(FirstTrack.TrackPoints);
        for (int x = 0; x < currentTrackData.Count; x++) {
            currentTrackData[x] = FirstTrack.transform.TransformPoint(FirstTrack.TrackPoints[x]);
        }
        if (!StartIsZero(out immediateOffset)) {
            currentTrackData.Reverse();
        }
    }
    public void AddNextTrack(TrackData td) {
        List<Vector3> td2 = new List<Vector3>(td.TrackPoints);
        for (int x = 0; x < td2.Count; x++) {
            td2[x] = td.transform.TransformPoint(td2[x]);
        }
        if (!StartIsZero(td2)) {
            td2.Reverse();
        }

        currentTrackData.AddRange(td2);
    }

    protected bool StartIsZero(out Vector3 offset) {
        if (Vector3.Distance(transform.position, currentTrackData[0]) < Vector3.Distance(transform.position, currentTrackData[currentTrackData.Count - 1])) {
            offset = currentTrackData[0] - transform.position;
            return true;
        }
        offset = currentTrackData[currentTrackData.Count - 1] -transform.position;
        return false;
    }
    protected bool StartIsZero(List<Vector3> td) {
        if (Vector3.Distance(currentTrackData[currentTrackData.Count - 1], td[0]) < Vector3.Distance(currentTrackData[currentTrackData.Count - 1], td[td.Count - 1])) {
            return true;
        }
        return false;
    }
}
