/*
 * Holds one Inspector-set integer count on a Unity component, with no behavior.
 */
using UnityEngine;

public class CreatePalette : MonoBehaviour
{
	public int MixedColorCount;
}
