/*
 * Acts as the loading stage before the game scene. The first time in a process it plays an intro
 * movie and a random audio stinger with a splash image while "STRAFE1" loads additively in the
 * background. On later visits it loads "STRAFE1", or a one-time override scene, straight away.
 * Awake picks the camera background from LevelGenManager's quick-restart and quick-save flags.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

public class SceneLoader : MonoBehaviour {
    /// <summary>
    /// Static, so it keeps its value across scene loads within one run of the game.
    /// </summary>
    public static bool firstStarted = false;
    bool m_startedLoad = false;

    public Camera MainCam;
    public Color ClearColor;

    public GameObject TorvovikIntro;
    public CrossPlatformMovie TorvovikMovie;

    public GameObject Splash;

    public Sprite BadLogo;

    protected void Awake() {
        if(LevelGenManager.QuickRestart || LevelGenManager.LoadQuickSave) {
            MainCam.backgroundColor = ClearColor;
        } else {
            MainCam.backgroundColor = Color.black;
        }
    }
    public static string overrideSceneToLoad = null;

    /// <summary>
    /// m_startedLoad ensures the load starts only once per instance, on the first Update.
    /// </summary>
    void Update() {
        if(!m_startedLoad) {
            m_startedLoad = true;
            string scene = "STRAFE1";
            if(!firstStarted) {
                StartCoroutine(playIntro(scene));
                firstStarted = true;
            } else {
                SECTR_Occluder.Clear();
                if(overrideSceneToLoad != null) {
                    // The override is used once and then cleared.
                    scene = overrideSceneToLoad;
                    overrideSceneToLoad = null;
                }
                SceneManager.LoadScene(scene);
            }
        }
    }

    IEnumerator playIntro(string sceneName) {
        yield return new WaitForSeconds(0.5f);
        TorvovikIntro.SetActive(true);
        var movieScreen = TorvovikIntro.transform.Find("Movie");
        var movieRenderer = movieScreen.GetComponent<Renderer>();
        var movieMaterial = movieScreen.GetComponent<CrossPlatformMovieMaterial>();
        var movieAudioSource = movieScreen.GetComponent<AudioSource>();
        movieRenderer.material = movieMaterial.GetMaterial();
        yield return StartCoroutine(TorvovikMovie.Play(movieRenderer.sharedMaterial, movieAudioSource));
        yield return new WaitForSeconds(1.5f);
        // Activation is held back, so the scene loads while the movie and stinger play. Such an
        // operation does not report isDone until activation is allowed.
        AsyncOperation ao = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
        ao.allowSceneActivation = false;
        while(TorvovikMovie.IsMoviePlaying()) {
            yield return new WaitForEndOfFrame();
        }
        var stinger = GetComponent<WeightedRandom>().RandomObject(Random.value) as AudioClip;
        GameObject g = Instantiate(Splash, new Vector3(0.5f, 0.5f, 0), Quaternion.identity) as GameObject;
        // Only the stinger at index 3 of PossibleObjects swaps the splash's second child image to
        // BadLogo.
        if(stinger == (AudioClip)GetComponent<WeightedRandom>().PossibleObjects[3].Obj) {
            g.transform.GetChild(1).GetComponent<UnityEngine.UI.Image>().sprite = BadLogo;
        }
        var source = Strafe_Utils.PlayAudioAt(stinger, new Vector3(0, 1, -10), 0.5f, 1, 0);
        SECTR_Occluder.Clear();
        while(!ao.isDone) {
            // The scene activates once the stinger finishes or its source is gone.
            if(source == null || !source.isPlaying)
                ao.allowSceneActivation = true;
            yield return new WaitForEndOfFrame();
        }
        yield return new WaitForSeconds(1.0f);
        // Unloads the scene at build index 0 after a one-second hold.
        SceneManager.UnloadScene(0);
    }
}
