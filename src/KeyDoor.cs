/*
 * Runs a keycard-locked door. The generator calls ControlPortal to close and lock a portal and
 * SpawnScanner to place a wall scanner. A successful scanner placement makes this the shared
 * HeadKeyDoor and raises the keycard spawn count. As head, Update learns its room name and plays
 * jingles while the player is in that room. Open unlocks the portal, plays door movements, updates
 * the map and stops the jingles.
 */
using UnityEngine;
using System.Collections.Generic;

public class KeyDoor : MonoBehaviour
{
    public Material[] Colors;
    public Renderer[] DoorRenderers;
    public GameObject KeyCardSpawnable;
    public GameObject BufferBlocker;
    public GameObject Scanner;
    protected SECTR_Portal ControlledPortal;
    public int _MyColor= -1;
    public AudioClip[] jingles;
    public UnityEngine.Audio.AudioMixerGroup mixer;
    bool allowJingling=true;
    public float timeBetweenJingles = 5.0f;
    float jingleTimer;
    public static int placedHeads = 0;
    public static KeyDoor HeadKeyDoor;
    private string roomName = "NOT SET";
    private Vector3 scannerPos = Vector3.zero;
    protected float originalValue = -1.0f;
    private float originalMaxValue = -1.0f;
    protected SpawnTask adjustedTask = null;

    public void OnDisable()
    {
        // Clears the shared head door if it is this one and restores the spawn count raised in AdjustSpawnableCount.
        if (HeadKeyDoor == this)
            HeadKeyDoor = null;
        if (this.adjustedTask != null && this.originalValue > -1.0f)
        {
            this.adjustedTask.Min = this.originalValue;
            this.adjustedTask.Max = this.originalMaxValue;
        }
    }

    /// <summary>
    /// The room name is looked up lazily by casting down up to 10 units from the scanner and
    /// checking the hit object or its direct parent for a LevelNode1.
    /// </summary>
    void Update()
    {
        if (KeyDoor.HeadKeyDoor == this)
        {
            if (this.roomName == "NOT SET" && this.scannerPos != Vector3.zero)
            {
                RaycastHit hit;
                Ray ray = new Ray(this.scannerPos, Vector3.down);
                if (Physics.Raycast(ray, out hit, 10.0f))
                {
                    Transform room = hit.transform;
                    if (room.GetComponent<LevelNode1>() == null &&  room.parent != null)
                    {
                        room = room.parent;
                    }
                    if (room.GetComponent<LevelNode1>() != null)
                    {
                        this.roomName = room.gameObject.name;
                    }
                    else
                    {
                        Debug.Log("Not finding room name!?");
                    }
                }
            }
            // Jingles play only while the player is in this room, the door has not been opened and
            // the player object is active. One plays each timeBetweenJingles seconds.
            if (this.roomName == StrafeMan_Controller.playerComponent.roomName && this.allowJingling && StrafeMan_Controller.playerGameObject.activeSelf)
            {
                this.jingleTimer += Time.deltaTime;
                if (this.jingleTimer >= this.timeBetweenJingles)
                {
                    this.jingleTimer = 0.0f;
                    // Random.Range(0, 2) picks index 0 or 1, so only the first two jingle clips
                    // are used.
                    AudioSource audio = Strafe_Utils.PlayAudioAt(jingles[UnityEngine.Random.Range(0, 2)], transform.position, 1.0f, 1.0f, 0.0f, this.mixer, true, 1.0f, 1.01f);
                    audio.spatialBlend = 0.7f;
                    audio.minDistance = 15.0f;
                }
            }
        }
    }

    /// <summary>
    /// Once the color is 3, later calls are ignored. Other values index Colors for every door
    /// renderer.
    /// </summary>
    public void SetColor(int color)
    {
        if (_MyColor == 3)
            return;
        _MyColor = color;
        for (int i = 0; i < DoorRenderers.Length; i++)
        {
            DoorRenderers[i].material = Colors[color];
        }
    }

    public virtual void Open()
    {
        if (BufferBlocker != null)
            Destroy(BufferBlocker);
        ScriptedMovement[] sc = GetComponentsInChildren<ScriptedMovement>();
        for (int i = 0; i < sc.Length; i++)
        {
            sc[i].play();
        }
        // Opening clears the portal's Closed flag and unlocks the doorway. When the doorway has a
        // map element, both it and the attached doorway's map element get the opened-path
        // material.
        if (ControlledPortal != null)
        {
            ControlledPortal.SetFlag(SECTR_Portal.PortalFlags.Closed,false);
            ControlledPortal.GetComponent<DoorWay1>().Locked = false;
			if (ControlledPortal.GetComponent<DoorWay1>().MapElement != null) {
				Renderer r = ControlledPortal.GetComponent<DoorWay1> ().MapElement.GetComponentInChildren<Renderer> ();
				r.material = MapRoomController.OpenedPathMat;
				Renderer r1 = ControlledPortal.GetComponent<DoorWay1> ().attachedTo.MapElement.GetComponentInChildren<Renderer> ();
				r1.material = MapRoomController.OpenedPathMat;
			}
        }
        this.allowJingling = false;
    }

