/*
 * Shows a fading on-screen notice for three kinds of progress: unlock counts for six named modes
 * kept in the save, a per-run par counter, and achievement milestones. ShowText picks one of three
 * coroutines. Each one sets the text and progress bar width, fades the backdrop, text and images
 * in, holds for TimeBeforeFade seconds, then fades them out. The static CurrentlyShowing flag is
 * set for the length of a notice and cleared at its end, and ThisNotice exposes one instance for
 * other code to reach. A full progress bar is 483 units wide in every mode.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

public class InstallingNotice : MonoBehaviour
{
    /// <summary>
    /// The first six values also index Names and the save's DOSUnlocks, so their order must stay
    /// aligned with both.
    /// </summary>
    public enum PacketTypes { Luftenstein, Gungeon, RadRats, TrappyMine, GoingHome, JobyHawk, Par , Achievement };
    public enum AchievementType { Joby , Barrels , Paintings , Deaths , Secrets };
    /// <summary>
    /// Indexed by AchievementType's numeric value, so this order must follow that enum.
    /// </summary>
    private string[] CheevoNameKeys = new string[] { "0711" , "0713" , "0712" , "0714" , "0715" };
    /// <summary>
    /// Static, so every instance shares it; set true while a coroutine is showing a notice and
    /// cleared when it ends or bails out.
    /// </summary>
    protected static bool _CurrentlyShowing = false;
    public static bool CurrentlyShowing
    {
        get
        {
            return _CurrentlyShowing;
        }
        set
        {
            _CurrentlyShowing = value;
        }
    }
    /// <summary>
    /// Par notices shown this run; reset to 0 in Start and when the blessing is granted.
    /// </summary>
    public static int Pars = 0;
    public static InstallingNotice ThisNotice = null;
    public float FadeSpeed = 1;
    public float TimeBeforeFade = 5;
    public Text MyText;
    public RectTransform ProgressBar;
    public MeshRenderer Backdrop;
    public Image[] Images;
    string[] Names = new string[]
    {
        "LUFTENSTEIN.EXE",
        "GUNOFGEON.EXE",
        "RADRATS.EXE",
        "TRAPPYMINE.EXE",
        "GOINGHOME.EXE",
        "JOBYHAWK.EXE"
    };
    Color bc;

    /// <summary>
    /// Cheevo is only read for Achievement and defaults to Barrels. Every type other than Par and
    /// Achievement goes to DisplayText.
    /// </summary>
    public void ShowText(PacketTypes Type, AchievementType Cheevo = AchievementType.Barrels)
    {
        if (Type == PacketTypes.Par)
        {
            StartCoroutine(DisplayParText());
        }
        else if ( Type == PacketTypes.Achievement )
        {
            StartCoroutine(DisplayAchievementText(Cheevo));
        }
        else
        {
            StartCoroutine(DisplayText(Type));
        }

    }

    private void Start()
    {
        // Caches the backdrop's original colour and hides it by zeroing its alpha. The coroutines
        // fade alpha from 0 up to a fixed target and back.
        bc = Backdrop.material.GetColor("_Color");
        Backdrop.material.SetColor("_Color", new Color(bc.r, bc.g, bc.b, 0));
        // Only the instance belonging to the original player becomes ThisNotice, or any instance
        // when no original player exists.
        if(StrafeMan_Controller.OriginalStrafeman == null || StrafeMan_Controller.playerComponent == StrafeMan_Controller.OriginalStrafeman)
        {
            ThisNotice = this;
        }
        Pars = 0;
    }

    IEnumerator DisplayText(PacketTypes Type)
    {
        STRAFESave Save = STRAFESave.GetCachedSave();

        int Num = (int)Type;
        // Each mode shows at most three unlock notices. Once its count reaches 3, further calls do
        // nothing and never touch CurrentlyShowing.
        if (Save.DOSUnlocks[Num] < 3)
        {
            CurrentlyShowing = true;
            // The count is incremented and saved before anything is shown, so it persists even if
            // the notice is interrupted.
            Save.DOSUnlocks[Num]++;
            STRAFESave.Save(Save, "/Save.STRAFE");

            // The third unlock uses a different localized message. Both messages fill the mode's
            // name into the format string.
            if (Save.DOSUnlocks[Num] >= 3)
            {
                MyText.text = string.Format(LanguageManager.Instance.GetTextValue("0138"), Names[Num]);
            }
            else
            {
                MyText.text = string.Format(LanguageManager.Instance.GetTextValue("0137"), Names[Num]);
            }

            // Bar width grows by 161 per unlock: 1 unlock gives 161 and 3 give the full 483.
            ProgressBar.sizeDelta = new Vector2(161f * Save.DOSUnlocks[Num], ProgressBar.sizeDelta.y);


            // Fade-in: LerpTimer rises by Time.deltaTime times FadeSpeed per step, so with
            // FadeSpeed 1 it lasts about one second and with 2 about half. Text and images keep
            // their RGB, and only their alpha moves.
            float LerpTimer = 0;
            // Re-read here so the fade uses the backdrop's current RGB.
            bc = Backdrop.material.GetColor("_Color");

            while (true)
            {
                LerpTimer += Time.deltaTime * FadeSpeed;

                Backdrop.material.SetColor("_Color", Color.Lerp(new Color(bc.r, bc.g, bc.b, 0), new Color(bc.r, bc.g, bc.b, 0.20392156862745098039215686274510f), LerpTimer));
                MyText.color = Color.Lerp(new Color(MyText.color.r, MyText.color.g, MyText.color.b, 0), new Color(MyText.color.r, MyText.color.g, MyText.color.b, 1), LerpTimer);
                for (int i = 0; i < Images.Length; i++)
                {
                    Images[i].color = Color.Lerp(new Color(Images[i].color.r, Images[i].color.g, Images[i].color.b, 0), new Color(Images[i].color.r, Images[i].color.g, Images[i].color.b, 1), LerpTimer);
                }

                // The check comes after the colour update, so the last step uses a timer of at
                // least 1, which Color.Lerp clamps to the full target.
                if (LerpTimer >= 1)
                {
                    break;
                }

                yield return new WaitForFixedUpdate();
            }


            yield return new WaitForSeconds(TimeBeforeFade);


            // Fade-out mirrors the fade-in, going from full alpha to zero.
            LerpTimer = 0;

            while (true)
            {
                LerpTimer += Time.deltaTime * FadeSpeed;

                Backdrop.material.SetColor("_Color", Color.Lerp(new Color(bc.r, bc.g, bc.b, 0.20392156862745098039215686274510f), new Color(bc.r, bc.g, bc.b, 0), LerpTimer));
                MyText.color = Color.Lerp(new Color(MyText.color.r, MyText.color.g, MyText.color.b, 1), new Color(MyText.color.r, MyText.color.g, MyText.color.b, 0), LerpTimer);

                for (int i = 0; i < Images.Length; i++)
                {
                    Images[i].color = Color.Lerp(new Color(Images[i].color.r, Images[i].color.g, Images[i].color.b, 1), new Color(Images[i].color.r, Images[i].color.g, Images[i].color.b, 0), LerpTimer);
                }

                if (LerpTimer >= 1)
                {
                    break;
                }

                yield return new WaitForFixedUpdate();
            }
            CurrentlyShowing = false;

        }
    }

    IEnumerator DisplayParText()
    {
        CurrentlyShowing = true;

        // Normal run: Pars 0 shows the first message with 1 and a 161 bar, Pars 1 shows the second
        // with 2 and a 322 bar, and Pars 2 shows the final message with a 483 bar. After that
        // fade, Pars is 3, so it resets to 0 and one DuchessBlessings is granted.
        if ( Pars == 0 )
        {
            MyText.text = string.Format(LanguageManager.Instance.GetTextValue("0626"), Pars + 1);
        }
        else if ( Pars == 1 )
        {
            MyText.text = string.Format(LanguageManager.Instance.GetTextValue("0627"), Pars + 1);
        }
        else if ( Pars == 2 )
        {
            MyText.text = LanguageManager.Instance.GetTextValue("0625");
        }
        Pars++;

        // A short game needs two pars. After the increment, Pars 1 sets the first message with 1
        // again and Pars 2 switches to the final message, replacing the text chosen above.
        if ( LevelGenManager.CurrentMod == LevelGenManager.RunMod.ShortGame )
        {
            if ( Pars == 1 )
            {
                MyText.text = string.Format(LanguageManager.Instance.GetTextValue("0626"), Pars);
            }
            else if ( Pars == 2 )
            {
                MyText.text = LanguageManager.Instance.GetTextValue("0625");
            }
        }

        ProgressBar.sizeDelta = new Vector2(161f * Pars, ProgressBar.sizeDelta.y);

        if ( LevelGenManager.CurrentMod == LevelGenManager.RunMod.ShortGame )
        {
            // Short-game bars grow by 241.5 per par, so two pars fill the same 483 width as three
            // pars in a normal run.
            ProgressBar.sizeDelta = new Vector2( 241.5f * Pars, ProgressBar.sizeDelta.y );
        }

        float LerpTimer = 0;
        bc = Backdrop.material.GetColor( "_Color" );

        while ( true )
        {
            LerpTimer += Time.deltaTime * FadeSpeed;

            Backdrop.material.SetColor( "_Color", Color.Lerp( new Color( bc.r , bc.g , bc.b , 0 ) , new Color( bc.r , bc.g , bc.b , 0.20392156862745098039215686274510f ) , LerpTimer ) );
            MyText.color = Color.Lerp( new Color( MyText.color.r , MyText.color.g , MyText.color.b , 0 ) , new Color( MyText.color.r , MyText.color.g , MyText.color.b , 1 ) , LerpTimer );
            for ( int i = 0 ; i < Images.Length ; i++ )
            {
                Images[ i ].color = Color.Lerp( new Color( Images[ i ].color.r , Images[ i ].color.g , Images[ i ].color.b , 0 ) , new Color( Images[ i ].color.r , Images[ i ].color.g , Images[ i ].color.b , 1 ) , LerpTimer );
            }

            if ( LerpTimer >= 1 )
            {
                break;
            }

            yield return new WaitForFixedUpdate();
        }


        yield return new WaitForSeconds( TimeBeforeFade );


        LerpTimer = 0;

        while ( true )
        {
            LerpTimer += Time.deltaTime * FadeSpeed;

            Backdrop.material.SetColor( "_Color" , Color.Lerp( new Color( bc.r , bc.g , bc.b , 0.20392156862745098039215686274510f ) , new Color( bc.r , bc.g , bc.b , 0 ) , LerpTimer ) );
            MyText.color = Color.Lerp( new Color( MyText.color.r , MyText.color.g , MyText.color.b , 1 ) , new Color( MyText.color.r , MyText.color.g , MyText.color.b , 0 ) , LerpTimer );

            for ( int i = 0 ; i < Images.Length ; i++ )
            {
                Images[ i ].color = Color.Lerp( new Color( Images[ i ].color.r , Images[ i ].color.g , Images[ i ].color.b , 1 ) , new Color( Images[ i ].color.r , Images[ i ].color.g , Images[ i ].color.b , 0 ) , LerpTimer );
            }

            if ( LerpTimer >= 1 )
            {
                break;
            }

            yield return new WaitForFixedUpdate();
        }


        CurrentlyShowing = false;
        // The blessing and reset happen only after the notice has fully faded out.
        if ( Pars >= 3 )
        {
            Pars = 0;
            StrafeMan_Controller.playerComponent.myEventHandler.AddItem.Try(new object[] { "DuchessBlessings", 1 });
        }
        // In a short game the reset comes at two, so Pars never reaches the three-par branch
        // above.
        if ( LevelGenManager.CurrentMod == LevelGenManager.RunMod.ShortGame && Pars >= 2 )
        {
            Pars = 0;
            StrafeMan_Controller.playerComponent.myEventHandler.AddItem.Try( new object[] { "DuchessBlessings" , 1 } );
        }
    }

    IEnumerator DisplayAchievementText( AchievementType Cheevo )
    {
        CurrentlyShowing = true;

        int ID = ( int ) ( Cheevo );
        // The localized achievement name is upper-cased for display.
        string Name = LanguageManager.Instance.GetTextValue( CheevoNameKeys[ ID ] ).ToUpper();
        int Progress = 0;
        // These defaults apply only when ID falls outside the five cases. That path logs and
        // leaves Progress at 0, so the notice bails out below.
        int Goal = 1000;
        int Increments = 10;

        STRAFESave Save = STRAFESave.GetCachedSave();

        switch ( ID )
        {
            case 0:
                Progress = Save.JobiesKilled;
                Goal = 50;
                Increments = 10;
                break;
            case 1:
                Progress = Save.BarrelsBlownUp;
                Goal = 666;
                Increments = 37;
                break;
            case 2:
                Progress = Save.PaintingsDestroyed;
                Goal = 100;
                Increments = 10;
                break;
            case 3:
                Progress = Save.totalDeaths;
                Goal = 1000;
                Increments = 50;
                break;
            case 4:
                Progress = Save.SecretsFound;
                Goal = 100;
                Increments = 10;
                break;
            default:
                Debug.Log( "What?" );
                break;
        }
        // Shows only at a nonzero multiple of Increments that is below Goal: barrels at 74 show,
        // while 75 or 666 do not. Bailing out clears the CurrentlyShowing flag set above.
        if ( Progress >= Goal || Progress % Increments != 0 || Progress == 0 )
        {
            CurrentlyShowing = false;
            yield break;
        }
        MyText.text = Name + "\n" + Progress.ToString() + "/" + Goal.ToString();
        // Bar width is the fraction of Goal times 483, so 74 of 666 gives about 53.7.
        ProgressBar.sizeDelta = new Vector2( 483f * ( ( float ) Progress / ( float ) Goal ) , ProgressBar.sizeDelta.y );


        float LerpTimer = 0;
        bc = Backdrop.material.GetColor( "_Color" );

        while ( true )
        {
            LerpTimer += Time.deltaTime * FadeSpeed;

            Backdrop.material.SetColor( "_Color" , Color.Lerp( new Color( bc.r , bc.g , bc.b , 0 ) , new Color( bc.r , bc.g , bc.b , 0.20392156862745098039215686274510f ) , LerpTimer ) );
            MyText.color = Color.Lerp( new Color( MyText.color.r , MyText.color.g , MyText.color.b , 0 ) , new Color( MyText.color.r , MyText.color.g , MyText.color.b , 1 ) , LerpTimer );
            for ( int i = 0 ; i < Images.Length ; i++ )
            {
                Images[ i ].color = Color.Lerp( new Color( Images[ i ].color.r , Images[ i ].color.g , Images[ i ].color.b , 0 ) , new Color( Images[ i ].color.r , Images[ i ].color.g , Images[ i ].color.b , 1 ) , LerpTimer );
            }

            if ( LerpTimer >= 1 )
            {
                break;
            }

            yield return new WaitForFixedUpdate();
        }


        yield return new WaitForSeconds( TimeBeforeFade );


        LerpTimer = 0;

        while ( true )
        {
            LerpTimer += Time.deltaTime * FadeSpeed;

            Backdrop.material.SetColor( "_Color" , Color.Lerp( new Color( bc.r , bc.g , bc.b , 0.20392156862745098039215686274510f ) , new Color( bc.r , bc.g , bc.b , 0 ) , LerpTimer ) );
            MyText.color = Color.Lerp( new Color( MyText.color.r , MyText.color.g , MyText.color.b , 1 ) , new Color( MyText.color.r , MyText.color.g , MyText.color.b , 0 ) , LerpTimer );

            for ( int i = 0 ; i < Images.Length ; i++ )
            {
                Images[ i ].color = Color.Lerp( new Color( Images[ i ].color.r , Images[ i ].color.g , Images[ i ].color.b , 1 ) , new Color( Images[ i ].color.r , Images[ i ].color.g , Images[ i ].color.b , 0 ) , LerpTimer );
            }

            if ( LerpTimer >= 1 )
            {
                break;
            }

            yield return new WaitForFixedUpdate();
        }

        CurrentlyShowing = false;
    }
}
