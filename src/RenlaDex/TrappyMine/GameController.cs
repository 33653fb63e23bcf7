/*
 * Runs one round of the mining game and holds its shared state: time, score, combo, depth,
 * collectible counts and the chest counter. Awake publishes the static Instance and sizes the map,
 * scroller, clamp and first tile row from height. Play spawns the player, builds the map and only
 * then enables movement. The first broken tile starts the clock and autoscroll. The round ends
 * through PlayerDied, through the clock reaching zero (which calls Player.TimesUp), or through
 * GameWinCheck once the player nears the bottom, the chest counter reaches zero and no collectible
 * remains. EndGame then fades out and hands the totals to TrappyMine.GameOver.
 */
using System.Collections;
using UnityEngine;

namespace RenlaDex.TrappyMine
{
    public class GameController : MonoBehaviour, ITrappyMineScene
    {
        /// <summary>
        /// Set in Awake. AddScore reads the game state through it, and AddToContainer does nothing
        /// while it is null.
        /// </summary>
        public static GameController Instance;

        [SerializeField]
        private Camera renderCamera;

        [SerializeField]
        private Transform spawnContainer;

        [SerializeField]
        private Map map;

        [SerializeField]
        private float initialTime = 30.0f;

        [SerializeField]
        private GameObject playerPrefab;

        [SerializeField]
        private GameObject deadPlayerPrefab;

        [SerializeField]
        private GameObject winPlayerPrefab;

        [SerializeField]
        private GameObject playerGO;

        [SerializeField]
        private Transform playerSpawnPoint;

        [SerializeField]
        private GameObject uiBar;

        [SerializeField]
        private float uiBarVisibleY;

        /// <summary>
        /// The bar's starting local Y in the scene is taken as its hidden position, and HideUI
        /// tweens back to it.
        /// </summary>
        private float uiBarHiddenY;

        [SerializeField]
        private int score;

        [SerializeField]
        private bool limitedDurationCombo;

        [SerializeField]
        private float comboDuration = 5.0f;

        [SerializeField]
        private GameObject fader;

        [SerializeField]
        private SpriteRenderer gameOverText;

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

        private int diamondCount;
        private int coalCount;
        private int coinCount;

        [SerializeField]
        private Tile[] initialTileRow;

        [SerializeField]
        private int height = 100;

        [SerializeField]
        private float gravity = -30f;

        /// <summary>
        /// Seconds left: reset to initialTime in Play, lowered by Clock and capped at 60 by
        /// AddTime.
        /// </summary>
        private float currentTime = 30.0f;

        private static bool playOpeningSequence = true;

        /// <summary>
        /// Whole seconds shown, rounded up, so 2.3 s left shows 3. On a win this is also the count
        /// paid out as the time bonus.
        /// </summary>
        private int currentTimeInt = 0;

        private int combo = 0;

        private int bestCombo = 0;

        private bool scoreRequiresUpdate = true;

        private bool gameOver = false;

        private int blocksDestroyed = 0;

        private bool firstTileDestroyed = false;

        /// <summary>
        /// Starts at 12. Each EndGameChest that is disabled lowers it by one, and GameWinCheck
        /// waits until it is no longer above zero.
        /// </summary>
        private int currentChestCount = 12;

        private bool treasureFound = false;

        private int depthInt = 0;

        #region Collectibles Check
        [SerializeField]
        private LayerMask collectiblesLayerMask;

        /// <summary>
        /// Same size as the box drawn in OnDrawGizmos, so the gizmo shows the area searched for
        /// leftover collectibles.
        /// </summary>
        private Vector2 boxCastSize = new Vector2(10.0f, 8.0f);

        /// <summary>
        /// One slot is enough because the check only needs to know whether any collectible is still
        /// in the box.
        /// </summary>
        private RaycastHit2D[] boxCastResults = new RaycastHit2D[1];

        private bool gameWin = false;
        #endregion

        #region Static Containers

        /// <summary>
        /// Parents a spawned object under the spawn container, keeping its world position.
        /// Explosions from bombs are placed this way.
        /// </summary>
        public static void AddToContainer(Transform spawnedTransform)
        {
            if (Instance != null)
            {
                spawnedTransform.SetParent(Instance.spawnContainer);
            }
        }

