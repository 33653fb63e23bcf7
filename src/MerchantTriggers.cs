/*
 * Drives a shop door and the music swap around it. Update opens the door once the player has
 * stayed within 4 units for over a second, the merchant is happy or was robbed, and no aggroed
 * enemy is near. It closes the door when the player moves away or the merchant turns unhappy
 * without being robbed. Three PlayerTrigger callbacks run a small state machine (0 outside, 1 on
 * the entrance, 2 inside) that switches to shop music when the player crosses inward and restores
 * zone music when the player crosses back. A door with ControllingDoor set copies its mood and
 * robbery flags from that door every frame.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class MerchantTriggers : MonoBehaviour {

    /// <summary>
    /// When set, CheckForEnemies skips the search and reports no enemies.
    /// </summary>
    public bool exit;
    /// <summary>
    /// Seconds the open conditions have held without a break; reset to 0 whenever they fail or
    /// enemies are found.
    /// </summary>
    float openDelay;
    public enum AnimStyle
    {
        Animator,
        Tween,
        Fade,
    }
    public PlayerTrigger EnterTrigger, OutsideTrigger, InsideTrigger;
    /// <summary>
    /// 0 after the OutsideTrigger, 1 after the EnterTrigger, 2 after the InsideTrigger;
    /// lastTriggerState records which side the player stepped onto the entrance from.
    /// </summary>
    private int triggerState;
    private int lastTriggerState;
    private bool inTrigger;
    private int prevWeapon;
    public AnimStyle animationStyle;
    protected Animator myMovement;
    protected DOTweenAnimation myAnim;
    protected MeshRenderer myMesh;
    protected BoxCollider myCollider;
    protected bool Open;
    public MerchantTriggers ControllingDoor;

    [HideInInspector]
    public bool MerchantHappy = true, SuccessfullyRobbed, RobberyAttempted;

    /// <summary>
    /// Track and sample position saved by ShopMusic so that ReturnMusic can pass them back to
    /// FadeTo.
    /// </summary>
    protected int SongTime;
    protected int track;
    public MusicController.Zone zoneMusic = MusicController.Zone.Canyon;
	// Use this for initialization
	public void Start () {
        // Zone music defaults to Canyon and is overridden only for the Cave and Complex zones.
        if (StrafeMan_Controller.CurrentZone == StrafeMan_Controller.Zone.Cave)
        {
            zoneMusic = MusicController.Zone.Cave;
        }
        if (StrafeMan_Controller.CurrentZone == StrafeMan_Controller.Zone.Complex)
        {
            zoneMusic = MusicController.Zone.Complex;
        }
        if (animationStyle == AnimStyle.Animator)
        {
            myMovement = GetComponent<Animator>();
            if (myMovement != null)
            {
                myMovement.SetBool("Open", false);
                myMovement.SetFloat("Speed", 2f);
            }
            Open = false;
        }
        else if (animationStyle == AnimStyle.Tween)
        {

            myAnim = GetComponentInChildren<DOTweenAnimation>();
            Open = false;
        }
        else if (animationStyle == AnimStyle.Fade)
        {

            myMesh = GetComponent<MeshRenderer>();
            myCollider = GetComponent<BoxCollider>();
            Open = false;
        }

        // Each trigger is optional; only assigned triggers are subscribed, so a door without them
        // never changes the music.
        if (OutsideTrigger != null)
        {
            OutsideTrigger.triggerCallbacks += Entering;
        }
        if (InsideTrigger != null)
        {
            InsideTrigger.triggerCallbacks += Exiting;
        }
        if (EnterTrigger != null)
        {
            EnterTrigger.triggerCallbacks += TriggerActions;
        }

	}
    private void OpenDoor()
    {
        if (animationStyle == AnimStyle.Animator)
        {
            myMovement.SetBool("Open", true);
            myMovement.SetFloat("Speed", 2.0f);
        }
        else if (animationStyle == AnimStyle.Tween)
        {
            myAnim.DOPlayForward();
        }
        else if (animationStyle == AnimStyle.Fade)
        {
            StartCoroutine(DecreaseAlpha());
            myCollider.enabled = false;
        }
        Open = true;
    }
    private void CloseDoor()
    {

        if (animationStyle == AnimStyle.Animator)
        {
            myMovement.SetBool("Open", false);
            myMovement.SetFloat("Speed", 2.0f);
            Open = false;
        }
        else if (animationStyle == AnimStyle.Tween)
        {
            myAnim.DOPlayBackwards();
            Open = false;
        }
        else if (animationStyle == AnimStyle.Fade)
        {
            StartCoroutine(IncreaseAlpha());
            myCollider.enabled = true;
            Open = false;
        }
    }
    bool CheckForEnemies()
    {
        if (!exit)
        {
            // The sphere of radius 15 is centred 16 units against the door's forward axis, so
            // along that axis it reaches from about 1 to 31 units behind the door. Only enemies
            // that are still alive and aggroed by sound keep the door shut.
            Collider[] col = Physics.OverlapSphere(transform.position - transform.forward * 16, 15);

            for (int i = 0; i < col.Length; i++)
            {
                if (col[i].transform.parent != null) // skip pose set children
                    continue;

                Enemy_Controller contr = col[i].GetComponent<Enemy_Controller>();

                if (contr != null && contr.myHealth.health > 0 && contr.HasBeenAudioAggrod)
                {

                    return true;
                }
            }
        }
        return false;
    }
    public void ForceOpen()
    {
        GetComponent<Animator>().SetBool("ForceOpen", true);
    }
    public void Update()
    {
        if (ControllingDoor != null)
        {
            MerchantHappy = ControllingDoor.MerchantHappy;
            SuccessfullyRobbed = ControllingDoor.SuccessfullyRobbed;
            prevWeapon = ControllingDoor.prevWeapon;
        }
        float Dist = Vector3.Distance(StrafeMan_Controller.playerGameObject.transform.position, transform.position);

        // Example: the player stands 3 units away for 1.2 seconds; if CheckForEnemies finds no
        // one, the door opens, otherwise the wait restarts from 0.
        if (!Open && Dist < 4 && (MerchantHappy || SuccessfullyRobbed))
        {
            openDelay += Time.deltaTime;
            if (openDelay > 1.0f)
            {
                if (CheckForEnemies())
                {
                    openDelay = 0;
                }
                else
                {
                    OpenDoor();
                }
            }
        }
        else
        {
            openDelay = 0;
        }

        if (Open)
        {
            // An unhappy merchant closes the door even while the player is still close, unless
            // the merchant was successfully robbed.
            if (Dist >= 4 || (!MerchantHappy && !SuccessfullyRobbed))
            {
                CloseDoor();
            }
        }

        // RobberyAttempted latches: once the merchant is unhappy it stays true even if
        // MerchantHappy returns.
        if (!MerchantHappy)
        {
            RobberyAttempted = true;
        }
    }
    IEnumerator IncreaseAlpha()
    {
        while (true)
        {
            // Alpha rises by 0.125 per physics step and is clamped to exactly 1, so a full fade
            // from 0 takes eight steps.
            if (myMesh.materials[0].GetColor("_TintColor").a + 0.125f >= 1)
            {
                myMesh.materials[0].SetColor("_TintColor", new Color(myMesh.materials[0].GetColor("_TintColor").r, myMesh.materials[0].GetColor("_TintColor").g, myMesh.materials[0].GetColor("_TintColor").b, 1));
                break;
            }
            else
            {
                myMesh.materials[0].SetColor("_TintColor", new Color(myMesh.materials[0].GetColor("_TintColor").r, myMesh.materials[0].GetColor("_TintColor").g, myMesh.materials[0].GetColor("_TintColor").b, myMesh.materials[0].GetColor("_TintColor").a + 0.125f));
            }
            yield return new WaitForFixedUpdate();
        }
    }
    IEnumerator DecreaseAlpha()
    {
        while (true)
        {
            // Mirror of IncreaseAlpha: alpha drops by 0.125 per physics step and lands exactly on
            // 0.
            if (myMesh.materials[0].GetColor("_TintColor").a - 0.125f <= 0)
            {
                myMesh.materials[0].SetColor("_TintColor", new Color(myMesh.materials[0].GetColor("_TintColor").r, myMesh.materials[0].GetColor("_TintColor").g, myMesh.materials[0].GetColor("_TintColor").b, 0));
                break;
            }
            else
            {
                myMesh.materials[0].SetColor("_TintColor", new Color(myMesh.materials[0].GetColor("_TintColor").r, myMesh.materials[0].GetColor("_TintColor").g, myMesh.materials[0].GetColor("_TintColor").b, myMesh.materials[0].GetColor("_TintColor").a - 0.125f));
            } 
            
                yield return new WaitForFixedUpdate();
        }
    }

    /// <summary>
    /// Called by the OutsideTrigger: if the player reached the entrance from outside and turned
    /// back, the shop music started there is undone.
    /// </summary>
    public void Entering()
    {
        if (triggerState == 1 && lastTriggerState == 0 )
        {
            lastTriggerState = 1;
            triggerState = 0;
            ReturnWeapon();
            ReturnMusic();
        }
        else
        {
            triggerState = 0;
        }
        
        
    }
    /// <summary>
    /// Called by the InsideTrigger: if the player reached the entrance from inside and went back
    /// in, the shop music is restored.
    /// </summary>
    public void Exiting()
    {
        if (triggerState == 1 && lastTriggerState == 2)
        {
            lastTriggerState = 0;
            triggerState = 2;
            RemoveWeapon();
            ShopMusic();
        }
        else
        {
            triggerState = 2;
        }
        
    }
    /// <summary>
    /// Called by the EnterTrigger: crossing in from state 0 starts shop music, and crossing from
    /// state 2 restores zone music; repeated hits in state 1 do nothing.
    /// </summary>
    public void TriggerActions()
    {
        if (triggerState == 0)
        {
            lastTriggerState = 0;
            triggerState = 1;
            RemoveWeapon();
            ShopMusic();
        }
        else if (triggerState == 2)
        {
            lastTriggerState = 2;
            triggerState = 1;
            ReturnWeapon();
            ReturnMusic();
        }
    }
    public void RemoveWeapon()
    {
    }
    public void ReturnWeapon()
    {
    }
    public void ShopMusic()
    {
        // Saves the playing track and sample position before fading to the shop theme.
        track = MusicController.TheMusicController.CurrentTrack;
        SongTime = MusicController.TheMusicController.CurrentSamples;
        MusicController.TheMusicController.FadeOut(1.0f);
        MusicController.TheMusicController.FadeTo(MusicController.Zone.Shop, 0, 1, true);
    }
    public void ReturnMusic()
    {
        // In the level-2 cave, the saved track is shifted by 3 before it is passed back.
        if (LevelGenManager.zoneLevel == 2 && LevelGenManager.CurrentZone == LevelGenManager.eCurrentZone.Cave)
        {
            track += 3;
        }
        MusicController.TheMusicController.FadeTo(zoneMusic, track, 1.0f, true, SongTime);
    }
}
