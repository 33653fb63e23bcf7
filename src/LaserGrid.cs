/*
 * Runs a laser gate that damages the player for crossing it and stays locked while enemies remain
 * in a linked room. A coroutine started on enable checks every 0.2 seconds. It shows an override
 * screen when the player selects the monitor button up close and keeps a looping hum while the
 * gate damages. It also counts living enemies standing on the lockdown node and, when none remain
 * or the override is held long enough, turns off the Disable targets. Trigger enter and exit
 * compare the player's side of the gate's plane to detect a crossing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Audio;

public class LaserGrid : MonoBehaviour
{
	public bool ManuallyToggled;

	public bool DoesDamage = true;

	bool playerIn = false;
	bool playerSide = false;

	Plane plane;

	bool beenon = false;

	public Text tm;

	public GameObject[] Disable;

	public LevelNode1 LockDownNode;

	public System.Collections.Generic.List <Enemy_Controller> FoundEnemies = new System.Collections.Generic.List <Enemy_Controller> ();

	public AudioClip[] Deactivation;
	public AudioClip[] Hum;
	
	private AudioSource HumSound;
	public AudioMixerGroup group;

	protected int _EnemyCount;

	/// <summary>
	/// The setter rewrites the monitor text only when the count changes.
	/// </summary>
	public int EnemyCount
	{
		get
		{
			return _EnemyCount;
		}
		set
		{
			if (_EnemyCount != value)
			{
				tm.text = value.ToString ();
			}

			_EnemyCount = value;

		}
	}




	
	public GameObject LockedBackground;
	public GameObject UnlockedBackground;

	public Material OverrideScreenMat;
	public Material LockedScreenMat;

	public MeshRenderer MonitorScreen;

	public RectTransform OverrideBar;
	public GameObject OverrideBarScreen;

	public float OverrideDistance = 3f;
	public float RequiredHoldingTime = 7f;

	private float TimeHeld;

	public GameObject MonitorButton;

		
	private bool ShowingOverride;

	public void Start()
	{
		plane = new Plane (transform.forward, transform.position);

		// Extends the reach once at start, so a serialized 3 gives 4.5, measured from the player's
		// camera.
		OverrideDistance += 1.5f;
	}

	void OnEnable ()
	{
		StartCoroutine (CheckRoom ());

	}

	/// <summary>
	/// Shared by every grid; the 0.2 seconds matches the step added to TimeHeld on each tick.
	/// </summary>
	public static WaitForSeconds wait = new WaitForSeconds (0.2f);

	IEnumerator CheckRoom ()
	{

		while (true)
		{
			yield return wait;


			if (LockedBackground != null && LockedBackground.activeSelf)
			{
				if (MonitorButton == StrafeMan_Controller.playerComponent.selectedButton && Vector3.Distance(StrafeMan_Controller.playerComponent.myCamera.transform.position,MonitorButton.transform.position) <= OverrideDistance)
				{
					if (!ShowingOverride)
					{
						MonitorScreen.material = OverrideScreenMat;
						OverrideBar.gameObject.SetActive (true);
						OverrideBarScreen.SetActive (true);
						tm.gameObject.SetActive (false);
						ShowingOverride = true;
					}
					
					if (Input.GetButton ("Interact"))
					{
						// Each tick adds the wait length, so TimeHeld approximates seconds held.
						// The bar spans 162 units when full; for example, 3.5 of 7 gives 81.
						TimeHeld += 0.2f;
						OverrideBar.sizeDelta = new Vector2 (TimeHeld / RequiredHoldingTime * 162, 25);
					}
					else
					{
						TimeHeld = 0;
						OverrideBar.sizeDelta = new Vector2 (0, 25);
					}
				}
				else
				{
					if (ShowingOverride)
					{
						MonitorScreen.material = LockedScreenMat;
						OverrideBar.gameObject.SetActive (false);
						OverrideBarScreen.SetActive (false);
						tm.gameObject.SetActive (true);
						ShowingOverride = false;
					}
				}

			}
			else
			{
				if (ShowingOverride)
				{
					MonitorScreen.material = LockedScreenMat;
					OverrideBar.gameObject.SetActive (false);
					OverrideBarScreen.SetActive (false);
					tm.gameObject.SetActive (true);
					ShowingOverride = false;
				}
			}

			// Hum.Length as the exclusive upper bound lets any clip be picked, and a single clip
			// plays too.
			if (DoesDamage && HumSound == null && Hum != null && Hum.Length > 0)
			{
				HumSound = Strafe_Utils.PlayAudioAt(Hum [Random.Range (0, Hum.Length)], transform.position, 1, 1, 0, group);
				HumSound.loop = true;
			}

			// Destroying the AudioSource makes the field compare equal to null, so the hum is
			// created again if DoesDamage returns to true.
			if (!DoesDamage && HumSound != null)
			{
				Destroy (HumSound);
			}

			// Manually toggled grids stop here after one pass, skipping the enemy check, until the
			// object is enabled again.
			if (ManuallyToggled)
				yield break;

			int count = 0;

			if (LockDownNode != null)
			{
				// Uses the shared enemy buffer, so no more enemies are seen than the buffer holds.
				int foundCount = Physics.OverlapBoxNonAlloc(LockDownNode.myBasicBounds.bounds.center, LockDownNode.myBasicBounds.bounds.extents, Strafe_Utils._EnemyBuffer, LockDownNode.transform.rotation, Strafe_Utils.OnlyTheseLayers(LayerNumber.Enemies));

				Ray r = new Ray();
				r.direction = Vector3.down;

				for (int i = 0; i < foundCount; i++)
				{
                    Enemy_Controller ec = Enemy_Controller.GetEnemyController(Strafe_Utils._EnemyBuffer[i].gameObject);

					if (ec == null)
						continue;

					if (ec.myHealth == null)
						continue;

					// A health of zero counts as dead here.
					if (ec.myHealth.health > 0)
					{
						r.origin = ec.transform.position + Vector3.up;
						RaycastHit hit;
						// An enemy counts only if a downward ray from 1 unit above it hits World
						// geometry belonging to the lockdown node within 30 units.
						if (Physics.Raycast(r, out hit, 30, Strafe_Utils.OnlyTheseLayers(LayerNumber.World)))
						{
							Transform root = hit.collider.transform.root;
							if (root != null && root == LockDownNode.transform)
							{
								count++;
							}
						}
					}


				}




				EnemyCount = count;

			}

			// With no lockdown node the count stays 0, so the grid opens on the first pass.
			if (count == 0 || TimeHeld >= RequiredHoldingTime)
			{
				// Backgrounds are swapped only if this grid has been locked before.
				if (beenon)
				{
					UnlockedBackground.SetActive (true);
					LockedBackground.SetActive (false);
				}


				for (var i = 0; i < Disable.Length; i++)
				{
					if (Disable [i] == null)
						continue;

					var tg = Disable [i].GetComponent<LaserGrid> ();

					// Linked grids are made harmless rather than deactivated. Other objects are
					// hidden, with a sound only if they were visible.
					if (tg != null)
					{
						tg.DoesDamage = false;
					}
					else
					{
						if (Disable [i].activeSelf && Deactivation != null && Deactivation.Length > 0 && Deactivation [0] != null)
						{
							Strafe_Utils.PlayAudioAt (Deactivation [0], transform.position, 1, 1, 0, group);
						}
						Disable [i].SetActive (false);
					}
				}
			}
			else
			{
				beenon = true;


				UnlockedBackground.SetActive (false);
				LockedBackground.SetActive (true);



				for (var i = 0; i < Disable.Length; i++)
				{
					if (Disable [i] == null)
						continue;

					var tg = Disable [i].GetComponent<LaserGrid> ();

					if (tg != null)
					{
						tg.DoesDamage = true;
					}
					else
					{
						if (!Disable [i].activeSelf)
						{
							Disable [i].SetActive (true);
						}
					}
				}
			}
		}
	}

	void OnDisable ()
	{
		if (HumSound != null)
			Destroy (HumSound);
	}


	public void OnTriggerEnter (Collider other)
	{
		if (!DoesDamage)
			return;

		if (other.transform == StrafeMan_Controller.playerComponent.transform)
		{
			// Records the side of entry for the exit check.
			playerSide = plane.GetSide (other.transform.position);

			playerIn = true;
		}
	}

	public void OnTriggerExit (Collider other)
	{
		if (!DoesDamage)
			return;

		// Damage applies only when the player leaves on the other side, meaning they crossed the
		// plane.
		if (other.transform == StrafeMan_Controller.playerComponent.transform && playerSide != plane.GetSide(other.transform.position))
		{
			HealthHandler _h = HealthHandler.getHandler(other.gameObject);
			float healthBefore = _h.health;

			float shieldBefore = StrafeMan_Controller.playerComponent.myEventHandler.Shield.Get ();

			_h.sendDamage (this.gameObject, _h, "Lazer", 1f, false);

			// A 1-point hit that changes neither health nor shield ends the check. Any change
			// instead empties the shield and removes 50 health.
			if (_h.health == healthBefore && StrafeMan_Controller.playerComponent.myEventHandler.Shield.Get () == shieldBefore)
			{
				playerIn = false;
			}
			else
			{
				StrafeMan_Controller.playerComponent.myEventHandler.Shield.Set (0);
				_h.health -= 50;
				playerIn = false;
			}

		}
	}

	void OnDrawGizmos ()
	{
	}

}
