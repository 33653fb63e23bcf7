/*
 * Runs a secret sequence that shrinks the player into a separate RatsMap scene and later restores
 * the original player. Start adds one to the level's secret count, AE_OnMeleeHitConfirm starts the
 * transition, and UnfreezePlayer ends it and counts the secret as found.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.SceneManagement;

public class GluttonWizard : MonoBehaviour {

	AudioSource Audio;

	void Start() {
		LevelGenManager.TheLevelGenManager.SecretsInThisLevel++;

		Audio = GetComponent<AudioSource>();
	}

	public void FreezePlayer()
	{
		StrafeMan_Controller.playerComponent.StopMotor ();
		StrafeMan_Controller.playerComponent.myInput.AllowGameplayInput = false;
		StrafeMan_Controller.playerComponent.m_MoveVector = Vector3.zero;
	}

	void AE_OnMeleeAttack(){
		Audio.Play ();
	}

	void AE_OnMeleeHitConfirm() { 
		
		// The scale and field of view tween over 3 seconds. The eyes close at 0.4 s, so the 3.5 s
		// callback runs after both tweens have finished.
		StrafeMan_Controller.playerGameObject.transform.DOScale(0.1f, 3);
		StrafeMan_Controller.playerComponent.myCameraComponent.DOFieldOfView(120, 3);
		
		vp_Timer.In(0.4f, () => EyesController.Close());
        vp_Timer.In(3.5f, () => {

			if(GameObject.Find("RatsMap") != null)
			{
				Enemy_Controller.Freeze();
				StrafeMan_Controller.OriginalStrafeman.DisablePlayerForSecret(null);

				// The map's first child is detached before the RatsMap scene is made active and
				// the child is enabled; the eyes reopen 0.1 s later.
				Transform mapToMove = GameObject.Find("RatsMap").transform.GetChild(0);
				mapToMove.transform.parent = null;
				SceneManager.SetActiveScene(SceneManager.GetSceneByName("RatsMap"));
				mapToMove.gameObject.SetActive(true);
				vp_Timer.In(0.1f, () => {EyesController.Open();});
			}
		});
	}

	public void UnfreezePlayer(bool beatSecret)
	{
		LevelGenManager.TheLevelGenManager.SecretsFoundThisLevel++;
		// Destroy takes effect at the end of the frame, so the rest of this method still runs.
		Destroy(gameObject);

		if (beatSecret) {
			AchievementManager.UnlockAchievement(AchievementManager.AchievementId.EXTERMINATED);
			STRAFESave.GetCachedSave().ratsCompleted = true;
		}

		Destroy (StrafeMan_Controller.playerComponent.HudCamera);
		Destroy(StrafeMan_Controller.playerGameObject);

		StrafeMan_Controller.OriginalStrafeman.gameObject.transform.localScale = Vector3.one;
		StrafeMan_Controller.OriginalStrafeman.gameObject.SetActive(true);

		StrafeMan_Controller.playerComponent.HudGameObject.SetActive(true);
		StrafeMan_Controller.playerComponent.HudCamera.SetActive(true);
		StrafeMan_Controller.playerComponent.HudCamera.GetComponent<Camera>().enabled = true;

        StrafeMan_Controller.playerComponent.UnlockPlayer();
		StrafeMan_Controller.playerComponent.StartMotor();
		StrafeMan_Controller.playerComponent.myInput.AllowGameplayInput = true;
		// Field of view is reset from the cached save rather than from a value stored before the
		// sequence.
		StrafeMan_Controller.playerComponent.myCameraComponent.fieldOfView = STRAFESave.GetCachedSave().FOV;
		
		Enemy_Controller.UnFreeze();
	}
}
