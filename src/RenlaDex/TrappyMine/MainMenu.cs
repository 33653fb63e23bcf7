/*
 * Runs the title screen as one coroutine: it fades the title in, fades the backing sprite away,
 * slides the text group into view, waits for a pickaxe, bomb or jump press, then fades out and
 * starts the game. Each stage waits on a fixed delay or on LeanTween.isTweening for the tween it
 * just started.
 */
using UnityEngine;
using System.Collections;

namespace RenlaDex.TrappyMine
{
	public class MainMenu : MonoBehaviour, ITrappyMineScene
	{
		[SerializeField]
		private SpriteRenderer backer;
		[SerializeField]
		private Color backerColor = Color.black;
		[SerializeField]
		private SpriteRenderer title;
		[SerializeField]
		private Camera renderCamera;
		[SerializeField]
		private float initialDelay = 0.5f;
		[SerializeField]
		private float fadeTime = 0.75f;
		[SerializeField]
		private float displayTime = 2f;
		[SerializeField]
		private GameObject textGroup;
		[SerializeField]
		private float textGroupHideY;
		[SerializeField]
		private float textGroupShowY;
		[SerializeField]
		private LeanTweenType easeType = LeanTweenType.easeInOutSine;

		public Camera RenderCamera
		{
			get
			{
				return renderCamera;
			}
		}

		public IEnumerator Play()
		{
			title.color = Color.clear;
			title.gameObject.SetActive(true);
			TMAudioController.Theme();
            
			yield return new WaitForSeconds(initialDelay);
		
			LeanTween.color(title.gameObject, Color.white, fadeTime).setEase(easeType);
		
			// With the defaults (0.5 s delay, 0.75 s fade) the title fade runs from 0.5 s to 1.25
			// s, and these two waits start the backer fade at 1.5 s.
			yield return new WaitForSeconds(initialDelay);
			yield return new WaitForSeconds(initialDelay);
		
			LeanTween.color(backer.gameObject, Color.clear, fadeTime).setEase(easeType);
		
			while(LeanTween.isTweening(backer.gameObject))
				yield return null;
		
			yield return new WaitForSeconds(initialDelay);
		
			LeanTween.moveLocalY(textGroup, textGroupShowY, fadeTime).setEase(easeType);
		
			while(LeanTween.isTweening(textGroup))
				yield return null;
		
			// GetButtonDown is true only in the frame a button goes down, so a button already held
			// here does not end the loop.
			while(!Input.GetButtonDown(TrappyMine.Instance.pickaxeInputName) && !Input.GetButtonDown(TrappyMine.Instance.bombInputName) && !Input.GetButtonDown(TrappyMine.Instance.jumpInputName))
				yield return null;
		
			LeanTween.color(title.gameObject, Color.clear, fadeTime).setEase(easeType);
			LeanTween.moveLocalY(textGroup, textGroupHideY, fadeTime).setEase(easeType);
		
			while(LeanTween.isTweening(title.gameObject))
				yield return null;
		
			if(TrappyMine.Instance != null)
				TrappyMine.Instance.Game();
		}
	}
}
