/*
 * Counts a collectible secret toward the level's total and records when the player finds it. On
 * Start it adds itself to the total unless its contingent object is active in the hierarchy. When
 * its HealthHandler reports death, it becomes collectable, either through a trigger copy of its
 * own mesh or through a PlayerTrigger on the given collider. The first exit by the player then
 * adds one to the found count.
 */
using UnityEngine;

[RequireComponent(typeof(HealthHandler))]
public class KickstarterSecret : MonoBehaviour
{
	HealthHandler handler;

    public bool Counts = true;
	public GameObject ContingentObj;

	//Collider used to trigger collection of the secret. Leave null for collection by destruction
	public Collider trigger;

	protected bool hasFoundSecret;

	bool countedInTotal;


	void Start()
	{
		handler = GetComponent<HealthHandler>();
		handler.DiedCallbacks += Die;

		AddSecret();
	}

    void OnDestroy()
    {
        // The count is undone only while the level is still generating, so secrets removed during
        // generation leave the total.
        if(LevelGenManager.TheLevelGenManager.isGenerating && countedInTotal)
        LevelGenManager.TheLevelGenManager.SecretsInThisLevel--;
    }

    void AddSecret()
	{
		if (ContingentObj != null)
		{
			if (!ContingentObj.activeInHierarchy && Counts)
            {
				LevelGenManager.TheLevelGenManager.SecretsInThisLevel++;
				countedInTotal = true;
			}
		}
		else
		{
			if (Counts)
			{
				LevelGenManager.TheLevelGenManager.SecretsInThisLevel++;
				countedInTotal = true;
			}
		}
		
	}

	void Die()
	{
		MeshCollider me = GetComponent<MeshCollider>();
		Physics.IgnoreCollision(me, StrafeMan_Controller.playerComponent.GetComponent<Collider>());

		if (trigger == null)
		{
			MeshCollider meshCol = gameObject.AddComponent<MeshCollider>();
			meshCol.sharedMesh = me.sharedMesh;
			meshCol.convex = true;
			meshCol.isTrigger = true;
		}
		else
		{
			//Add Player Trigger with callback
			PlayerTrigger ptrigger = trigger.gameObject.AddComponent<PlayerTrigger>();
			ptrigger.DestroySelfOnExit = true;
			ptrigger.DestroySelf = false;
			ptrigger.exitTriggerCallbacks += triggered;
		}
	}

	public void OnTriggerExit(Collider other)
	{
		if (other.transform.root == StrafeMan_Controller.playerComponent.transform)
		{
			triggered();
		}
	}

	public void triggered()
	{
		if (!hasFoundSecret)
		{
			hasFoundSecret = true;
            if(Counts)
			LevelGenManager.TheLevelGenManager.SecretsFoundThisLevel++;
		}
	}



}
