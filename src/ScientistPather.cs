/*
 * Moves an object along a DOTweenPath in step with its animator. The path starts paused, with
 * timeScale 0, unless MoveOnStart is set. StopMoving and StartMoving are one-shot flags cleared in
 * Update. StartMoving only sets the Start trigger; the path resumes only when AE_Move or
 * AE_MoveNewSpeed runs.
 */
using UnityEngine;
using DG.Tweening;

public class ScientistPather : MonoBehaviour {
    public bool StopMoving;
    public bool StartMoving;
    public bool MoveOnStart;

    public Animator myAnimator;
    public GameObject ObjectToDrop;

    private DOTweenPath path;

    public float Timer;

    public float speedMultiplier = 1f;

    void Start () {
        path = GetComponent<DOTweenPath>();
        if(!MoveOnStart)
            path.tween.timeScale = 0;
    }

    void Update () {
        Timer += Time.deltaTime;
    	if(StopMoving) {
           StopMoving = false;
           path.tween.timeScale = 0;
           myAnimator.SetTrigger("Stop");
        }


        if(StartMoving) {
           StartMoving = false;
            myAnimator.SetTrigger("Start");
        }
    }

    void AE_Move() {
        path.tween.timeScale = 1 * speedMultiplier;
    }

    /// <summary>
    /// The new speed is stored, so a later AE_Move keeps it. For example, f = 2 followed by AE_Move
    /// gives timeScale 2.
    /// </summary>
    void AE_MoveNewSpeed(float f) {
        speedMultiplier = f;
        path.tween.timeScale = 1 * speedMultiplier;
    }

    void AE_MoveStop() {
        path.tween.timeScale = 0;
    }

    void AE_Drop() {
        ObjectToDrop.SetActive(false);
    }
}
