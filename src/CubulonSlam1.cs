/*
 * Fires four straight lines of bullets toward the diagonals. Each line is a fan of eleven bullets
 * whose speeds are scaled so they advance as a flat front.
 */
using Brave.BulletScript;
using System.Collections;
using FullInspector;
using UnityEngine;

public class CubulonSlam1 : Script {
	const int NumBullets = 11;
    protected override IEnumerator Top()
    {

        FireLine(45);
        FireLine(135);
        FireLine(225);
        FireLine(315);


        return null;
    }

    private void FireLine(float startingAngle)
    {
        float differenceBetweenPoints = 9;
        for (int i = 0; i < NumBullets; i++)
        {
            // (-45 + 9i)/45 runs from -1 to 1, so atan gives angles from -45 to 45 degrees; the
            // constant converts radians to degrees.
            float result = Mathf.Atan((-45 + i * differenceBetweenPoints) / 45) * 57.295781f;
            float cosAmnt = Mathf.Cos(result * Mathf.Deg2Rad);
            // Speed is 9/cos(angle), so every bullet covers the same distance along the centre
            // direction. For example, i=0 gives -45 degrees, a speed of about 12.73, and i=5 gives
            // 0 degrees, a speed of 9. The guard only avoids dividing by a near-zero cosine.
            float cosApplication = Mathf.Abs(cosAmnt) < 0.0001 ? 1 : (1 / cosAmnt);
            Fire(new Direction(result + startingAngle, DirectionType.Absolute, -1),
            new Speed(cosApplication * 9, SpeedType.Absolute), null);
        }
    }
}
