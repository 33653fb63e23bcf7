/*
 * Inspector-serializable groups that each pair a melee hit type with clips or particle prefabs and
 * return one of them at random.
 */
using UnityEngine;

[System.Serializable]
public struct MeleeHitSoundsGroup
{
    [SerializeField]
    public MeleeHitType HitType;

    [SerializeField]
    public AudioClip[] Sounds;

    [SerializeField]
    public AudioClip[] FemaleSounds;

    public AudioClip GetRandomClip()
    {
        // An empty Sounds array returns null even when female clips exist, and a single male clip
        // is always returned, bypassing the female set.
        if (Sounds.Length == 0)
        {
            return null;
        }

        if (Sounds.Length == 1)
        {
            return Sounds[0];
        }

        // Female clips are used when any exist and the gender setting is anything other than
        // "Male".
        if (FemaleSounds.Length != 0 && SettingsController.gender != "Male")
        {
            return FemaleSounds[Random.Range(0, FemaleSounds.Length)];
        }

        return Sounds[Random.Range(0, Sounds.Length)];
    }
}

[System.Serializable]
public struct MeleeHitParticleEffectsGroup
{
    [SerializeField]
    public MeleeHitType HitType;

    [SerializeField]
    public Transform[] ParticleEffects;

    public Transform GetRandomEffect()
    {
        if (ParticleEffects.Length == 0)
        {
            return null;
        }

        if (ParticleEffects.Length == 1)
        {
            return ParticleEffects[0];
        }

        return ParticleEffects[Random.Range(0, ParticleEffects.Length)];
    }
}
