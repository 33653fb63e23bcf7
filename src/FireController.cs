/*
 * A fire with a tick count: each particle hit removes one tick and pushes smoke emission up,
 * capped at smokeEmissionScale times its starting value. Update regrows ticks at RegenTicksRate
 * per second up to the starting count. While below that count, it scales flame sizes, flame
 * emission and light intensity by the fraction left, and eases smoke back toward its start. At
 * zero ticks Extinguish shuts everything off and destroys the damager, and Update does nothing
 * more. Start must run first to record the starting values used throughout.
 */
using UnityEngine;
using System.Collections.Generic;

public class FireController : RecieveParticleCollisions
{
  [SerializeField]
  protected EllipsoidParticleEmitter[] emitters;

  [SerializeField]
  protected Light[] lights;

  [SerializeField]
  protected EllipsoidParticleEmitter[] smokes;

  public PainTouch damager;

  protected float startTickHealth;
  protected bool putOut = false;

  [SerializeField]
  protected float TicksToGoOut = 10; // Assumes Hook = 1
  [SerializeField]
  protected float RegenTicksRate = 1; // Per sec

  public float smokeTickIncrease = 0.1f;
  public float smokeEmissionScale = 2;
  public float smokeReturnTick = 0.05f;

  public struct EllipsoidData
  {
    public EllipsoidParticleEmitter ellipsoid;
    public float StartMinSize;
    public float StartMaxSize;
    public float StartMinEmission;
    public float StartMaxEmission;
  }

  public struct LightData
  {
    public Light light;
    public float StartIntensity;
  }

  protected List<EllipsoidData> Ellipsoids = new List<EllipsoidData>();
  protected List<EllipsoidData> Smokes = new List<EllipsoidData>();
  protected List<LightData> Lights = new List<LightData>();

  // Use this for initialization
  void Start ()
  {
    // The serialized TicksToGoOut is kept as the maximum that regeneration returns to.
    startTickHealth = TicksToGoOut;
    foreach(EllipsoidParticleEmitter t in emitters)
    {
      var data = new EllipsoidData();
      data.ellipsoid = t;
      data.StartMaxEmission = t.maxEmission;
      data.StartMinEmission = t.minEmission;
      data.StartMaxSize = t.maxSize;
      data.StartMinSize = t.minSize;
      Ellipsoids.Add(data);
    }

    foreach(EllipsoidParticleEmitter t in smokes)
    {
      var data = new EllipsoidData();
      data.ellipsoid = t;
      data.StartMaxEmission = t.maxEmission;
      data.StartMinEmission = t.minEmission;
      data.StartMaxSize = t.maxSize;
      data.StartMinSize = t.minSize;
      Smokes.Add(data);
    }

    foreach(Light t in lights)
    {
      LightData data = new LightData();
      data.StartIntensity = t.intensity;
      data.light = t;
      Lights.Add(data);
    }
  }

  // Update is called once per frame
  void Update ()
  {
    if(putOut)
      return;

    TicksToGoOut += RegenTicksRate * Time.deltaTime;

    TicksToGoOut = Mathf.Clamp(TicksToGoOut, 0, startTickHealth);
    // Scaling runs only while the fire is below its full tick count.
    if(TicksToGoOut != startTickHealth)
    {
      // Only lights, emitter and ellipsoids take the weight
      var healthModifier = TicksToGoOut/startTickHealth;

      foreach(EllipsoidData t in Ellipsoids)
      {
        t.ellipsoid.minSize = Mathf.Lerp(0, t.StartMinSize, healthModifier);
        t.ellipsoid.maxSize = Mathf.Lerp(0, t.StartMaxSize, healthModifier);

        t.ellipsoid.minEmission = Mathf.Lerp(0, t.StartMinEmission, healthModifier);
        t.ellipsoid.maxEmission = Mathf.Lerp(0, t.StartMaxEmission, healthModifier);
      }

      foreach(LightData t in Lights)
      {
        t.light.intensity = Mathf.Lerp(0, t.StartIntensity, healthModifier);
      }

      // Returns the smoke toward its starting emission every frame
      foreach(EllipsoidData t in Smokes)
      {
        // Smoke falls by smokeReturnTick each frame, not each second, and stays between its start
        // value and start times smokeEmissionScale; with start 10 and scale 2 that is 10 to 20.
        t.ellipsoid.minEmission = Mathf.Clamp(t.ellipsoid.minEmission  - smokeReturnTick, t.StartMinEmission, t.StartMinEmission * smokeEmissionScale);
        t.ellipsoid.maxEmission = Mathf.Clamp(t.ellipsoid.maxEmission  - smokeReturnTick, t.StartMaxEmission, t.StartMaxEmission * smokeEmissionScale);
      }
    }
  }

  public override void ParticleHit()
  {
    TicksToGoOut--;

    foreach(EllipsoidData t in Smokes)
    {
      // The lower bound is the current value, so a hit never lowers smoke; with the defaults, 10
      // becomes 11, then 12.1, and so on up to the cap of 20.
      t.ellipsoid.minEmission = Mathf.Clamp(t.ellipsoid.minEmission * (1 + smokeTickIncrease), t.ellipsoid.minEmission, t.StartMinEmission * smokeEmissionScale);
      t.ellipsoid.maxEmission = Mathf.Clamp(t.ellipsoid.maxEmission * (1 + smokeTickIncrease), t.ellipsoid.maxEmission, t.StartMaxEmission * smokeEmissionScale);
    }

    if(TicksToGoOut <= 0)
    {
      Extinguish();
    }
  }

  protected void Extinguish()
  {
    putOut = true;

    // Lights are switched off through the serialized array; the recorded intensities are left
    // unchanged.
    foreach(Light l in lights)
      l.enabled = false;

    foreach(EllipsoidData t in Ellipsoids)
    {
      t.ellipsoid.minEmission = 0;
      t.ellipsoid.maxEmission = 0;
    }

    foreach(EllipsoidData t in Smokes)
    {
      t.ellipsoid.minEmission = 0;
      t.ellipsoid.maxEmission = 0;
    }

    if(damager != null)
      Destroy(damager.gameObject);
  }
}