        #endregion

        #region Properties

        public Camera RenderCamera
        {
            get
            {
                return renderCamera;
            }
        }

        public int DiamondCount
        {
            get
            {
                return diamondCount;
            }
            set
            {
                diamondCount = value;
            }
        }

        public int CoalCount
        {
            get
            {
                return coalCount;
            }
            set
            {
                coalCount = value;
            }
        }
            
        public int CoinCount
        {
            get
            {
                return coinCount;
            }
            set
            {
                coinCount = value;
            }
        }

        public int Height
        {
            get
            {
                return height;
            }
        }

        public float Gravity
        {
            get
            {
                return gravity;
            }
        }

        public int BlocksDestroyed
        {
            get
            {
                return blocksDestroyed;
            }

            set
            {
                blocksDestroyed = value;
            }
        }

        public bool IsGameOver
        {
            get
            {
                return gameOver;
            }
        }

        #endregion

        private void Awake()
        {
            uiBarHiddenY = uiBar.transform.localPosition.y;

            Instance = this;

            // With height 100 this sets the map height to 100, the autoscroll floor to -96, the
            // clamp floor to -97.5 and every initial tile row's y to 99.
            AdjustComponentsForMapHeight();
        }

        private void AdjustComponentsForMapHeight()
        {
            if (map != null)
            {
                map.Height = height;
            }

            AutoScroll autoScroll = GetComponentInChildren<AutoScroll>();

            if (autoScroll != null)
            {
                autoScroll.minHeight = -height + 4;
            }

            ClampHeight clampHeight = GetComponentInChildren<ClampHeight>();

            if (clampHeight != null)
            {
                clampHeight.minHeight = -height + 2.5f;
            }

            for (int i = 0; i < initialTileRow.Length; i++)
            {
                initialTileRow[i].y = height - 1;
            }
        }

        /// <summary>
        /// The player's Motor stays off while map.BuildBetter runs. Only after the map is built is
        /// the camera pointed at the player and Motor turned back on.
        /// </summary>
        public IEnumerator Play()
        {
            LeanTween.moveLocalY(uiBar, uiBarVisibleY, 0.25f).setEase(LeanTweenType.easeInOutSine);

            playerGO = ObjectPoolController.InstantiateWithoutPool(playerPrefab, playerSpawnPoint.position, Quaternion.identity);

            playerGO.transform.SetParent(transform);

            playerGO.SetActive(true);

            playerGO.GetComponent<Motor>().enabled = false;

            currentTime = initialTime;
            currentTimeInt = (int)currentTime;

            yield return StartCoroutine(map.BuildBetter());

            SmoothFollowDown.Instance.Target = playerGO.transform;

            playerGO.GetComponent<Motor>().enabled = true;
        }
        
        /// <summary>
        /// Its body runs once per round. Clock is started by name so that StopCoroutine("Clock") in
        /// GameWinCheck and EndGame can stop it.
        /// </summary>
        public void FirstTileDestroyed()
        {
            if (!firstTileDestroyed)
            {
                AutoScroll.Instance.enabled = true;

                StartCoroutine("Clock");

                firstTileDestroyed = true;
            }
        }

        public void PlayerDied(Vector3 position, GameOverType gameOverType)
        {
            TMAudioController.Play("death", playerGO.transform.localPosition.x, null, 0.0f);

            // The end sprite is placed at the player's current local position.
            StartCoroutine(GameOver(playerGO.transform.localPosition, gameOverType));
        }

        /// <summary>
        /// Points are multiplied by the combo, with a minimum multiplier of 1: 100 points at combo
        /// 6 adds 600, and at combo 0 adds 100. The achievement and save flag are set on each call
        /// while the score is at or above the threshold. scoreRequiresUpdate lets Clock push the
        /// new score to the UI on its next frame.
        /// </summary>
        public static void AddScore(int valueToAdd)
        {
            Instance.score += valueToAdd * Mathf.Max(1, Instance.combo);

            if(Instance.score >= StrafeMan_Controller.TRAPPYMINESCORE)
            {
                AchievementManager.UnlockAchievement(AchievementManager.AchievementId.MINE_CRAFTED);
                STRAFESave.GetCachedSave().trappyCompleted = true;
            }

            Instance.scoreRequiresUpdate = true;

            TrappyMine.Instance.CurrentScore = Instance.score;
        }

