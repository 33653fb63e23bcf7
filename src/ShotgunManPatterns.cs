/*
 * Bullet patterns for shotgun enemy variants, each chosen in the inspector by its dropdown name.
 * Most fire a five-bullet spread around the aim in one call. The blue variant fires a second,
 * offset volley after a wait. The death bursts spray bullets in fixed or random directions.
 */
using UnityEngine;
using System.Collections;
using Brave.BulletScript;
using FullInspector;

[InspectorDropdownName("BulletShotgunMan/SawedOff1")]
public class BulletShotgunManSawedOff1 : Script{
	protected override IEnumerator Top(){
		float direction = GetAimDirection(1f, 9);
		// Five bullets 6 degrees apart (-12 to +12); speed drops by 0.5 per step from the centre,
		// so 10 in the middle and 9 at the edges.
		for (int i = -2; i <= 2; ++i) {
			Fire(
				new Direction(direction + (i*6.0f), DirectionType.Absolute, -1f),
				new Speed(10.0f - Mathf.Abs(i * 0.5f), SpeedType.Absolute),
				null);
		}
		
		return null;
	}
}

[InspectorDropdownName("BulletShotgunMan/BlueBasicAttack1")]
public class BulletShotgunManBlueBasicAttack1 : Script {    
	protected override IEnumerator Top() {
		var aimDirection = AimDirection;
		// First volley: five bullets at -40, -20, 0, 20 and 40 degrees from the aim.
		for (int i = -2; i <= 2; ++i) {
			Fire(
				new Direction((i * 20.0f + aimDirection), DirectionType.Absolute, -1.0f),
				new Speed(5.0f, SpeedType.Absolute),
				null
			);
		}
		yield return Wait(40);
		// Reset the aim direction if the player is too far from our previous target.
		if (BraveMathCollege.AbsAngleBetween(AimDirection, aimDirection) > 30.0f) {
			aimDirection = AimDirection;
		}
		// i takes -1.5, -0.5, 0.5 and 1.5, so four bullets at -30, -10, 10 and 30 degrees fill the
		// gaps of the first volley.
		for (float i = -1.5f; i <= 1.5f; ++i) {
			Fire(
				new Direction((i * 20.0f + aimDirection), DirectionType.Absolute, -1),
				new Speed(5.0f, SpeedType.Absolute),
				null
				);
		}
	}
}

[InspectorDropdownName("BulletShotgunMan/DeathBurst1")]
public class BulletShotgunManDeathBurst1 : Script {
	protected override IEnumerator Top() {
		// Fires in directions that are multiples of 60 degrees.
		for (int i = 0; i <= 6; ++i) {
			Fire(
				new Direction((i * 60.0f), DirectionType.Absolute, -1.0f),
				new Speed(6.5f, SpeedType.Absolute),
				new Bullet("flashybullet", false, false, false)
			);
		}
		return null;
	}
}
[InspectorDropdownName("BulletShotgunMan/VeteranDeathBurst1")]
public class BulletShotgunManVeteranDeathBurst1 : Script {
	protected override IEnumerator Top() {
		int centerBias = 5;
	    // Two rings of five from SubdivideCircle, differing only in the last argument: the first
	    // at speed 6.5, the second at 10. Three bullets in random directions at 12 follow.
	    for (int i = 0; i < centerBias; ++i) {
	        Fire(
				new Direction(SubdivideCircle(0,centerBias,i, 1, false), DirectionType.Absolute, -1.0f),
				new Speed(6.5f, SpeedType.Absolute),
				new Bullet("flashybullet", false, false, false));
	    }
		centerBias = 5;
	    for (int i = 0; i < centerBias; ++i) {
	        Fire(
				new Direction(SubdivideCircle(0,centerBias,i, 1, true), DirectionType.Absolute, -1.0f),
				new Speed(10.0f, SpeedType.Absolute),
				new Bullet("flashybullet", false, false, false));
	    }
		centerBias = 3;
	    for (int i = 0; i < centerBias; ++i) {
	        Fire(
				new Direction(RandomAngle(), DirectionType.Absolute, -1.0f),
				new Speed(12.0f, SpeedType.Absolute),
				new Bullet("flashybullet", false, false, false));
	    }
	return null;
	}
}
[InspectorDropdownName("BulletShotgunMan/RedBasicAttack1")]
public class BulletShotgunManRedBasicAttack1 : Script {
	protected override IEnumerator Top() {
		for (int i = -2; i <= 2; ++i) {
			// Aim-relative spread of -12 to +12 degrees in 6-degree steps, at speed 5.
			Fire(
				new Direction((i * 6.0f), DirectionType.Aim, -1.0f),
				new Speed(5.0f, SpeedType.Absolute),
				null
			);
		}
		return null;
	}
	
}

[InspectorDropdownName("BulletShotgunMan/MutantBasicAttack1")]
public class BulletShotgunManMutantBasicAttack1 : Script {
	protected override IEnumerator Top() {
		for (int i = -2; i <= 2; ++i) {
			// Same spread as the red variant, at speed 9.
			Fire(
				new Direction((i * 6.0f), DirectionType.Aim, -1.0f),
				new Speed(9.0f, SpeedType.Absolute),
				null
			);
		}
		return null;
	}
}

[InspectorDropdownName("BulletShotgunMan/AshBasicAttack1")]
public class BulletShotgunManAshBasicAttack1 : Script {
	protected override IEnumerator Top() {
		// Identical to the mutant pattern: an aimed five-bullet spread at speed 9.
		for (int i = -2; i <= 2; ++i) {
			Fire(
				new Direction((i * 6.0f), DirectionType.Aim, -1.0f),
				new Speed(9.0f, SpeedType.Absolute),
				null
			);
		}
		return null;
	}
}
