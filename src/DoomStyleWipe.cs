using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using UnityEngine.UI;
using UnityEngine.Networking;

/// <summary>
/// Cuts its own quad into numberOfSubDivisions vertical strips that drop after staggered delays,
/// and keeps the player's camera and input locked until the first strip passes offScreenDistance.
/// </summary>
public class DoomStyleWipe : MonoBehaviour {



    //Determines the amount of time it take for the dooms scren to wipe by varying the update order of slices, changing this value will cause all values to be computed at world start
    public int numberOfSubDivisions = 50;
    //specifies how fast the screen will fall.
    public int fallSpeed = 6;
    //affects how quickly the screen will move once it passes a threshold;
    public float fallScale = 0.01f;
    //max amount of time a slice can be delayed
    //higher value creates more of a time range but make the transition last longer if the slice with the highest time and the slice with the lowest time has a mind delta time
    public int maxDeviation = 100;
    //if set to a value greater than 0 the difference in time between slices will be reduced 
    //slice a vs slice b will have a time delay not greater than maxDifference/2 lower than slice a if slice a wasnt set to a value lower than maxDifference/2
    public int maxDifference = 50;
    public int offScreenDistance = -2;

    public Vector2 DirectionToFace = new Vector2(0,180);

    public vp_FPCamera CameraToLock;

    Vector2 currentSensitivity;


    public vp_FPInput InputToLock;

    private WipeShard[] shards; //set of WipeShaded objects, the objects slices of the initial screen with the configured settings
    private Vector2 texScale;

    public int[] keycodeToTrigger;

    public AudioClip goSound;

    public GameObject Menu;

    protected Camera menu_Cam;

    protected int loopCount;

    public bool doOnStart;

    protected int initialSpeed;

    [SerializeField]
    private bool EndOfTutorialBehaviour = false;
    private bool doing = false;
    private bool finished = false;
    private bool completeHandled = false;


    public event System.Action OnComplete;

    void OnEnable() {
        if (gameObject.name.Contains("Clone")) {
            return;
        }
    }

    

    // Use this for initialization
    void Start () {
        
        initialSpeed = fallSpeed;


        if (Menu != null) {
            menu_Cam = Menu.GetComponentInChildren<Camera>();
        }

        if (EndOfTutorialBehaviour) {
            if (TutorialController.TutorialCompleted) {
                GetComponent<MeshRenderer>().material.mainTexture = TutorialController.EndingTexture;
                GetComponent<MeshRenderer>().material.color = Color.white;
            }
            else {
                enabled = false;
                Destroy(gameObject);
                return;
            }
        }

        lockPosition = GameObject.Find("SpawnPos");
        

        // Every strip is an Instantiate copy of this object, so it is named with "Clone"; this
        // stops a copy from building strips of its own before its DoomStyleWipe is removed.
        if (gameObject.name.Contains("Clone")) {
            return;
        }


        
        // Input stays off until Update sees finished and doing both set.
        InputToLock.enabled = false;
        

        //set the scale of the texture based on the number of slices
        texScale = new Vector2(1.0f / numberOfSubDivisions, 1.0f);

        //create a list of slices of size nummberOfSubDivisions
        shards = new WipeShard[numberOfSubDivisions];

     
        // The first copy is the template for all the others, so its DoomStyleWipe and Collider are
        // removed before the loop clones it.
        GameObject FirstShard = Instantiate(gameObject);//a clone of the original game object
        // Random.Range with ints excludes the upper bound, so this first delay is 0 to
        // maxDeviation-1.
        int timer = UnityEngine.Random.Range(0, maxDeviation);
        shards[0] = new WipeShard(FirstShard, timer, new Vector3(-0.5f + (0.5f / numberOfSubDivisions), 0, 0));
        DestroyImmediate(FirstShard.GetComponent<DoomStyleWipe>());
        if (FirstShard.GetComponent<Collider>() != null) {
            DestroyImmediate(FirstShard.GetComponent<Collider>());
        }

        for (int i = 1; i < numberOfSubDivisions; ++i) {
            Vector2 offset = new Vector2(1.0f / numberOfSubDivisions * i,0.0f);
            GameObject temp = Instantiate(FirstShard);
            temp.transform.parent = gameObject.transform;
            // Centres strip i in its column of a unit-wide quad, e.g. 50 strips puts strip 1 at
            // -0.5 + 0.01 + 0.02 = -0.47.
            temp.transform.localPosition = new Vector3(-0.5f + 0.5f / numberOfSubDivisions + 1.0f / numberOfSubDivisions * i, 0, 0);
            temp.transform.localRotation = Quaternion.identity;
            temp.transform.localScale = new Vector3(1.0f / numberOfSubDivisions, 1, 1);
            temp.GetComponent<Renderer>().material.mainTextureScale = texScale;
            temp.GetComponent<Renderer>().material.mainTextureOffset = offset;
            
            // Each delay is drawn near the previous strip's delay, so neighbouring strips fall at
            // similar times and the edge forms a ragged wave.
            shards[i] = new WipeShard(temp,getTimeBasedOn(shards[i-1].Timer),temp.transform.localPosition);

        }

        // The template is placed last because the loop cloned it while it was still unparented and
        // at full size.
        FirstShard.transform.parent = gameObject.transform;
        FirstShard.transform.localPosition = new Vector3(-0.5f + (0.5f/numberOfSubDivisions), 0, 0);
        FirstShard.transform.localScale = new Vector3(1.0f / numberOfSubDivisions, 1, 1);
        FirstShard.GetComponent<Renderer>().material.mainTextureScale = texScale;
        FirstShard.transform.localRotation = Quaternion.identity;

        // With no trigger keys configured, the wipe starts by itself three seconds after Start.
        if (keycodeToTrigger.Length == 0) {
            Invoke("DoItDefault", 3);
        }
    }