    /// <summary>
    /// Uses the doorway's own portal if it is active, and otherwise the attached doorway's portal.
    /// In both cases the passed doorway is marked locked, and the chosen portal is closed.
    /// </summary>
    public void ControlPortal(DoorWay1 doorway)
    {
        
        Debug.Log(doorway + " should be controlling ");
        if (doorway.myPortal.isActiveAndEnabled)
        {
            ControlledPortal = doorway.myPortal;
            doorway.Locked = true;
        }
        else if (doorway.attachedTo.myPortal.isActiveAndEnabled)
        {
            ControlledPortal = doorway.attachedTo.myPortal;
            doorway.Locked = true;
        }
        if (ControlledPortal != null)
        {
            ControlledPortal.SetFlag(SECTR_Portal.PortalFlags.Closed,true);
        }
        else
        {
            Debug.LogError("Key card door can not control either sectr portal it is finding? Why is that?", gameObject);
        }

    }

    /// <summary>
    /// Rooms whose doorway parent name is in the list get no scanner.
    /// </summary>
    public bool SpawnScanner(DoorWay1 dw)
    {
        string[] illegalRooms = new string[] { "pb-door plug-491484", "" };
        for (int i = 0; i < illegalRooms.Length; i++)
        {
            if (dw.transform.parent.name == illegalRooms[i])
            {
                return false;
            }
        }
        float heightFromFloor = 1.28f;
        float Xdist = 2.9f;
        float raydist = 0.4f;
        float halfWidthofScanner = 0.354f;
        Vector3 rayorigin = transform.position + (Vector3.up * heightFromFloor);
        rayorigin = rayorigin + (transform.forward * 2.4647f);
        
        // The first ray starts 1.28 units up and about 2.46 units forward, and is cast sideways
        // along -right for 3.3 units (Xdist + raydist). A door or contingent prefab there cancels
        // placement.
        Ray ray = new Ray(rayorigin, -transform.right);
        RaycastHit ToPlace;
        if (Physics.Raycast(ray, out ToPlace, Xdist + raydist))
        {
            ScriptedMovement isDoor = ToPlace.collider.GetComponent<ScriptedMovement>();
            ContingentPrefabs contingent = ToPlace.collider.GetComponent<ContingentPrefabs>();
            if (isDoor != null || contingent != null)
            {
                return false;
            }
            // The scanner is pushed out from the surface by half its width along the normal, and
            // its rotation faces along the wall rather than into it.
            Vector3 pos = (ToPlace.point + (halfWidthofScanner * ToPlace.normal));
            GameObject scanner = Instantiate(this.Scanner, pos, Quaternion.LookRotation(Quaternion.LookRotation(ToPlace.normal)*Vector3.right)) as GameObject;
            scanner.GetComponent<Scanner>().SetFace();
            this.scannerPos = scanner.transform.position;
            HeadKeyDoor = this;
            this.AdjustSpawnableCount();
            return true;
        }
        else
        {
            // If nothing is hit sideways, the origin moves 2.9 units along -right and a second ray
            // is cast backward for 3 units.
            rayorigin = rayorigin + (-transform.right * Xdist);
            ray = new Ray(rayorigin, -transform.forward);
            if (Physics.Raycast(ray, out ToPlace, 3.0f))
            {
                Vector3 pos = (ToPlace.point + (halfWidthofScanner * ToPlace.normal));
                GameObject scanner = Instantiate(this.Scanner, pos, Quaternion.LookRotation(Quaternion.LookRotation(ToPlace.normal) * Vector3.right)) as GameObject;
                scanner.GetComponent<Scanner>().SetFace();
                this.scannerPos = scanner.transform.position;
                HeadKeyDoor = this;
                this.AdjustSpawnableCount();
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Saves the task's Min and Max so OnDisable can restore them. If several tasks match, only the
    /// last one is remembered. For example, Min 1 and Max 3 become 3 and 3.
    /// </summary>
    private void AdjustSpawnableCount()
    {
        List<SpawnTask> tasks = LevelGenManager.TheLevelGenManager.CurrentEnemyGenerator.ToSpawnInLevel;
        foreach (SpawnTask task in tasks)
        {
            if (task.Spawnable == KeyCardSpawnable)
            {
                this.adjustedTask = task;
                this.originalValue = task.Min;
                this.originalMaxValue = task.Max;
                // Every matching task gets Min and Max both set to Min + 2, so the level spawns
                // exactly two more keycards; the original Min and Max are kept for OnDisable.
                task.Min = task.Min + 2.0f;
                task.Max = task.Min;
            }
        }
    }
}
