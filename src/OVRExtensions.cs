using UnityEngine;


/// <summary>
/// Converts OVR math types to Unity types.
/// </summary>
public static class OVRExtensions
{
	public static Matrix4x4 ToMatrix4x4( this Ovr.Matrix4f ovrMat )
	{
		// Copies element by element with no transpose and no handedness change, so callers must
		// handle either themselves.
		var mat    = new Matrix4x4();
		mat[ 0, 0 ] = ovrMat.m[ 0, 0 ];
		mat[ 0, 1 ] = ovrMat.m[ 0, 1 ];
		mat[ 0, 2 ] = ovrMat.m[ 0, 2 ];
		mat[ 0, 3 ] = ovrMat.m[ 0, 3 ];
		
		mat[ 1, 0 ] = ovrMat.m[ 1, 0 ];
		mat[ 1, 1 ] = ovrMat.m[ 1, 1 ];
		mat[ 1, 2 ] = ovrMat.m[ 1, 2 ];
		mat[ 1, 3 ] = ovrMat.m[ 1, 3 ];
		
		mat[ 2, 0 ] = ovrMat.m[ 2, 0 ];
		mat[ 2, 1 ] = ovrMat.m[ 2, 1 ];
		mat[ 2, 2 ] = ovrMat.m[ 2, 2 ];
		mat[ 2, 3 ] = ovrMat.m[ 2, 3 ];
		
		mat[ 3, 0 ] = ovrMat.m[ 3, 0 ];
		mat[ 3, 1 ] = ovrMat.m[ 3, 1 ];
		mat[ 3, 2 ] = ovrMat.m[ 3, 2 ];
		mat[ 3, 3 ] = ovrMat.m[ 3, 3 ];
		return mat;
	}
	
	public static Vector2 ToVector2( this Ovr.Sizei size )
	{
		// Integer sizes become floats; values stay exact up to 2^24.
		return new Vector2( (float)size.w, (float)size.h );
	}

	public static Vector2 ToVector2( this Ovr.Vector2i vec )
	{
		return new Vector2( (float)vec.x, (float)vec.y );
	}

	public static Vector2 ToVector2( this Ovr.Vector2f vec )
	{
		return new Vector2( vec.x, vec.y );
	}

	// rotation from right-handed to left-handed or vice-versa
	// used for position (where z axis needs inversion) 
	public static Vector3 ToVector3( this Ovr.Vector3f vec, bool rhToLh=true )
	{
		Vector3 outp = new Vector3( vec.x, vec.y, vec.z );
		if( rhToLh )
		{
			// Negating z mirrors across the XY plane, e.g. (1, 2, 3) becomes (1, 2, -3).
			outp.z = -outp.z;
		}
		return outp;
	}

	// rotation from right-handed to left-handed or vice-versa
	// used for rotation (where x and y axis need inversion) 
	public static Quaternion ToQuaternion( this Ovr.Quatf quat, bool rhToLh=true )
	{
		Quaternion outp = new Quaternion( quat.x, quat.y, quat.z, quat.w );
		if( rhToLh )
		{
			// Under the same mirror a rotation keeps z and w and negates x and y, e.g. (0.1, 0.2,
			// 0.3, 0.9) becomes (-0.1, -0.2, 0.3, 0.9). The length is unchanged, so a unit
			// quaternion stays unit.
			outp.x = -outp.x;
			outp.y = -outp.y;
		}
		return outp;
	}

	// rotation from right-handed to left-handed or vice-versa
	// used for generic pos/rot (where z-axis needs inversion for pos, and x,y for rot) 
	public static OVRPose ToPose( this Ovr.Posef pose, bool rhToLh=true )
	{
		var outp = new OVRPose();
		// Both parts take the same rhToLh, so position and orientation end up in the same
		// handedness.
		outp.position = pose.Position.ToVector3( rhToLh );
		outp.orientation = pose.Orientation.ToQuaternion( rhToLh );
		return outp;
	}
}
