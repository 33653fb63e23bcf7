using UnityEngine;

public class ScreenDeath : MonoBehaviour {
  public ParticleEmitter[] sparks;
  private HealthHandler myhealth;
  private bool dead;

  // Use this for initialization
  void Start()
  {
    myhealth = gameObject.GetComponentInChildren<HealthHandler>();
  }

  // Update is called once per frame
  void Update()
  {
    // Particles are emitted once, on the first frame that health is at or below zero.
    if (myhealth.health <= 0 && !dead)
    {
      dead = true;
      foreach (ParticleEmitter emitter in sparks)
      {
        emitter.Emit();
      }
    }
  }
}
