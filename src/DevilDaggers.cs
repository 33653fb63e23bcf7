/*
 * Turns one shoot button into two weapons on the inherited shooter: a quick tap fires a shotgun
 * blast on release, and holding past a short threshold switches to rapid fire with a looping
 * sound. Before each shot, the code rewrites the base class's projectile, count, rate, spread,
 * recoil and sound fields and then calls base.Fire, so those fields hold whichever mode fired
 * last. lastFire paces both modes, and fireTimer measures how long the button is held. Fire is
 * overridden as empty, so shots come only from the explicit base.Fire calls in Update.
 */
using UnityEngine;
using UnityEngine.Audio;

public class DevilDaggers : StrafeShotGunShooter {
    //Rapid fire
    public  GameObject rapidBullet;
    public  AudioClip rapidFireAudio;
    private float rapidFiringRate = 0.08f;
    private int rapidCount = 1;
    private float rapidSpread = 7.5f;
    private float rapidRecoil = -0.025f;
    //ShotGun
    public  GameObject shotBullet;
    public  AudioClip shotFireAudio;
    private float shotFiringRate = 0.77f;
    private int shotCount = 10;
    private float shotSpread = 14;
    private float shotRecoil = -0.085f;
    /// <summary>
    /// Hold time in seconds: a release at or below it counts as a shotgun tap, and a longer hold
    /// switches to rapid fire.
    /// </summary>
    private float shotgunLimit = 0.2f;
    //Temp shit
    private float fireTimer = 0;
    private float lastFire = 0;
    private bool rapidFire = false;
    private AudioSource audioPlaying;
    public AudioMixerGroup mixer;

    protected override void Update()
    {
        base.Update();
        if (Time.timeScale > 0)
        {
            lastFire += Time.deltaTime;
            //shoot shotgun
            if (fireTimer <= shotgunLimit)
            {
                if (lastFire >= shotFiringRate)
                {
                    if (Input.GetButtonUp("Shoot"))
                    {
                        fireTimer = 0;
                        ProjectilePrefab = shotBullet;
                        ProjectileCount = shotCount;
                        ProjectileFiringRate = shotFiringRate;
                        ProjectileSpread = shotSpread;
                        MotionPositionRecoil.z = shotRecoil;
                        SoundFire = shotFireAudio;
                        lastFire = 0;
                        base.Fire();
                    }
                }
            }
            if (Input.GetButton("Shoot"))
            {
                fireTimer += Time.deltaTime;
                //loop audio
                if (fireTimer > shotgunLimit)
                {
                    if (audioPlaying == null)
                        audioPlaying = Strafe_Utils.PlayAudioAt(rapidFireAudio, transform.position, 1, 1, 0, mixer, true, 1, 1.01f, 0);
                    else
                      audioPlaying.transform.position = transform.position;
                }
                //shoot rapid
                if (fireTimer > shotgunLimit)
                {
                    if (lastFire >= rapidFiringRate)
                    {
                        rapidFire = true;
                        ProjectilePrefab = rapidBullet;
                        ProjectileCount = rapidCount;
                        ProjectileFiringRate = rapidFiringRate;
                        ProjectileSpread = rapidSpread;
                        MotionPositionRecoil.z = rapidRecoil;
                        // Rapid shots pass no per-shot sound, because the looped clip started
                        // above covers them.
                        SoundFire = null;
                        lastFire = 0;
                        base.Fire();
                    }
                }
            }
            else
            {
                //stop audio
                if (audioPlaying != null)
                    Destroy(audioPlaying.gameObject);
                // The reset runs after the shotgun check, so on the release frame the tap test
                // still sees the full hold time.
                fireTimer = 0;
            }
            //delay time btw bullet and shotgun
            if (rapidFire)
            {
                if (Input.GetButtonUp("Shoot"))
                {
                    rapidFire = false;
                    // Setting lastFire to the shotgun interval lets the next tap fire the shotgun
                    // immediately after rapid fire ends.
                    lastFire = shotFiringRate;
                }
            }
        }
    }
    protected override void Fire()
    {
    }
}
