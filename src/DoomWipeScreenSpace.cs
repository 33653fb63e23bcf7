using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// A variant of the strip wipe for screen space: it starts on L or after three seconds, and
/// destroys itself when finished.
/// </summary>
public class DoomWipeScreenSpace : MonoBehaviour {



    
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

    public vp_FPCamera CameraToLock;
   

    Vector2 currentSensitivity;


    public vp_FPInput InputToLock;

    private WipeShard[] shards; //set of WipeShaded objects, the objects slices of the initial screen with the configured settings
    private Vector2 texScale;

    public int[] keycodeToTrigger;

   

    KeyCode[] mouseCodes = new KeyCode[] {
        KeyCode.Mouse0,
        KeyCode.Mouse1,
        KeyCode.Mouse2,
        KeyCode.Mouse3,
        KeyCode.Mouse4,
        KeyCode.Mouse5,
        KeyCode.Mouse6
    };


    public bool doOnStart; 
    private bool doing = false;
    private bool finished = false;

    void OnEnable() {
        if (gameObject.name.Contains("Clone")) {
            return;
        }
    }

    // Use this for initialization
    void Start () {
        
        

        // Strip copies carry "Clone" in their name; this stops them from creating strips of their
        // own.
        if (gameObject.name.Contains("Clone")) {
            return;
        }



        //set the scale of the texture based on the number of slices
        texScale = new Vector2(1.0f / numberOfSubDivisions, 1.0f);

        //create a list of slices of size nummberOfSubDivisions
        shards = new WipeShard[numberOfSubDivisions];


        GameObject FirstShard = Instantiate(gameObject);//a clone of the original game object
        int timer = UnityEngine.Random.Range(0, maxDeviation);
        shards[0] = new WipeShard(FirstShard, timer, new Vector3(-0.5f + (0.5f / numberOfSubDivisions), 0, 0));
        DestroyImmediate(FirstShard.GetComponent<DoomWipeScreenSpace>());
        if (FirstShard.GetComponent<Collider>() != null) {
            DestroyImmediate(FirstShard.GetComponent<Collider>());
        }

        for (int i = 1; i < numberOfSubDivisions; ++i) {
            Vector2 offset = new Vector2(1.0f / numberOfSubDivisions * i,0.0f);
            GameObject temp = Instantiate(FirstShard);
            temp.transform.parent = gameObject.transform;
            temp.transform.localPosition = new Vector3(-0.5f + 0.5f / numberOfSubDivisions + 1.0f / numberOfSubDivisions * i, 0, 0);
            temp.transform.localRotation = Quaternion.identity;
            temp.transform.localScale = new Vector3(1.0f / numberOfSubDivisions, 1, 1);
            temp.GetComponent<Renderer>().material.mainTextureScale = texScale;
            temp.GetComponent<Renderer>().material.mainTextureOffset = offset;
            
            shards[i] = new WipeShard(temp,getTimeBasedOn(shards[i-1].Timer),temp.transform.localPosition);

        }

        FirstShard.transform.parent = gameObject.transform;
        FirstShard.transform.localPosition = new Vector3(-0.5f + (0.5f/numberOfSubDivisions), 0, 0);
        FirstShard.transform.localScale = new Vector3(1.0f / numberOfSubDivisions, 1, 1);
        FirstShard.GetComponent<Renderer>().material.mainTextureScale = texScale;
        FirstShard.transform.localRotation = Quaternion.identity;

        if (keycodeToTrigger.Length == 0) {
            Invoke("DoIt", 3);
        }
    }

    // Update is called once per frame
    bool oneShot = false;

    void Update () {

        
        // The camera is disabled on every frame until the wipe finishes.
        if (CameraToLock != null)
            CameraToLock.enabled = false;
        


            // A mouse press only locks the cursor and ends the frame, so a click cannot start the
            // wipe; Escape is ignored.
            if (Input.anyKeyDown) {
                if (Input.GetKeyDown(KeyCode.Escape, false)){
                
                }else{
                    foreach(KeyCode i in mouseCodes) {
                        if (Input.GetKeyDown(i, false)) {
                            Cursor.lockState = CursorLockMode.Locked;
                            return;
                        }
                    }
                    // L starts the wipe by hand; DoIt has no guard, so pressing it again during
                    // the fall has no further effect.
                    if (Input.GetKeyDown(KeyCode.L, false)) {
                        DoIt();
                    }
                }
            }
        

        // Hands the camera and input back, then removes the wipe along with its child strips.
        if (finished&&doing) {

           

            InputToLock.enabled = true;

            if (CameraToLock != null)
                CameraToLock.enabled = true;
            
            Destroy(gameObject);
        }
	}

    void DoIt() {
        
        
        doOnStart = true;
        doing = true;

    }

    /// <summary>
    /// uses the fixed update method of unity, meaning its called after a specific amount of time is passed
    /// while time.deltaTime or Time.fixedDeltaTime gives the amount of time that has passed since last update
    /// </summary>
    void FixedUpdate() {//method of update that is called every physics frame update

        if (!oneShot) {
            
            oneShot = true;
        }

        // Timers go down by fallSpeed on each physics step; a strip whose timer is below zero sits
        // at y = Timer * fallScale.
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
                // The first strip to pass offScreenDistance ends the wipe.
                if (tempShard.G.transform.localPosition.y < offScreenDistance) {
                    finished = true;
                }
            }
        }
        if (doOnStart) {
            gameObject.GetComponent<Renderer>().enabled = false;
        }
    }

    /// <summary>
    /// function results in a timer for slices varing based on the maxDifferce variable and the maxDeviation variable
    /// i - time of the slice you want to base
    /// </summary>
    int getTimeBasedOn(int i) {
        // Stays within maxDifference/2 of the previous strip's delay, clamped to 0..maxDeviation.
        int baseNumber = UnityEngine.Random.Range(i - maxDifference / 2, i + maxDifference / 2);
        baseNumber = Mathf.Clamp(baseNumber, 0, maxDeviation);
        return baseNumber;
    }


    public class WipeShard {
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
