// Stand-in for the Oculus Rift SDK's C# bindings (Ovr.*): the plain maths structs the game converts.
namespace Ovr
{
	public struct Vector2i { public int x, y; }
	public struct Sizei { public int w, h; }
	public struct Vector2f { public float x, y; }
	public struct Vector3f { public float x, y, z; }
	public struct Quatf { public float x, y, z, w; }
	public struct Posef { public Quatf Orientation; public Vector3f Position; }

	public struct Matrix4f
	{
		public float[,] m;
		public Matrix4f(float[,] m) { this.m = m; }
	}
}