        public void AddCombo()
        {
            if (!gameOver)
            {
                // Each hit adds 2, capped at 99, so 98 becomes 99.
                combo = Mathf.Min(combo + 2, 99);

                if (combo > bestCombo)
                {
                    bestCombo = combo;
                }

                if (limitedDurationCombo)
                {
                    // Restarting the named coroutine resets the timeout on every hit, so the combo
                    // only drops after comboDuration seconds with no new hit.
                    StopCoroutine("DecreaseCombo");
                    StartCoroutine("DecreaseCombo");
                }

                UIController.Instance.UpdateCombo(combo, comboDuration);
            }
        }

        private IEnumerator DecreaseCombo()
        {
            yield return new WaitForSeconds(comboDuration);

            // Once treasure is found the combo is frozen and is no longer reset.
            if(!treasureFound)
            {
                combo = 0;
                UIController.Instance.UpdateCombo(combo, comboDuration);
            }            
        }

        public void UpdateDepth(float depth)
        {
            // Depth grows downward as negative y: -12.4 rounds to -12 and records depth 12, while
            // positive values clamp to 0. depthInt keeps the deepest value reached.
            int playerDepth = Mathf.Max(0, (-Mathf.RoundToInt(depth)));
            if (playerDepth > depthInt)
            {
                depthInt = playerDepth;
            }

            // With map height 100 this triggers once the player goes below -94. It fires a single
            // time, then stops the combo timeout and starts watching for the win.
            if (depth < -map.Height + 6 && !treasureFound)
            {
                Debug.Log("TreasureFound");
                treasureFound = true;

                StopCoroutine("DecreaseCombo");
                UIController.Instance.LockCombo();
                
                StartCoroutine(GameWinCheck());
            }

            UIController.Instance.UpdateDepth(playerDepth);
        }

        public void EndGameChestDestroyed()
        {
            currentChestCount--;
        }

        /// <summary>
        /// Polls every frame. It first waits for the chest counter to reach zero, then casts a 10×8
        /// box centred height - 6 units below this object until no collectible is found. If time
        /// has run out by then, it ends without a win.
        /// </summary>
        private IEnumerator GameWinCheck()
        {
            while(currentChestCount > 0)
            {
                yield return null;
            }

            int remainingCollectibles = 1;

            Vector2 boxCastOrigin = new Vector2(transform.position.x, transform.position.y - height + 6.0f);

            while (remainingCollectibles > 0)
            {
                remainingCollectibles = 
                    Physics2D.BoxCastNonAlloc(boxCastOrigin, boxCastSize, 
                    0.0f, Vector2.down, boxCastResults, 0.01f, collectiblesLayerMask);
                yield return null;
            }

            if(currentTime <= 0)
            {
                yield break;
            }

            StopCoroutine("Clock");

            // The reported score includes the time bonus, 50000 per whole second (7 s adds
            // 350000). The local score stays without it, and the results screen adds the same
            // bonus itself as it counts up.
            TrappyMine.Instance.CurrentScore = score + (currentTimeInt * 50000);

            yield return StartCoroutine(GameOver(playerGO.transform.localPosition, GameOverType.Win));
            
            yield break;
        }

        #region Outline for Collectible Check
        private void OnDrawGizmos()
        {
            Gizmos.DrawWireCube(new Vector2(transform.position.x, transform.position.y - height + 6.0f), new Vector2(10.0f, 8.0f));
        }
        #endregion

        private IEnumerator GameOver(Vector3 position, GameOverType gameOverType)
        {
            // A win shows winPlayerPrefab; any other ending shows deadPlayerPrefab. The live
            // player is then hidden.
            GameObject endPlayerGO = ObjectPoolController.InstantiateWithoutPool(gameOverType == GameOverType.Win ? winPlayerPrefab : deadPlayerPrefab);

            endPlayerGO.transform.SetParent(transform);

            endPlayerGO.transform.localPosition = position;
            
            playerGO.SetActive(false);

            yield return StartCoroutine(EndGame(gameOverType));
        }

