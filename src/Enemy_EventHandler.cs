/*
 * Declares the values (position, rotation, forward, velocity, throttle) and activities (jump,
 * wander, search, seek, two attacks, idle, jump-off) that enemy components query, such as
 * Enemy_Path checking Wander and Seek.
 */
using UnityEngine;

public class Enemy_EventHandler : vp_StateEventHandler
{

	public vp_Value<Vector3> Position;
	public vp_Value<Vector2> Rotation;
	public vp_Value<Vector3> Forward;
	public vp_Value<Vector3> Velocity;
	public vp_Value<Vector3> MotorThrottle;
	public vp_Activity Jump;
    public vp_Activity Wander;
    public vp_Activity Search;
    public vp_Activity Seek;
    public vp_Activity Attack;
    public vp_Activity Attack2;
    public vp_Activity Idle;
    public vp_Activity JumpOff;

    protected override void Awake()
    {
        base.Awake();
    }

}
