/*
 * A pickup that raises the player's stats on touch and later shows a HUD icon animation. When the
 * player's root object enters the trigger, GivePowerUp runs once: it raises one stat by one (or
 * four stats for All), plays a non-positional sound, adds itself to the static StatQueue, and
 * hides its renderer and collider while keeping the object alive. PerformHudAnim starts a
 * coroutine that spawns icons under the player's HUD and reveals their two children with a size
 * bounce. The coroutine then fades the icons out, sets animDone and destroys the pickup object.
 */
using UnityEngine;
using UnityEngine.Audio;
using System.Collections;
using System.Collections.Generic;

public class StatUpgrade : MonoBehaviour
{
    /// <summary>
    /// Selects which stats GivePowerUp raises and which HUD animation runs.
    /// </summary>
    public UpgradeType upgradeType;

	public AudioClip damageSound;
    public AudioClip accuracySound;
    public AudioClip capacitySound;
    public AudioClip firerateSound;
    public AudioClip genericSound;
    public AudioClip allSound;
    public AudioMixerGroup group;

    public GameObject icon;
    /// <summary>
    /// Icons shown one after another, one second each, for the All type.
    /// </summary>
    public GameObject[] AllIcons;

	[HideInInspector]
	public GameObject iconSpawned;
    private vp_FPPlayerEventHandler player;

    [HideInInspector]
    public bool animStarted = false;

    /// <summary>
    /// Set once the HUD animation ends, just before the pickup is destroyed.
    /// </summary>
    [HideInInspector]
    public bool animDone = false;

    /// <summary>
    /// Set in GivePowerUp so a second trigger entry grants nothing.
    /// </summary>
    private bool used;
    public enum UpgradeType
    {
        Damage,
        Capacity,
        Accuracy,
        FireRate,
        Shield,
        All
    }
    /// <summary>
    /// Shared by all pickups; each one adds itself when picked up, in pickup order.
    /// </summary>
    public static Queue<StatUpgrade> StatQueue = new Queue<StatUpgrade>();

    void Start()
    {
        // After 0.1 s the object goes on the World layer and stops colliding with the player's
        // collider, which needs a BoxCollider here.
        vp_Timer.In(.1f, delegate() 
        {
            gameObject.layer = LayerNumber.World;

            Physics.IgnoreCollision(GetComponent<BoxCollider>(), StrafeMan_Controller.playerGameObject.GetComponent<Collider>());
        });
        
    }
    void OnTriggerEnter(Collider c)
    {
        // Only colliders whose root is the player object count.
        if (c.transform.root.gameObject != StrafeMan_Controller.playerGameObject)
            return;

        GivePowerUp();

    }

