// Stand-in for vp_Input (UFPS): named buttons and axes, read from UnityEngine.Input.
using UnityEngine;

public class vp_Input : MonoBehaviour
{
	public static bool GetButton(string button) { return Input.GetButton(button); }
	public static bool GetButtonDown(string button) { return Input.GetButtonDown(button); }
	public static bool GetButtonUp(string button) { return Input.GetButtonUp(button); }
	public static float GetAxisRaw(string axis) { return Input.GetAxisRaw(axis); }
	public static float GetAxis(string axis) { return Input.GetAxis(axis); }
}
