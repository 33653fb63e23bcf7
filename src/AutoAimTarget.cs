/*
 * Finds the dungeon room that holds the floored aim point when the component starts, and registers
 * with it for auto-aim. It deregisters from that room when destroyed. Validity and aim point come
 * from the rigidbody's hitbox unless there is no rigidbody or ForceUseTransform is set. In that
 * case the transform position and the component's enabled and active state are used instead.
 * Velocity ignores ForceUseTransform and reads the rigidbody whenever one exists.
 */
using Dungeonator;
using UnityEngine;

public class AutoAimTarget : BraveBehaviour, IAutoAimTarget
{
	public void Start()
	{
		Vector2 aimCenter = this.AimCenter;
		this.parentRoom = GameManager.Instance.Dungeon.data.GetAbsoluteRoomFromPosition(aimCenter.ToIntVector2(VectorConversions.Floor));
		this.parentRoom.RegisterAutoAimTarget(this);
	}

	protected override void OnDestroy()
	{
		// parentRoom is only set in Start, so it is null if Start never ran and there is nothing
		// to deregister.
		if (this.parentRoom != null)
		{
			this.parentRoom.DeregisterAutoAimTarget(this);
		}
		base.OnDestroy();
	}

	public bool IsValid
	{
		get
		{
			if (!this)
			{
				return false;
			}
			if (this.specRigidbody && !this.ForceUseTransform)
			{
				if (!this.specRigidbody.enabled)
				{
					return false;
				}
				if (this.specRigidbody.GetPixelCollider(ColliderType_Gungeon.HitBox) == null)
				{
					return false;
				}
			}
			else if (!base.enabled || !base.gameObject.activeSelf)
			{
				return false;
			}
			return true;
		}
	}

	public Vector2 AimCenter
	{
		get
		{
			if (this.specRigidbody && !this.ForceUseTransform)
			{
				return this.specRigidbody.GetUnitCenter(ColliderType_Gungeon.HitBox);
			}
			return this.transform.position.XY();
		}
	}

	public Vector2 Velocity
	{
		get
		{
			if (this.specRigidbody)
			{
				return this.specRigidbody.Velocity;
			}
			return Vector2.zero;
		}
	}

	public bool ForceUseTransform;

	private RoomHandler parentRoom;
}
