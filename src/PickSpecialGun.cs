/*
 * Picks one special gun from a list using a seed, puts its material on both monitors and activates
 * its object.
 */
using UnityEngine;
using System.Collections.Generic;

public class PickSpecialGun : MonoBehaviour {

    public Renderer MonitorLeft;
    public Renderer MonitorRight;


    [System.Serializable]
    public struct SpecialGun
    {
         public Material Mat;
         public GameObject toEnable;
    }


    public List<SpecialGun> Guns = new List<SpecialGun>();

    

    public bool debugRandomize;

	void Start () {

        // The debug path uses Random.value, which lies in the range 0 to 1, as the seed.
        if (debugRandomize)
            SetWeapon(Random.value);

	}

    public void SetWeapon(double seed)
    {
        // SeededRandom turns the seed into one entry of the list, and the two monitors and the
        // enabled object all come from that same entry.
        SpecialGun gun = SeededRandom.GetSeededRandom(Guns, seed);

        MonitorLeft.material = gun.Mat;
        MonitorRight.material = gun.Mat;
        gun.toEnable.SetActive(true);
    }
}
