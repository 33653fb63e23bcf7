/*
 * Moves one item off a bench's right belt. When the scripted movement stops, it dequeues the item
 * once and turns off the right conveyor if the belt is empty. While the conveyor runs, it resumes
 * or removes the movement.
 */
using UnityEngine;

public class BenchOutPut : MonoBehaviour {
    public ScriptedMovement benchMovement;
    public Bench myBench;

    /// <summary>
    /// This is set on the one Dequeue, so that Update and OnDisable together take this item off the
    /// belt at most once.
    /// </summary>
    protected bool dq;

    void OnDisable(){
        
        // Disabling the object while the movement is still playing still takes its item off the
        // belt.
        if(
            benchMovement != null &&
           benchMovement.isPlaying &&
            !dq
            ){
            dq = true;
            myBench.RightBelt.Dequeue();
        }
    }

    void Update(){
        if (benchMovement != null) {
            if (!benchMovement.isPlaying) {
                if(!dq){
                    dq = true;
                    myBench.RightBelt.Dequeue();
                }
                if (myBench.RightBelt.Count == 0) {
                    myBench.TurnOffRightConveyor();
                }
            }
            if (myBench.RightConveyor.fps != 0) {
                if (benchMovement.myPlayHead == benchMovement.Points.Count - 1)
                    Destroy(benchMovement);
                else if (Vector3.Distance(transform.position, benchMovement.Points[benchMovement.myPlayHead].position + benchMovement.Points[0].position) < 0.3f) {
                    benchMovement.play();
                }

            }
        }
   }
}
