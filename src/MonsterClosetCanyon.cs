/*
 * A canyon closet that blows apart when activated. Its children detach, become visible, and their
 * rigidbodies are pushed by an explosion centred on the first child, after which the closet object
 * is destroyed. Initialize is empty, so distance is measured from ExplosionPos rather than
 * distanceCheckTransform. The activation sound is picked by WeightedRandom and played through the
 * player's mixer group.
 */
using UnityEngine;
using System;

public class MonsterClosetCanyon : MonsterCloset
{
	public Transform ExplosionPos;

	public float ExplosionForce = 10f;

	public float MinForceRadius;

	public float MaxForceRadius = 5f;

	public bool explode;

	protected override void Start()
	{
		base.Start();
		this.mixer = StrafeMan_Controller.playerComponent.GetComponentInChildren<AudioSource>().outputAudioMixerGroup;
		// The first child is the blast centre; ClosetExplosion detaches it too.
		this.ExplosionPos = base.transform.GetChild(0);
		try
		{
			this.MonsterClosetActivationSound = base.GetComponent<WeightedRandom>().QuickRandom<AudioClip>();
		}
		catch (Exception exception)
		{
			// On failure the error is logged and the sound set in the inspector is kept.
			Debug.LogError(exception);
		}
	}

	protected override void Initialize()
	{
	}

	protected override void Update()
	{
		base.Update();
		// An explode flag set in the inspector fires the explosion once and then clears itself.
		if (this.explode)
		{
			this.explode = false;
			this.ClosetExplosion();
		}
	}

	protected override void DistanceActivate()
	{
		if (Vector3.Distance(StrafeMan_Controller.playerComponent.transform.position, this.ExplosionPos.position) < this.TriggerDistance && !this.opened)
		{
			this.Activate();
		}
	}

	/// <summary>
	/// Unlike the base version there is no door movement, and the insides are released after the
	/// explosion. Destroy takes effect at the end of the frame, so the loop below still runs.
	/// </summary>
	protected override void Activate()
	{
		SECTR_Sector rootSector = base.transform.root.gameObject.GetComponent<SECTR_Sector>();
		if (rootSector != null && SECTR_CullingCamera.LockedSectr.Contains(rootSector))
		{
			return;
		}
		if (this.myInsides.Count == 0)
		{
			return;
		}
		if (this.MonsterClosetActivationSound != null)
		{
			AudioSource audioSource = Strafe_Utils.PlayAudioAt(this.MonsterClosetActivationSound, this.ExplosionPos.position, 1f, 10f, 0f, this.mixer, true, 1f, 1.01f, 0u);
			audioSource.maxDistance = 500f;
			audioSource.spatialBlend = 1f;
		}
		this.opened = true;
		if (this.myLevelNode.MapUIOutline != null)
		{
			this.myLevelNode.MapUIOutline.GetComponent<MapRoomController>().MatchRoomState();
		}
		this.ClosetExplosion();
		foreach (GameObject inside in this.myInsides)
		{
			inside.SetActive(true);
			Enemy_Controller enemyController = Enemy_Controller.GetEnemyController(inside);
			Turret_Controller turret = enemyController as Turret_Controller;
			if (turret != null)
			{
				turret.Enemy_Hearing = 1.5f;
			}
			if (enemyController != null && turret == null)
			{
				enemyController.ForceAggro(null);
			}
		}
	}

	protected void ClosetExplosion()
	{
		// Children are copied to an array first, because setting parent to null removes each one
		// from the live child list.
		Transform[] children = new Transform[base.transform.childCount];
		for (int i = 0; i < children.Length; i++)
		{
			children[i] = base.transform.GetChild(i);
		}
		foreach (object childEntry in children)
		{
			Transform child = (Transform)childEntry;
			child.gameObject.layer = LayerNumber.Static;
			child.parent = null;
			child.gameObject.SetActive(true);
			MeshRenderer childRenderer = child.GetComponent<MeshRenderer>();
			if (childRenderer != null)
			{
				Material[] materials = childRenderer.materials;
				// For a renderer with three material instances, the third slot gets the first
				// slot's shader and texture. It is created as a copy of the first when empty.
				if (materials.Length == 3)
				{
					if (materials[2] == null)
					{
						materials[2] = new Material(materials[0]);
					}
					materials[2].shader = materials[0].shader;
					materials[2].mainTexture = materials[0].mainTexture;
					childRenderer.materials = materials;
				}
			}
			Rigidbody childBody = child.GetComponent<Rigidbody>();
			if (childBody != null)
			{
				childBody.isKinematic = false;
				Exploder.QuickExplosionForce(childBody, this.ExplosionForce, this.MinForceRadius, this.MaxForceRadius, this.ExplosionPos.position);
			}
		}
		UnityEngine.Object.Destroy(base.gameObject);
	}
}
