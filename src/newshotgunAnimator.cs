/*
 * Drives a HealthScaler's h from the current weapon's ammo count every frame.
 */
using UnityEngine;

public class newshotgunAnimator : MonoBehaviour
{
    HealthScaler scale;
    vp_FPPlayerEventHandler player;
    // Use this for initialization
    void Start()
    {
        scale = GetComponent<HealthScaler>();
        player = this.gameObject.GetComponentInParent<vp_FPPlayerEventHandler>();
    }

    // Update is called once per frame
    void Update()
    {
        if (player != null && scale != null)
        {
            int currentammo = player.CurrentWeaponAmmoCount.Get(); // count
            // h is ammo minus 10, capped at 0: 4 rounds gives -6, and 12 gives 0.
            scale.h = currentammo - 10;
            if (scale.h > 0)
            {
                scale.h = 0;
            }
        }
    }
}
