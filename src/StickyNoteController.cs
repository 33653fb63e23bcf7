/*
 * Requires three clicks on the main menu note before play is allowed. Each click drops one sticky
 * note by handing its rigidbody to physics. The third click saves tutorialSkipped, so later runs
 * hide the notes and the first click confirms play.
 */
using UnityEngine;

public class StickyNoteController : MonoBehaviour
{
	public GameObject[] stickNotes;

	public MainMenuController screen;
	private bool allowPlay = false;
	private int clicks = 0;

	void Start()
	{
		// The public screen field is always overwritten with the MainMenuController on the parent.
		screen = transform.parent.GetComponent<MainMenuController>();

		if(STRAFESave.GetCachedSave().tutorialSkipped)
		{
			allowPlay = true;
			stickNotes[0].SetActive(false);
			stickNotes[1].SetActive(false);
			stickNotes[2].SetActive(false);
		}
	}

	public void ClickNote()
	{
		if(allowPlay)
		{
			screen.OnPlayConfirm();
		}
		else
		{
			clicks ++;
			if(clicks == 1)
			{
				stickNotes[0].GetComponent<Rigidbody>().isKinematic = false;
			}
			else if(clicks == 2)
			{
				stickNotes[1].GetComponent<Rigidbody>().isKinematic = false;
			}
			else if(clicks == 3)
			{
				stickNotes[2].GetComponent<Rigidbody>().isKinematic = false;

				allowPlay = true;

				STRAFESave.GetCachedSave().tutorialSkipped = true;
				STRAFESave.SaveCachedSave();
			}
		}
	}
}
