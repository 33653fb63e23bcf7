using UnityEngine;
using System.Collections;

using System;
using App42.Common;
using App42.Service.Storage;
#pragma warning disable 0618


public class DeadHiveScrap : MonoBehaviour {
	
	public float DropChance;
	public float minScrap;
	public float maxScrap;
	public GameObject Scrap;
	
	
	// Use this for initialization
	void Start () {
		StartCoroutine(SpawnScrap());
	}
	
	public IEnumerator SpawnScrap()
	{
		if(UnityEngine.Random.value<DropChance)
		{
			int i = 0;
			// The count is drawn once up front; the integer upper bound is exclusive, so
			// maxScrap+1 makes maxScrap itself reachable.
			int count = UnityEngine.Random.Range((int)minScrap, (int)maxScrap + 1);
			while(i < count)
			{
				yield return new WaitForSeconds(UnityEngine.Random.Range(0.3f,1f));
				GameObject go = Instantiate(Scrap, transform.position + transform.forward, Quaternion.identity) as GameObject;;
				// Each piece flies in a random direction biased toward the object's forward.
				go.GetComponent<Rigidbody>().velocity = UnityEngine.Random.onUnitSphere + transform.forward;
				i++;
			}
		}
	}
}
