/*
 * Turns this object into a one-time trigger that swaps the player's Luger for a MachineGun and
 * selects it. PickedUp stops overlapping colliders from granting the swap twice. Destruction waits
 * for the pickup sound, polling once a second through vp_Timer.
 */
using UnityEngine;

[RequireComponent (typeof(AudioSource))]
[RequireComponent (typeof(SphereCollider))]
public class Luft_MachineGun_Pickup : MonoBehaviour {

    private bool PickedUp;

    private void Start() {
        GetComponent<Collider>().isTrigger = true;
    }

    void OnTriggerEnter(Collider c) {
        vp_FPPlayerEventHandler handler = c.gameObject.GetComponent<vp_FPPlayerEventHandler>();
        if (handler != null && !PickedUp) {
            PickedUp = true;
            if (GetComponent<AudioSource>().clip != null) {
                GetComponent<AudioSource>().Play();
            }
            handler.RemoveItem.Try("Luger", 1);
            handler.AddItem.Try("MachineGun", 1);
            handler.SetWeaponByName.Try("MachineGun");
            TryDestroy();
        }

    }

    private void TryDestroy() {
        // A destroyed Unity object compares equal to null, so a timer callback that runs after
        // destruction returns here.
        if (this == null) {
            return;
        }
        if (GetComponent<AudioSource>().isPlaying == false) {
            vp_Utility.Destroy(gameObject);
        } else {
            vp_Timer.In(1, TryDestroy);
        }
    }
}
