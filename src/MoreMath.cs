/*
 * Integer power by repeated squaring and multiplying over the exponent's bits; 3 to the power 5
 * gives 243.
 */
using UnityEngine;

public class MoreMath {

	public static int IntPower(int x, short power)
	{
		if (power == 0)
			return 1;
		else
			if (power == 1)
				return x;
		
		// Shifts power until its highest set bit reaches the sign bit; for power 5, n ends at 3.
		int n = 15;
		while ((power <<= 1) >= 0) n--;
		
		int tmp = x;        
		while (--n > 0)
			tmp = tmp * tmp * ((power <<= 1) < 0 ? x : 1);
		return tmp;
	}
}
