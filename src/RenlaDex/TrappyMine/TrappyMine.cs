/*
 * Switches between the intro, main menu, game and game-over scenes. Each scene is a prefab taken
 * from the pool and placed under the container, and it replaces and destroys the previous one.
 * Every scene's camera is pointed at one shared low-resolution render texture, which Awake assigns
 * to the screen material. Awake also sets the pool container if it is unset, spawns the audio
 * controller and starts the intro. Current and high scores are held here rather than in any scene
 * object.
 */
using UnityEngine;
using System.Collections;

namespace RenlaDex.TrappyMine
{
	public class TrappyMine : MonoBehaviour
	{
		private static TrappyMine instance;
		[SerializeField]
		private RenderTexture renderTexture;
		[SerializeField]
		private Material screenMaterial;
		[SerializeField]
		private GameObject audioControllerPrefab, introScenePrefab, mainMenuScenePrefab, gameScenePrefab, gameOverScenePrefab;
		[SerializeField]
		private Transform container;

		public string pickaxeInputName = "TM_Pickaxe";
		public string bombInputName = "TM_Bomb";
		public string jumpInputName = "TM_Jump";
		public bool useInputRaw = true;
		[SerializeField]
		private int currentScore, highScore;
		
		private GameObject activeSceneGO;
		private GameController gameInstance;

		public static TrappyMine Instance
		{
			get
			{
				// The first access caches the result of a scene-wide search for a TrappyMine.
				if (instance == null)
				{
					instance = FindObjectOfType<TrappyMine>();
				}
				return instance;
			}
		}

        public  RenderTexture RenderTexture
        {
            get
            {
				// When none is assigned, it is created on first use at 160×144 with a 24-bit depth
				// buffer, no multisampling and point filtering.
				if (renderTexture == null) {
					renderTexture = new RenderTexture(160, 144, 24);
					renderTexture.antiAliasing = 1;
					renderTexture.filterMode = FilterMode.Point;
				}
                return renderTexture;
            }
        }

		public int HighScore
		{
			get
			{
				return highScore;
			}
		}

		public int CurrentScore
		{
			get
			{
				return currentScore;
			}
			// Setting the score raises highScore whenever it is exceeded. Only Awake lowers
			// highScore, by resetting it to 0.
			set
			{
				currentScore = value;

				if (currentScore > highScore)
				{
					highScore = currentScore;
				}
			}
		}

		private void Start()
		{
			transform.parent = null;
			transform.rotation = Quaternion.identity;
			transform.position = new Vector3(2000, 2000, 2000);
		}

        private void Awake()
        {
			// The pool container is set only when no earlier object has set it.
			if (ObjectPoolController.ObjectPoolContainer == null) {
				ObjectPoolController.ObjectPoolContainer = container;
			}

			InstantiateToContainer(audioControllerPrefab);

			highScore = 0;
            // This is assigned before Intro runs, so the screen shows the same texture that every
            // scene camera renders into.
            screenMaterial.mainTexture = RenderTexture;
			Intro();
        }

		public void Intro()
		{
			GameObject introSceneGO = LoadSceneGameObject(introScenePrefab);
			Intro intro = introSceneGO.GetComponent<Intro>();
			StartCoroutine(PlayScene(intro));
		}

		public void MainMenu()
        {
			GameObject mainMenuSceneGO = LoadSceneGameObject(mainMenuScenePrefab);
			MainMenu mainMenu = mainMenuSceneGO.GetComponent<MainMenu>();
			StartCoroutine(PlayScene(mainMenu));
        }

        public void Game()
        {
			GameObject gameSceneGO = LoadSceneGameObject(gameScenePrefab);
			GameController gameController = gameSceneGO.GetComponent<GameController>();
			StartCoroutine(PlayScene(gameController));
        }

		public void GameOver(int theScore, GameOverType theGameOverType, int blocksDestroyed, int bestCombo, int diamondsCollected, int coalCollected, int coinsCollected, int remainingTime, int depth)
		{
			GameObject gameOverSceneGO = LoadSceneGameObject(gameOverScenePrefab);
			GameOver gameOverController = gameOverSceneGO.GetComponent<GameOver>();
			// The game-over scene receives its results before PlayScene starts it.
			gameOverController.StartGameOver(theScore, theGameOverType, blocksDestroyed, bestCombo, diamondsCollected, coalCollected, coinsCollected, remainingTime, depth);
			StartCoroutine(PlayScene(gameOverController));
		}

		private void InstantiateToContainer(GameObject prefab)
		{
			GameObject go = Instantiate(prefab) as GameObject;
			go.transform.SetParent(container);
			go.transform.localPosition = Vector3.zero;
		}

		private GameObject LoadSceneGameObject(GameObject scenePrefab)
		{
			GameObject go = ObjectPoolController.Instantiate(scenePrefab) as GameObject;
			go.transform.SetParent(container);
			go.transform.localPosition = Vector3.zero;
			// The new scene is created before the old one is destroyed, so both exist briefly
			// within the same call.
			if (activeSceneGO != null)
			{
				ObjectPoolController.Destroy(activeSceneGO);
			}
			activeSceneGO = go;
			return go;
		}

		private IEnumerator PlayScene(ITrappyMineScene scene)
		{
			if (scene == null)
			{
				yield break;
			}

			// Pointing the scene camera here, rather than at the screen, is what routes every
			// scene through the shared texture.
			scene.RenderCamera.targetTexture =  RenderTexture;

			// Waiting on the scene's own Play coroutine keeps PlayScene running for as long as the
			// scene plays.
			yield return StartCoroutine(scene.Play());
		}

		public void EndGame()
		{
			if (gameInstance != null)
			{
			}
		}
	}
}