        private IEnumerator EndGame(GameOverType gameOverType)
        {
            // Set first so that AddCombo ignores later hits. Stopping Clock here also keeps it
            // from reaching its TimesUp call.
            gameOver = true;

            UIController.Instance.StopAllCoroutines();

            StopCoroutine("DecreaseCombo");
            StopCoroutine("Clock");

            // One second passes before the fade and UI slide-out start, and another before the
            // totals are handed over.
            yield return new WaitForSeconds(1.0f);

            ShowFader();

            HideUI();

            yield return new WaitForSeconds(1.0f);

            TrappyMine.Instance.GameOver(score, gameOverType, blocksDestroyed, bestCombo, diamondCount, 
                coalCount, coinCount, currentTimeInt, depthInt);
        }

        private void ShowFader()
        {
            fader.SetActive(true);
            LeanTween.color(fader, Color.black, 2f).setEase(LeanTweenType.easeInOutSine);
        }

        private void HideUI()
        {
            LeanTween.moveLocalY(uiBar, uiBarHiddenY, 0.5f).setEase(LeanTweenType.easeInOutSine);
        }

        public void AddTime(float time)
        {
            TMAudioController.Play("add_time", 0.0f, null, 0.0f);

            // Time is capped at 60 seconds, so 55 + 10 gives 60.
            currentTime = Mathf.Min(currentTime + time, 60.0f);
        }

        /// <summary>
        /// Chooses the heading sprite for the ending, fades it from clear to white over 0.5 s and
        /// finishes when that tween stops.
        /// </summary>
        private IEnumerator DisplayGameOverType(GameOverType gameOverType)
        {
            switch(gameOverType)
            {
                case GameOverType.Exploded:
                    gameOverText.sprite = explodedTextSprite;
                    break;
                case GameOverType.Squished:
                    gameOverText.sprite = squishedTextSprite;
                    break;
                case GameOverType.OutOfBounds:
                    gameOverText.sprite = outOfBoundsTextSprite;
                    break;
                case GameOverType.TimeUp:
                    gameOverText.sprite = timeUpTextSprite;
                    break;
                case GameOverType.Win:
                    gameOverText.sprite = winTextSprite;
                    break;
            }

            gameOverText.gameObject.SetActive(true);

            gameOverText.color = Color.clear;

            LeanTween.color(gameOverText.gameObject, Color.white, 0.5f);

            while (LeanTween.isTweening(gameOverText.gameObject))
            {
                yield return null;
            }
        }

        /// <summary>
        /// Counts down by frame time. The UI and the warning sounds change only when the rounded-up
        /// second changes. At 3, 2 and 1 it plays warning_clock. Any value of 10 or less that fails
        /// that test, 0 included, plays warning_tick. The score display is refreshed from this same
        /// loop.
        /// </summary>
        private IEnumerator Clock()
        {
            while (currentTime > 0.0f)
            {
                currentTime -= Time.deltaTime;

                int newCurrentTimeInt = Mathf.CeilToInt(currentTime);

                if (newCurrentTimeInt != currentTimeInt)
                {
                    UIController.Instance.UpdateClock(newCurrentTimeInt);
                    currentTimeInt = newCurrentTimeInt;

                    if(currentTimeInt <= 3 && currentTimeInt > 0)
                    {
                        TMAudioController.Play("warning_clock", 1.0f, null, 0.0f);
                    }
                    else if(currentTimeInt <= 10)
                    {
                        TMAudioController.Play("warning_tick", 1.0f, null, 0.0f);
                    }
                }

                if(scoreRequiresUpdate)
                {
                    UIController.Instance.UpdateScore(Instance.score);
                    scoreRequiresUpdate = false;
                }

                yield return null;
            }

            // When the loop ends because time ran out, control passes to the player through
            // TimesUp.
            Player player = playerGO.GetComponent<Player>();
            player.TimesUp();
        }
    }
}
