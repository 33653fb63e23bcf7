/*
 * On a level-generation step it fires the blaster if that is present and active, otherwise it
 * plays the particle system if one is set.
 */
using UnityEngine;

public class WaitForBloodMapping : MonoBehaviour { 

    public ParticleSystem particlesTofire;
    public CivBloodBlaster blaster;

    // Use this for initialization
    void Start () {
        LevelGenManager.SubscribeToStep("Dana's King Bloodmap", new LevelGenManager.ManagerDelegate(BlastBlood));
    }

    void BlastBlood() {
        if (blaster != null && blaster.isActiveAndEnabled)
        {
            blaster.PickAndChoose();
        }
        else
        {
            if (particlesTofire != null)
            {
                particlesTofire.Play();
            }
        }
        
    }
}
