/*
 * Builds and plays the results screen. StartGameOver stores the score, the remaining whole seconds
 * and the end type, sets the heading sprite and writes each stat into its row of digit renderers.
 * Play then slides the heading and stat groups into view one after another with sounds; on a win
 * it counts the remaining time into the score at 50000 per second. It then waits for the pickaxe,
 * bomb or jump button and goes back to the game through TrappyMine.Game. StartGameOver has to run
 * before Play, because Play reads the fields it sets.
 */
using System.Collections;
using UnityEngine;

namespace RenlaDex.TrappyMine
{
    public class GameOver : MonoBehaviour, ITrappyMineScene
    {
        [SerializeField]
        private Camera renderCamera;

        [SerializeField]
        private SpriteRenderer gameOverTypeRenderer;

        [SerializeField]
        private Sprite explodedTextSprite;

        [SerializeField]
        private Sprite squishedTextSprite;

        [SerializeField]
        private Sprite timeUpTextSprite;

        [SerializeField]
        private Sprite outOfBoundsTextSprite;

        [SerializeField]
        private Sprite winTextSprite;

        [SerializeField]
        private GameObject scoreGroup;

        [SerializeField]
        private GameObject comboGroup;

        [SerializeField]
        private GameObject timeBonusGroup;

        [SerializeField]
        private SpriteRenderer[] remainingTimeRenderers;

        [SerializeField]
        private GameObject blocksMinedGroup;

        [SerializeField]
        private GameObject coalGroup;

        [SerializeField]
        private GameObject diamondGroup;

        [SerializeField]
        private GameObject coinGroup;

        [SerializeField]
        private GameObject depthReachedGroup;

        [SerializeField]
        private GameObject inputPromptGO;

        [SerializeField]
        private SpriteRenderer[] scoreRenderers;

        [SerializeField]
        private SpriteRenderer[] blocksDestroyedRenderers;

        [SerializeField]
        private SpriteRenderer[] bestComboRenderers;

        [SerializeField]
        private SpriteRenderer[] diamondsCollectedRenderers;

        [SerializeField]
        private SpriteRenderer[] coalCollectedRenderers;

        [SerializeField]
        private SpriteRenderer[] coinsCollectedRenderers;

        [SerializeField]
        private SpriteRenderer[] depthReachedRenderers;

        [SerializeField]
        private Sprite[] scoreDigitSprites;

        [SerializeField]
        private Sprite[] statDigitSprites;
        
        /// <summary>
        /// Copied in StartGameOver for Play to use. score grows during the win count-up.
        /// </summary>
        private int score;
        private int remainingTime;
        private GameOverType gameOverType;

        /// <summary>
        /// Added to a group's current local Y when it is revealed, so each group rises by this
        /// amount from wherever it sits rather than moving to a fixed position.
        /// </summary>
        public float verticalOffset = 8.875f;
        public float tweenDuration = 0.375f;

        public void StartGameOver(int theScore, GameOverType theGameOverType, int blocksDestroyed, 
            int bestCombo, int diamondsCollected, int coalCollected, int coinsCollected, int theRemainingTime, int depth)
        {
            score = theScore;
            remainingTime = theRemainingTime;
            gameOverType = theGameOverType;

            DisplayGameOverType(gameOverType);
            DisplayValue(ref scoreRenderers, ref scoreDigitSprites, theScore);
            DisplayValue(ref bestComboRenderers, ref statDigitSprites, bestCombo);
            DisplayValue(ref blocksDestroyedRenderers, ref statDigitSprites, blocksDestroyed);
            DisplayValue(ref coalCollectedRenderers, ref statDigitSprites, coalCollected);
            DisplayValue(ref coinsCollectedRenderers, ref statDigitSprites, coinsCollected);
            DisplayValue(ref diamondsCollectedRenderers, ref statDigitSprites, diamondsCollected);
            DisplayValue(ref depthReachedRenderers, ref statDigitSprites, depth);
        }

