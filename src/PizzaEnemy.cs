/*
 * Drives a billboard sprite enemy whose look is picked from a sprite-sheet texture: the row
 * follows animation time, and the column follows the camera's angle to the enemy. Start registers
 * with the HealthHandler so that handleDamage is called on hits, starts wandering and shows the
 * walk sheet. Every frame, Update refreshes the player position flattened to the enemy's height,
 * sets movement speed and facing, and notes death. It then calls UpdateAnimation, which advances
 * frames, deals melee damage or fires projectiles on chosen frames, and switches between walk,
 * melee, ranged, pain and death. The RangedTimer coroutine arms ranged attacks.
 */
using UnityEngine;
using UnityEngine.Audio;
using System.Collections;

public class PizzaEnemy : MonoBehaviour, IHandlesHealth {
	
	/// <summary>
	/// Sprite-sheet frames advanced per second.
	/// </summary>
	public float AnimationSpeed = 4f;
	public float AttackRange = 5f;
	public float DamageRange = 4f;
	public float TookDamageTimer = .2f;
	/// <summary>
	/// Frame at which melee damage is checked; with -1 no damage is dealt. SecondAttackFrame does
	/// the same for spawning the projectile.
	/// </summary>
	public float PlayerAttackFrame = -1f;
	public float SecondAttackFrame = -1f;
	public float Damage = 15f;
	public float MinRangedAttackDist = 6f;
	public float minRangedTime = 2f;
	public float maxRangedTime = 5f;
	float DistToPlayer = 100f;
	
	public int painFrame = 1;

	public float CurrentAngle;
	
	/// <summary>
	/// Sheet layout: ignored rows and columns count toward the cell size but are never selected.
	/// Example: 8 columns and 0 ignored give a cell width of 0.125.
	/// </summary>
	[System.Serializable]
	public struct Animations {
		public Texture Anim;
		public int Rows, Columns, RowsToIgnore, ColumnsToIgnore;
	}
	
	/// <summary>
	/// Dead and Attacking are set only by SetAnimation, apart from the death check in Update.
	/// </summary>
	private bool Dead = false;
	
	private bool TakingDamage = false;
	protected float _DamageTimer = 0f;

	private Quaternion FacingDirection;
	private bool DidFirstAttack, DidSecondAttack;

	public Animations WalkingAnimation, AttackAnimation, RangedAnimation, DeathAnimation;

	public bool UsesRangedAttack;
	protected bool ShouldRangedAttack;
	public GameObject RangedProjectile;

	private Animations CurrentAnimation;
	private float CurrentFrame;

	private MeshRenderer Rend;
	private float FrameWidth, FrameHeight;
	private HealthHandler hh;
	private bool Attacking;

	Vector3 AdjustedPlayerPos;

	Enemy_Path m_enemyPath;
	Enemy_EventHandler eventHandler;
	Enemy_Controller enemyController;
	
	public bool useWander = true;

	float defaultSpeed;

	void Start () {
		hh = GetComponent<HealthHandler>();
		hh.declareInterest(this);

		m_enemyPath = GetComponent<Enemy_Path>();
		eventHandler = GetComponent<Enemy_EventHandler>();
		enemyController = GetComponent<Enemy_Controller>();

		defaultSpeed = enemyController.MotorAcceleration;

		if(m_enemyPath.target == null)
			m_enemyPath.target = PizzaManController.ThePizzaMan.transform;

		if(useWander)
			vp_Timer.In(0.5f, delegate { eventHandler.Wander.Start(); });

		Rend = GetComponentInChildren<MeshRenderer>();

		SetAnimation(WalkingAnimation);

		AdjustedPlayerPos = PizzaManController.ThePizzaMan.transform.position;
		AdjustedPlayerPos.y = transform.position.y;
	}

	protected void OnEnable () {
		if(UsesRangedAttack) StartCoroutine(RangedTimer());
	}

	bool StillAndFiring = false;

