/*
 * Opens a safe that sprays credit pickups and then one powerup. The most recent safe to run Start
 * becomes the static _Safe, so SecretWon and MoveSafe act on that instance and do nothing before
 * any safe has started. OpenSafe picks a powerup and starts SpitCredits. SpitCredits waits 3
 * seconds, plays the jingle and animation, and launches numberOfCredits zero-value credits one at
 * a time, spaced by spawnDelays fixed steps, before launching the powerup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

public class ArcadeSafeOpen : MonoBehaviour
{
    public Animation anim;
    public GameObject credits;
    public GameObject[] powerups;
    private GameObject chosenPowerup;
    public int numberOfCredits = 25;
    public float drag;
    public float popForce = 10f;
    public float powerupPopForce = 10f;
    public float spread = 0.05f;
    public float extraGrav;
    public float extraGravPowerup;
    public int spawnDelays = 5;
    public AudioMixerGroup mixer;

    protected static ArcadeSafeOpen _Safe;
    protected AudioClip _Jingle;

    public static bool RatsMapWon = false;

    public static void SecretWon()
    {
        if(_Safe != null)
        {
            _Safe.OpenSafe();
        }
    }

    public static void MoveSafe(Vector3 GlobalMove)
    {
        if(_Safe != null)
        {
            _Safe.transform.position += GlobalMove;
        }
    }

    private void Start()
    {
        _Safe = this;
    }

    

    public void OpenSafe()
    {
        // The integer Random.Range excludes its upper bound, so only entries 0 to 2 can be chosen,
        // and powerups needs at least three entries.
        this.chosenPowerup = this.powerups[UnityEngine.Random.Range(0, 3)];
        base.StartCoroutine(SpitCredits());
    }

    public IEnumerator SpitCredits()
    {
        yield return new WaitForSeconds(3f);
        Strafe_Utils.PlayAudioAt("SafeOpenJingle", base.transform.position, 1f, 5f, 0f, this.mixer, true, 1f, 1.01f, 0uL);
        this.anim.Play();
        int i = this.numberOfCredits;
        while(i > 0)
        {
            GameObject cred = UnityEngine.Object.Instantiate(this.credits, base.transform.position, UnityEngine.Random.rotation) as GameObject;
            // Each credit spawns 0.275 units up and 0.25 units toward -right, the same side its
            // launch force points.
            cred.transform.position += base.transform.up * 0.275f;
            cred.transform.position += base.transform.right * -0.25f;
            cred.layer = LayerNumber.Static;
            cred.GetComponent<Credits>().SetValue(0);
            Rigidbody rb = cred.GetComponent<Rigidbody>();
            rb.drag += this.drag;
            // The x offset lies within ±spread/2, y within 0 to spread/4, and z within ±spread.
            // For example, spread 0.05 gives x ±0.025, y 0 to 0.0125 and z ±0.05.
            Vector3 rand = new Vector3(UnityEngine.Random.Range(-this.spread / 2.0f, this.spread / 2.0f),UnityEngine.Random.Range(0.0f,this.spread / 4.0f), UnityEngine.Random.Range(-this.spread, this.spread));
            // VelocityChange ignores mass, so every credit starts with this velocity directly, and
            // the 0.75 up term tilts the launch upward.
            rb.AddForce((-this.transform.right + rand + base.transform.up * 0.75f) * this.popForce * 1f, ForceMode.VelocityChange);
            GravityModifier grav = cred.AddComponent<GravityModifier>();
            grav.Multiplier = extraGrav;
            // With the default of 5, consecutive credits leave five physics steps apart.
            for(int k = 0; k < this.spawnDelays; k++)
            {
                yield return new WaitForFixedUpdate();
            }
            i--;
        }

        GameObject powerup = UnityEngine.Object.Instantiate(this.chosenPowerup, base.transform.position, Quaternion.identity) as GameObject;
        powerup.transform.position += base.transform.up * 0.275f;
        powerup.transform.position += base.transform.right * -0.4f;
        powerup.layer = LayerNumber.Static;
        Rigidbody rbp = powerup.GetComponent<Rigidbody>();
        rbp.drag += this.drag;
        rbp.AddForce((-this.transform.right + base.transform.up * 0.75f) * this.powerupPopForce * 1f, ForceMode.VelocityChange);
        // A small random torque, within ±0.1 on each axis, makes the powerup tumble.
        Vector3 rand2 = new Vector3(UnityEngine.Random.Range(-0.1f, 0.1f), UnityEngine.Random.Range(-0.1f, 0.1f), UnityEngine.Random.Range(-0.1f, 0.1f));
        rbp.AddTorque(rand2);
        GravityModifier grav2 = powerup.AddComponent<GravityModifier>();
        grav2.Multiplier = extraGravPowerup;
    }

}
