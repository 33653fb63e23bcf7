using UnityEngine;

public class DestroyOnDeath : MonoBehaviour {

	protected HealthHandler Health;
	// Use this for initialization
	void Start () {
		if(transform.parent != null)
			Health = transform.parent.GetComponent<HealthHandler>();
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Retried each frame, so a parent gained after Start is still picked up.
		if(Health == null && transform.parent != null)
		{
			Health = transform.parent.GetComponent<HealthHandler>();
		}
		if(Health == null)
			return;

		if(Health.health <= 0)
			Destroy(gameObject);
	}
}
