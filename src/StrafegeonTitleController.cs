/*
 * Runs a title, victory and game-over flow on a UI canvas. Start swaps the audio listener to this
 * object's own and fades the heart UI to black. Once dungeon generation finishes, it bobs the
 * dimension image for as long as the game stays in MAIN_MENU. Update waits for the start input in
 * MAIN_MENU, fades out the title art, unpauses and switches to GAMEPLAY. DoVictory and DoGameOver
 * each set GAME_OVER, slide their images onto the screen with coroutines, then hand off to
 * FadeOut, which restores the player's listener, sets DestroyGungeon and destroys this object's
 * whole root hierarchy.
 */
using System;
using System.Collections;
using Rewired;
using UnityEngine;
using UnityEngine.UI;

public class StrafegeonTitleController : MonoBehaviour
{
    public Image TitleScreen,
        DimensionImage,
        BlastImage;

    public Text PressStartImage;

    public Image[] AdditionalFadeImagesForTitle;

    public Image[] GameOverImage,
        VictoryImage;

    public Image Fader;

    public AudioListener Listener;

    /// <summary>
    /// Static, so one value is shared by every instance; any OnEnable clears it, and only FadeOut
    /// sets it, after the screen is fully black.
    /// </summary>
    public static bool DestroyGungeon = false;

    /// <summary>
    /// Lets DoVictory start HandleVictory only once; nothing resets it, so later victory calls on
    /// the same instance are ignored.
    /// </summary>
    private bool m_endingGame;

    private void OnEnable()
    {
        DestroyGungeon = false;
    }

    private IEnumerator Start()
    {
        // Unity expects one enabled AudioListener, so the player's is turned off before this one
        // is turned on; FadeOut reverses the swap.
        StrafeMan_Controller.playerComponent.MainAudioListener.enabled = false;
        Listener.enabled = true;

        FindObjectOfType<GameStrafeUIHeartController>().FadeToBlack(0f, reverse: false);
        while (Dungeonator.Dungeon.IsGenerating)
        {
            yield return null;
        }
        StartCoroutine(BobImage(DimensionImage, 3f, 10f));
    }
    /// <summary>
    /// Adds the change in a sine offset each frame instead of setting an absolute position, so
    /// other movement of the image is kept. Example: period 3 and magnitude 10 swing it up to 10
    /// units above and below its start every 3 seconds.
    /// </summary>
    private IEnumerator BobImage(Image image, float period, float magnitude)
    {
        float lastOffset = 0f;
        float elapsed = 0f;
        while (GameManager.Instance.CurrentState == GameManager.StrafegeonState.MAIN_MENU)
        {
            elapsed += GameManager.INVARIANT_DELTA_TIME;
            float currentOffset = Mathf.Sin(elapsed * (2f * (float)Math.PI / period)) * magnitude;
            float delta = currentOffset - lastOffset;
            lastOffset = currentOffset;
            // Unity's bool check on a destroyed image is false, so the loop keeps running without
            // touching it.
            if (image) { image.transform.localPosition = image.transform.localPosition + new Vector3(0f, delta, 0f); }
            yield return null;
        }
    }

    /// <summary>
    /// Fades alpha from opaque to clear over period seconds, or clear to opaque when reversed. The
    /// text is faded only when image is null. On the last pass elapsed is at or past period, and
    /// Color.Lerp clamps, so the fade always ends complete.
    /// </summary>
    private IEnumerator FadeImage(Image image, float period, bool reverse = false, Text text = null)
    {
        float elapsed = 0f;
        while (elapsed < period)
        {
            elapsed += GameManager.INVARIANT_DELTA_TIME;
            float t = elapsed / period;
            if (reverse) { t = 1f - t; }
            if(text != null && image == null) { text.color = Color.Lerp(Color.white, new Color(1f, 1f, 1f, 0f), t); }
            else { image.color = Color.Lerp(Color.white, new Color(1f, 1f, 1f, 0f), t); }
            yield return null;
        }
        if (reverse)
        {
            if (text != null && image == null) { text.color = Color.white; }
            else { image.color = Color.white; }
        }
    }

    void Update()
    {
        if (GameManager.Instance.CurrentState == GameManager.StrafegeonState.MAIN_MENU)
        {
            // Switching to GAMEPLAY here also ends the BobImage loop and stops this check on later
            // frames.
            if (StrafegeonInputInterface.StartPressed)
            {
                StartCoroutine(this.FadeImage(DimensionImage, 0.25f));
                StartCoroutine(this.FadeImage(TitleScreen, 0.4f));
                StartCoroutine(this.FadeImage(BlastImage, 0.25f));
                StartCoroutine(this.FadeImage(null, 0.25f, false, PressStartImage));
                foreach(Image image in AdditionalFadeImagesForTitle) { StartCoroutine(this.FadeImage(image, 0.25f)); }
                GameManager.Instance.Unpause();
                GameManager.Instance.CurrentState = GameManager.StrafegeonState.GAMEPLAY;
                FindObjectOfType<GameStrafeUIHeartController>().FadeToBlack(0.5f, reverse: true);
            }
        }
    }