	void Update () {
		StillAndFiring = false;
		if (PizzaManController.ThePizzaMan == null) return;
		AdjustedPlayerPos = PizzaManController.ThePizzaMan.transform.position;
		AdjustedPlayerPos.y = transform.position.y;

		if (m_enemyPath != null){
			if (m_enemyPath.CurrentPath != null){
				// A two-point path shorter than 1 unit means the pathfinder gives no route. Beyond
				// 5 units, a ranged enemy then stands and fires, a melee one is forced to aggro,
				// and both face the player.
				if(m_enemyPath.CurrentPath.vectorPath.Count == 2 && m_enemyPath.CurrentPath.GetTotalLength() < 1f) {
					if (Vector3.Distance(transform.position, AdjustedPlayerPos) > 5) {
						if (UsesRangedAttack)
							StillAndFiring = true;
						else
							enemyController.ForceAggro(PizzaManController.ThePizzaMan.transform);
						transform.rotation = Quaternion.LookRotation(AdjustedPlayerPos - transform.position, Vector3.up);
					}
				}
			}
		}
		
		if (eventHandler.Wander.Active && enemyController.HasBeenAudioAggrod) eventHandler.Seek.Start();
		
		// Pain lasts TookDamageTimer seconds, then the walk sheet is restored.
		if(TakingDamage){
			_DamageTimer += Time.deltaTime;
			if(_DamageTimer > TookDamageTimer){
				_DamageTimer = 0f;
				TakingDamage = false;
				SetAnimation(WalkingAnimation);
			}
		}

		// The enemy moves only while its walk sheet is shown and it is not standing to fire; any
		// other animation halts the motor.
		if (CurrentAnimation.Anim == WalkingAnimation.Anim && !StillAndFiring) {
			enemyController.MotorAcceleration = defaultSpeed;
		} else {
			enemyController.MotorAcceleration = 0f;
			enemyController.Stop();
		}

		DistToPlayer = Vector3.Distance(transform.position, AdjustedPlayerPos);

		// Out of melee range and not attacking, it keeps its own heading; otherwise it faces the
		// player, which changes the view column chosen.
		if (DistToPlayer > DamageRange && !Attacking) {
			FacingDirection = Quaternion.LookRotation(transform.forward, Vector3.up);
		} else {
			FacingDirection = Quaternion.LookRotation(AdjustedPlayerPos - transform.position, Vector3.up);
		}

		if(Dead == false && hh.health <= 0){
			Dead = true;
			SetAnimation(DeathAnimation);
			if(!SeededRandom.isEmptyOrNull(SFX_Death))
				Strafe_Utils.PlayAudioAt(SeededRandom.GetSeededRandom(SFX_Death, Random.value), transform.position, 1f, 5f, 0f, mixer);
		}
		
		UpdateAnimation();
	}

	/// <summary>
	/// The countdown is random between minRangedTime and maxRangedTime, or 1 second if the enemy
	/// was standing to fire at the start of the cycle. It is frozen only when the enemy is not
	/// aggroed, not armed and not standing to fire. At zero it arms a ranged attack if the player
	/// lies within 45 degrees of the facing, then starts a fresh cycle.
	/// </summary>
	IEnumerator RangedTimer () {
		float timer = Random.Range(minRangedTime, maxRangedTime);
		if (StillAndFiring) timer = 1;
		while (timer > 0) {
			if (enemyController != null){
				if (ShouldRangedAttack || !enemyController.HasBeenAudioAggrod) {
					if (!StillAndFiring && !ShouldRangedAttack)
						yield return new WaitForEndOfFrame();
					else{
						timer -= Time.deltaTime;
						yield return new WaitForEndOfFrame();
					}
				}else{
					timer -= Time.deltaTime;
					yield return new WaitForEndOfFrame();
				}
			}else{
				timer -= Time.deltaTime;
				yield return new WaitForEndOfFrame();
			}
		}
		Quaternion heading = Quaternion.LookRotation((AdjustedPlayerPos - transform.position).normalized, Vector3.up);
		Quaternion forward = Quaternion.LookRotation(transform.forward, Vector3.up);
		float angle = Quaternion.Angle(heading, forward);
		if (angle < 45) {
			ShouldRangedAttack = true;
		}
		StartCoroutine(RangedTimer());
	}