    private void GivePowerUp()
    {
        if (used)
            return;
        StrafeMan_Controller.playerComponent.DoPickUpPulse();
        StatQueue.Enqueue(this);
        player = StrafeMan_Controller.playerComponent.myEventHandler;
        switch (upgradeType)
        {
            case UpgradeType.Damage:
                // Each single type adds one to its own stat; Shield plays genericSound.
                player.DamageStat.Set(player.DamageStat.Get() + 1);
                AudioSource prefab1 =Strafe_Utils.PlayAudioAt(damageSound, transform.position, 0.6f, 3f, 0f, group, true, 1f, 1.01f,0ul);
                prefab1.dopplerLevel = 0f;
                prefab1.spread = 180f; 
                // A spatialBlend of 0 plays the clip as 2D, and zero doppler with 180 spread
                // removes the effects of movement and direction.
                prefab1.spatialBlend = 0f;

               
               break;
		    case UpgradeType.Accuracy:
                player.AccuracyStat.Set(player.AccuracyStat.Get() + 1);
                AudioSource prefab2 =Strafe_Utils.PlayAudioAt(accuracySound, transform.position, 0.6f, 3f, 0f, group, true, 1f, 1.01f,0ul);
                prefab2.dopplerLevel = 0f;
                prefab2.spread = 180f; 
                prefab2.spatialBlend = 0f;
                break;
            case UpgradeType.Capacity:
                player.CapacityStat.Set(player.CapacityStat.Get() + 1);
                AudioSource prefab3 =Strafe_Utils.PlayAudioAt(capacitySound, transform.position, 0.6f, 3f, 0f, group, true, 1f, 1.01f,0ul);
                prefab3.dopplerLevel = 0f;
                prefab3.spread = 180f; 
                prefab3.spatialBlend = 0f;
                break;
            case UpgradeType.Shield:
                player.ShieldStat.Set(player.ShieldStat.Get() + 1);
                AudioSource prefab4 =Strafe_Utils.PlayAudioAt(genericSound, transform.position, 0.6f, 3f, 0f, group, true, 1f, 1.01f,0ul);
                prefab4.dopplerLevel = 0f;
                prefab4.spread = 180f; 
                prefab4.spatialBlend = 0f;
                break;
            case UpgradeType.FireRate:
                player.FireRateStat.Set(player.FireRateStat.Get() + 1);
                AudioSource prefab5 =Strafe_Utils.PlayAudioAt(firerateSound, transform.position, 0.6f, 3f, 0f, group, true, 1f, 1.01f,0ul);
                prefab5.dopplerLevel = 0f;
                prefab5.spread = 180f; 
                prefab5.spatialBlend = 0f;
                break;
            case UpgradeType.All:
			    // All raises accuracy, capacity, damage and fire rate but not shield.
			    player.AccuracyStat.Set(player.AccuracyStat.Get() + 1);
                player.CapacityStat.Set(player.CapacityStat.Get() + 1);
                player.DamageStat.Set(player.DamageStat.Get() + 1);
                player.FireRateStat.Set(player.FireRateStat.Get() + 1);
                AudioSource prefab6 =Strafe_Utils.PlayAudioAt(allSound, transform.position, 0.6f, 3f, 0f, group, true, 1f, 1.01f,0ul);
                prefab6.dopplerLevel = 0f;
                prefab6.spread = 180f; 
                prefab6.spatialBlend = 0f;
                break;
        }

        used = true;
        // The pickup is hidden rather than destroyed because the HUD coroutines run on this
        // component and destroy it when they finish.
        gameObject.GetComponent<Renderer>().enabled = false;
        gameObject.GetComponent<Collider>().enabled = false;
        if (upgradeType == UpgradeType.All )
        {
            // Only the All pickup is expected to carry a textureAnimator.
            gameObject.GetComponent<textureAnimator>().enabled = false;
        }
           
    
    }

    public void PerformHudAnim()
    {
        if (upgradeType != UpgradeType.All)
        {
            StartCoroutine(DoHudAnim());
        }
        else
        {
            StartCoroutine(DoHudAnimAll());
        }

    }


    private IEnumerator DoHudAnim()
    {
        iconSpawned = (GameObject)GameObject.Instantiate(icon);

        iconSpawned.transform.parent = StrafeMan_Controller.playerComponent.HudGameObject.transform;
        // Fixed local pose in the HUD's space.
        iconSpawned.transform.localPosition = new Vector3(3.34f, 1.82f, -2.85f);
        iconSpawned.transform.localRotation = Quaternion.Euler(8.546f, 239.432f, -34.208f);
        iconSpawned.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
        // Two seconds in total: child 1 appears on the second frame, child 0 once under 1.5 s, and
        // the last second fades out.
        float time = 2;

        // The icon needs at least two children, each with a Renderer.
        Renderer r1 = iconSpawned.transform.GetChild(1).GetComponent<Renderer>();
        Renderer r2 = iconSpawned.transform.GetChild(0).GetComponent<Renderer>();
        foreach (Transform child in iconSpawned.transform)
        {
            child.GetComponent<Renderer>().enabled = false;
        }


        while (time > 0)
        {
            if (time < 2)
            {
                if (!r1.enabled)
                {
                    StartCoroutine(SizeBounce(r1.gameObject.transform, .2f, .1f));
                }
                r1.enabled = true;
            }
            if (time < 1.5f)
            {
                if (!r2.enabled)
                {
                    StartCoroutine(SizeBounce(r2.gameObject.transform, .2f, .1f));
                }
                r2.enabled = true;
            }

            time -= Time.deltaTime;

            if (time < 1f)
            {
                foreach (Transform child in iconSpawned.transform)
                {
                    Renderer r = child.GetComponent<Renderer>();
                    // Alpha equals the remaining time, so 0.25 s left gives 25% opacity.
                    float alpha = Mathf.Lerp(0, 1, time);
                    Color c = new Color(1, 1, 1, alpha);
                    r.material.SetColor("_TintColor", c);
                }
            }

            yield return new WaitForEndOfFrame();
        }
        animDone = true;
        // This destroys the pickup, not the spawned icon.
        GameObject.Destroy(gameObject);
    }

