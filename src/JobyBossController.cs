/*
 * Lets the player hand a carried StrafeJoby over to the boss, and then scripts the boss's defeat.
 * Each frame, Update checks for an Interact or Secondary press within 5 units of this object while
 * a 5-unit camera ray hits the Interactable layer. If Panel is absent or inactive and the joby is
 * wielded, it removes the item, restores the previous weapon and shows the first child.
 * PrepareJobySounds arms a one-shot sound countdown. BeatWithJoby starts a delayed kill sequence
 * that forces the boss's death, advances its stages, destroys the engines, stops the turrets and
 * records the win.
 */
using UnityEngine;
using System.Collections;
using BehaviorDesigner.Runtime;

public class JobyBossController : MonoBehaviour
{
	public BossController BossController;
	public GameObject Panel;
	public BoxCollider[] visTriggers;

	private float JobySoundsTimer;
	public AudioSource JobySounds;

	public CogController[] Engines;

	// Update is called once per frame
	public void Update()
	{
		// The timer only counts while positive, so each PrepareJobySounds call plays JobySounds at
		// most once; zero means idle.
		if (JobySoundsTimer > 0)
		{
			JobySoundsTimer -= Time.deltaTime;
			if (JobySoundsTimer <= 0 && JobySounds != null)
			{
				JobySounds.Play();
			}
		}
		
		if (Input.GetButtonDown("Interact") || Input.GetButtonDown("Secondary"))
		{
			if (Vector3.Distance(StrafeMan_Controller.playerComponent.transform.position, transform.position) < 5f)
			{
				if (Physics.Raycast(new Ray(StrafeMan_Controller.playerComponent.myCameraComponent.transform.position, StrafeMan_Controller.playerComponent.myCameraComponent.transform.forward), 5f, Strafe_Utils.OnlyTheseLayers(new int[]{LayerNumber.Interactable}), QueryTriggerInteraction.Collide))
				{
					if (Panel == null || !Panel.activeInHierarchy)
					{
						if (StrafeMan_Controller.playerComponent.myEventHandler.CurrentWeaponName.Get() == "StrafeJoby" && StrafeMan_Controller.playerComponent.myEventHandler.CurrentWeaponWielded.Get()){
							JobyInHands JIH = StrafeMan_Controller.playerComponent.GetComponentInChildren<JobyInHands>();
							// Set before the weapon change, because JobyInHands.CanStart_SetWeapon
							// refuses switching until this flag is true.
							JIH.allowSwitching = true;
							StrafeMan_Controller.playerComponent.myEventHandler.RemoveItem.Try("StrafeJoby", 1);
							StrafeMan_Controller.playerComponent.myEventHandler.SetWeaponByName.Try(StrafeMan_Controller.barrelThrow.prevWeapon);
							transform.GetChild(0).gameObject.SetActive(true);
						}
					}
				}
			}
		}
	}

	public void PrepareJobySounds()
	{
		JobySoundsTimer = 6.5f;
	}

	public void BeatWithJoby()
	{
		StartCoroutine(JobyBossKill());
	}

	IEnumerator JobyBossKill()
	{
		yield return new WaitForSeconds(2.5f);
		
		BossHealthHandler handler = BossController.GetComponent<BossHealthHandler>();
		handler.JobyKilled = true;
		handler.ForceDeath();
		
		// Four passes. The first only updates damage and fires the breakables and event. Each
		// later pass raises currentStage by one, capped at 4, so stage 1 ends at 4.
		for (int i = 0; i < 4; ++i)
		{
			BossController.UpdateDamage();
			
			if ( i > 0 && BossController.currentStage < 4 )
			{
				BossController.currentStage++;
			}
			
			foreach ( HealthHandler hh in BossController.Stage4Breakables)
			{
				hh.sendDamage(gameObject, hh, "Boss", 100.0f, false);
			}

			if ( BossController.OnStage4 != null )
			{
				BossController.OnStage4.Invoke();
			}
		}
		
		for ( int i = 0; i < Engines.Length; ++i )
		{
			Engines[i].ForceDestruction();
		}
		
		for ( int i = 0; i < BossController.Turrets.Length; ++i )
		{
			BossController.Turrets[i].activePhase = false;
		}

		AchievementManager.UnlockAchievement(AchievementManager.AchievementId.BIG_TROUBLE_LITTLE_HANDS);
		STRAFESave.GetCachedSave().jobyWin = true;
	}
}
