/*
 * Runs a transition into the additively loaded Going Home scene and back. Update starts LoadGH
 * once, when the player interacts with this object while holding FirewatchHands. LoadGH closes the
 * eyes, fades audio out and hands control to the player in the loaded scene. It also subscribes
 * OpenEyes, which on the original player's next enable fades audio back in and unlocks the player.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class LoadGoingHome : MonoBehaviour {

	void Start()
	{
		LevelGenManager.TheLevelGenManager.SecretsInThisLevel++;
	}
	bool Interacted;

	// Update is called once per frame
	void Update () 
	{
		if (!Interacted && Input.GetButtonDown ("Interact") && StrafeMan_Controller.playerComponent.selectedButton == this.gameObject && StrafeMan_Controller.playerComponent.myEventHandler.CurrentWeaponName.Get () == "FirewatchHands") 
		{
			Interacted = true;
			FlowerPickup.EmptyHands = true;
			transform.GetChild (0).gameObject.SetActive (true);
			StartCoroutine (LoadGH ());
		}
	}


	public void OpenEyes()
	{
		StartCoroutine (Returning ());
		StrafeMan_Controller.playerComponent.onEnableCallBack -= new StrafeMan_Controller.STRAFEMAN_CallBack(OpenEyes);
	}

	IEnumerator Returning()
	{
		EyesController.Open ();
		float startvol = AudioListener.volume;

		// If the volume is already 1, the loop is skipped and the player is unlocked at once.
		while (startvol < 1) 
		{
			if (AudioListener.volume < 1) 
			{
				AudioListener.volume += Time.deltaTime * 0.3f;
				startvol = AudioListener.volume;
			}

			yield return new WaitForFixedUpdate ();
		}

		StrafeMan_Controller.playerComponent.UnlockPlayer ();
	}

	IEnumerator LoadGH()
	{
		StrafeMan_Controller.playerComponent.onEnableCallBack += new StrafeMan_Controller.STRAFEMAN_CallBack(OpenEyes);
		StrafeMan_Controller.playerComponent.LockPlayer ();

		EyesController.Close ();

		// The fade runs at 0.3 per second, so from full volume it takes about 3.3 seconds, and the
		// line after the loop clamps any undershoot to 0.
		while (AudioListener.volume > 0) 
		{
			AudioListener.volume -= Time.deltaTime*0.3f;
			yield return new WaitForFixedUpdate ();
		}
		AudioListener.volume = 0;
		StrafeMan_Controller.playerComponent.UnlockPlayer ();

		yield return new WaitForEndOfFrame();

		StrafeMan_Controller.OriginalStrafeman.ActiveScene = SceneManager.GetActiveScene ();

		SceneManager.LoadScene ("Going Home", LoadSceneMode.Additive);

		bool GoingHomeDoneLoading = false;
		// Polls every frame until the scene's GoingHome root exists; the loop then exits after one
		// more end-of-frame wait.
		while (!GoingHomeDoneLoading) 
		{
			GameObject MapRoot = GameObject.Find ("GoingHome");

			if (MapRoot != null) 
			{
				yield return new WaitForEndOfFrame ();
				yield return new WaitForEndOfFrame ();

				GoingHomeDoneLoading = true;
				Enemy_Controller.Freeze ();

				yield return new WaitForEndOfFrame ();

				StrafeMan_Controller.OriginalStrafeman.DisablePlayerForSecret (null);

				// The root's first child is unparented before it is activated and the loaded scene
				// is made active.
				Transform GHStrafeman = MapRoot.transform.GetChild (0);
				GHStrafeman.transform.parent = null;

				SceneManager.SetActiveScene (SceneManager.GetSceneByName("Going Home"));
				GHStrafeman.gameObject.SetActive (true);
			}

			yield return new WaitForEndOfFrame();
		}

		AudioListener.volume = 1;
	}
}
