/*
 * Base class whose virtual ParticleHit does nothing unless a subclass overrides it.
 */
using UnityEngine;

public class RecieveParticleCollisions : MonoBehaviour {

    public virtual void ParticleHit()
    {
        
    }
}
