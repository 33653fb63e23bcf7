// Stand-in for Brave.BulletScript (the bullet pattern scripting of the crossover engine): a script fires bullets with a direction and a speed, waits frames, and its bullets fly each frame.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Brave.BulletScript
{
	public enum DirectionType { Aim, Relative, Absolute, Sequence }

	public enum SpeedType { Absolute, Relative, Sequence }

	public class Direction
	{
		public float direction;
		public DirectionType type;
		public float maxFrameDelta;

		public Direction(float direction = 0f, DirectionType type = DirectionType.Absolute, float maxFrameDelta = -1f)
		{
			this.direction = direction;
			this.type = type;
			this.maxFrameDelta = maxFrameDelta;
		}
	}

	public class Speed
	{
		public float speed;
		public SpeedType type;

		public Speed(float speed = 0f, SpeedType type = SpeedType.Absolute)
		{
			this.speed = speed;
			this.type = type;
		}
	}

	public class Bullet
	{
		public string BankName;
		public bool SuppressVfx;
		public bool FirstBulletOfAttack;
		public bool ForceBlackBullet;

		public Vector2 Position;
		// Degrees, 0 along +x, counter-clockwise.
		public float Direction;
		// Units per second.
		public float Speed;
		public Bullet Parent;
		public Vector2 TargetPosition;
		public Vector2 TargetVelocity;
		public int Tick;
		public bool Destroyed;
		public readonly List<Bullet> FiredBullets = new List<Bullet>();

		private IEnumerator m_task;
		private int m_waitFrames;

		public Bullet(string bankName = null, bool suppressVfx = false, bool firstBulletOfAttack = false, bool forceBlackBullet = false)
		{
			BankName = bankName;
			SuppressVfx = suppressVfx;
			FirstBulletOfAttack = firstBulletOfAttack;
			ForceBlackBullet = forceBlackBullet;
		}

		public Vector2 Velocity { get { return BraveMathCollege.DegreesToVector(Direction, Speed); } }

		public float AimDirection { get { return Angle(TargetPosition - Position); } }

		protected virtual IEnumerator Top() { return null; }

		public void Initialize()
		{
			m_task = Top();
			m_waitFrames = 0;
		}

		// One frame: the pattern runs until it waits or ends, then this bullet and all it fired move.
		public void FrameUpdate()
		{
			if (Destroyed) return;
			if (m_waitFrames > 0) m_waitFrames--;
			else if (m_task != null)
			{
				if (!m_task.MoveNext()) m_task = null;
				else if (m_task.Current is int) m_waitFrames = (int)m_task.Current - 1;
			}
			Position += Velocity * BraveTime.DeltaTime;
			Tick++;
			foreach (Bullet b in FiredBullets.ToArray()) b.FrameUpdate();
		}

		public bool IsEnded { get { return m_task == null && m_waitFrames <= 0; } }

		/// <summary>
		/// The new bullet starts exactly at this bullet's Position; the engine's Fire also takes an
		/// Offset argument for a start point away from it, which this stub does not have.
		/// </summary>
		public void Fire(Direction direction, Speed speed, Bullet bullet)
		{
			if (bullet == null) bullet = new Bullet();
			bullet.Parent = this;
			bullet.Position = Position;
			bullet.TargetPosition = TargetPosition;
			bullet.TargetVelocity = TargetVelocity;
			direction = direction ?? new Direction();
			speed = speed ?? new Speed();
			switch (direction.type)
			{
				case DirectionType.Aim: bullet.Direction = AimDirection + direction.direction; break;
				case DirectionType.Relative: bullet.Direction = Direction + direction.direction; break;
				case DirectionType.Sequence: bullet.Direction = LastFiredDirection() + direction.direction; break;
				default: bullet.Direction = direction.direction; break;
			}
			switch (speed.type)
			{
				case SpeedType.Relative: bullet.Speed = Speed + speed.speed; break;
				case SpeedType.Sequence: bullet.Speed = LastFiredSpeed() + speed.speed; break;
				default: bullet.Speed = speed.speed; break;
			}
			FiredBullets.Add(bullet);
			bullet.Initialize();
		}

		public int Wait(int frames) { return frames; }

		// Leads the target: the angle to where it will be when a bullet of this speed reaches it (leadAmount 0 aims straight at it).
		public float GetAimDirection(float leadAmount, float speed)
		{
			Vector2 to = TargetPosition - Position;
			if (speed <= 0f || leadAmount <= 0f) return Angle(to);
			float time = to.magnitude / speed;
			return Angle(to + TargetVelocity * time * leadAmount);
		}

		public float SubdivideCircle(float startAngle, int numBullets, int i, float direction = 1f, bool offset = false)
		{
			return startAngle + direction * (360f / numBullets) * (i + (offset ? 0.5f : 0f));
		}

		public float RandomAngle() { return Random.Range(0f, 360f); }

		private float LastFiredDirection() { return FiredBullets.Count > 0 ? FiredBullets[FiredBullets.Count - 1].Direction : Direction; }

		private float LastFiredSpeed() { return FiredBullets.Count > 0 ? FiredBullets[FiredBullets.Count - 1].Speed : Speed; }

		private static float Angle(Vector2 v) { return Mathf.Atan2(v.y, v.x) * Mathf.Rad2Deg; }
	}

	public abstract class Script : Bullet
	{
	}
}