        public IEnumerator Play()
        {
            float delayInterval = 0.3f;

            WaitForSeconds delayIntervalWait = new WaitForSeconds(delayInterval);

            WaitForSeconds shortDelayIntervalWait = new WaitForSeconds(0.1f);

            yield return delayIntervalWait;
            MoveToVisiblePosition(gameOverTypeRenderer.gameObject);
            
            yield return delayIntervalWait;

            MoveToVisiblePosition(scoreGroup);
            MoveToVisiblePosition(timeBonusGroup);
            
            yield return delayIntervalWait;

            if (gameOverType == GameOverType.Win)
            {
                // Counts from 1 up to remainingTime: 5 s left shows 1 through 5 and adds 250000,
                // one step every 0.1 s. With zero seconds left, or on a non-win ending, nothing is
                // added.
                for (int i = 1; i <= remainingTime; i++)
                {
                    DisplayValue(ref remainingTimeRenderers, ref statDigitSprites, i);
                    AudioController.Play("coin");
                    score += 50000;
                    DisplayValue(ref scoreRenderers, ref scoreDigitSprites, score);
                    yield return shortDelayIntervalWait;
                }
            }

            yield return delayIntervalWait;
            MoveToVisiblePosition(coalGroup);
            yield return shortDelayIntervalWait;
            TMAudioController.Play("coal", 0.0f, null, 0.0f);

            yield return delayIntervalWait;
            MoveToVisiblePosition(diamondGroup);
            yield return shortDelayIntervalWait;
            TMAudioController.Play("diamond", 0.0f, null, 0.0f);

            yield return delayIntervalWait;
            MoveToVisiblePosition(coinGroup);
            yield return shortDelayIntervalWait;
            TMAudioController.Play("coin", 0.0f, null, 0.0f);

            yield return delayIntervalWait;
            MoveToVisiblePosition(comboGroup);
            yield return shortDelayIntervalWait;
            TMAudioController.Play("combo", 0.0f, null, 0.0f);

            yield return delayIntervalWait;
            MoveToVisiblePosition(blocksMinedGroup);
            yield return shortDelayIntervalWait;
            TMAudioController.Play("hit_dirt", 0.0f, null, 0.0f);

            yield return delayIntervalWait;
            MoveToVisiblePosition(depthReachedGroup);
            yield return shortDelayIntervalWait;
            TMAudioController.Play("hit_stone", 0.0f, null, 0.0f);
            

            // GetButtonDown is true only in the frame a button is pressed, so a button held since
            // earlier does not skip the screen.
            while (!Input.GetButtonDown(TrappyMine.Instance.pickaxeInputName) &&
                   !Input.GetButtonDown(TrappyMine.Instance.bombInputName) &&
                    !Input.GetButtonDown(TrappyMine.Instance.jumpInputName))
            {
                yield return null;
            }

            if (TrappyMine.Instance != null)
            {
                TrappyMine.Instance.Game();
            }
        }

        public Camera RenderCamera
        {
            get
            {
                return renderCamera;
            }
        }

        /// <summary>
        /// Without a renderer nothing happens, and an end type not listed leaves the current
        /// sprite.
        /// </summary>
        private void DisplayGameOverType(GameOverType gameOverType)
        {
            if(gameOverTypeRenderer == null)
            {
                return;
            }

            switch (gameOverType)
            {
                case GameOverType.Exploded:
                    gameOverTypeRenderer.sprite = explodedTextSprite;
                    break;
                case GameOverType.Squished:
                    gameOverTypeRenderer.sprite = squishedTextSprite;
                    break;
                case GameOverType.OutOfBounds:
                    gameOverTypeRenderer.sprite = outOfBoundsTextSprite;
                    break;
                case GameOverType.TimeUp:
                    gameOverTypeRenderer.sprite = timeUpTextSprite;
                    break;
                case GameOverType.Win:
                    gameOverTypeRenderer.sprite = winTextSprite;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Each reveal also plays the swing sound, so every group arrives with a whoosh before its
        /// own sound.
        /// </summary>
        private void MoveToVisiblePosition(GameObject objectToMove)
        {
            LeanTween.moveLocalY(objectToMove, objectToMove.transform.localPosition.y + verticalOffset, tweenDuration).setEase(LeanTweenType.easeInOutSine);

            TMAudioController.Play("swing", 0.0f, null, 0.0f);
        }

        /// <summary>
        /// Writes value into the renderers digit by digit, left to right. Leading zeros are gray,
        /// and every digit from the first nonzero one onward is white. For example, 42 on four
        /// renderers gives "0042": two gray zeros, then a white 4 and 2. Each digit indexes
        /// valueDigits, so ten sprites ordered 0 to 9 are needed. The arrays are only read.
        /// </summary>
        public void DisplayValue(ref SpriteRenderer[] valueRenderers, ref Sprite[] valueDigits, int value)
        {
            if (valueRenderers == null)
            {
                return;
            }

            if (valueRenderers.Length == 0)
            {
                return;
            }

            if (valueDigits == null)
            {
                return;
            }

            if (valueDigits.Length == 0)
            {
                return;
            }

            // Pads with zeros to the renderer count; 42 on five digits becomes "00042". A wider
            // number shows as all nines.
            string valueString = value.ToString("D" + valueRenderers.Length);
            if (valueString.Length > valueRenderers.Length)
            {
                valueString = new string('9', valueRenderers.Length);
            }

            char[] valueChars = valueString.ToCharArray();

            bool renderingActivated = false;
            for (int i = 0; i < valueChars.Length; i++)
            {
                int valueInt = 0;

                int.TryParse(valueChars[i].ToString(), out valueInt);

                if (!renderingActivated)
                {
                    if (valueInt != 0)
                    {
                        renderingActivated = true;
                    }
                }

                if (renderingActivated)
                {
                    valueRenderers[i].color = Color.white;
                    renderingActivated = true;
                }

                // Both colours are set explicitly on every call because Play redraws the same
                // score renderers again and again as the bonus grows.
                if (!renderingActivated)
                {
                    if (valueInt == 0)
                    {
                        valueRenderers[i].color = Color.gray;
                    }
                }

                valueRenderers[i].sprite = valueDigits[valueInt];
            }
        }
    }
}
