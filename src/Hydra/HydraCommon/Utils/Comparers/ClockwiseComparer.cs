using System.Collections.Generic;
using UnityEngine;

namespace Hydra.HydraCommon.Utils.Comparers
{
	/// <summary>
	/// Sorts 2D points by angle around an origin, measured clockwise from +Y. Points at the same
	/// angle sort nearer first.
	/// </summary>
	public class ClockwiseComparer : IComparer<Vector2>
	{
		private Vector2 m_Origin;

		public ClockwiseComparer(Vector2 origin)
		{
			this.m_Origin = origin;
		}

		public Vector2 origin
		{
			get
			{
				return this.m_Origin;
			}
			set
			{
				this.m_Origin = value;
			}
		}

		public int Compare(Vector2 first, Vector2 second)
		{
			return ClockwiseComparer.IsClockwise(first, second, this.m_Origin);
		}

		public static int IsClockwise(Vector2 first, Vector2 second, Vector2 origin)
		{
			if (first == second)
			{
				return 0;
			}
			Vector2 lhs = first - origin;
			Vector2 rhs = second - origin;
			// Atan2(x, y) gives 0 for up, π/2 for right, π for down and -π/2 for left, so sorting
			// starts just left of straight down and runs clockwise.
			float firstAngle = Mathf.Atan2(lhs.x, lhs.y);
			float secondAngle = Mathf.Atan2(rhs.x, rhs.y);
			if (firstAngle < secondAngle)
			{
				return -1;
			}
			if (firstAngle > secondAngle)
			{
				return 1;
			}
			// Equal angles fall back to distance, and the farther point sorts later.
			return (lhs.sqrMagnitude >= rhs.sqrMagnitude) ? 1 : -1;
		}
	}
}