    private GameObject lockPosition;

    // Update is called once per frame
    bool oneShot = false;

    void Update () {

        
        // Before the wipe starts, the view is held at DirectionToFace, mouse look is zeroed and
        // the root is pinned to SpawnPos with no falling.
        if (!doing) {
            CameraToLock.SetRotation(DirectionToFace, true, true);

            CameraToLock.MouseSensitivity = Vector2.zero;

            if (lockPosition != null) {

 

                transform.root.transform.position = lockPosition.transform.position;
                transform.root.gameObject.GetComponent<vp_FPController>().setFallSpeed(0);
            }
           
        }
       


        // At the end of the tutorial the view stays locked for the whole fall, not only before it.
        if(doing&!finished&& EndOfTutorialBehaviour) {
        
            CameraToLock.SetRotation(DirectionToFace, true, true);

            CameraToLock.MouseSensitivity = Vector2.zero;
        }


        // This runs once after finished is set, until Reset allows it again.
        if (finished&&doing&&!completeHandled) {
            completeHandled = true;


            InputToLock.enabled = true;

            if (StrafeMan_Controller.playerComponent.UpgradeWeaponType != null) {
                StrafeMan_Controller.playerComponent.UpgradeWeaponType.SecondaryFires[0].enabled = false;
                StrafeMan_Controller.playerComponent.UpgradeWeaponType.SecondaryFires[0].enabled = true;
            }

            vp_FPWeapon curweap = StrafeMan_Controller.playerComponent.GetComponentInChildren<vp_FPWeapon>();
            if(curweap != null) {
                curweap.shouldUpdateMouse = true;
            }

            if (CameraToLock != null)
                CameraToLock.enabled = true;

            // Restores the sensitivity that was zeroed while the wipe was locked.
            CameraToLock.MouseSensitivity = new Vector3(SettingsController.MouseSensitivity, SettingsController.MouseSensitivityY);


            PAX_Tutorial tutorial = transform.root.GetComponentInChildren<PAX_Tutorial>();
            if (tutorial != null) {
                tutorial.TakeControl();
            }

            if (menu_Cam != null)
                menu_Cam.enabled = false;

            if (MusicController.TheMusicController != null & MurderzoneController.TheMurderZoneController == null&&StrafeMan_Controller.SpeedzoneRoom == null) {
                if (LevelGenManager.CurrentLevel == 1) {
                    MusicController.TheMusicController.setTrack(MusicController.Zone.Hub, 0);
                    MusicController.TheMusicController.Play(true);
                }


                if (LevelGenManager.Easy)
                    StrafeMan_Controller.playerComponent.ShowEZPopup();
                
            }

            // In the Murderzone and SpeedZone the wipe object is kept, so Reset can run it again.
            if(LevelGenManager.CurrentZone != LevelGenManager.eCurrentZone.Murderzone && LevelGenManager.CurrentZone != LevelGenManager.eCurrentZone.SpeedZone){
                Destroy(gameObject);
            }

            if (OnComplete != null)
                OnComplete.Invoke();

            

            
        }
    }

    void DisableCam() {
        CameraToLock.enabled = false;
    }

    private void DoItDefault() {
        DoIt();
    }


