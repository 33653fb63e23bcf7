/*
 * Drives the closet-based enemy waves of a challenge round and removes leftover objects from
 * finished rooms and the hub. Start subscribes SetUpNewRound to the murder-zone controller's
 * RoundChanged, which copies that round's ClosetOpeningSettings into CurrentSetting. Update then
 * samples the challenge room's enemy count about every 0.25 seconds and, while openings remain,
 * starts TestOpen, which shuffles the room's closets and runs FillCloset and CloseWhenPossible on
 * each chosen one. Once the openings are used up, the last few enemies get a marker, and the round
 * ends when the room is empty. CleanUpRoom and CleanHub are separate coroutines that share
 * _CleanUpBuffer for their overlap queries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TestMonsterClosetController : MonoBehaviour
{
    /// <summary>
    /// Per-round wave tuning: Rounds is how many closet openings the round gets. An opening needs
    /// two consecutive enemy samples at or below ThresholdToOpen and more than MinClosetTimer
    /// seconds since the previous one. MinToOpen and MaxToOpen bound the closet count inclusively.
    /// </summary>
    [Serializable]
    public struct ClosetOpeningSettings
    {
        public int Rounds;
        public int ThresholdToOpen;
        public float MinClosetTimer;
        public int MinToOpen;
        public int MaxToOpen;
    }
    /// <summary>
    /// Indexed by MZController.CurrentRound; a round index past the end of the array leaves
    /// CurrentSetting at its previous values.
    /// </summary>
    public ClosetOpeningSettings [] Rounds;

    protected LevelNode1 currentRoom;
    protected MurderzoneController MZController;

	/// <summary>
	/// Seconds since the last closet opening; it is reset only when Update starts TestOpen.
	/// </summary>
	protected float _timer;
	/// <summary>
	/// Accumulates time toward the next sample and is compared against UpdateRate.
	/// </summary>
	protected float _UpdateRate;

	/// <summary>
	/// OverlapBoxNonAlloc reports at most 10000 colliders per query into this array; CleanUpRoom
	/// and CleanHub both fill it.
	/// </summary>
	protected Collider[] _CleanUpBuffer = new Collider[10000];
    private bool SpawningEnemies;

    protected GameObject _EnemyMarker;
    protected bool EnemiesMarked;

    public GameObject EnemyMarker
    {
        get
        {
            // Loaded once and cached; if the resource is missing the field stays null and the load
            // is retried on every access.
            if (_EnemyMarker == null )
            _EnemyMarker = Resources.Load("KillIcon") as GameObject;
            return _EnemyMarker;
        }
    }

    /// <summary>
    /// A value copy of the Rounds entry, so decrementing CurrentSetting.Rounds counts down openings
    /// without changing the serialized array.
    /// </summary>
    protected ClosetOpeningSettings CurrentSetting;
    /// <summary>
    /// Passed to Strafe_Utils.GetEnemiesInArea and then read back to attach markers.
    /// </summary>
    private List<Enemy_Controller> finalEnemies;

    // Use this for initialization
    void Start ()
    {
        MZController = MurderzoneController.TheMurderZoneController;
        // Until RoundChanged first fires, CurrentSetting is default, so Rounds is 0 and no closets
        // open.
        MZController.RoundChanged += SetUpNewRound;
        finalEnemies = new List<Enemy_Controller>();
	}

    public void SetUpNewRound()
    {
        if (Rounds.Length > MZController.CurrentRound  )
        {
            CurrentSetting = Rounds[MZController.CurrentRound];
        }
        // Lets the marker pass in Update run once more in the new round.
        EnemiesMarked = false;
    }

    private float UpdateRate = 0.25f;

    /// <summary>
    /// Both start at 100, so the first sample can never form two low readings in a row; with a
    /// normal threshold, the earliest opening comes on the second sample.
    /// </summary>
    private int PrevEnemyCount = 100;
    private int MyEnemyCount = 100;

	// Update is called once per frame
	void Update () 
    {
		// _timer advances even while spawning is disabled, because it is incremented before the
		// early return.
		_timer += Time.deltaTime;
		_UpdateRate += Time.deltaTime;
		
        if ( !MZController.AbleToSpawnEnemies )
            return;

	    if ( MZController != null && MZController.ActiveRoundConnection != null &&  _UpdateRate > UpdateRate )
        {
            _UpdateRate = 0;
            // A closet whose ScriptedMovement runs backwards (negative SpeedMultiplier) and has
            // stopped counts as closed, and anything inside it is killed on every sample.
            for (var closet = 0; closet < MZController.ActiveRoundConnection.ChallengeRoom.MyClosets.Length; closet++)
            {
                MonsterCloset mc = MZController.ActiveRoundConnection.ChallengeRoom.MyClosets[closet];
                if (mc == null)
                    continue;
                var move = mc.GetComponent<ScriptedMovement>();
                
                if (move != null
                    && move.SpeedMultiplier < 0 
                    && !move.isPlaying
                )
                {
                    KillEnemiesInCloset(mc);
                }
            }

            PrevEnemyCount = MyEnemyCount;
            MyEnemyCount = EnemyCount();

            // With two zero samples while the round timer runs, the sample ends here, so neither
            // an opening nor EndRound happens on it.
            if (PrevEnemyCount == 0 && MyEnemyCount == 0 && MZController.TimerRunning)
                return;

            if (CurrentSetting.Rounds > 0)
            {
                // Example: ThresholdToOpen 2 and MinClosetTimer 5. Samples 3 then 2 do not open,
                // because Prev is 3. Samples 2 then 1 open once _timer exceeds 5.
                if (_timer > CurrentSetting.MinClosetTimer
                    && MyEnemyCount <= CurrentSetting.ThresholdToOpen
                    && PrevEnemyCount <= CurrentSetting.ThresholdToOpen
                    )
                {
                    // The integer Random.Range excludes its upper bound, so the +1 makes MaxToOpen
                    // reachable; Min 2 and Max 3 yield 2 or 3.
                    StartCoroutine(TestOpen(UnityEngine.Random.Range(CurrentSetting.MinToOpen, CurrentSetting.MaxToOpen + 1)));
                    _timer = 0;
                    CurrentSetting.Rounds -= 1;
                }
            }
            else if (MyEnemyCount <= 3 && PrevEnemyCount <= 3 && !EnemiesMarked)
            {
                Strafe_Utils.GetEnemiesInArea(MZController.ActiveRoundConnection.ChallengeRoom.myBasicBounds.bounds, MZController.ActiveRoundConnection.ChallengeRoom, finalEnemies);
                for (int i = 0; i < finalEnemies.Count; i++)
                {
                    Enemy_Controller controller = finalEnemies[i];
                    GameObject killblip = Instantiate(EnemyMarker);
                    killblip.transform.parent = controller.transform;
                    // Parented to the enemy so the marker follows it, placed 0.8 units above the
                    // CharacterController height in local space.
                    killblip.transform.localPosition = Vector3.up * (controller.CharacterController.height + 0.8f);
                }
                EnemiesMarked = true;
            }

            // Ends the round only when no openings remain and two consecutive samples found the
            // room empty.
            if (CurrentSetting.Rounds == 0 && MyEnemyCount == 0 && PrevEnemyCount == 0)
                MZController.ActiveRoundConnection.EndRound();
        }

	}

    IEnumerator TestOpen(int amount)
    {
        if ( GetRoom() != null)
        {
            currentRoom = GetRoom();
        }

        // ToList makes a new list, so reordering it leaves the room's MyClosets array untouched.
        List<MonsterCloset> closets = currentRoom.MyClosets.ToList();
        closets.RandomizeList();

        int limit = amount;
        for (int i = 0; i < closets.Count; i++)
        {
            // The wait comes before the limit check, so openings are spaced 0.25 s apart, and one
            // extra wait runs after the last opening.
            yield return new WaitForSeconds(.25f);
            if (limit <= 0)
                break;
            if (currentRoom != null)
            {
                MonsterCloset mc = closets[i];

                if (mc == null)
                    continue;
                var mcCan = mc.GetComponent<MonsterClosetCanyon>();
                // Skips opened canyon closets, closets whose collider is blocked, and closets
                // whose movement is still playing or whose play head is not exactly 1.
                if ( mc.isOpened && mcCan != null)
                {
                    continue;
                }                
                var move = mc.GetComponent<ScriptedMovement>();

                if (mc.isColliderBlocking())
                {
                    continue;
                }
                if ( move != null && (move.isPlaying || move.myPlayHead != 1))
                {
                    continue;
                }

                StartCoroutine(FillCloset(mc));

                if (move != null)
                {
                    StartCoroutine(CloseWhenPossible(4, 2, mc));
                }
                // Only filled closets use up the amount; if candidates run out, fewer than amount
                // open.
                limit--;
            }
        }
    }

    public void CleanUpFinishedRoom(LevelNode1 node)
    {
        StartCoroutine(CleanUpRoom(node));
    }

    IEnumerator CleanUpRoom(LevelNode1 node)
    {
        yield return new WaitForEndOfFrame();
        // OverlapBoxNonAlloc takes half extents, hence size / 2.
        int cleanUpCount = Physics.OverlapBoxNonAlloc(node.myBasicBounds.bounds.center, node.myBasicBounds.bounds.size / 2, _CleanUpBuffer);
        int numRemoved = 0;
        for (int i = 0; i < cleanUpCount; i++)
        {
            // Yields a frame after every 45 removals to spread the cost.
            if (numRemoved >= 45)
            {
                numRemoved = 0;
                yield return new WaitForEndOfFrame();
            }
            if (_CleanUpBuffer[i] == null || !_CleanUpBuffer[i].transform.gameObject.activeInHierarchy)
                continue;

            var foundnode = _CleanUpBuffer[i].transform.root.GetComponent<LevelNode1>();
            // Only objects whose root carries no LevelNode1 are removed, so level nodes themselves
            // stay; the finished node is destroyed 2.5 s after the scan.
            if (foundnode == null)
                if (DeactivateMZObject(_CleanUpBuffer[i].transform.root.gameObject))
                    numRemoved += 1;
        }
        yield return new WaitForSeconds(2.5f);
        Destroy(node.gameObject);
    }

    /// <summary>
    /// thing isnt part of node,
    /// </summary>
    protected bool DeactivateMZObject(GameObject go)
    {
        // Returns true only when the object was destroyed; whitelisted objects and objects with a
        // vp_PoolManager are kept.
        if (!LevelGenManager.TheLevelGenManager.isWhiteListed(go)) //going to spawn here next time? see spawner
        {
            if (go.GetComponent<vp_PoolManager>() == null)
            {
                vp_Utility.Destroy(go);
                return true;
            }
        }
        return false;
    }

    public void CleanUpHubRoom()
    {
        StartCoroutine(CleanHub());
    }

    IEnumerator CleanHub()
    {
        yield return new WaitForEndOfFrame();
        // The hub is the first placed node, PlacedNodes[0][0].
        LevelNode1 node1 = LevelGenManager.TheLevelGenManager.CurrentGeoGenerator.PlacedNodes[0][0];
        int cleanUpCount = Physics.OverlapBoxNonAlloc(node1.myBasicBounds.bounds.center, LevelGenManager.TheLevelGenManager.CurrentGeoGenerator.PlacedNodes[0][0].myBasicBounds.bounds.size / 2, _CleanUpBuffer);
        int numRemoved = 0;
        HashSet<GameObject> AlreadyChecked = new HashSet<GameObject>();
        for (int i = 0; i < cleanUpCount; i++)
        {
            // numRemoved counts every active collider processed, not just removals, so the scan
            // yields a frame every 10 entries.
            if (numRemoved >= 10)
            {
                numRemoved = 0;
                yield return new WaitForEndOfFrame();
            }
            if (_CleanUpBuffer[i] == null || !_CleanUpBuffer[i].transform.gameObject.activeInHierarchy)
                continue;


            // A loose rigidbody, not part of a ragdoll or the hub's own hierarchy, is removed with
            // 0.9 probability, and only if its root is a UFPS pool object or is not whitelisted.
            if (_CleanUpBuffer[i].attachedRigidbody != null
                && !_CleanUpBuffer[i].transform.root.gameObject.name.Contains("Ragdoll")
                && _CleanUpBuffer[i].transform.root != node1.transform
                && UnityEngine.Random.value < DespawnRigidbodyChance
                )
            {
                if (_CleanUpBuffer[i].transform.root.gameObject.name.Contains("UFPS Pool")
                    || !LevelGenManager.TheLevelGenManager.isWhiteListed(_CleanUpBuffer[i].transform.root.gameObject)
                    )
                {
                    vp_Utility.Destroy(_CleanUpBuffer[i].gameObject);
                }
            }


            // Skips entries that now compare as null after the destroy above.
            if (_CleanUpBuffer[i] == null || _CleanUpBuffer[i].gameObject == null)
                continue;

            // A ragdoll has many colliders, so AlreadyChecked makes each ragdoll root roll its 0.8
            // despawn chance only once.
            if (_CleanUpBuffer[i].transform.root.gameObject.name.Contains("Ragdoll") 
                && !AlreadyChecked.Contains(_CleanUpBuffer[i].transform.root.gameObject)
                )
            {
                AlreadyChecked.Add(_CleanUpBuffer[i].transform.root.gameObject);
                if ( UnityEngine.Random.value < DespawnRagdollChance)
                {
                    vp_Utility.Destroy(_CleanUpBuffer[i].transform.root.gameObject);
                }
            }
            numRemoved++;
        }
        yield return new WaitForSeconds(2.5f);
    }

    public float scrapChance = 0.5f;

    protected float DespawnRagdollChance = 0.8f;
    protected float DespawnRigidbodyChance = 0.9f;

    IEnumerator FillCloset( MonsterCloset mc)
    {
        List<ValidSpawn> validSpawnsReal;
        // If the spawner throws, the error is logged and the closet is neither filled nor
        // activated.
        try
        {
            validSpawnsReal = LevelMonsterClosetSpawner.GetClosetSpawns(mc);
        }
        catch (Exception e)
        {
            Debug.Log(e);
            yield break;
        }

        int MaxToFit = 0;
        if (validSpawnsReal != null)
        {
            MaxToFit = LevelGenManager.Random.Next(4, 5);
        }
        List<ValidSpawn> validSpawns = null;
        if (validSpawnsReal != null)
        {
            // The copy lets RemoveAt consume spots without altering the list the spawner returned.
            validSpawns = new List<ValidSpawn>(validSpawnsReal);
        }


        for (int i = 0; i < MaxToFit; i++)
        {

            // The prefab is chosen by the WeightedRandom on this same object.
            GameObject g = GetComponent<WeightedRandom>().RandomObject(UnityEngine.Random.value) as GameObject;

            if (validSpawns == null)
                break;
            if (validSpawns.Count == 0)
                break;
            int randomIndex = UnityEngine.Random.Range(0, validSpawns.Count);
            GameObject newSpawn = Instantiate(g);
            Enemy_Controller ec = newSpawn.GetComponent<Enemy_Controller>();
            if (UnityEngine.Random.value < scrapChance)
                ec.scrapAmount = 1;


            if (newSpawn.name.Contains("lutton"))
            {
                var glutton = newSpawn.GetComponent<Glutton2_Controller>();
                if (glutton != null && glutton.myGluttonType != Glutton_Controller.GluttonType.Infected
                    &&  LevelGenManager.Random != null)
                {
                    // The first roll gives Scientist above 0.8; otherwise a second, separate roll
                    // gives Armor above 0.8. If both draws are uniform, that is 20% and 16%.
                    if (LevelGenManager.Random.NextDouble() > 0.8)
                    {
                        glutton.myGluttonType = Glutton_Controller.GluttonType.Scientist;
                        glutton.SetSkin();
                    }
                    else if (LevelGenManager.Random.NextDouble() > 0.8)
                    {
                        glutton.myGluttonType = Glutton_Controller.GluttonType.Armor;
                        glutton.SetSkin();
                    }
                }
            }


            newSpawn.transform.position = validSpawns[randomIndex].GetPositionInRoom(newSpawn);
            newSpawn.transform.rotation = validSpawns[randomIndex].GetRotationInRoom();
            mc.myInsides.Add(newSpawn);
            // Removing the used spot keeps two spawns from sharing a position; the loop stops
            // early when spots run out.
            validSpawns.RemoveAt(randomIndex);
        }
        // An empty GameObject is appended even when no enemy was placed, then the closet is
        // activated.
        GameObject go = new GameObject();
        mc.myInsides.Add(go);
        mc.ForceActivate();
    }

    public static bool EnemiesInCloset(MonsterCloset mc)
    {
        List<ValidSpawn> validSpawns = LevelMonsterClosetSpawner.GetClosetSpawns(mc);
        if (validSpawns == null)
            return false;
        if (validSpawns.Count < 2)
            Debug.Log(mc + " has only one spawn spot.");

        // Example: spawns at (0,0,0) and (4,0,0). The box starts as size 2 around (0,1,0), grows
        // to size (5,2,2) from x -1 to 4, then scales to (6,2.4,2.4).
        var closetBounds = new Bounds(validSpawns[0].GetPositionInRoom() + Vector3.up, Vector3.one * 2);
        for (int i = 1; i < validSpawns.Count; i++)
        {
            closetBounds.Encapsulate(validSpawns[i].GetPositionInRoom());
        }
        closetBounds.size *= 1.2f;
        return Strafe_Utils.CheckEnemiesInArea(closetBounds);
    }

    public static void KillEnemiesInCloset(MonsterCloset mc)
    {
        List<ValidSpawn> validSpawns = LevelMonsterClosetSpawner.GetClosetSpawns(mc);
        if (validSpawns == null)
            return ;
        if (validSpawns.Count < 2)
            Debug.Log(mc + " has only one spawn spot.");


        var closetBounds = new Bounds(validSpawns[0].GetPositionInRoom() + Vector3.up, Vector3.one);
        for (int i = 1; i < validSpawns.Count; i++)
        {
            closetBounds.Encapsulate(validSpawns[i].GetPositionInRoom());
        }
        // Example: a single spawn gives size (1,1,1), widened to (2,1,2) and scaled to
        // (2.4,1.2,2.4).
        closetBounds.size += Vector3.forward;
        closetBounds.size += Vector3.right;
        closetBounds.size *= 1.2f;
        Strafe_Utils.KillEnemiesInArea(closetBounds);
    }

    public IEnumerator CloseWhenPossible(float initialWait, float RecheckTime, MonsterCloset mc)
    {
        yield return new WaitForSeconds(initialWait);
        // Polls every RecheckTime seconds until the closet area is empty, then shuts the closet
        // and kills anything caught inside.
        while (EnemiesInCloset(mc))
        {
            yield return new WaitForSeconds(RecheckTime);
        }
        mc.ForceShut();
        KillEnemiesInCloset(mc);
    }

    LevelNode1 GetRoom()
    {
        // Without a murder-zone controller, the room is the LevelNode1 on the root of whatever
        // World-layer geometry lies within 10 units below the player.
        if (MZController == null)
        {
            //raycast to get room hsould be current challenge room :)
            Ray r = new Ray(StrafeMan_Controller.playerComponent.transform.position, Vector3.down);
            RaycastHit hit;
            if ( Physics.Raycast(r, out hit, 10, Strafe_Utils.OnlyTheseLayers(LayerNumber.World)))
            {
                return hit.transform.root.gameObject.GetComponent<LevelNode1>();
            }

            return null;
        }
        return MZController.ActiveRoundConnection.ChallengeRoom;
    }

    public int EnemyCount()
    {
        // Counts enemies within the current challenge room's bounds.
        return Strafe_Utils.HowManyEnemiesInArea(MZController.ActiveRoundConnection.ChallengeRoom.myBasicBounds, MZController.ActiveRoundConnection.ChallengeRoom);
    }
}
