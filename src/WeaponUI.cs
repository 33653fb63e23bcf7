/*
 * Holds a weapon icon's inactive and active sprites, with no behaviour.
 */
using UnityEngine;

public class WeaponUI : MonoBehaviour {

	public Sprite inactive;
	public Sprite active;

}