    public void DoIt(int speed = -1) {



        // -1 means use the fallSpeed captured in Start, because an earlier call may have changed
        // fallSpeed.
        if (speed == -1)
            speed = this.initialSpeed;

        this.fallSpeed = speed;
        
        doOnStart = true;
        doing = true;
        AudioListener.volume = 1.0f;
        foreach (WipeShard i in shards) {
            i.G.GetComponent<Renderer>().enabled = true;
        }

        StatScreen ScreenChecker = FindObjectOfType<StatScreen>();

        if (ScreenChecker != null && ScreenChecker.time == -1)
            ScreenChecker.time = 0;
    }
    /// <summary>
    /// Same as DoIt but the strips are hidden, so control is handed back after the usual delay
    /// without the wipe being seen.
    /// </summary>
    public void DoItInvisible(int speed = -1) {
        

        if (speed == -1)
            speed = this.initialSpeed;

        this.fallSpeed = speed;


        doOnStart = true;
        doing = true;

        foreach (WipeShard i in shards) {
            i.G.GetComponent<Renderer>().enabled = false;
        }

        StatScreen ScreenChecker = FindObjectOfType<StatScreen>();

        if (ScreenChecker != null && ScreenChecker.time == -1)
            ScreenChecker.time = 0;
    }

    public void DoItTutorial(int speed = -1) {
        if (speed == -1)
            speed = initialSpeed;

        this.fallSpeed = speed;



        GetComponent<MeshRenderer>().material.mainTexture = TutorialController.EndingTexture;
        GetComponent<MeshRenderer>().material.color = Color.white;
        doOnStart = true;
        doing = true;
        TutorialController.TutorialCompleted = false;

    }


    /// <summary>
    /// uses the fixed update method of unity, meaning its called after a specific amount of time is passed
    /// while time.deltaTime or Time.fixedDeltaTime gives the amount of time that has passed since last update
    /// </summary>
    void FixedUpdate() {//method of update that is called every physics frame update

        if (!oneShot) {
            oneShot = true;
        }

        // Each physics step takes fallSpeed off every timer; once a timer is below zero the
        // strip's y follows it, e.g. timer -200 with fallScale 0.01 gives y = -2.
        foreach (WipeShard tempShard in shards) {
            if (!doOnStart) {
                tempShard.G.transform.localPosition = tempShard.startPos;
                tempShard.Timer = tempShard.originalTimer;
            }
            else {
                tempShard.Timer -= fallSpeed;
                if (tempShard.Timer < 0) {
                    Vector3 temp = tempShard.G.transform.localPosition;
                    tempShard.G.transform.localPosition = new Vector3(temp.x, tempShard.Timer * fallScale, temp.z);
                }
                // finished is set by the first strip to pass offScreenDistance, not the last one.
                if (tempShard.G.transform.localPosition.y < offScreenDistance) {
                    finished = true;
                }
            }
        }
        if (doOnStart) {
            // Once the wipe has started, the whole image is hidden so only the strips are visible.
            gameObject.GetComponent<Renderer>().enabled = false;
        }
    }

    /// <summary>
    /// Puts every strip back at its start position and delay, so the same random pattern plays
    /// again.
    /// </summary>
    public void Reset() {
        doOnStart = false;
        if (menu_Cam != null)
            menu_Cam.enabled = true;
        doing = false;
        finished = false;
        completeHandled = false;
        gameObject.SetActive(true);
        //resets each slice
        foreach (WipeShard tempShard in shards) {
            tempShard.G.transform.localPosition = tempShard.startPos;
            tempShard.Timer = tempShard.originalTimer;
        }
    }

    /// <summary>
    /// function results in a timer for slices varing based on the maxDifferce variable and the maxDeviation variable
    /// i - time of the slice you want to base
    /// </summary>
    int getTimeBasedOn(int i) {
        // Draws a value within maxDifference/2 of i, with the upper bound excluded, then clamps it
        // to 0..maxDeviation. For example, with i=10 and maxDifference=50 it draws -15..34, and
        // the negative values become 0.
        int baseNumber = UnityEngine.Random.Range(i - maxDifference / 2, i + maxDifference / 2);
        baseNumber = Mathf.Clamp(baseNumber, 0, maxDeviation);
        return baseNumber;
    }


    /// <summary>
    /// originalTimer keeps the first delay so Reset and the idle FixedUpdate can restore Timer.
    /// </summary>
    class WipeShard {
        public Vector3 startPos;
        public int Timer;
        public GameObject G;
        public int originalTimer;

        public WipeShard(GameObject g, int timer, Vector3 startP) {
            this.G = g;
            this.Timer = timer;
            this.originalTimer = timer;
            this.startPos = startP;
        }
    }
}
