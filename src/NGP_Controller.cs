/*
 * Handles a main-menu toggle for the ShortGame run modifier. Start chooses its state from the
 * save: with no wins it is hidden and ShortGame is forced, a quick save locks it to that save's
 * modifier, and otherwise NGP_Pref decides. OnClick flips ShortGame and saves the choice, and
 * Update passes the state to the animator's "NGP" bool. HideSelf locks the toggle, removes
 * down-navigation to it and stops its rendering.
 */
using UnityEngine;

public class NGP_Controller : MonoBehaviour
{
	protected Animator myAnim;
	protected bool forcedGameMode = false;
	protected bool ngp = false;

	public MainMenuNavTarget OptionsTaget, PlayGameTaget;
	public AudioClip hover, insert, eject;
	static public bool ngpPref = false;

	protected float nextClickTime = -1;
	// Use this for initialization
	public void Start()
	{
		myAnim = GetComponent<Animator>();
		if(STRAFESave.GetCachedSave().TotalWins == 0)
		{
			HideSelf();
			// The return skips the quick-save check entirely.
			ModMachine.ModToSet.addMod(LevelGenManager.RunMod.ShortGame);
			return;
		}
		else if(STRAFESave.GetCachedSave().quickSave != null)
		{
			ModSet modSet = new ModSet();
			modSet.modset = STRAFESave.GetCachedSave().quickSave.Modifier;
			forcedGameMode = true;
			// ngp is true when the quick save's modifier differs from ShortGame alone.
			ngp = modSet != LevelGenManager.RunMod.ShortGame;
		}

		if(forcedGameMode)
		{
			if(!ngp)
			{
				HideSelf();
				ModMachine.ModToSet.addMod(LevelGenManager.RunMod.ShortGame);
			}
		}
		else if(!STRAFESave.GetCachedSave().NGP_Pref)
		{
			ModMachine.ModToSet.addMod(LevelGenManager.RunMod.ShortGame);
		}
	}

	public void AE_Hover()
	{
		if(hover != null)
		{
			Strafe_Utils.PlayAudioAt(hover, transform.position, 0.15f, 1000, 0, MainMenuController.TheMainMenuController.group, true);
		}
	}

	public void AE_Insert()
	{
		if(insert != null)
		{
			Strafe_Utils.PlayAudioAt(insert, transform.position, 0.15f, 1000, 0, MainMenuController.TheMainMenuController.group, true);
		}
	}

	public void AE_Eject()
	{
		if(eject != null)
		{
			Strafe_Utils.PlayAudioAt(eject, transform.position, 0.15f, 1000, 0, MainMenuController.TheMainMenuController.group, true);
		}
	}

	public void HideSelf()
	{
		forcedGameMode = true;
		OptionsTaget.DownNav = null;
		PlayGameTaget.DownNav = null;

		SkinnedMeshRenderer MeshRender = GetComponentInChildren<SkinnedMeshRenderer>();

		myAnim.enabled = false;
		MeshRender.enabled = false;
	}

	public void SetHovered(bool value)
	{
		myAnim.SetBool("Hovered", value);
	}

	public void OnClick()
	{
		// Clicks within 0.5 seconds are ignored, and the timestamp is set even when the mode is
		// locked.
		if(nextClickTime > Time.time)
			return;

		nextClickTime = Time.time + 0.5f;
		if(forcedGameMode)
			return;

		// When ShortGame is the current modifier, a click removes it and stores NGP_Pref true;
		// otherwise it adds ShortGame back and stores false.
		if(ModMachine.ModToSet == LevelGenManager.RunMod.ShortGame)
		{
			ModMachine.ModToSet.removeMod(LevelGenManager.RunMod.ShortGame);
			STRAFESave.GetCachedSave().NGP_Pref = true;
			STRAFESave.SaveCachedSave();
		}
		else
		{
			ModMachine.ModToSet.addMod(LevelGenManager.RunMod.ShortGame);
			STRAFESave.GetCachedSave().NGP_Pref = false;
			STRAFESave.SaveCachedSave();
			AE_Eject();
		}
	}

	void Update()
	{
		myAnim.SetBool("NGP", ModMachine.ModToSet != LevelGenManager.RunMod.ShortGame);
	}
}
