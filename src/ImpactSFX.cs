/*
 * Reacts once to a collision with any layer in LayersToReactTo. It plays a random impact clip at
 * the object's position, then either swaps in a broken version and destroys the whole object or
 * removes just this component.
 */
using System.Collections.Generic;
using UnityEngine;

public class ImpactSFX : MonoBehaviour
{
    public List<int> LayersToReactTo;
    public AudioClip[] ImpactSounds;
    public bool Breakable = true;
    public GameObject BrokenVersion;
    public Vector3 BrokenOffset;
    public Vector3 BrokenRotation;
    public bool RandomBrokenRotation = true;

    private void OnCollisionEnter(Collision col)
    {
        if (LayersToReactTo.Contains(col.gameObject.layer))
        {
            if (ImpactSounds != null && ImpactSounds.Length > 0)
            {
                Strafe_Utils.PlayAudioAt(ImpactSounds[Random.Range(0, ImpactSounds.Length)],
                    transform.position, 1, 1, 0, StrafeMan_Controller.playerComponent.sounds.EnvironmentReactions, true);
            }
            if (Breakable)
            {
                Quaternion rot = Quaternion.Euler(BrokenRotation) ; 
                // A random rotation replaces BrokenRotation entirely, and the offset is added in
                // world space without rotation.
                if (RandomBrokenRotation)
                    rot = Random.rotation;
                Instantiate(BrokenVersion,transform.position +BrokenOffset,rot);
                Destroy(gameObject);
            }
            else
            {
                Destroy(this);
            }
        }
    }
}
