/*
 * Keeps the first enabled instance in static ThePauseMenu and ignores later ones.
 */
using UnityEngine;

public class PauseMenu : MonoBehaviour
{
	public static PauseMenu ThePauseMenu;
	void OnEnable()
	{
		if(ThePauseMenu == null) {
			ThePauseMenu = this;
		}
	}
}
