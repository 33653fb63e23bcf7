/*
 * Shows an installation progress display while the player's installing value is above zero: a bar,
 * a main panel and a text label. Once the value drops to zero or below, the tint alpha of both
 * renderers fades over about one second before everything is hidden. The bar is rebuilt only when
 * the value changes, and Start needs the player component already set and the bar and label at
 * fixed child positions.
 */
using UnityEngine;
using UnityEngine.UI;

public class TeleporterInstallation : MonoBehaviour
{
    private StrafeMan_Controller player;
    private bool visible = false;
    private Renderer mainRend;
    private Renderer barRend;
    private Text text;

    public AudioClip installJingle;
    public AudioClip finalInstallJingle;
    public UnityEngine.Audio.AudioMixerGroup jingleMixer;

    private float fade = -1f;
    private float lastInstalling = -100f;


    void Start()
    {
        player = StrafeMan_Controller.playerComponent;
        mainRend = GetComponent<Renderer>();
        barRend = transform.GetChild(0).GetComponent<Renderer>();
        text = transform.GetChild(1).GetChild(0).GetComponent<Text>();
        mainRend.enabled = false;
        barRend.enabled = false;
        text.enabled = false;
    }

    // Update is called once per frame
    void Update()
    {
        if(player.installing != lastInstalling)
        {
            lastInstalling = player.installing;
            // The bar length is installing / 1.5 with a negative x scale, and the offset keeps one
            // edge fixed at x = -0.5. At 0.75 the ratio is 0.5, giving scale x -0.5 and position x
            // -0.25, so the bar spans -0.5 to 0. At 1.5 it spans the full -0.5 to 0.5.
            barRend.transform.localScale = new Vector3(-1f * (player.installing / 1.5f), .3f, 1);
            barRend.transform.localPosition = new Vector3(-.5f-(-1f * ((player.installing / 1.5f) / 2f)), -.3f, 0);
        }

        if(player.installing > 0)
        {
            if(visible == false || fade < 1)
            {
                visible = true;
                mainRend.enabled = true;
                barRend.enabled = true;
                text.enabled = true;
                Color color = mainRend.material.GetColor("_TintColor");
                mainRend.material.SetColor("_TintColor", new Color(color.r, color.g, color.b, 1f));
                Color colour = barRend.material.GetColor("_TintColor");
                barRend.material.SetColor("_TintColor", new Color(colour.r, colour.g, colour.b, 1f));
            }
        }

        if(player.installing <= 0f && visible == true)
        {
            // A fade of -1 means no fade is in progress. Starting at 1 and subtracting deltaTime
            // hides the display after about a second; the text is switched off at the end rather
            // than faded.
            if(fade == -1f)
            {
                fade = 1f;
            }
            fade -= Time.deltaTime;
            Color color = mainRend.material.GetColor("_TintColor");
            mainRend.material.SetColor("_TintColor", new Color(color.r, color.g, color.b, fade));
            Color colour = barRend.material.GetColor("_TintColor");
            barRend.material.SetColor("_TintColor", new Color(colour.r, colour.g, colour.b, fade));
            if(fade <= 0)
            {
                fade = -1f;
                TurnOff();
            }
        }
    }

    public void TurnOff()
    {
        visible = false;
        mainRend.enabled = false;
        barRend.enabled = false;
        text.enabled = false;
    }
}
