/*
 * Holds the player's powerup flags, which pickups set, and applies their effects. Start stores the
 * player's baseline motor values and registers with the player's health and event handlers. Update
 * applies Steroids and the air jump from JumpBoots, and handleDamage lets Poncho cancel damage.
 */
using UnityEngine;

public class powerups : MonoBehaviour, IHandlesHealth {

	public bool JumpBoots;
	public bool J_use;

    public bool Poncho;
    public bool P_use;

	public bool friendlyTurret;
	public bool f_Use;

	public bool Steroids;
	public bool s_Use;

	private StrafeMan_Controller player;

	public float startexel;
	public float startDamp;
	public float startAirControl;
	public float strafeSpeed;
	private vp_FPPlayerEventHandler playerEventHander;

	// Use this for initialization
	void Start () {
		playerEventHander = GetComponent<vp_FPPlayerEventHandler>();
		player = FindObjectOfType<StrafeMan_Controller>();	
		startDamp = player.MotorDamping;
		startAirControl = player.MotorAirSpeed;
		player.GetComponent<HealthHandler>().declareInterest(this, 0);
		startexel = player.MotorAcceleration;
		player.EventHandler.Register (this);
	}



	/// <summary>
	/// On a grounded jump, strafeSpeed is seeded at 0.31 once. Air speed drops by 0.001 on the
	/// first jump from baseline and by 0.2 on each later one.
	/// </summary>
	void OnStart_Jump()
	{
		if (player.Grounded && Input.GetButtonDown("Jump")) 
		{
			if (strafeSpeed == 0)
			{
				strafeSpeed = strafeSpeed + 0.31f;
			}
			if (player.MotorAirSpeed == startAirControl) 
			{
				player.MotorAirSpeed = player.MotorAirSpeed - 0.001f;
			}
			else
			{
				player.MotorAirSpeed = player.MotorAirSpeed - 0.2f;
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
		// Comparing with the stored baseline means the 1.5x boost applies once, while acceleration
		// still equals its starting value.
		if (s_Use && player.MotorAcceleration == startexel) 
		{
			player.MotorAcceleration *= 1.5f;
		}
		if (JumpBoots) {
			if (player.Grounded) {
				J_use = false;
			}

			// J_use limits the air jump to one per stretch in the air; touching ground resets it.
			if (!player.Grounded && Input.GetButtonDown("Jump") && !J_use){

				StrafeMan_Controller.playerComponent.setLastGroundHitY(this.transform.position.y);
				J_use = true;
				player.doubleJump(1);
				
			}
		}
	}
	void FixedUpdate()
	{
	}
	public void handleDamage(ref HealthHandler.DamageInfo info){
        if (Poncho)
        {
            // Only damage whose source is exactly "Orange" is zeroed; other sources pass through
            // unchanged.
            if (info.Source == "Orange")
            {
                info.Damage = 0;
            }
        }
	}
}
