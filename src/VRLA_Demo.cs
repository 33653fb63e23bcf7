/*
 * Demo controls for a VR build. Keys switch between camera modes, head-bob, positional offsets and
 * a movement-acceleration powerup. Each LateUpdate reparents this object when the mode changes,
 * steers yaw from head turn in TurnLook mode, and shows one indicator object per option group
 * through SetOption.
 */
using UnityEngine;

public class VRLA_Demo : MonoBehaviour {
    public static int StandardFPS = 1;
    public static int TurnLook = 2;
    /// <summary>
    /// This is an unassigned static, so it holds the int default of zero unless something else sets
    /// it.
    /// </summary>
    public static int MyPreference;
    /// <summary>
    /// Copies MyPreference once, when the component is created, while LateUpdate compares MODE
    /// against MyPreference's current value.
    /// </summary>
    public int MODE = MyPreference;
    public vp_FPCamera myCam;
    public PositionalCorrector posFix;
    public bool bob;

    public GameObject[] CameraOptions;
    public GameObject[] ViewBob;
    public GameObject[] Speed;
    public GameObject[] CameraPos;

    
    OVRDisplay oculusCam;
    OVRTracker tracker;
    GameObject hud;
    protected float initialBobRate;
    protected vp_FPController standardFPController;
    int prevMode;

	// Use this for initialization
	void Start () {
        oculusCam = OVRManager.display;
        tracker = OVRManager.tracker;
        myCam = base.transform.root.gameObject.GetComponentInChildren<vp_FPCamera>();
        posFix = base.transform.root.gameObject.GetComponentInChildren<PositionalCorrector>();
        initialBobRate = myCam.BobRate.y;
        prevMode = MODE;
        hud = GameObject.Find("HUD");
        hud.SetActive(false);
        standardFPController = GameObject.FindObjectOfType<vp_FPController>();
	}
	
	// Update is called once per frame
	void LateUpdate () {
        // Keys set MODE later in this method, after this check, so the reparenting happens on the
        // following LateUpdate.
        if(MODE != prevMode)
        {
            if(MODE == MyPreference)
                changeParent(posFix.transform);

            if (MODE == StandardFPS)
                changeParent(myCam.transform);

            if(MODE == TurnLook)
                changeParent(posFix.transform);
        }

        prevMode = MODE;
        // Reads the local yaw of the second camera in Camera.allCameras. At 300 degrees (a
        // 60-degree turn left), Yaw falls by 50 per second; at 45, it rises. Between 330 and 30
        // lies a dead zone.
        if (MODE == TurnLook)
        {
            if (Camera.allCameras[1].transform.localRotation.eulerAngles.y < 330)
                if (Camera.allCameras[1].transform.localRotation.eulerAngles.y > 180)
                    base.gameObject.transform.root.GetComponentInChildren<vp_FPCamera>().Yaw -= 50f * Time.deltaTime;

            if (Camera.allCameras[1].transform.localRotation.eulerAngles.y > 30)
                if (Camera.allCameras[1].transform.localRotation.eulerAngles.y < 180)
                    base.gameObject.transform.root.GetComponentInChildren<vp_FPCamera>().Yaw += 50f * Time.deltaTime;

        }

        // Shift plus 1, 2 or 3 selects the camera mode.
        if (Input.GetKeyDown(KeyCode.Alpha2))
            if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
                MODE = StandardFPS;

        if (Input.GetKeyDown(KeyCode.Alpha1))
            if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
                MODE = MyPreference;

        if (Input.GetKeyDown(KeyCode.Alpha3))
            if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
                MODE = TurnLook;
        
        if (Input.GetKeyDown(KeyCode.B))
            bob = !bob;

        if (Input.GetKeyDown(KeyCode.Return))
            oculusCam.RecenterPose();

        if (Input.GetKeyDown(KeyCode.Tab))
            hud.SetActive(!hud.activeSelf);

        // The arrow keys pick PositionalCorrector's offset, so offsetNum stays within its
        // four-entry array.
        if (Input.GetKeyDown(KeyCode.UpArrow))
            posFix.offsetNum = 0;
        if (Input.GetKeyDown(KeyCode.DownArrow))
            posFix.offsetNum = 1;
        if (Input.GetKeyDown(KeyCode.LeftArrow))
            posFix.offsetNum = 2;
        if (Input.GetKeyDown(KeyCode.RightArrow))
            posFix.offsetNum = 3;

        SetOption(CameraPos, posFix.offsetNum);


        // Equals toggles the powerup's s_Use, and turning it off restores the controller's
        // MotorAcceleration to startexel.
        powerups MotorAcceleration = FindObjectOfType<powerups>();
        if (Input.GetKeyDown(KeyCode.Equals))
        {
            Debug.Log("Attempt");
            MotorAcceleration.s_Use = !MotorAcceleration.s_Use;
            if (!MotorAcceleration.s_Use)
                FindObjectOfType<vp_FPController>().MotorAcceleration = MotorAcceleration.startexel;
        }

        if (MotorAcceleration.s_Use == true)
            SetOption(Speed, 1);
        else
            SetOption(Speed, 0);
        
        // MODE doubles as an index, so CameraOptions needs at least MODE + 1 entries.
        SetOption(CameraOptions, MODE);
        if (bob)
        {
            // Turning bob off zeroes BobRate.y, and turning it on restores the value captured in
            // Start.
            myCam.BobRate.y = initialBobRate;
            SetOption(ViewBob, 0);
        }
        else
        {
            myCam.BobRate.y = 0;
            SetOption(ViewBob, 1);
        }
    }

    protected void changeParent(Transform newParent)
    {
        this.transform.parent = newParent;
        this.transform.localPosition = Vector3.zero;
    }

    /// <summary>
    /// Disables every object in the group and then enables only the one at index.
    /// </summary>
    protected void SetOption(GameObject[] ops, int index)
    {
        foreach (GameObject op in ops)
            op.SetActive(false);

        ops[index].SetActive(true);
    }
}
