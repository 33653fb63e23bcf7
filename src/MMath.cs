using System.Linq;
using UnityEngine;
using Mono.Simd;


public static class MMath {
	public static bool VectorApproximately (Vector2 a, Vector2 b) {
		return Mathf.Approximately (a.x, b.x) && Mathf.Approximately (a.y, b.y);
	}
	
	//Is a vector a close to b
	public static bool VectorApproximately (Vector2 a, Vector2 b, float epsilon) {
		return Mathf.Abs (b.x - a.x) <= epsilon && Mathf.Abs (b.y - a.y) <= epsilon;
	}
	
	public static bool VectorApproximately (Vector3 a, Vector3 b) {
		return Mathf.Approximately (a.x, b.x) && Mathf.Approximately (a.y, b.y) && Mathf.Approximately (a.z, b.z);
	}
	
	//Is a vector a close to b
	public static bool VectorApproximately (Vector3 a, Vector3 b, float epsilon) {
		return Mathf.Abs (b.x - a.x) <= epsilon && Mathf.Abs (b.y - a.y) <= epsilon && Mathf.Abs (b.z - a.z) <= epsilon;
	}
	
	public static bool VectorApproximately (Vector4 a, Vector4 b) {
		return Mathf.Approximately (a.x, b.x) && Mathf.Approximately (a.y, b.y) && Mathf.Approximately (a.z, b.z) && Mathf.Approximately (a.w,b.w);
	}
	
	//Is a vector a close to b
	public static bool VectorApproximately (Vector4 a, Vector4 b, float epsilon) {
		return Mathf.Abs (b.x - a.x) <= epsilon && Mathf.Abs (b.y - a.y) <= epsilon && Mathf.Abs (b.z - a.z) <= epsilon && Mathf.Abs (b.w - a.w) <= epsilon;
	}
	
	
	//Get the barycentric coordinate of point p in the triangle consisting of the coordinates v1,v2,v3
	public static Vector3 GetBarycentricCoord2(Vector2 v1, Vector2 v2, Vector2 v3, Vector2 p) {
		Vector3 bary = new Vector3();
		
		// Each weight divides a sub-determinant by the full one; collinear v1,v2,v3 make the
		// divisor zero, giving infinity or NaN rather than an error.
		bary.x = ((v2.y - v3.y)*(p.x - v3.x) + (v3.x - v2.x)*(p.y - v3.y)) / 
				((v2.y - v3.y)*(v1.x - v3.x) + (v3.x - v2.x)*(v1.y - v3.y));
			
		bary.y = ((v3.y - v1.y)*(p.x - v3.x) + (v1.x - v3.x)*(p.y - v3.y)) / 
				((v3.y - v1.y)*(v2.x - v3.x) + (v1.x - v3.x)*(v2.y - v3.y));
		
		// The three weights sum to 1, so z is derived rather than computed; p inside the triangle
		// gives all three in [0,1].
		bary.z = 1- bary.x - bary.y;
		
		return bary;
	}
	
	//Get the barycentric coordinate of point p in the triangle a,b,c
	public static Vector3 GetBarycentricCoord3(Vector3 a, Vector3 b, Vector3 c, Vector3 p) {
		Vector3 bary = Vector3.zero;
		Vector3 v0 = b - a, v1 = c - a, v2 = p - a;
	    float d00 = Vector3.Dot(v0, v0);
	    float d01 = Vector3.Dot(v0, v1);
	    float d11 = Vector3.Dot(v1, v1);
	    float d20 = Vector3.Dot(v2, v0);
	    float d21 = Vector3.Dot(v2, v1);
	    // Zero when a, b, c are collinear or coincide, so the divisions below yield infinity or
	    // NaN.
	    float denom = d00 * d11 - d01 * d01;
	    bary.y = (d11 * d20 - d01 * d21) / denom;
	    bary.z = (d00 * d21 - d01 * d20) / denom;
	    // Here x is the weight of a, y of b and z of c, matching the order expected by
	    // GetPointFromBarycentricCoordinates.
	    bary.x = 1.0f - bary.y - bary.z;
		
		return bary;
	}

	//Get a point from a set of barycentric coordinates
	public static Vector2 GetPointFromBarycentricCoordinates(Vector2 v0,Vector2 v1,Vector2 v2, Vector3 bary) {
		// Inverse of the barycentric lookup: the weights must sum to 1 for the result to lie in
		// the triangle's plane. Example: (1/3,1/3,1/3) gives the centroid.
		return new Vector2(v0.x*bary.x + v1.x*bary.y + v2.x*bary.z,v0.y*bary.x + v1.y*bary.y + v2.y*bary.z);
	}
	
	//Get a point from a set of barycentric coordinates
	public static Vector3 GetPointFromBarycentricCoordinates(Vector3 v0, Vector3 v1, Vector3 v2, Vector3 bary) {
		return new Vector3(v0.x*bary.x + v1.x*bary.y + v2.x*bary.z, 
						   v0.y*bary.x + v1.y*bary.y + v2.y*bary.z, 
						   v0.z*bary.x + v1.z*bary.y + v2.z*bary.z);
	}

	//Signed triangle area for a triangle in the form A=[1/2] * determinant  ( 1 xa ya 1 xb yb 1 xc yc );
	//
	//Where A is the area and the vertices a,b,c are ordered clockwise.
	// If det A = 0, then the three points are collinear.
	// If det A > 0, then the three points a,b,c are counterclockwise
	// if det A < 0 , then the three points a,b,c are clockwise
	public static float SignedTriangleArea2(Vector2 a, Vector2 b, Vector2 c) {
		// This is twice the signed area, with no 1/2 applied. Example: a=(0,0), b=(1,0), c=(0,1)
		// gives 1, positive because the points run counterclockwise.
		return (b.x-a.x)*(c.y-a.y) - (b.y-a.y)*(c.x - a.x);
	}
	
	//Signed triangle area for a triangle in the form A=[1/2] * determinant  ( 1 xa ya 1 xb yb 1 xc yc );
	//
	//Where A is the area and the vertices a,b,c are ordered clockwise.
	// If det A = 0, then the three points are collinear.
	// If det A > 0, then the three points a,b,c are counterclockwise
	// if det A < 0 , then the three points a,b,c are clockwise
	public static float SignedTriangleArea2(Vector4f a, Vector4f b, Vector4f c) {
		return (b.X-a.X)*(c.Y-a.Y) - (b.Y-a.Y)*(c.X - a.X);
	}
	
	public static int SignedTriangleArea2i(Vector4i a, Vector4i b, Vector4i c) {
		// Integer form of the same doubled area; large coordinates can overflow int silently in an
		// unchecked context.
		return (b.X-a.X)*(c.Y-a.Y) - (b.Y-a.Y)*(c.X - a.X);		
	}

	public static int SignedTriangleArea2i(int aX, int aY, int bX, int bY, int cX, int cY) {
		return (bX-aX)*(cY-aY) - (bY-aY)*(cX - aX);				
	}
};
