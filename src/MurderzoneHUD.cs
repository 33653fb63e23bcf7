/*
 * Drives a HUD that shows either a two-digit countdown or a blood tally of up to four digits,
 * drawn by indexing the ThinNumbers sprites by digit value. Each frame, Update moves bloodShown up
 * toward actualBlood and redraws the tally whenever it passes a whole number. While the timer is
 * active, Update counts TimerTimer down, fades the digits, plays stings on the last three seconds
 * and switches to the tally at zero. ShowTimer, DisableTimer and ShowGallons switch views through
 * the TimerShown and GallonsShown flags. Either view is hidden while Time.timeScale is 0 and is
 * turned off for good once StrafeMan_Controller.MurderzoneRoom is null.
 */
using UnityEngine;
using UnityEngine.UI;

public class MurderzoneHUD : MonoBehaviour
{
    public Image Number1;
    public Image Number2;
    public Image Number3;
    public Image Number4;

    public Image Timer1;
    public Image Timer2;


    public Sprite[] ThinNumbers;

    public int actualBlood;
    public float bloodShown;
    public float bloodIncrements = 1;
    float TimerTimer = 30;
    public int lastBlood;
    int CurrentTimer = 30;
    public GameObject Gallons;
    public GameObject Timer;
    bool GallonsShown = false;
    bool TimerShown = false;

    // Use this for initialization
    void Start ()
    {
        // Only Number1 is checked here; disabling the component stops Update, so nothing else on
        // the HUD runs.
        if(Number1 == null)
        {
            Debug.Log("MZ HUD not set up properly.");
            enabled = false;
            return;
        }

        Number1.enabled = true;
        Number1.sprite = ThinNumbers[0];

        Number2.enabled = false;
        Number3.enabled = false;
        Number4.enabled = false;
    }
	
	// Update is called once per frame
	void Update ()
    {
        if (bloodShown != actualBlood)
        {
            // Mathf.Min caps the climb at actualBlood. For example, with bloodIncrements 1, a
            // deltaTime of 0.5 and bloodShown 3.2, the value becomes 3.7, and it stops at exactly
            // 10 if actualBlood is 10.
            bloodShown = Mathf.Min(actualBlood, bloodShown + (bloodIncrements * Time.deltaTime));
            // Digits are redrawn only when the shown value gets a full unit above lastBlood, not
            // on every frame.
            if (bloodShown - lastBlood >= 1)
            {
                lastBlood = Mathf.FloorToInt(bloodShown);
                UpdateGallons();
            }
        }

        if (TimerShown)
        {
            TimerTimer -= Time.deltaTime;
            FadeTimer();

            // CeilToInt shows the current second rounded up. With 30 seconds set, a TimerTimer of
            // 29.9 still reads 30, and the digits redraw only when it drops to 29.0.
            if (CurrentTimer != Mathf.CeilToInt(TimerTimer))
            {
                CurrentTimer = Mathf.CeilToInt(TimerTimer);

                // ShowGallons clears TimerShown, so the countdown stops after the GO sound.
                if(CurrentTimer <= 0)
                {
                    AudioSource goSound = Strafe_Utils.PlayAudioAt("MurderZone_CountdownGO", transform.position, 0.8f, 1, 0, StrafeMan_Controller.playerComponent.sounds.EnvironmentReactions, true);
                    // A spatialBlend of 0 makes the clip play as 2D sound, at equal volume
                    // wherever the listener is.
                    goSound.spatialBlend = 0;
                    ShowGallons();
                }
                else
                {
                    // A sting plays on 3, 2 and 1.
                    if (CurrentTimer <= 3)
                    {
                        AudioSource stingSound = Strafe_Utils.PlayAudioAt("MurderZone_CountdownSting", transform.position, 0.8f, 1, 0, StrafeMan_Controller.playerComponent.sounds.EnvironmentReactions, true);
                        stingSound.spatialBlend = 0;
                    }

                    // UpdateTimer resets alpha to 1, so each new second appears at full opacity
                    // and then fades through FadeTimer.
                    UpdateTimer();
                }
            }
        }

        if (GallonsShown)
        {
            // This reactivates the view after a pause; the next check hides it again during a
            // pause or when the room is gone.
            if (!Gallons.activeSelf && Time.timeScale != 0)
            {
                Gallons.SetActive(true);
            }

            if (StrafeMan_Controller.MurderzoneRoom == null || Time.timeScale == 0)
            {
                Gallons.SetActive(false);
            }

            // Clearing the flag keeps the block above from turning the view back on.
            if (StrafeMan_Controller.MurderzoneRoom == null)
            {
                GallonsShown = false;
            }
        }

        if (TimerShown)
        {
            if (!Timer.activeSelf && Time.timeScale != 0)
            {
                Timer.SetActive(true);
            }

            if (StrafeMan_Controller.MurderzoneRoom == null || Time.timeScale == 0)
            {
                Timer.SetActive(false);
            }

            if (StrafeMan_Controller.MurderzoneRoom == null)
            {
                TimerShown = false;
            }
        }
    }

