using UnityEngine;
using System.Collections;
using System.Collections.Generic;
/// <summary>
/// This bullet type forces each BR shot to be fired in order
/// </summary>
public class BattleRifleShot : ReliableBullet {
    public float FireTime = .1f;
	
    public static Queue<BattleRifleShot> ShotsFired;
	protected bool TimedStart;
	protected TrailRenderer myTrail;

	protected float Life;

    Vector3 BirthForward;


    protected override void OnEnable()
    {
        base.OnEnable();
        // Shots are pooled, so per-shot state is reset on every enable.
        TimedStart = false;
        Life = 0f;
        // Camera aim at enable time, used later to turn the shot by however far the view moved
        // while it waited.
        BirthForward = StrafeMan_Controller.playerComponent.myCamera.transform.forward;
        this.NormalDirection = -1;

        //Instantiates our ShotsFired list if this is the first BattleRifleShot that uses it.
        if (ShotsFired == null)
        {
            ShotsFired = new Queue<BattleRifleShot>();
        }

        //Make sure that the first shot can be fired immediately:
        if (ShotsFired.Count == 0)
        {
            // The first queued shot starts with a full timer so it leaves on the next LateUpdate;
            // later shots each wait FireTime after reaching the head.
            Life = FireTime;
        }

        //If this shot still hasn't been fired, enqueue it.
        if (!ShotsFired.Contains(this))
        {
            ShotsFired.Enqueue(this);
        }

        if (myTrail == null)
        {
            myTrail = gameObject.GetComponentInChildren<TrailRenderer>();
        }
        shouldLerp = false;
    }

    protected override void LateUpdate()
    {
        if (!TimedStart)
        {
            // Only the queue head advances its timer, which fires shots one at a time in enable
            // order, about FireTime apart.
            while (ShotsFired.Count > 0 && ShotsFired.Peek() != this && (ShotsFired.Peek() == null || !ShotsFired.Peek().isActiveAndEnabled))
            {
                ShotsFired.Dequeue();
            }
            if (ShotsFired.Count > 0 && ShotsFired.Peek() == this)
            {
                Life += Time.deltaTime;
                if (Life > FireTime)
                {
                    ShotsFired.Dequeue();
                    TimedStart = true;
                    myTrail.enabled = true;
                    shouldLerp = true;

					Quaternion rot = Quaternion.FromToRotation (BirthForward, StrafeMan_Controller.playerComponent.myCamera.transform.forward);

					// Turns the shot by the camera change since it was queued, so delayed shots
					// follow current aim.
					transform.rotation = rot * transform.rotation;
                    // Start of the base bullet runs only here, once the shot is released from the
                    // queue.
                    base.Start();
                }
            }
        }

        base.LateUpdate();
    }
}
