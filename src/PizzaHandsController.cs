/*
 * Drives the pizza-hands opening sequence. Each Interact or Shoot press moves an animator phase up
 * from 1 to 4 and plays the matching bag sound, and further presses are ignored until LeaveAnim
 * clears InAnimation. At phase 4 a press acts only when an object named DoorOpenFlag exists. It
 * then swaps the hands for a weapon, opens the door with sound and tweens, closes the eyes, and
 * four seconds later starts loading through PeteLoader.
 */
using UnityEngine;
using DG.Tweening;

public class PizzaHandsController : MonoBehaviour {
    Animator Anim;
    int CurrentPhase=0;
    bool InAnimation = false;
    int enabledCount = 0;
    protected string[] SFXToPlay = new string[] {
        "T_TossBagIntoHand",
        "T_PullingTopOfBag",
        "T_PullingAtSidesOfBag",
        "T_ClappingTheBag",
        "T_ScissorsWithBowlPour"
    };
    // Use this for initialization
    void Start () {
        Anim = GetComponent<Animator>();
	}
    void OnEnable()
    {
        // The first enable plays nothing; every later enable replays clip 0.
        enabledCount++;
        if (enabledCount > 1)
            Playclip(0);
    }
	// Update is called once per frame
	void Update () {
        if (!InAnimation&&CurrentPhase<4)
        {
            if (Input.GetButtonDown("Interact") || Input.GetButtonDown("Shoot"))
            {
                InAnimation = true;
                // The phase goes up before the clip plays, so SFXToPlay index 0 is used only from
                // OnEnable and phases 1 to 4 use the other four entries.
                CurrentPhase++;
                Playclip(CurrentPhase);
                Anim.SetInteger("Phase", CurrentPhase);
                Anim.SetTrigger("NextPhase");
            }
        }
        if (!InAnimation && CurrentPhase==4)
        {
            if (Input.GetButtonDown("Interact") || Input.GetButtonDown("Shoot"))
            {
                //check for interaction with the closing mechanism of the door, by perhaps checking for a game object in the scene 
                GameObject DoorOpenFlag = GameObject.Find("DoorOpenFlag");
                // Without the flag the press does nothing and the phase stays at 4, so a later
                // press tries again.
                if (DoorOpenFlag != null)
                {
                    //and then giving the player a gun 
                    StrafeMan_Controller.playerComponent.myEventHandler.RemoveItem.Try("PizzaHands", 1);
                    StrafeMan_Controller.playerComponent.myEventHandler.SetWeapon.TryStart(0);
                    vp_Timer.In(1f, delegate ()
                    {
                        StrafeMan_Controller.playerComponent.myEventHandler.SetNextWeapon.Try();    
                    });
                    DoorOpenFlag.transform.GetChild(0).gameObject.SetActive(true);
                    // as well as triggering an animation that opens the door
                    GameObject DoorOpenEffect = GameObject.Find("door_when_open");
                    DoorOpenEffect.GetComponent<DOTweenAnimation>().DORestart();
                    DoorOpenEffect.GetComponent<AudioSource>().Play();
                    vp_Timer.In(1, delegate () {
                        DoorOpenFlag.transform.parent.GetComponent<DOTweenAnimation>().DOPlay();
                    });
                    EyesController.Close();
                    vp_Timer.In(4, delegate ()
                    {
                        FindObjectOfType<PeteLoader>().StartLoadPete();
                    });
                }
            }
        }
	}

    void Playclip(int Clip)
    {
        AudioSource PlayedClip = Strafe_Utils.PlayAudioAt(SFXToPlay[Clip], transform.position, 1f, 1f, 0f, StrafeMan_Controller.playerComponent.sounds.EnemiesMixer, true, 1f, 1.01f, 0u);
        // Parenting to the player keeps the sound with them, and spatialBlend 0 plays it as 2D.
        PlayedClip.transform.parent = StrafeMan_Controller.playerComponent.transform;
        PlayedClip.spatialBlend = 0f;
    }
    public void LeaveAnim()
    {
        InAnimation = false;
    }
}
