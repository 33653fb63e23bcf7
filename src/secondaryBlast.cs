/*
 * In Start, spawns a burst of shotCount bullets with random rotations and then triggers the
 * attached Exploder.
 */
using UnityEngine;

public class secondaryBlast : MonoBehaviour
{
    public GameObject bullet;
    public GameObject forceMuzzle;
    public Vector3 dir;
    public int shotCount = 10;
    public float damageMultiplier = 10f;

    protected Exploder exploder;
    // Use this for initialization
    void OnEnable()
    {
        // Cached here because OnEnable runs before Start, which needs the Exploder.
        if (exploder == null)
        {
            exploder = GetComponent<Exploder>();
        }

         
    }

    void Start()
    {
        for (int i = 0; i < shotCount; ++i)
        {
            if (bullet != null)
            {
                // The spawn point is half of dir ahead of this object, and each pellet is given
                // this object as its muzzle.
                var go = vp_Utility.Instantiate(bullet, ((transform.position) - (-dir * 0.5f)), Random.rotation) as GameObject;
                ShotgunSecondaryBullet lilTrail = go.GetComponent<ShotgunSecondaryBullet>();
                if(lilTrail != null)
                {
                    lilTrail.ForcedMuzzle = gameObject;
                }
            }
        }

        exploder.Explode();
    }


}
