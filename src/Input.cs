/*
 * Wraps UnityEngine.Input in a static class of the same name. Key queries that take
 * allowedInRelease return false unless that flag or AllowDebug is true. Every other member passes
 * straight through to Unity.
 */
using UnityEngine;

// The game's front for UnityEngine.Input: debug keys count only once debugging is allowed (the DOS command AllowDebug).
public static class Input
{
	/// <summary>
	/// Static and shared by all callers: setting it true opens every query made with
	/// allowedInRelease false at once.
	/// </summary>
	public static bool AllowDebug = false;

	static bool Allowed(bool allowedInRelease)
	{
		return allowedInRelease || AllowDebug;
	}

	/// <summary>
	/// The gate is checked first, so while it is closed Unity's key state is never read and the
	/// result is false even with the key held.
	/// </summary>
	public static bool GetKey(KeyCode key, bool allowedInRelease)
	{
		return Allowed(allowedInRelease) && UnityEngine.Input.GetKey(key);
	}

	public static bool GetKeyDown(KeyCode key, bool allowedInRelease)
	{
		return Allowed(allowedInRelease) && UnityEngine.Input.GetKeyDown(key);
	}

	/// <summary>
	/// The one-argument overloads skip the gate, so a key read through them counts whether or not
	/// debugging is allowed.
	/// </summary>
	public static bool GetKey(KeyCode key) { return UnityEngine.Input.GetKey(key); }
	public static bool GetKeyDown(KeyCode key) { return UnityEngine.Input.GetKeyDown(key); }
	public static bool GetKeyUp(KeyCode key) { return UnityEngine.Input.GetKeyUp(key); }
	public static bool GetButton(string button) { return UnityEngine.Input.GetButton(button); }
	public static bool GetButtonDown(string button) { return UnityEngine.Input.GetButtonDown(button); }
	public static bool GetButtonUp(string button) { return UnityEngine.Input.GetButtonUp(button); }
	public static float GetAxis(string axis) { return UnityEngine.Input.GetAxis(axis); }
	public static float GetAxisRaw(string axis) { return UnityEngine.Input.GetAxisRaw(axis); }
	public static bool GetMouseButton(int button) { return UnityEngine.Input.GetMouseButton(button); }
	public static bool GetMouseButtonDown(int button) { return UnityEngine.Input.GetMouseButtonDown(button); }
	public static bool GetMouseButtonUp(int button) { return UnityEngine.Input.GetMouseButtonUp(button); }
	public static bool anyKey { get { return UnityEngine.Input.anyKey; } }
	public static bool anyKeyDown { get { return UnityEngine.Input.anyKeyDown; } }
	public static Vector3 mousePosition { get { return UnityEngine.Input.mousePosition; } }
	public static string inputString { get { return UnityEngine.Input.inputString; } }
}
