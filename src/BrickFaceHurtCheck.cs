/*
 * Behavior-tree conditional that succeeds once Brick's face has taken enough damage. OnAwake gets
 * the Brick_Controller from the shared controller and registers this task with the head's
 * BodyPartHealth, so hits to the head go through handleDamage. handleDamage adds each hit to the
 * shared total and sets faceIsHurt, and OnUpdate reports that flag.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;


/// <summary>
/// Like the HitCheck, but for Brick and destroying his face, which makes him reckless.
/// </summary>
[TaskCategory("Basic Enemy/Brick")]
public class BrickFaceHurtCheck : Conditional, IHandlesHealth
{
	public SharedEnemyController Controller;
	protected Brick_Controller brickController;
	public SharedBool faceIsHurt = false;
	public SharedFloat CurrentFaceDamage = 0.0f;
	public SharedFloat FaceDamageToGoReckless;
	
	public override void OnAwake ()
	{
		base.OnAwake ();
		
		if (brickController == null)
		{
			if (Controller.Value is Brick_Controller)
			{
				brickController = Controller.Value as Brick_Controller;
			}
		}
		
		// Controller must hold a Brick_Controller whose Head is assigned before OnAwake runs.
		brickController.Head.declareInterest(this);
	}
	
	public override TaskStatus OnUpdate ()
	{
		if (faceIsHurt.Value)                           ///Synced
		{
			return TaskStatus.Success;
		}

		return TaskStatus.Failure;
		
	}
	
	public void handleDamage(ref HealthHandler.DamageInfo info)
	{
		if (brickController.myAnimator == null)
		{
			info.Damage = 0;
			return;
		}

		// A hit taken while the layer-0 animator state is tagged Idle is zeroed, so it does not
		// count toward the threshold.
		AnimatorStateInfo stateInfo = brickController.myAnimator.GetCurrentAnimatorStateInfo(0);
        if (stateInfo.IsTag("Idle"))
        {
			info.Damage = 0;
		}
		
		// Once Brick is reckless, the total stops growing. Example: with a threshold of 30, hits
		// of 20 and then 15 bring the total to 35, so the second hit sets faceIsHurt.
		if (!brickController.IsReckless)
		{
			CurrentFaceDamage.Value += info.Damage;
			if (CurrentFaceDamage.Value >= FaceDamageToGoReckless.Value)
			{
				faceIsHurt.Value = true;
			}
		}
	}
}
