/*
 * Mirrors the leaderboard's running time, shows the kill percentage, and colours it by band. It
 * also plays a clip when the percentage first crosses 80 and when it crosses 90. prevPercent keeps
 * last frame's value so each clip plays only on the frame of the crossing.
 */
using UnityEngine;

public class SpeedHud : MonoBehaviour
{
    private LeaderBoard_Controller controller;
    private TextMesh myTextMesh;
    public TextMesh percentText;
    /// <summary>
    /// Read at indices 0 to 2: below 80, 80 to 89, and 90 or more.
    /// </summary>
    public Color[] colors;
    public AudioClip FragsRemaining;
    public AudioClip ExitUnlocked;
    private int prevPercent;
    void Start()
    {
        prevPercent = 0;
        controller = FindObjectOfType<LeaderBoard_Controller>();
        myTextMesh = gameObject.GetComponent<TextMesh>();
    }
    // Update is called once per frame
    void Update()
    {
        int p = SpeedRunController.deadPercent;
        myTextMesh.text = controller.PersonalTime.text;
        percentText.text = p +"%";
        if (p >= 90)
        {
            percentText.color = colors[2];
            if(prevPercent < 90)
            {
                Strafe_Utils.PlayAudioAt(ExitUnlocked, transform.position);
            }
        }
        if (p < 90)
        {
            percentText.color = colors[1];
            // A jump straight from 75 to 92 skips this branch, so only ExitUnlocked plays.
            if (prevPercent < 80 && p >= 80)
            {
                Strafe_Utils.PlayAudioAt(FragsRemaining, transform.position);
            }
        }
        if (p < 80)
        {
            percentText.color = colors[0];
        }
        prevPercent = p;
    }
}
