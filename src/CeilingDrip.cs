/*
 * Turns particle collisions into blood splats. For each collision event it rolls a chance, finds a
 * BloodMapUVHelper on the hit collider and draws a random splat image there. The object destroys
 * itself 20 seconds after Start, and it ignores collisions in its first 0.02 seconds. The event
 * buffer is reused and only grown when it is too small.
 */
using UnityEngine;

public class CeilingDrip : MonoBehaviour
{


    public float chanceToDraw = 0.5f;

    public float rayDesnity = 1f;
    public bool DebugWithMouse = false;
    public float birthTime;
    ParticleSystem particleSystem;

    // Use this for initialization
    void Start()
    {
        particleSystem = GetComponent<ParticleSystem>();
        birthTime = Time.time;
    }

    // Update is called once per frame
    void Update()
    {
        if (Time.time - birthTime > 20)
        {
            Destroy(gameObject);
        }

        if (DebugWithMouse)
        {
            particleSystem.loop = true; //needed to debug
            if (Input.GetMouseButton(0))
            {
                particleSystem.Play();
            }
            else particleSystem.Stop();
        }
    }

    ParticleCollisionEvent[] events;

    void OnParticleCollision(GameObject go)
    {

        if (Time.time < birthTime + 0.02f) return;

        // The reference is fetched again if Start has not set it yet.
        if(particleSystem == null)
        {
            particleSystem = GetComponent<ParticleSystem>();
            if (particleSystem == null)
            {
                Debug.LogWarning("OnParticleCollision with a null particleSystem; please investigate");
                return;
            }
        }


        // One splat image is picked per callback and shared by all of its events.
        byte[,] splatters = BloodMapUtil.GetRandom32Splat();

        var safeLength = particleSystem.GetSafeCollisionEventSize();
        EnsureParticleEventArraySize(safeLength);

        var numCollisionEvents = particleSystem.GetCollisionEvents(go, events);

        for (int i = 0; i < numCollisionEvents; i++)
        {
            ParticleCollisionEvent nextEvent = events[i];

            // With chanceToDraw 0.5 about half the events draw; 1 draws all of them and 0 almost
            // none.
            if (Random.value >  chanceToDraw) continue;

            BloodMapUVHelper bmUVHelper = nextEvent.collider.GetComponent<BloodMapUVHelper>();

            if (bmUVHelper == null)
                continue;

            Matrix4x4 createTransformMatrixFromParticleCollision = BloodMapUtil.CreateTransformMatrixFromParticleCollision(nextEvent);

            BloodMapUtil.Draw_Image(ref createTransformMatrixFromParticleCollision, splatters, bmUVHelper, BloodMapPixel.Blood, false);
        }
    }

    private void EnsureParticleEventArraySize(int sizeDesired)
    {

        if(events == null || events.Length < sizeDesired)
        {
            events = new ParticleCollisionEvent[sizeDesired];
        }
    }
}