	/// <summary>
	/// With pain true, Dead, Attacking and the current frame are kept, so the death sheet can be
	/// shown as a hurt pose. Otherwise the death sheet restarts at frame 1 and other sheets at
	/// frame 0.
	/// </summary>
	void SetAnimation (Animations anim, bool pain = false) {
		if(!pain){
			if(anim.Anim == DeathAnimation.Anim){
				Dead = true;
				Attacking = false;
			}else if(anim.Anim == AttackAnimation.Anim){
				Dead = false;
				Attacking = true;
			}else{
				Dead = false;
				Attacking = false;
			}
		}
		
		CurrentAnimation = anim;
		
		Rend.material.mainTexture = CurrentAnimation.Anim;
		FrameWidth = 1f / (CurrentAnimation.Columns + CurrentAnimation.ColumnsToIgnore);
		FrameHeight = 1f / (CurrentAnimation.Rows + CurrentAnimation.RowsToIgnore);
		Rend.material.mainTextureScale = new Vector2(FrameWidth, FrameHeight);
		
		if(!pain){
			if(Dead == true){
				CurrentFrame = 1f;
			}else{
				CurrentFrame = 0f;
			}
		}
	}

	/// <summary>
	/// Melee damage lands only if the player is still within DamageRange on the attack frame.
	/// </summary>
	void HurtPlayer () {
		if (Vector3.Distance(transform.position, AdjustedPlayerPos) <= DamageRange) {
			PizzaManController.ThePizzaMan.MyHealth.sendDamage(transform.gameObject, PizzaManController.ThePizzaMan.MyHealth, "Enemy", Damage, false);
		}
	}
	
	public AudioClip[] SFX_DamageTaken;
	public AudioClip[] SFX_Death;
	public AudioClip[] SFX_Melee;
	public AudioClip[] SFX_Ranged;
	public AudioMixerGroup mixer;
	
