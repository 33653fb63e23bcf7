/*
 * Reacts to damage on the object's root. Each health change restarts a short rotation offset that
 * eases from rot toward zero. Crossing a hitStunPercentage band of max health starts a 0.2 s stun,
 * which raises the Enemy_Controller's MotorDamping and, when the enemy is grounded or has no
 * controller, plays the Animator slightly backwards. Both are restored when the stun ends. The
 * work runs in LateUpdate so the offset applies after animation.
 */
using UnityEngine;
using DG.Tweening;

public class SpineBlaster : MonoBehaviour {

    public bool apply;    

    protected Animator myAnimator;
    private HealthHandler myHealth;

    protected Enemy_Controller ec;    
   
    public float t;
    public float prevHealth;
    

    protected float stunTimer;
    protected float maxHealth;
    public float hitStunPercentage = 0.33f;
    
    protected float ec_baseDamp = -1;
    

    public Vector3 rot = Vector3.zero;

    protected virtual void Start()
    {
        myHealth = gameObject.transform.root.gameObject.GetComponentInChildren<HealthHandler>();
        myAnimator = gameObject.transform.root.gameObject.GetComponentInChildren<Animator>();       
        t = -1;
        prevHealth = myHealth.health;
        maxHealth = myHealth.health;
        ec = gameObject.transform.root.gameObject.GetComponentInChildren<Enemy_Controller>();
        if (ec != null)
            ec_baseDamp = ec.MotorDamping;
    }


    protected virtual void LateUpdate()
    {
        if (myAnimator == null)
            return;
        //are we getting shot?
        if(myHealth.health != prevHealth)
        {
            // Restarts the rotation. The check below compares band numbers: with a max of 100 and
            // a 0.33 band, 90 is in band 3 and 60 in band 2, so 90 to 60 stuns, while 90 to 80
            // stays in band 3.
            t = 0;    
            
            //did we take enough damage to pause?
            if (Mathf.Ceil(prevHealth / maxHealth / hitStunPercentage) != Mathf.Ceil(myHealth.health / maxHealth / hitStunPercentage))
            {
                //floating it
                if (ec != null)
                {
                    if(ec.Grounded)
                    {
                        stunTimer = 0.2f;
                        myAnimator.speed = -0.1f;
                    }
                    ec.MotorDamping = 100;
                    stunTimer = 0.2f;
                }
                //hanging on a wall it
                else
                {
                    stunTimer = 0.2f;
                    myAnimator.speed = -0.1f;
                }
            }    
        }

        //add the rotation
        if (t != -1)
        {
            // t runs from 0 to 1 in about 0.22 s, after which -1 marks the offset as idle.
            t += Time.deltaTime*4.5f;                        
            Vector3 rotation = Vector3.Lerp(rot, Vector3.zero,Mathf.Clamp01(t));
            
            if (t > 1)
                t = -1;
            if(rot != Vector3.zero)
                transform.rotation = Quaternion.Euler(transform.rotation.eulerAngles + rotation);
        }

        // stunTimer starts at 0, so the first frame runs the restore path once.
        if(stunTimer != -1)
        {
            stunTimer -= Time.deltaTime;
            if(stunTimer < 0)
            {
                stunTimer = -1;
                if (ec != null)
                    ec.MotorDamping = ec_baseDamp;
                if (myAnimator != null)
                    myAnimator.speed = 1f;
            }
        }
        else
        {
            // While no stun is running, the baseline damping and animator speed are reapplied each
            // frame.
            if(ec != null && ec.MotorDamping != ec_baseDamp)
                ec.MotorDamping = ec_baseDamp;

            if (myAnimator != null && myAnimator.speed != 1f)
                myAnimator.speed = 1f;
        }

        prevHealth = myHealth.health;
    }

}