    public void UpdateGallons()
    {
        // Splits the value into digits. For example, 1234 gives remainder 1, secondDig 2 and
        // thirdDig 3, and remainingBlood ends at 4. Number1 holds the ones digit and Number4 the
        // thousands digit.
        int remainingBlood = lastBlood;
        int remainder = Mathf.FloorToInt(remainingBlood / 1000f);
        remainingBlood -= (remainder * 1000);
        int secondDig = Mathf.FloorToInt(remainingBlood / 100f);
        remainingBlood -= (secondDig * 100);
        int thirdDig = Mathf.FloorToInt(remainingBlood / 10f);
        remainingBlood -= (thirdDig * 10);

        Number1.sprite = ThinNumbers[remainingBlood];

        // Higher digits are enabled only when the value reaches them, so no leading zeros appear.
        if (lastBlood > 9)
        {
            Number2.enabled = true;
            Number2.sprite = ThinNumbers[thirdDig];
        }
        else
        {
            Number2.enabled = false;
        }


        if (lastBlood > 99)
        {
            Number3.enabled = true;
            Number3.sprite = ThinNumbers[secondDig];
        }
        else
        {
            Number3.enabled = false;
        }


        if (lastBlood > 999)
        {
            Number4.enabled = true;
            Number4.sprite = ThinNumbers[remainder];
        }
        else
        {
            Number4.enabled = false;
        }

        // Each image is resized to the pixel size of its newly assigned sprite.
        Number1.SetNativeSize();
        Number2.SetNativeSize();
        Number3.SetNativeSize();
        Number4.SetNativeSize();
    }

    public void UpdateTimer()
    {
        Timer2.color = new Color(Timer2.color.r, Timer2.color.g, Timer2.color.b, 1);
        Timer1.color = new Color(Timer1.color.r, Timer1.color.g, Timer1.color.b, 1);
        
        // For example, 25 puts 2 on Timer2 and 5 on Timer1.
        int firstNum = Mathf.FloorToInt(CurrentTimer / 10f);
        Timer2.sprite = ThinNumbers[firstNum];
        Timer1.sprite = ThinNumbers[CurrentTimer - (firstNum * 10)];

        Timer1.SetNativeSize();
        Timer2.SetNativeSize();
    }

    public void FadeTimer()
    {
        // At 60 fps, alpha drops by 1/80 per frame, which is 0.75 per second. After one second
        // 0.25 is left, so the next UpdateTimer reset comes before the digits fully vanish.
        Timer2.color = new Color(Timer2.color.r, Timer2.color.g, Timer2.color.b, Timer2.color.a - ((1f/80) * Time.deltaTime * 60f));
        Timer1.color = new Color(Timer1.color.r, Timer1.color.g, Timer1.color.b, Timer1.color.a - ((1f/80) * Time.deltaTime * 60f));
    }

    public void ShowTimer(float amount)
    {
        Gallons.SetActive(false);
        Timer.SetActive(true);
        TimerTimer = amount;
        // The cast truncates, so an amount of 5.7 first draws 5. On the next frame CeilToInt gives
        // 6, which differs, so the display redraws to 6.
        CurrentTimer = (int)amount;
        UpdateTimer();
        TimerShown = true;
        GallonsShown = false;
    }

    public void DisableTimer()
    {
        // This switches views straight away without the GO sound.
        CurrentTimer = 0;
        ShowGallons();
    }

    public void ShowGallons()
    {
        Timer.SetActive(false);
        Gallons.SetActive(true);
        GallonsShown = true;
        TimerShown = false;
    }
}