    private IEnumerator DoHudAnimAll()
    {
        
        // Icons run one after another; each pass waits for its own second to run out.
        for (int i = 0; i < AllIcons.Length; i++)
        {
            iconSpawned = (GameObject)GameObject.Instantiate(AllIcons[i]);

            iconSpawned.transform.parent = StrafeMan_Controller.playerComponent.HudGameObject.transform;
            iconSpawned.transform.localPosition = new Vector3(3.34f, 1.82f, -2.85f);
            iconSpawned.transform.localRotation = Quaternion.Euler(8.546f, 239.432f, -34.208f);
            iconSpawned.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
            // Starting at one second makes both time tests true at once, so both children appear
            // and bounce on the first frame.
            float time = 1;

            Renderer r1 = iconSpawned.transform.GetChild(1).GetComponent<Renderer>();
            Renderer r2 = iconSpawned.transform.GetChild(0).GetComponent<Renderer>();
            foreach (Transform child in iconSpawned.transform)
            {
                child.GetComponent<Renderer>().enabled = false;
            }


            while (time > 0)
            {
                if (time < 2)
                {
                    if (!r1.enabled)
                    {
                        StartCoroutine(SizeBounce(r1.gameObject.transform, .2f, .1f));
                    }
                    r1.enabled = true;
                }
                if (time < 1.5f)
                {
                    if (!r2.enabled)
                    {
                        StartCoroutine(SizeBounce(r2.gameObject.transform, .2f, .1f));
                    }
                    r2.enabled = true;
                }

                time -= Time.deltaTime;

                if (time < .5f)
                {
                    foreach (Transform child in iconSpawned.transform)
                    {
                        Renderer r = child.GetComponent<Renderer>();
                        // Fades over the final half second, so 0.25 s left gives an alpha of 0.5.
                        float alpha = Mathf.Lerp(0, 1, time / .5f);
                        Color c = new Color(1, 1, 1, alpha);
                        r.material.SetColor("_TintColor", c);
                    }
                }

                yield return new WaitForEndOfFrame();
            }
        }
        animDone = true;
        GameObject.Destroy(gameObject);
    }

    /// <summary>
    /// Scales t up by maxIncrease over the first half of f seconds and back down over the second
    /// half.
    /// </summary>
    private IEnumerator SizeBounce(Transform t, float f, float maxIncrease)
    {
        Vector3 inSize = t.localScale;
        float inTime = f;
        float halfTime = f / 2.0f;

        while (f > 0)
        {
            f -= Time.deltaTime;

            // The wait comes before scaling, so the first size change shows a frame later.
            yield return new WaitForEndOfFrame();

            // add some size for the first half
            if (f > halfTime)
                t.localScale = inSize * Mathf.Lerp(1, 1 + 1 * maxIncrease, 1 - (f - halfTime) / halfTime);

            // Example: f of 0.2 and maxIncrease of 0.1 give a halfTime of 0.1, and at 0.15 or 0.05
            // remaining the scale is 1.05; once f reaches zero the Lerp clamps back to the
            // starting scale.
            if (f < halfTime)
                t.localScale = inSize * Mathf.Lerp(1, 1 + 1 * maxIncrease, (f) / halfTime);

        }
    }


}