	void UpdateAnimation () {
		// Frame 0 marks a new loop, so each attack frame can fire once per loop.
		if(CurrentFrame == 0f) {
			DidFirstAttack = false;
			DidSecondAttack = false;
		}
		
		if (!TakingDamage) CurrentFrame += Time.deltaTime * AnimationSpeed;
		else {
			SetAnimation(DeathAnimation, true);
			CurrentFrame = painFrame;
		}
		
		if (CurrentAnimation.Anim == AttackAnimation.Anim && PlayerAttackFrame != -1 && !DidFirstAttack && CurrentFrame >= PlayerAttackFrame) {
			DidFirstAttack = true;
			HurtPlayer();
		}

		if (CurrentAnimation.Anim == RangedAnimation.Anim && SecondAttackFrame != -1 && !DidSecondAttack && CurrentFrame >= SecondAttackFrame) {
			DidSecondAttack = true;
			// Fires from 1.5 units up, aimed at the point 1.5 units above the player.
			Instantiate(RangedProjectile, transform.position + Vector3.up * 1.5f, Quaternion.LookRotation(((PizzaManController.ThePizzaMan.transform.position + Vector3.up * 1.5f) - (transform.position + Vector3.up * 1.5f)).normalized));
		}
		
		if (!Dead && !TakingDamage) {
			Vector3 dir = transform.position - PizzaManController.ThePizzaMan.myCamera.mainCamera.transform.position;
			Quaternion newDir = Quaternion.Inverse(FacingDirection) * Quaternion.LookRotation(dir.normalized);
			
			// eulerAngles.y lies in 0..360, so this is 202.5..562.5 before wrapping into 0..360. The extra 22.5 centres each
			// 45-degree sector. Example: y 0 gives 4.5, floor 4, so column Columns-4.
			CurrentAngle = newDir.eulerAngles.y + 202.5f;
			if(CurrentAngle >= 360f) CurrentAngle -= 360f;
			
			// Wrapping at Rows - 1 leaves the last row unused. Row offset example: frame 0 with a
			// cell height of 0.25 gives y 0.75, the top row.
			if(CurrentFrame >= CurrentAnimation.Rows - 1) CurrentFrame = 0f;

			int Col = CurrentAnimation.Columns - Mathf.Abs(Mathf.FloorToInt(CurrentAngle / 45f));
			Rend.material.mainTextureOffset = new Vector2(Col * FrameWidth, 1f - (Mathf.FloorToInt(CurrentFrame) + 1) * FrameHeight);
		}else{
			// Death and pain play along the bottom row, holding at the last column. Reaching it
			// exactly removes this component, leaving that frame on screen.
			if(CurrentFrame >= CurrentAnimation.Columns) CurrentFrame = CurrentAnimation.Columns - 1;
			Rend.material.mainTextureOffset = new Vector2(Mathf.FloorToInt(CurrentFrame) * FrameWidth, 0f);
			if(CurrentFrame == CurrentAnimation.Columns - 1) Destroy(this);
		}
		
		if (CurrentAnimation.Anim == AttackAnimation.Anim || CurrentAnimation.Anim == RangedAnimation.Anim) {
			// Attack loops are only left at frame 0; the immediate re-run draws the new sheet in
			// the same frame.
			if(CurrentFrame == 0 && DistToPlayer > AttackRange) {
				SetAnimation(WalkingAnimation);
				UpdateAnimation();
				return;
			}
		}
		
		// Melee starts only at the start of a walk loop with the player within AttackRange.
		if(CurrentAnimation.Anim == WalkingAnimation.Anim && CurrentFrame == 0 && DistToPlayer <= AttackRange) {
			SetAnimation(AttackAnimation);
			if(!SeededRandom.isEmptyOrNull(SFX_Melee))
				Strafe_Utils.PlayAudioAt(SeededRandom.GetSeededRandom(SFX_Melee, Random.value), transform.position, 1f, 5f, 0f, mixer);
			UpdateAnimation();
			return;
		}

		// Using the ranged attack clears the armed flag, so each timer cycle yields at most one
		// shot; it needs the player at least MinRangedAttackDist away.
		if(UsesRangedAttack && !Dead && !TakingDamage && ShouldRangedAttack && DistToPlayer >= MinRangedAttackDist) {
			ShouldRangedAttack = false;
			SetAnimation(RangedAnimation);
			if(!SeededRandom.isEmptyOrNull(SFX_Ranged))
				Strafe_Utils.PlayAudioAt(SeededRandom.GetSeededRandom(SFX_Ranged, Random.value), transform.position, 1f, 5f, 0f, mixer);
			UpdateAnimation();
			return;
		}
	}

	public virtual void OnControllerColliderHit(ControllerColliderHit hit){
		if(!eventHandler.Wander.Active) return;
		// While wandering, bumping into an object on layer 24 restarts the wander behaviour.
		if(hit.collider.gameObject.layer == 24){			
			eventHandler.Wander.Stop();
			eventHandler.Wander.Start();
		}
	}

	public void handleDamage (ref HealthHandler.DamageInfo damageInfo) {
		// Only non-lethal hits start pain. Example: health 30 and damage 15 leaves 15 and starts
		// pain, while damage 30 does not; Update then sees the death. Aggro and the hurt sound
		// happen once per pain window.
		if(hh.health - damageInfo.Damage > 0){
			if (!TakingDamage){
				enemyController.sendAudioAggro(100, null, "Default"); 
				Strafe_Utils.applyAudioAggro(this.transform.position, 10f, 1f, null); 
				TakingDamage = true;
				if (!SeededRandom.isEmptyOrNull(SFX_DamageTaken))
					Strafe_Utils.PlayAudioAt(SeededRandom.GetSeededRandom(SFX_DamageTaken, Random.value), transform.position, 1f, 5f, 0f, mixer);
			}
		}
	}
}
