/*
 * Mirrors the barrel's health into the Animator's Health integer every frame. On the first frame
 * health drops below 1, it plays the explosion sound and damages every HealthHandler found within
 * ExplosionRadius.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.Audio;

public class LuftBarrel : MonoBehaviour {

    Animator animator;
    HealthHandler myHealth;
    bool dead;

    public float ExplosionRadius = 5;
    public int explosionDamage = 50;
    
    public AudioClip explosion;
    public AudioMixerGroup mixer;
	// Use this for initialization
	void Start () {
        animator = gameObject.GetComponent<Animator>();
        myHealth = gameObject.GetComponent<HealthHandler>();

        animator.SetInteger("Health", (int)(myHealth.health));
	}
	
	// Update is called once per frame
	void Update () {
        // The cast truncates, so 0.5 health shows as 0 while still counting as below 1.
        animator.SetInteger("Health", (int)(myHealth.health));

        if (!dead && myHealth.health < 1)
        {
            Strafe_Utils.PlayAudioAt(explosion, transform.position, 1, 6, 0, mixer);
            explode();
        }
	}

    void explode()
    {
        // Set before any damage is dealt so that later frames don't explode again.
        dead = true;
        Collider[] hit = Physics.OverlapSphere(transform.position, ExplosionRadius);
        for (int i = 0; i < hit.Length; i++)
        {
            Debug.Log(hit[i].gameObject);
            // Runs once per collider, so an object with several colliders inside the radius
            // receives the damage several times.
            HealthHandler hh = HealthHandler.getHandler(hit[i].gameObject);
            if (hh != null)
                hh.sendDamage(this.gameObject, hh, "LuftBarrel", explosionDamage);
                     
            
        }
    }
}
