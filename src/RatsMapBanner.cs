/*
 * Shows the end-of-map banner chosen by the controller's CurrentBanner (0, 1 or 2). That value
 * picks the matching key and background color, and it picks a sound too if exactly three clips are
 * set.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.Audio;

public class RatsMapBanner : TranslationHook
{
    private string[] BannerKeys = { "0629", "0630", "0632" };
    private Color[] BannerColors = new Color[3]{ new Color(0.7764706f, 0.6901961f, 0, 1), new Color(0.31764707f, 1, 0.2784314f, 1), new Color(0.68235296f, 0.0627451f, 0.07058824f, 1) };
    public DOTweenAnimation LastTween;
    public MeshRenderer Background; public AudioClip[] Sounds; public AudioMixerGroup Mixer;

    protected override void OnEnable()
    {
        Key = BannerKeys[RatsMapController.TheController.CurrentBanner];
        Background.material.SetColor("_Color", BannerColors[RatsMapController.TheController.CurrentBanner]);

        if (Sounds != null && Sounds.Length == 3)
        {
            AudioSource V = Strafe_Utils.PlayAudioAt(Sounds[RatsMapController.TheController.CurrentBanner], transform.position, 1f, 1f, 0f, Mixer, true, 1f, 1.01f, 0UL);
            // A spatial blend of 0 plays the clip as plain 2D sound, whatever its position.
            if (V != null) { V.spatialBlend = 0f; }
        }

        // Only banner 0 keeps LastTween; the other two banners remove that tween component.
        if (RatsMapController.TheController.CurrentBanner != 0)
        {
            Destroy(LastTween);
        }

        base.OnEnable();
    }
}
