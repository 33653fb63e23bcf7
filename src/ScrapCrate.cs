/*
 * Breakable crate that pays out scrap as it takes damage and pops its lid when its health handler
 * reports death. Start builds two descending queues of health thresholds, one for scrap drops and
 * one for hiding visual layers. handleDamage shakes the crate and works through every threshold
 * the current health has fallen below, spawning scrap or hiding a layer for each. On death PopOpen
 * starts OpenLid, which refills a health handler on the bottom, registers this crate with it,
 * flings the bottom upward, spawns one scrap and animates the lid. The spawnable members test wall
 * placement at bake time and clearance at runtime.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class ScrapCrate : MonoBehaviour, IHandlesHealth, ISpawnable
{

  /// <summary>
  /// Length of the lid animation. Start replaces 0 with 0.01 so the divisions in OpenLid never
  /// divide by zero.
  /// </summary>
  public float SecondsToOpenTop = 0.2f;
  /// <summary>
  /// Length of the shake. Shake advances in 0.05 s steps, so 0.5 gives 10 steps.
  /// </summary>
  public float SecondsToShakeDamage = 0.5f;
  public Transform CrateTop;
  public GameObject CrateBottom;
  public GameObject SmokeToSpawnOnPop;
  public Vector3 EndRot;
  public Vector3 EndPos;

  /// <summary>
  /// Number of scrap drops spread over the health. Each drop costs TotalHealthForScrapCrate /
  /// scrapContents health.
  /// </summary>
  public int scrapContents = 5;
  public float TotalHealthForScrapCrate = 400;
  public HealthHandler myHealth;
  public GameObject ScrapFab;

  public Rigidbody myRB;
  public GameObject[] layers;
  protected Quaternion StartRot;
  protected Vector3 StartPos;
  protected Quaternion EndRotQ;
  protected float scrapPer;
  /// <summary>
  /// Descending health thresholds, front first. A drop happens once health falls below the front
  /// value.
  /// </summary>
  protected Queue<float> TimesToSpawnScrap;
  protected Queue<float> TimeToRemoveLayer;
  protected Coroutine shakeRoutine;
  protected Vector3 shakeRestPos;

  public ParticleSystem Particles;

  private void Start()
  {
    // The death callback is what starts the lid sequence; nothing else in this class calls
    // PopOpen.
    myHealth.DiedCallbacks += PopOpen;
    myRB = CrateBottom.GetComponent<Rigidbody>();

    // Sets the center of mass one unit below the bottom's origin in local space, weighting it low
    // for when it becomes non-kinematic.
    myRB.centerOfMass = Vector3.down;

    if (SecondsToOpenTop == 0)
    {
      SecondsToOpenTop = 0.01f;
    }

    StartRot = CrateTop.localRotation;
    EndRotQ = Quaternion.Euler(EndRot);
    StartPos = CrateTop.localPosition;
    TimesToSpawnScrap = new Queue<float>();
    TimeToRemoveLayer = new Queue<float>();
    // With 400 health and 5 contents, scrapPer is 80 and the queue holds 320, 240, 160, 80 and 0.
    // handleDamage discards the final 0 rather than spawning it.
    scrapPer = TotalHealthForScrapCrate / scrapContents;

    float value = TotalHealthForScrapCrate;
    for (int i = 0; i < scrapContents; i++)
    {
      value -= scrapPer;
      TimesToSpawnScrap.Enqueue(value);
    }

    // Builds one more entry than there are layers. With 4 layers the queue holds 300, 200, 100, 0
    // and -100, so the entries at or below zero are only passed if health drops below them.
    value = TotalHealthForScrapCrate;
    for (int i = 0; i < layers.Length + 1; i++)
    {
      value -= TotalHealthForScrapCrate / layers.Length;
      TimeToRemoveLayer.Enqueue(value);
    }

    // Stays kinematic until OpenLid launches it or PlacedByGeneration releases it.
    myRB.isKinematic = true;
  }

  /// <summary>
  ///   Set off the lid popping timer
  /// </summary>
  protected void PopOpen()
  {
    StartCoroutine(OpenLid());

    if (SmokeToSpawnOnPop != null)
    {
      // Spawns two puffs, one unit above the bottom and one unit to either side along its right
      // axis.
      GameObject smoke1 = Instantiate(SmokeToSpawnOnPop, CrateBottom.transform.position + Vector3.up + CrateBottom.transform.right, Quaternion.identity) as GameObject;
      GameObject smoke2 = Instantiate(SmokeToSpawnOnPop, CrateBottom.transform.position + Vector3.up - CrateBottom.transform.right, Quaternion.identity) as GameObject;
    }
    if (Particles != null)
    {
      Particles.gameObject.SetActive(true);
    }
  }

  /// <summary>
  ///  Lerp Lid from point to point, spawn and launch a scrap item
  /// </summary>
  /// <returns></returns>
  protected IEnumerator OpenLid()
  {
    // Gives the lid its own health handler once it opens.
    CrateTop.gameObject.AddComponent<HealthHandler>();
    float TimeSpent = 0;
    // Defers the handler lookup and health reset below to the end of this frame.
    yield return new WaitForEndOfFrame();

    HealthHandler HH = HealthHandler.getHandler(CrateBottom);
    HH.declareInterest(this);
    // Refills the bottom's health to the full total after death.
    HH.health = TotalHealthForScrapCrate;

    myRB.isKinematic = false;
    // Applies an impulse of 3500 straight up plus a random spin of at most 0.1 rad/s, launching
    // the now non-kinematic bottom.
    myRB.AddForce(Vector3.up * 3500f, ForceMode.Impulse);
    myRB.angularVelocity = UnityEngine.Random.onUnitSphere / 10f;
    Strafe_Utils.PlayAudioAt("ScrapCratePop", transform.position, 1f, 1f, 0f, StrafeMan_Controller.playerComponent.sounds.EnvironmentReactions, true, 1, 1.01f);
    // One scrap is spawned at the pop, in addition to any the threshold queue produced.
    SpawnScrap();

    // Counts in fixed 0.01 s steps rather than real time, so 0.2 s takes about 20 iterations, each
    // lasting at least one frame. Lerp clamps t, so the step where t reaches 1 lands exactly on
    // EndRot and EndPos.
    while (TimeSpent < SecondsToOpenTop)
    {
      TimeSpent += 0.01f;
      CrateTop.localRotation = Quaternion.Lerp(StartRot, EndRotQ, TimeSpent / SecondsToOpenTop);
      CrateTop.localPosition = Vector3.Lerp(StartPos, EndPos, TimeSpent / SecondsToOpenTop);
      yield return new WaitForSeconds(0.01f);
    }

  }

  /// <summary>
  ///   Shake the crate back and forth for a set period of seconds on XZ axis
  /// </summary>
  /// <returns></returns>
  protected IEnumerator Shake()
  {

    float TimeSpent = 0;
    // Captures the resting position once; a new shake stops the previous one and restores this
    // position before starting.
    shakeRestPos = transform.position;
    Vector3 pos = shakeRestPos;

    while (TimeSpent < SecondsToShakeDamage)
    {

      // Random offset of up to 1/30 unit, flattened to the XZ plane so the crate never lifts or
      // sinks.
      Vector3 diff = UnityEngine.Random.onUnitSphere / 30;
      diff.y = 0;
      TimeSpent += 0.05f;
      transform.position = pos + diff;
      yield return new WaitForSeconds(0.05f);
    }
    // Restores the rest position and clears the handle so handleDamage knows no shake is running.
    transform.position = pos;
    shakeRoutine = null;
  }


  /// <summary>
  ///   Instantiate Scrap Lying in the ScrapCrate and launch it out
  /// </summary>
  protected void SpawnScrap()
  {
    // The launch velocity is (3 up + forward / 1.5 + a random part up to 0.5) doubled. That gives
    // 6 up and about 1.33 along the bottom's forward before the random part.
    GameObject scrap = Instantiate(ScrapFab, CrateBottom.transform.position + Vector3.up * 1, UnityEngine.Random.rotation) as GameObject;
    scrap.GetComponent<Rigidbody>().velocity = (Vector3.up * 3 + CrateBottom.transform.forward / 1.5f + UnityEngine.Random.onUnitSphere / 2) * 2;
  }


  public void handleDamage(ref HealthHandler.DamageInfo damageInfo)
  {

    // Covers both a receiver already at 0 and a hit that would take it to 0. In either case it
    // hides the particles and every layer at once.
    if (damageInfo.Reciever.health == 0 || damageInfo.Reciever.health - damageInfo.Damage <= 0)
    {
      if (Particles != null)
      {
        Particles.gameObject.SetActive(false);
      }

      for (int i = 0; i < layers.Length; i++)
      {
        if (layers[i].activeInHierarchy)
        {

          layers[i].SetActive(false);
        }
      }
    }

    // Reciever.health is read as it stands when this runs, the same value the check above
    // subtracts Damage from.
    if (damageInfo.Reciever.health > 0 || TimesToSpawnScrap.Count > 0)
    {
      // The front threshold at or below zero is the last one built in Start. It is dropped without
      // spawning, and the method returns without shaking.
      if (TimesToSpawnScrap.Count > 0 && TimesToSpawnScrap.Peek() <= 0)
      {
        TimesToSpawnScrap.Dequeue();
        return;
      }
      // A shake that is still running is stopped first and the crate snapped back to the stored
      // rest position, so offsets don't build up.
      if (shakeRoutine != null)
      {
        StopCoroutine(shakeRoutine);
        transform.position = shakeRestPos;
      }
      shakeRoutine = StartCoroutine(Shake());
      // Several thresholds can pass in one hit. With 320, 240, 160 queued and health at 200, two
      // scrap spawn here.
      while (TimesToSpawnScrap.Count > 0 && TimesToSpawnScrap.Peek() > damageInfo.Reciever.health)
      {
        TimesToSpawnScrap.Dequeue();
        SpawnScrap();
      }

      // Each passed layer threshold hides the first still-active layer in array order, so layers
      // come off front to back.
      while (TimeToRemoveLayer.Count > 0 && TimeToRemoveLayer.Peek() > damageInfo.Reciever.health)
      {
        TimeToRemoveLayer.Dequeue();
        for (int i = 0; i < layers.Length; i++)
        {
          if (layers[i].activeInHierarchy)
          {
            layers[i].SetActive(false);
            break;
          }
        }
      }
    }
  }

  public GameObject SpawnableType
  {
    get { return gameObject; }
  }
  /// <summary>
  /// The spawn ID is the object's name.
  /// </summary>
  public string SpawnID
  {
    get { return gameObject.name; }
  }
  /// <summary>
  /// Only wall spawns are accepted.
  /// </summary>
  public bool AcceptableSpawntype(SpawnType type)
  {
    return type == SpawnType.Wall;
  }
  /// <summary>
  /// Finds a floor spot at the base of the wall that Hit struck and returns a spawn facing out from
  /// the wall. Returns null when any check fails.
  /// </summary>
  public ValidSpawn BakedPlacementTest(Vector3 Position, RaycastHit Hit, LevelNode1 Node, Spawner1 Spawner)
  {
    Vector3 pos = Vector3.zero;
    // Casts 2 units down from a point 0.2 out from the wall to find the floor in front of it.
    Ray ray = new Ray(Hit.point + Hit.normal * 0.2f, Vector3.down);
    RaycastHit Hit2;
    if (Physics.Raycast(ray, out Hit2, 2))
    {
      Vector3 point = Hit2.point;
      // Temporarily shifts the floor hit 2.4 out along the wall normal for the height variance
      // check, then restores it.
      Hit2.point += Hit.normal * 2.4f;
      if (Spawner1.DoesSurfaceBreakHeightVariance(Hit2, ray.origin + Hit.normal * 2.2f))
      {
        return null;
      }
      Hit2.point = point;

      // pos sits 0.2 back from the floor hit toward the wall, at the wall's base.
      pos = Hit2.point - Hit.normal * 0.2f;
    }
    else { return null; }

    // The second ray starts 2.5 above pos and points from Position toward the wall hit, to find
    // the wall face again at that height.
    Ray ray2 = new Ray(pos + Vector3.up * 2.5f + Hit.normal * 0.1f, (Hit.point - Position).normalized);
    // Rejects the spot if anything overlaps a 1-unit sphere placed 1.2 out from the wall at that
    // height.
    if (Physics.CheckSphere(ray2.origin + Hit.normal * 1.2f, 1f))
    {
      return null;
    }
    RaycastHit Hit3;

    if (Physics.Raycast(ray2, out Hit3, 0.5f))
    {
      if (Spawner1.DoesSurfaceBreakHeightVariance(Hit3, ray2.origin))
      {
        return null;
      }
      // Tests a capsule of radius 0.5, 1.1 up and 0.65 out from the wall, running 1 unit each way
      // along the wall (the normal rotated ±90° about up). Any overlap rejects the spot.
      if (Physics.CheckCapsule(pos + Hit3.normal * 0.65f + Vector3.up * 1.1f + Quaternion.AngleAxis(90, Vector3.up) * Hit3.normal * 1f, pos + Hit3.normal * 0.65f + Vector3.up * 1.1f + Quaternion.AngleAxis(-90, Vector3.up) * Hit3.normal * 1f, 0.5f))
      {
        return null;
      }

      Ray ray3 = new Ray(pos + Hit3.normal * 0.8f + Vector3.up * 4, Vector3.down);
      RaycastHit Hit4;

      if (Physics.Raycast(ray3, out Hit4, 10, Strafe_Utils.AllLayersExcept(), QueryTriggerInteraction.Ignore) && Hit4.collider.isTrigger)
      {
        if (Hit4.collider.GetComponent<PainTouch>() != null || Hit4.collider.GetComponent<IxdaRen.DynamicWaterSystem.DynamicWater>() != null)
        {
          return null;
        }
      }

      // The spawn faces along the wall normal, 0.8 out and 1.1 up from the base point.
      return new ValidSpawn(gameObject, Quaternion.LookRotation(Hit3.normal, Vector3.up), pos + Hit3.normal * 0.8f + Vector3.up * 1.1f, Node, Spawner);
    }

    return null;
  }

  /// <summary>
  /// Checks room spacing, a near-level floor and a solid wall behind at three points. On success it
  /// parents G to the wall hit by the center ray.
  /// </summary>
  public bool RuntimeSpawnTest(ValidSpawn Spawn, GameObject G)
  {
    Vector3 forw = Spawn.GetRotationInRoom() * Vector3.forward;
    Vector3 right = Spawn.GetRotationInRoom() * Vector3.right;

    Vector3 pos = Spawn.GetPositionInRoom(G);
    PointOctree<GameObject> myOctree = Spawn.Owner.myOctree;
    // Types and radii pair by index: another ScrapCrate must be 15 away, a FoodDispenser 6, the
    // rest 5.
    if ((myOctree != null) &&
        !(Spawn.Owner.HasSufficientSpace(pos, new Type[] { typeof(Bench), typeof(UpgradeSpawnable), typeof(ServerSpawner), typeof(FoodDispenser), typeof(ScrapCrate)
      },
      new float[] { 5, 5, 5, 6,15f })))
    {
      return false;
    }

    Ray Ray = new Ray(pos, Vector3.down);
    RaycastHit Hit;
    if (Physics.Raycast(Ray, out Hit, 2f))
    {
      // A normal y below 0.9 means a slope steeper than about 26 degrees.
      if (Hit.normal.y < 0.9f)
      {
        return false;
      }
    }
    else
    {
      return false;
    }

    // Casts three rays 0.5 up, at the center and 2 units to each side, 2 units backwards. Each
    // must hit World geometry that is neither ScriptedMovement nor a MonsterCloset with contents.
    Ray = new Ray(pos + Vector3.up * 0.5f, -forw);

    Transform parent;

    if (Physics.Raycast(Ray, out Hit, 2f, Strafe_Utils.OnlyTheseLayers(LayerNumber.World)))
    {
      if (Hit.collider.gameObject.GetComponent<ScriptedMovement>())
      {
        return false;
      }
      MonsterCloset closet = Hit.collider.gameObject.GetComponent<MonsterCloset>();

      if (closet != null && closet.myInsides.Count > 0)
      {
        return false;
      }
      // Only the center ray's hit becomes the parent.
      parent = Hit.collider.transform;
    }
    else
    {
      return false;
    }

    Ray = new Ray(pos + Vector3.up * 0.5f + right * 2, -forw);

    if (Physics.Raycast(Ray, out Hit, 2f, Strafe_Utils.OnlyTheseLayers(LayerNumber.World)))
    {
      if (Hit.collider.gameObject.GetComponent<ScriptedMovement>())
      {
        return false;
      }
      MonsterCloset closet = Hit.collider.gameObject.GetComponent<MonsterCloset>();
      if (closet != null && closet.myInsides.Count > 0)
      {
        return false;
      }
    }
    else
    {
      return false;
    }

    Ray = new Ray(pos + Vector3.up * 0.5f + right * -2, -forw);
    if (Physics.Raycast(Ray, out Hit, 2f, Strafe_Utils.OnlyTheseLayers(LayerNumber.World)))
    {
      if (Hit.collider.gameObject.GetComponent<ScriptedMovement>())
      {
        return false;
      }
      MonsterCloset closet = Hit.collider.gameObject.GetComponent<MonsterCloset>();
      if (closet != null && closet.myInsides.Count > 0)
      {
        return false;
      }
    }
    else
    {
      return false;
    }

    G.transform.parent = parent;

    return true;
  }

  public void StoreBakedData(List<ValidSpawn> spawns) { }

  public void PlacedByGeneration(ValidSpawn VS)
  {
    // Releases the bottom's physics for crates placed during generation.
    myRB.isKinematic = false;
  }
  public ValidSpawn SuggestSpawn(List<RoomWithRelevantSpawner> RoomsAndSpawners)
  {
    return null;
  }
}
