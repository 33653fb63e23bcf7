/*
 * Ammo pickup that checks its distance to the player object named LuftMan every frame instead of
 * using trigger events. Within 1.5 units it adds 5 to the current weapon's ammo and plays its
 * sound. It then destroys its parent object once this object's AudioSource has stopped, checking
 * again every second until then.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
[RequireComponent(typeof(SphereCollider))]

public class LuftCurrentAmmoPickUp : MonoBehaviour
{
    private bool PickedUp = false;
    public AudioSource ammo;
    private vp_FPPlayerEventHandler player = null;
    void Start()
    {
        GetComponent<Collider>().isTrigger = true;

		player = GameObject.Find("LuftMan").GetComponent<vp_FPPlayerEventHandler>();
    }

    void Update()
    {
        if (player == null)
        {
            //It had to happen :(
            Destroy(gameObject);
            return;
        }

		float distance = Vector3.Distance(player.transform.position, transform.position);

        if (distance < 1.5f)
        {
            if (!PickedUp)
            {
                player.CurrentWeaponAmmoCount.Set(player.CurrentWeaponAmmoCount.Get() + 5);
                // Set before the sound and the destroy step, so the bonus is granted only once
                // while the object stays in range.
                PickedUp = true;
                ammo.Play();
                TryDestroy();
            }
        }
    }

    void TryDestroy()
    {
        // A delayed call can arrive after the component is gone, and Unity's overloaded == treats
        // a destroyed object as null.
        if (this == null)
        {
            return;
        }

        if (!GetComponent<AudioSource>().isPlaying)
        {
            vp_Utility.Destroy(gameObject.transform.parent.gameObject);
        }
        else
        {
            vp_Timer.In(1.0f, TryDestroy);
        }
    }
}
