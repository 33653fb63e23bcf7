/*
 * Drives the player HUD for a timed level. It shows a countdown from 120, health, soldiers left
 * and ammo as zero-padded text, swaps the gun and face sprites, and flashes overlays and shakes
 * the camera on damage or pickups. It also calls EXIT.LOSE when health or time runs out. Start
 * must run while the object is still parented, because it finds the camera and player handler
 * through the parent, and the first Update then detaches it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class orthoHell : vp_Component {

    public GameObject timer;
    public LuftText Timer_text;
    public GameObject healthDisplay;
    public LuftText Health_text;
    public GameObject SoldierCount;
    public LuftText SoldierCount_text;
    private HealthHandler myHealth;
    public GameObject HeroPic;
    public SpriteAnimator HeroAnim;

    public GameObject Ammo;
    public LuftText Ammo_text;
    public GameObject CurrentGun;
    private vp_FPPlayerEventHandler handler;

    public SpriteAnimator gunAnim;
    private AudioSource song;

    public GameObject hurtOverlay;
    public GameObject healOverlay;

    public AudioClip[] hurtSounds;
    public AudioClip ammoPickup;
    
    public float forceMod = 1f;
    public float shakeLength = .5f;

    public LuftExit EXIT;

    private int preWeapon;

    private luftCamera fpsCamera;

    private float time = 120;

    protected override void Start() {
        myHealth = HealthHandler.getHandler(gameObject);


        // Builds a centred 4:3 viewport. At 1920x1080 the width is 1436.4, the offset is 241, so
        // the rect starts at about 0.126 and spans about 0.748.
        Rect wantedPerspective = new Rect(0, 0, Screen.width, Screen.height);
        Rect adjustedPerspective = new Rect(0, 0, 0, 0);

        adjustedPerspective.height = wantedPerspective.height;

        adjustedPerspective.width = wantedPerspective.height * 1.33f;

        int diff = (int)((wantedPerspective.width - adjustedPerspective.width) / 2f);

        float starting = diff / wantedPerspective.width;
        float ending = (adjustedPerspective.width / wantedPerspective.width);

        fpsCamera = transform.parent.GetComponentInChildren<luftCamera>();

        handler = gameObject.transform.parent.GetComponentInChildren<vp_FPPlayerEventHandler>();
        // The player starts each run holding the Luger.
        handler.AddItem.Try("Luger", 1);
        handler.SetWeaponByName.Try("Luger");

        GetComponent<SafeAreaCameraAdjuster>().UnscaledRect = new Rect(starting, 0, ending, 1);

        song = gameObject.GetComponent<AudioSource>();


    }

    private float prevHealth = -1;
    private int preAmmo = -1;
    protected override void Update() {

        if (LuftMan.TheLuftMan == null) {
            Destroy(gameObject);
        }

        if (gameObject.transform.parent != null) {
            gameObject.transform.parent = null;
        }

        //Is the weapon type changed
        int type = handler.CurrentWeaponID.Get() - 1;
        if (type < 0) {
            type = 0;
        }
        if (gunAnim.Animations[type] != gunAnim.getCurrentAnim()) {
            gunAnim.SetAnimation(type);

        }

        //Am I not firing
        if(gunAnim.Animations[type].getCurrentFrameIdex() == gunAnim.Animations[type].Sprites.Count - 1) {
            gunAnim.Animations[type].setPlayHead(0);
            gunAnim.Stop();
        }

        #region update texts
        time -= Time.deltaTime;
        int v = (int)time;
        string s = v.ToString();
        s = forceMinLength(s, 3);
        Timer_text.Text = s;

        s = myHealth.health.ToString();
        s = forceMinLength(s, 3);
        Health_text.Text = s;

        s = LuftExitDoorController.currentSolCount.ToString();
        s = forceMinLength(s, 2);
        SoldierCount_text.Text = s;

        int ammo = handler.CurrentWeaponAmmoCount.Get();

        s = ammo.ToString();
        s = forceMinLength(s, 3);

        Ammo_text.Text = s;

        #endregion

        // LOSE is called on every frame that either condition holds.
        if(myHealth.health == 0 || time <= 0) {
            if (EXIT != null) {
                EXIT.LOSE();
            }
        }

        if(EXIT != null) {
            if(EXIT.losing || EXIT.winning) {
                if (song.isPlaying) {
                    song.Stop();
                }
            }
        }

        updateHeroFace();

        //screen shake + hurt overlay
        if(myHealth.health < prevHealth) {

            StartCoroutine(BlinkGameObject(hurtOverlay, .1f, 0f, 1));

            int roll = Random.Range(0, hurtSounds.Length);

            AudioSource.PlayClipAtPoint(hurtSounds[roll], transform.position);

            StartCoroutine(ShakeScreen());
        }
        
        //if ammo picked up
        if(ammo>preAmmo && preAmmo >= 0) {
            StartCoroutine(BlinkGameObject(healOverlay, .1f, .1f, 2));
        }

        //if health picked up
        if(myHealth.health > prevHealth && prevHealth >= 0) {
            StartCoroutine(BlinkGameObject(healOverlay, .1f, .1f, 2));
        }


        preAmmo = ammo;
        prevHealth = myHealth.health;

    }


    IEnumerator ShakeScreen() {
        // The loop runs once, so each hit adds a single camera impulse.
        for (int i = 0; i < 1; i++) {
            fpsCamera.AddForce(Random.onUnitSphere * forceMod);
            yield return new WaitForSeconds(shakeLength/10f);
        }
    }

    IEnumerator BlinkGameObject(GameObject g, float on, float off, int NumberOfBlinks) {
        for(int i = 0; i < NumberOfBlinks; i++) {
            g.GetComponent<Renderer>().enabled = true;
            yield return new WaitForSeconds(on);
            g.GetComponent<Renderer>().enabled = false;
            yield return new WaitForSeconds(off);
        }
    }

    #region luftmanevents
    protected virtual void OnStart_SuccessFire() {
        gunAnim.Play();
    }
    #endregion

    public void updateHeroFace() {
        // At 90 health or more, the idle face has about a 1% chance each frame to toggle between
        // playing and stopped.
        if(myHealth.health >= 90) {
            if (HeroAnim.getCurrentAnim() != HeroAnim.Animations[0]) {
                HeroAnim.SetAnimation(0);
            }
            if(Random.value > .99) {
                if (HeroAnim.isPlaying()) {
                    HeroAnim.Stop();
                } else {
                    HeroAnim.Play();
                }
            }
        } else {

            if (HeroAnim.getCurrentAnim() == HeroAnim.Animations[0]) {
                HeroAnim.SetAnimation(1);
                // A frame rate of 0 keeps the face on whichever frame the health bands below
                // select.
                HeroAnim.getCurrentAnim().FrameRate = 0;
            }

            // The bands are (60,80] for frame 1, (40,60] for frame 2 and (20,40] for frame 3.
            // Between 80 and 90, and between 0 and 20, the current frame is kept.
            if(myHealth.health <= 80 && myHealth.health > 60) {
                HeroAnim.getCurrentAnim().setPlayHead(1);
            }
            if (myHealth.health <= 60 && myHealth.health > 40) {
                HeroAnim.getCurrentAnim().setPlayHead(2);
            }
            if (myHealth.health <= 40 && myHealth.health > 20) {
                HeroAnim.getCurrentAnim().setPlayHead(3);
            }

            // At zero health the face animation plays at 2 frames per second.
            if(myHealth.health == 0) {
                HeroAnim.getCurrentAnim().FrameRate = 2;
                HeroAnim.Play();
            }
        }
    }

    private string forceMinLength(string s, int length) {
        // Pads with leading zeros, for example "7" with length 3 becomes "007". Strings already
        // that long are returned unchanged.
        int ammountToAdd = length - s.Length;
        for(int i = 0; i < ammountToAdd; i++) {
            s = s.Insert(0, "0");
        }

        return s;
    }
}
