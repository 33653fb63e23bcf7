/*
 * Fires a full ring of twelve bullets at speed 9, spaced 30 degrees apart from a random starting
 * angle.
 */
using Brave.BulletScript;
using System.Collections;
using FullInspector;

public class CircleBurst12 : Script {
	const int NumBullets = 12;
	protected override IEnumerator Top() {
		float sharedStart = RandomAngle();
		float difference = 30;
		for (int i = 0; i < NumBullets; i++)
			{
				Fire(new Direction(sharedStart + (i * difference ), DirectionType.Absolute, -1),
				new Speed(9f, SpeedType.Absolute), null);
			}
	    // Returns null instead of yielding, so all bullets come out in the same call.
	    return null;
	}
    
}