    public void DoVictory()
    {
        if (m_endingGame) { return; }
        m_endingGame = true;
        StartCoroutine(this.HandleVictory());
    }

    /// <summary>
    /// Waits 3 seconds, fades to black and sets GAME_OVER. After one more second it slides the
    /// victory image in from three screen widths to the right over 2 seconds, and the text over 3.
    /// VictoryImage needs at least two entries: index 0 moves as the image, index 1 as the text.
    /// </summary>
    private IEnumerator HandleVictory()
    {
        float elapsed = 0f;
        while (elapsed < 3f)
        {
            elapsed += GameManager.INVARIANT_DELTA_TIME;
            yield return null;
        }

        FindObjectOfType<GameStrafeUIHeartController>().FadeToBlack(1f, reverse: false);
        GameManager.Instance.CurrentState = GameManager.StrafegeonState.GAME_OVER;
        elapsed = 0f;
        while (elapsed < 1f)
        {
            elapsed += GameManager.INVARIANT_DELTA_TIME;
            yield return null;
        }
        foreach(Image VictoryImageItem in VictoryImage) { VictoryImageItem.color = Color.white; }
        elapsed = 0f;
        float firstDuration = 2f;
        float duration = 3f;

        RectTransform winImage = VictoryImage[0].rectTransform;
        RectTransform winText = VictoryImage[1].rectTransform;
        Vector3 startImage = winImage.anchoredPosition;
        Vector3 startText = winText.anchoredPosition;

        CheckForItems.EndGame = true;
        AchievementManager.UnlockAchievement(AchievementManager.AchievementId.KILLED_THE_PAST);
        STRAFESave.GetCachedSave().gungeonCompleted = true;
        ArcadeSafeOpen.SecretWon();

        while (elapsed < duration)
        {
            elapsed += GameManager.INVARIANT_DELTA_TIME;
            float firstT = elapsed / firstDuration;
            float t = elapsed / duration;
            // Running SmoothStep twice steepens the ease. Example: a raw 0.25 becomes 0.15625,
            // then about 0.066; values past 1 clamp to 1.
            for (int i = 0; i < 2; i++)
            {
                firstT = Mathf.SmoothStep(0f, 1f, firstT);
                t = Mathf.SmoothStep(0f, 1f, t);
            }
            winImage.anchoredPosition = Vector3.Lerp(startImage + new Vector3(Screen.width * 3, 0f, 0f), startImage, firstT);
            winText.anchoredPosition = Vector3.Lerp(startText + new Vector3(Screen.width * 3, 0f, 0f), startText, t);
            yield return null;
        }

        StartCoroutine(this.FadeOut());
    }

    private IEnumerator FadeOut()
    {
        LevelGenManager.TheLevelGenManager.SecretsFoundThisLevel++;
        float timer = 0;
        Listener.enabled = false;
        StrafeMan_Controller.playerComponent.MainAudioListener.enabled = true;
        while (true)
        {
            // The alpha rises by half of each Time.deltaTime step. The exit check comes after the
            // yield, so one step at alpha 1 or more is applied before the loop stops.
            timer += Time.deltaTime / 2f;
            Fader.color = new Color(0f, 0f, 0f, timer);
            yield return new WaitForFixedUpdate();
            if (timer >= 1f) { break; }
        }
        DestroyGungeon = true;
        Destroy(GameObject.Find("_Lights"));
        Destroy(GameObject.Find("sidewalls"));
        //this is a bit of a hack because I had no other way to destroy the building. Don't deparent the building children ever or you'll break everything.
        Destroy(transform.root.gameObject);
    }

    /// <summary>
    /// Has no repeat guard, unlike DoVictory, so each call starts another slam. GameOverImage needs
    /// at least one entry; index 0 rises from two screen heights below to 0 over 4 seconds.
    /// </summary>
    public void DoGameOver()
    {
        GameManager.Instance.CurrentState = GameManager.StrafegeonState.GAME_OVER;
        foreach (Image GameOverImageItem in GameOverImage) { GameOverImageItem.color = Color.white; }
        StartCoroutine(this.HandleGameOverSlam());
    }

    private IEnumerator HandleGameOverSlam()
    {
        float elapsed = 0f;
        float duration = 4f;
        RectTransform gameoverXform = GameOverImage[0].rectTransform;
        while (elapsed < duration)
        {
            elapsed += GameManager.INVARIANT_DELTA_TIME;
            float t = elapsed / duration;
            for (int i = 0; i < 2; i++)
            {
                t = Mathf.SmoothStep(0f, 1f, t);
            }
            gameoverXform.anchoredPosition = new Vector3(0f, Mathf.Lerp(Screen.height * -2, 0f, t), 0f);
            yield return null;
        }
        CheckForItems.EndGame = true;
        StartCoroutine(this.FadeOut());
    }
}
