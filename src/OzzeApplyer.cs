/*
 * Makes a particle system act as acid: particle hits on a collider tagged "Player" deal 1 damage
 * per collision event, and hits on surfaces with a BloodMapUVHelper stamp acid splats onto their
 * blood map with probability chanceToDraw. Start leaves the DebrisBouncer layer out of particle
 * collisions, and DebugWithMouse lets the left mouse button drive emission.
 */
using UnityEngine;
using System.Collections.Generic;

public class OzzeApplyer : MonoBehaviour {
    ParticleSystem particleSystem;
    public bool DebugWithMouse;
    public float chanceToDraw = 0.5f;
    public float rayDesnity = 1;
    public BloodMapUtil.SplatSize SplatSize = BloodMapUtil.SplatSize.All;

    List<ParticleCollisionEvent> events = new List<ParticleCollisionEvent>();

    void Start()
    {
        particleSystem = GetComponent<ParticleSystem>();

        ParticleSystem.CollisionModule col = particleSystem.collision;
        col.collidesWith = Strafe_Utils.AllLayersExcept(new int[] { LayerNumber.DebrisBouncer });
    }

    void Update()
    {
        if (DebugWithMouse)
        {
            // Looping keeps particles coming for as long as the button is held.
            particleSystem.loop = true;
            if (Input.GetMouseButton(0))
            {
                particleSystem.Play();
            }
            else
            {
                particleSystem.Stop();
            }
        }
    }

    void OnParticleCollision(GameObject go)
    {
        // The cached system is fetched here if Start has not set it.
        if (particleSystem == null)
        {
            particleSystem = GetComponent<ParticleSystem>();
            if (particleSystem == null)
            {
                Debug.LogWarning("OnParticleCollision with a null particleSystem; please investigate");
                return;
            }
        }
        int numCollisionEvents = particleSystem.GetSafeCollisionEventSize();
        // Fills the reused events list with this call's collisions against go and returns how many
        // there are.
        numCollisionEvents = particleSystem.GetCollisionEvents(go, events);
        for (int i = 0; i < numCollisionEvents; i++)
        {
            ParticleCollisionEvent collision = events[i];
            
            // Damage is dealt before, and apart from, the draw chance.
            if(collision.colliderComponent.tag == "Player")
            {
                HealthHandler hp = HealthHandler.getHandler(collision.colliderComponent.gameObject);
                hp.sendDamage(gameObject, hp, "Orange", 1, false);
            }
            if (chanceToDraw == 0)
            {
                continue;

            }
            BloodMapUVHelper bmp = collision.colliderComponent.GetComponent<BloodMapUVHelper>();

            if (bmp == null)
            {
                continue;
            }
            // Random.value above the chance skips, so 0.5 stamps about half the hits and 1 stamps
            // all of them.
            if (Random.value > chanceToDraw)
            {
                continue;
            }

            Matrix4x4 mat = BloodMapUtil.CreateTransformMatrixFromParticleCollision(collision);

            byte[,] tex = BloodMapUtil.GetRandomSplat(SplatSize);

            BloodMapUtil.Draw_Image(ref mat, tex, bmp, BloodMapPixel.Acid, false);
        }

    }
}
