/*
 * Empty MonoBehaviour with no members; it does nothing by itself at runtime.
 */
using UnityEngine;

public class NoFlip : MonoBehaviour {
	
}
