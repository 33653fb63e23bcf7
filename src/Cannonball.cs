/*
 * Drives a fired cannonball. One fixed step after it is enabled, it lights flame tiers according
 * to Speed and applies an impulse along the player camera's forward direction. Each fixed step
 * after that, it turns to face its velocity and sweeps a 0.35-radius sphere for flying enemies.
 * Every newly hit enemy and every collision calls TryExplode, which fires MyExploder and destroys
 * the ball if a random roll falls under ChanceToExplode or lifetime exceeds 7. When the ball
 * survives, the chance rises and the ball slows down.
 */
using UnityEngine;
using UnityEngine.Audio;
using System.Collections.Generic;

public class Cannonball : MonoBehaviour
{
	public GameObject[] Flames;
	public AudioClip BounceSFX;
	public AudioMixerGroup Mixer;
	private Collider[] CurrentHits;
	private float lifetime;
	private Exploder MyExploder;
	public Exploder EnemyExploder;
	private Rigidbody MyRB;
	[HideInInspector]
	public float Speed = 100f;
	public float ChanceToExplode = 0.2f;
	public float ChanceIncrementOnEnemies = 0.05f;
	public float ChanceIncrementOnBounce = 0.1f;
	public float BounceSlowdownMultiplier = 0.6f;
	public float EnemySlowdownMultiplier = 0.9f;
	private int CurrentBounces = 0;
	private List<HealthHandler> KilledEnemies = new List<HealthHandler>();

	void OnEnable()
	{
		MyExploder = (Exploder)GetComponent(typeof(Exploder));
		MyRB = (Rigidbody)GetComponent(typeof(Rigidbody));
		StartCoroutine(CheckCollisions());
	}

	System.Collections.IEnumerator CheckCollisions()
	{
		yield return new WaitForFixedUpdate();
		// The tiers stack. At Speed 430 the first three flames light (430 is over 375, 400 and
		// 425), and the fourth needs more than 450.
		if (Speed > 375f) Flames[0].SetActive(true);
		if (Speed > 400f) Flames[1].SetActive(true);
		if (Speed > 425f) Flames[2].SetActive(true);
		if (Speed > 450f) Flames[3].SetActive(true);
		MyRB.AddForce(StrafeMan_Controller.playerComponent.myCamera.transform.forward * Speed, ForceMode.Impulse);
		while (true)
		{
			transform.rotation = Quaternion.LookRotation(MyRB.velocity);
			transform.rotation = Quaternion.Euler(transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y - 90f, transform.rotation.eulerAngles.z);
			lifetime += Time.deltaTime;
			CurrentHits = Physics.OverlapSphere(transform.position, 0.35f, Strafe_Utils.OnlyTheseLayers(new int[] { LayerNumber.EnemiesFlying }));
			for (int i = 0; i < CurrentHits.Length; i++)
			{
				HealthHandler hand = HealthHandler.getHandler(CurrentHits[i].gameObject);
				// KilledEnemies stops an enemy that stays inside the sphere over several steps
				// from being rolled against or damaged again.
				if (hand != null && !KilledEnemies.Contains(hand))
				{
					KilledEnemies.Add(hand);
					// A successful roll has already scheduled this object's destruction, so the
					// coroutine stops. Otherwise the enemy takes 1000 damage, EnemyExploder fires,
					// and the chance then rises by 0.05 with the defaults.
					if (!TryExplode())
					{
						hand.sendDamage(gameObject, hand, "Cannonball", 1000f, true);
						EnemyExploder.Explode();
					}
					else yield break;
					ChanceToExplode += ChanceIncrementOnEnemies;
					MyRB.velocity *= EnemySlowdownMultiplier;
				}
			}
			yield return new WaitForFixedUpdate();
		}
	}

	void OnCollisionEnter(Collision col)
	{
		MyRB.velocity *= BounceSlowdownMultiplier;
		// Each collision turns off only the highest active flame, so the visuals drop one tier per
		// bounce.
		if (Flames[3].activeSelf) Flames[3].SetActive(false);
		else if (Flames[2].activeSelf) Flames[2].SetActive(false);
		else if (Flames[1].activeSelf) Flames[1].SetActive(false);
		else if (Flames[0].activeSelf) Flames[0].SetActive(false);
		if (!TryExplode()) Strafe_Utils.PlayAudioAt(BounceSFX, transform.position, 1f, 1f, 0f, Mixer, true);
		ChanceToExplode += ChanceIncrementOnBounce;
	}

	private bool TryExplode()
	{
		// With the default 0.2 chance, a roll explodes about one time in five. After 7 seconds of
		// lifetime the ball explodes whatever the roll.
		if (Random.Range(0f, 1f) < ChanceToExplode || lifetime > 7f)
		{
			MyExploder.Explode();
			Destroy(gameObject);
			return true;
		}
		return false;
	}
}
