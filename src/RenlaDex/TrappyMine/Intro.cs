/*
 * Plays the opening logo card, then moves on to the main menu. Play shows the backer in
 * backerColor with the logo fully transparent and waits initialDelay. It fades the logo in over
 * fadeTime and plays the sting. The fade-out tween is delayed by displayTime, which holds the logo
 * on screen before it fades, and afterwards Play calls TrappyMine.MainMenu.
 */
using System.Collections;

using UnityEngine;

namespace RenlaDex.TrappyMine
{
    public class Intro : MonoBehaviour, ITrappyMineScene
    {
        [SerializeField]
        private SpriteRenderer backer;

        [SerializeField]
        private SpriteRenderer renlaDexLogo;

        [SerializeField]
        private Camera renderCamera;

        [SerializeField]
        private Color backerColor = Color.black;

        [SerializeField]
        private float initialDelay = 0.5f;

        [SerializeField]
        private float fadeTime = 0.75f;

        [SerializeField]
        private float displayTime = 2.0f;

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
            backer.gameObject.SetActive(true);
            backer.color = backerColor;
            // Starting from clear makes the first tween a fade in from nothing rather than from
            // the logo's scene colour.
            renlaDexLogo.color = Color.clear;
            renlaDexLogo.gameObject.SetActive(true);
            

            yield return new WaitForSeconds(initialDelay);

            LeanTween.color(renlaDexLogo.gameObject, Color.white, fadeTime).setEase(easeType);
            while (LeanTween.isTweening(renlaDexLogo.gameObject))
            {
                yield return null;
            }

            TMAudioController.Play("renlaDex", 0.0f, null, 0.0f);
            LeanTween.color(renlaDexLogo.gameObject, Color.clear, fadeTime).setEase(easeType).setDelay(displayTime);
            while (LeanTween.isTweening(renlaDexLogo.gameObject))
            {
                yield return null;
            }
            
            TrappyMine.Instance.MainMenu();
        }
    }
}
