/*
 * Passes its configured Stat to the player's IncreaseStat when called.
 */
using UnityEngine;

public class StatPicker : MonoBehaviour {

	public StrafeMan_Controller.RPGSTAT Stat;
	
	public void IncreaseStat()
	{
		StrafeMan_Controller.playerComponent.IncreaseStat(Stat);
	}
}
