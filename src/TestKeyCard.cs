/*
 * Places keycards during level generation and opens a key door when the player touches one.
 * BakedPlacementTest bakes wall or ground candidates and marks them in savedParams[0] (0 for wall,
 * 1 for ground). SuggestSpawn then picks one in the tail room of branch 1 or 2, RuntimeSpawnTest
 * checks spacing and a backing surface, and PlacedByGeneration picks the model, colour and door
 * link. The static UsedColors list and KeyDoor.placedHeads carry state from card to card within
 * one pass, so call order decides which door each card serves. OnTriggerEnter handles pickup.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;

public class TestKeyCard : MonoBehaviour, ISpawnable
{

    /// <summary>
    /// Indexed by colour 0 to 2; SetMaterial reads mats[i] directly, so the array needs at least
    /// three entries.
    /// </summary>
    public Material[] mats;
    public GameObject Sitting;
    public GameObject Laying;
    public GameObject[] HeadlessSitting;
    public GameObject[] HeadlessLaying;

    /// <summary>
    /// Each slot that is active in the hierarchy receives one instantiated head when this card
    /// becomes a head card.
    /// </summary>
    public Transform[] HeadPositions;
    public GameObject[] KeyCards;
    /// <summary>
    /// 0, 1 and 2 select the blue, green and red pickup tint, and the value is compared with the
    /// door colour on pickup.
    /// </summary>
    public int myColor;
    public AudioClip pickup, distantDoor;
    public AudioMixerGroup group;
   public GameObject[] Heads;
    /// <summary>
    /// Stays -1 unless PlacedByGeneration puts a head, then holds placedHeads - 1.
    /// </summary>
    protected  int _Currenthead = -1;

    /// <summary>
    /// Shared across all keycards so two cards never roll the same colour; it is reset on enable in
    /// StandardFPS mode outside level generation and cleared on disable.
    /// </summary>
    public static List<int> UsedColors = null;

    public GameObject SpawnableType { get { return gameObject; } }

    public string SpawnID { get { return gameObject.name; } }

    public void OnEnable()
    {
        // In StandardFPS mode a card enabled outside level generation starts a fresh list; the cards
        // a pass places keep the colours picked before them.
        if (LevelGenManager.CurrentMod == LevelGenManager.RunMod.StandardFPS && !LevelGenManager.TheLevelGenManager.isGenerating)
        {
            UsedColors = new List<int>();
        }
        // Outside StandardFPS mode the list is only created when it does not exist yet, so earlier
        // cards' colours persist.
        if (UsedColors == null)
        {
            UsedColors = new List<int>();
        }
    }
    /// <summary>
    /// Set once on pickup so later trigger contacts do nothing.
    /// </summary>
    public bool PickedUp { get; protected set; }

    /// <summary>
    /// Set only in PlacedByGeneration, for at most three cards while KeyDoor.HeadKeyDoor exists;
    /// such cards ignore pickup.
    /// </summary>
    public bool isHeadKeyCard { get; protected set; }

    /// <summary>
    /// Runs for any card being disabled, so disabling one card wipes the colours and head count
    /// shared by all of them.
    /// </summary>
    public void OnDisable()
    {
        UsedColors.Clear();
        KeyDoor.placedHeads = 0;
    }

    /// <summary>
    /// Accepts a wall hit only when the wall is even, the space in front is free, and a floor lies
    /// between 1 and 3 units below a point 2 units out from the wall. That floor must not be a
    /// convex mesh, must itself be even, and must not carry a PainTouch trigger. Any failure
    /// returns null.
    /// </summary>
    protected ValidSpawn CheckWallType(Vector3 Position, RaycastHit Hit, LevelNode1 Node, Spawner1 Spawner)
    {
        Vector3 dirwi = (Hit.point - Position).normalized;
        SpawnType type = Spawner1.ConvertToSpawnType(dirwi);

        if (type == SpawnType.Wall)
        {
            if (Spawner1.DoesSurfaceBreakHeightVariance(Hit, Position, 0.5f, 0.05f))
            {
                return null;
            }

            // The sphere is centred 1.1 units out with radius 1.09, so it ends 0.01 short of the
            // wall and only catches objects in front of it.
            if (Physics.CheckSphere(Hit.point + (Hit.normal * 1.1f), 1.09f))
            {
                return null;
            }

            Vector3 down = Hit.point + (Hit.normal * 2.0f);
            Ray casted = new Ray(down, Vector3.down);
            RaycastHit castHit;

            // No floor within 3 units below the probe falls through to the final null.
            if (Physics.Raycast(casted, out castHit, 3.0f))
            {
                // An explicit cast to MeshCollider throws for other collider types; the empty
                // catch lets those floors continue to the next checks.
                try
                {
                    MeshCollider mec = (MeshCollider)castHit.collider;
                    if (mec != null && mec.convex)
                    {
                        return null;
                    }
                }
                catch
                {

                }

                // The probe starts at the hit point's height, so this rejects hits less than 1
                // unit above the floor.
                if (castHit.distance <= 1.0f)
                {
                    return null;
                }

                if (!Spawner1.DoesSurfaceBreakHeightVariance(castHit, down, 1.8f, 0.1f))
                {
                    Ray testRe = new Ray(Hit.point + (Hit.normal * 0.65f) + (Vector3.up * 2f), Vector3.down);
                    RaycastHit reHit;

                    // QueryTriggerInteraction.Collide lets the ray stop on trigger volumes, which
                    // is how a PainTouch zone under the spot is found.
                    if (Physics.Raycast(testRe, out reHit, 10.0f, Strafe_Utils.AllLayersExcept(), QueryTriggerInteraction.Collide) && reHit.collider.isTrigger)
                    {
                        if (reHit.collider.GetComponent<PainTouch>() != null)
                        {
                            return null;
                        }
                    }
                    // The height offset puts the card half a unit above the floor: with
                    // Hit.point.y 3 and castHit.point.y 1, y becomes 3 + (1 - 3 + 0.5) = 1.5.
                    return new ValidSpawn(gameObject, Quaternion.LookRotation(Hit.normal), Hit.point + Vector3.up * (castHit.point.y - Hit.point.y + 0.5f), Node, Spawner) { savedParams = new float[] { 0 } };
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Only Ground and Wall hits are accepted; every other type returns false.
    /// </summary>
    public bool AcceptableSpawntype(SpawnType type)
    {
		if (type == SpawnType.Ground || type == SpawnType.Wall)
		{
			return true;
		}

		return false;
    }

    /// <summary>
    /// The hit type comes from the direction Position to Hit.point. A wall hit returns
    /// CheckWallType's result; if that is null, the Ground branch is skipped and null is returned.
    /// Ground hits need low height variance, a clear sphere above and no PainTouch trigger below,
    /// and they get an identity rotation.
    /// </summary>
    public ValidSpawn BakedPlacementTest(Vector3 Position, RaycastHit Hit, LevelNode1 Node, Spawner1 Spawner)
    {
        ValidSpawn sp = null;

        Vector3 dirwi = (Hit.point - Position).normalized;
        SpawnType type = Spawner1.ConvertToSpawnType(dirwi);

        if (type == SpawnType.Wall)
        {
            sp = CheckWallType(Position, Hit, Node, Spawner);

            if (sp != null)
            {
                return sp;
            }
        }

        if (type == SpawnType.Ground)
        {
            if (Spawner1.DoesSurfaceBreakHeightVariance(Hit, Position, 2.0f, 0.05f))
            {
                return null;
            }

            // The centre is 1.5 up and the radius is 1.49, so the sphere clears the floor by 0.01
            // and tests only the space above it.
            if (Physics.CheckSphere(Hit.point + (Vector3.up * 1.5f), 1.49f))
            {
                return null;
            }

            Ray testRe = new Ray(Hit.point + (Hit.normal * 0.65f) + (Vector3.up * 2f), Vector3.down);
            RaycastHit reHit;

            if (Physics.Raycast(testRe, out reHit, 10.0f, Strafe_Utils.AllLayersExcept(), QueryTriggerInteraction.Collide) && reHit.collider.isTrigger)
            {
                if (reHit.collider.GetComponent<PainTouch>() != null)
                {
                    return null;
                }
            }

            return new ValidSpawn(gameObject, Quaternion.identity, Hit.point, Node, Spawner) { savedParams = new float[] { 1 } };
        }
        return null;
    }

    /// <summary>
    /// Runs after the spawn is chosen. It may turn this card into a head card, shows the matching
    /// model, then either rolls a colour and pushes it to a door or places heads. Finally it starts
    /// the particles and registers the card with its node.
    /// </summary>
    public void PlacedByGeneration(ValidSpawn VS)
    {
        // While a head door exists, the first three cards placed become head cards; later cards
        // stay normal.
        if(KeyDoor.HeadKeyDoor !=null)
        {
            if(KeyDoor.placedHeads <3)
            {               
                KeyDoor.placedHeads++;
                isHeadKeyCard = true;
            }
        }
        // savedParams[0] 0 means a wall spawn, which uses a sitting model; ground spawns use a
        // lying model.
        if (VS.savedParams[0] == 0)
        {
            if (!isHeadKeyCard)
            {
                Sitting.SetActive(true);
            }

            else //Is a head keycard
            {
                int randIndex = LevelGenManager.Random.Next(0, HeadlessSitting.Length);
                HeadlessSitting[randIndex].SetActive(true);
            }
        }

        else
        {
            GameObject ToActivate = null;
            if (!isHeadKeyCard)
            {
                ToActivate = Laying;
            }

            else
            {                              
                int randIndex = LevelGenManager.Random.Next(0, HeadlessLaying.Length);
                ToActivate =  HeadlessLaying[randIndex];
            }

            ToActivate.SetActive(true);
            // Spins the lying model's parent about Y by a whole number of degrees from 0 to 359.
            ToActivate.transform.parent.rotation *= Quaternion.Euler(0, LevelGenManager.Random.Next(0, 360), 0);
        }

        int rolledColor = -1;
        if (!isHeadKeyCard)
        {
            Rigidbody Body = GetComponentInChildren<Rigidbody>();
            Body.isKinematic = false;

            // Draws from 0 to 2 up to 100 times until an unused colour appears; setting i to 1000
            // ends the loop. If all three are taken, no colour is set and myColor keeps its
            // previous value.
            for (int i = 0; i < 100; i++)
            {
                int randColorIndex = LevelGenManager.Random.Next(0, 3);
                Material mt = mats[randColorIndex];

                if (!UsedColors.Contains(randColorIndex))
                {
                    UsedColors.Add(randColorIndex);
                    rolledColor = randColorIndex;
                    myColor = randColorIndex;
                    i = 1000;

                    SetMaterial(randColorIndex);
                    // Without a head door, the list length after adding tells the card's order.
                    // For example, a first card rolling 2 gives [2] and colours "Blocker" 2; a
                    // second rolling 0 gives [2,0] and colours "Blocker2" 0.
                    if (KeyDoor.HeadKeyDoor == null)
                    {
                        if (UsedColors.Count == 1)
                        {
                            GameObject.Find("Blocker").GetComponent<KeyDoor>().SetColor(randColorIndex);
                        }
                        else
                        {
                            GameObject.Find("Blocker2").GetComponent<KeyDoor>().SetColor(randColorIndex);
                        }
                    }

                    else //Head keycard placement
                    {
                        // With a head door, the normal card colours whichever of the two doors is
                        // not the head door.
                        if (KeyDoor.HeadKeyDoor.name == "Blocker")
                        {
                            GameObject.Find("Blocker2").GetComponent<KeyDoor>().SetColor(randColorIndex);
                        }

                        if (KeyDoor.HeadKeyDoor.name == "Blocker2")
                        {
                            GameObject.Find("Blocker").GetComponent<KeyDoor>().SetColor(randColorIndex);
                        }

                    }

                   
                }
            }
        }

        //IS head key card
        else
        {
            // Deactivates the object that carries the Rigidbody, so the head card's physical card
            // does not appear.
            Rigidbody Body = GetComponentInChildren<Rigidbody>();
            Body.gameObject.SetActive(false);

            // Colour index 3 lies outside the 0 to 2 range rolled for normal cards.
            KeyDoor.HeadKeyDoor.SetColor(3);
            foreach (Transform T in HeadPositions)
                     {
            
            
                         if (!T.gameObject.activeInHierarchy)
                             continue;
            
                         // placedHeads was already incremented for this card, so the first head
                         // card uses Heads[0] and the third uses Heads[2], which is scaled by 1.2.
                         int headMagicIndex = KeyDoor.placedHeads-1;
                         GameObject head = Instantiate(Heads[headMagicIndex]);
                         _Currenthead = KeyDoor.placedHeads-1;
            
                         // Zero local position and identity rotation make the head take the slot's
                         // pose exactly.
                         head.transform.parent = T;
                         head.transform.localPosition = Vector3.zero;
                         head.transform.localRotation = Quaternion.identity;
            
                         if (headMagicIndex == 2)
                         {
                 
                             head.transform.localScale = Vector3.one * 1.2f;
                         }
            
                         else
                         {
                 
                             head.transform.localScale = Vector3.one;
                         }
                     }
                 }
           


        ParticleSystem[] Particles = GetComponentsInChildren<ParticleSystem>();
        for (int i = 0; i < Particles.Length; i++)
        {

            Particles[i].Play();
        }

        // Registers this card with the node that owns the spawn.
        VS.Owner.SetKeyCardNode(this);
    }

    /// <summary>
    /// Fails when the owner has an octree and a listed type is too close. Otherwise it casts 0.5
    /// units from 0.1 in front of the spot back toward its surface, into the wall for wall spawns
    /// and straight down for ground spawns. It passes only if something without a ScriptedMovement
    /// component is hit.
    /// </summary>
    public bool RuntimeSpawnTest(ValidSpawn Spawn, GameObject G)
    {
        PointOctree<GameObject> Octree = Spawn.Owner.myOctree;

        Vector3 TrueMyPosition = Spawn.GetPositionInRoom(G);

        if (Octree != null)
        {
            // Distances pair with types by position: TestKeyCard 3, UpgradeSpawnable 5,
            // ServerSpawner 3, ScrapCrate 3, Bench 3, BigFire 5.
            if (!Spawn.Owner.HasSufficientSpace(TrueMyPosition, new System.Type[] { typeof(TestKeyCard), typeof(UpgradeSpawnable), typeof(ServerSpawner)
                                                                            , typeof(ScrapCrate), typeof(Bench), typeof(BigFire) },new float[]{3,5,3,3,3,5}))
            {
                return false;
            }
        }

        Vector3 Back = Spawn.GetRotationInRoom()*Vector3.forward;
        Vector3 Up = Spawn.GetRotationInRoom() * Vector3.up;

        Vector3 resultPosition = Spawn.GetPositionInRoom(G);
        Ray okla = new Ray();

        // A wall spawn's rotation looks along the wall normal, so its forward points out of the
        // wall; a ground spawn has identity rotation, so its up is world up.
        if (Spawn.savedParams[0] == 0)
        {
            okla = new Ray(resultPosition + (Back * 0.1f), -Back);
        }

        else
        {
            okla = new Ray(resultPosition + (Up * 0.1f), -Up);
        }
        RaycastHit oklaH;

        if (Physics.Raycast(okla, out oklaH, 0.5f))
        {
            if (oklaH.collider.gameObject.GetComponent<ScriptedMovement>() == null)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Gives every card renderer the material at index i; reading Renderer.material makes a
    /// per-renderer instance.
    /// </summary>
    public void SetMaterial(int i)
    {
        for (int j = 0; j < KeyCards.Length; j++)
        {
            KeyCards[j].GetComponent<Renderer>().material = mats[i];
        }
    }

    /// <summary>
    /// Reads only the first card renderer; KeyCards must be non-empty.
    /// </summary>
    public Material GetMaterial()
    {
        return KeyCards[0].GetComponent<Renderer>().material;
    }

    public void StoreBakedData(List<ValidSpawn> Spawns)
    {
        
    }

    /// <summary>
    /// Chooses the room by state before this card is placed. Without a head door, no used colours
    /// sends the card to branch 1 and one used colour sends it to branch 2, otherwise the result is
    /// null. With head door "Blocker", cards go to branch 1 while fewer than three heads exist,
    /// then the next one goes to branch 2; "Blocker2" reverses this.
    /// </summary>
    public ValidSpawn SuggestSpawn(List<RoomWithRelevantSpawner> Spawns)
    {
        bool WasHeadsKey = false;
        bool blockerbool = false;
        bool blocker2bool = false;
        bool didfinishblockers = false;
        if (KeyDoor.HeadKeyDoor != null)
        {
            WasHeadsKey = true;
            // Any head door not named "Blocker" is treated as "Blocker2".
            if (KeyDoor.HeadKeyDoor.gameObject.name == "Blocker")
            {
                blockerbool = true;
            }

            else
            {
                blocker2bool = true;
            }

            // placedHeads has not yet counted this card: at 2, the card still takes the head
            // branch and becomes the third head in PlacedByGeneration.
            if (KeyDoor.placedHeads < 3)
            {
                didfinishblockers = false;
            }

            else
            {
                didfinishblockers = true;
            }

                    
        }




        LevelGeoGenerator LGG = LevelGenManager.TheLevelGenManager.CurrentGeoGenerator;

        if ( (WasHeadsKey && blockerbool && !didfinishblockers) ||
            (!WasHeadsKey && UsedColors.Count == 0) ||  (WasHeadsKey && blocker2bool && didfinishblockers)
            )
        {
            // The branch tail is the last node placed in that branch's list.
            LevelNode1 TargetNode = LGG.PlacedNodes[1][LGG.PlacedNodes[1].Count - 1];

            // This lookup skips rooms with no spawns.
            RoomWithRelevantSpawner SuitableSpawner = Spawns.Where(s => (s.MySpawns != null && s.MySpawns.Count > 0 &&
                                            (s.MySpawns[0].MyNode == TargetNode))).FirstOrDefault();

            if (SuitableSpawner == null)
            {
                Debug.LogError("A Branch Tail does not have a spawner for ");
            }

            // Within the tail room, the spawner whose ObjectToSpawn is this card's object supplies
            // the baked candidates.
            Spawner1 SuitableSpawner1 = SuitableSpawner.MySpawns.Where(s => (s.ObjectToSpawn == gameObject)).First();

            Serializable.SerializableList SLists = SuitableSpawner1.spawnsBySector[0];

            // Next's upper bound is exclusive, so the index is always within sector 0's list.
            return (SLists.myList[LevelGenManager.Random.Next(0, SLists.myList.Count)]);
        }

        if ((WasHeadsKey && blocker2bool && !didfinishblockers) ||
            (!WasHeadsKey && UsedColors.Count == 1) || (WasHeadsKey && blockerbool && didfinishblockers)
            )
        {
            LevelNode1 TargetNode = LGG.PlacedNodes[2][LGG.PlacedNodes[2].Count - 1];

            RoomWithRelevantSpawner SuitableSpawner = Spawns.Where(s => (s.MySpawns[0].MyNode == TargetNode)).First();

            if (SuitableSpawner == null)
            {
                Debug.LogError("A Branch Tail does not have a spawner for keycards" +
                    " this shouldn't be possible check placed spawns");
            }

            Spawner1 SuitableSpawner1 = SuitableSpawner.MySpawns.Where(s => (s.ObjectToSpawn == gameObject)).First();

            Serializable.SerializableList SLists = SuitableSpawner1.spawnsBySector[0];

            return (SLists.myList[LevelGenManager.Random.Next(0, SLists.myList.Count)]);
        }

        return null;
    }

    private void OnTriggerEnter(Collider C)
    {
        // Head cards and cards already picked up ignore every trigger.
        if (PickedUp || isHeadKeyCard)
        {
            return;
        }

        // Compares transform roots, so any child collider of the player counts.
        if (C.transform.root == StrafeMan_Controller.playerComponent.transform)
        {
            PickedUp = true;
            TempHealthAnimator animator = StrafeMan_Controller.playerComponent.healthAnimator;
            StrafeMan_Controller.playerComponent.DoPickUpPulse();
            // The tint is set before the Heal coroutine starts; a colour outside 0 to 2 skips
            // both.
            if(myColor ==0)
            {
                animator.healGUI.color = animator.KeyCardBlue;
                animator.StartCoroutine(animator.Heal());
            }
            if (myColor == 1)
            {
                animator.healGUI.color = animator.KeyCardGreen;
                animator.StartCoroutine(animator.Heal());
            }
            if (myColor == 2)
            {
                animator.healGUI.color = animator.KeyCardRed;
                animator.StartCoroutine(animator.Heal());
            }

            KeyCardIcons.TurnOnKeycard(myColor);
            Strafe_Utils.PlayAudioAt(pickup, (transform.position), 2, 10, 0, group);
            AudioSource DistantDoorSound = Strafe_Utils.PlayAudioAt(distantDoor, (transform.position), 0.6f, 10, 0, group, true, 0.8f, 0.9f, 5000);

            // Random stereo pan in [-1, 1] for the distant door sound.
            DistantDoorSound.panStereo = UnityEngine.Random.Range(-1f, 1f);

            // "Blocker" opens only on a colour match; otherwise "Blocker2" opens with no colour
            // check. Either way the card meshes are hidden.
            KeyDoor Door1 = GameObject.Find("Blocker").GetComponent<KeyDoor>();

            if (Door1._MyColor == myColor)
            {
                Door1.Open();
                for (int i = 0; i < KeyCards.Length; i++)
                {
                    KeyCards[i].SetActive(false);
                }
            }

            else
            {
                GameObject.Find("Blocker2").GetComponent<KeyDoor>().Open();
                for (int i = 0; i < KeyCards.Length; i++)
                {
                    KeyCards[i].SetActive(false);
                }
            }



        }
    }
}
