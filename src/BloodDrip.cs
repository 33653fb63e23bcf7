/*
 * A droplet rigidbody floats without gravity until its first collision, which turns gravity on,
 * applies drag values rolled on enable and fixes a direction toward the first contact point. From
 * then on, each frame casts a one-unit ray along that direction. Wherever the ray hits a collider
 * with a BloodMapUVHelper, it marks the texel at the hit's second UV set as blood in the
 * BloodMapTexture that owns the hit triangle.
 */
using UnityEngine;

public class BloodDrip : MonoBehaviour {

	public float targetDragMin;
	public float targetDragMax;
	public float targetAngularDragMin;
	public float targetAngularDragMax;
	private float targetDrag;
	private float targetAngularDrag;
	private float lifeTime;
	public float lifeMin = 1f;
	public float lifeMax = 2f;

	private Vector3 applicationVector = Vector3.zero; 

	void OnEnable()
	{
		GetComponent<Rigidbody>().useGravity = false;
		lifeTime = Random.Range (lifeMin, lifeMax);
		targetDrag = Random.Range (targetDragMin, targetDragMax);
		targetAngularDrag = Random.Range (targetAngularDragMin, targetAngularDragMax);
		applicationVector = Vector3.zero;
	}

	void Update()
	{
		if (applicationVector != Vector3.zero) {
			lifeTime -= Time.deltaTime;
			// Once the rolled lifetime runs out, drag is zeroed every frame, but painting still
			// goes on.
			if (lifeTime < 0) {
				GetComponent<Rigidbody>().drag = 0f;
				GetComponent<Rigidbody>().angularDrag = 0f;
			}
			Ray ray = new Ray (gameObject.transform.position, applicationVector);
			RaycastHit hit;
			if (Physics.Raycast (ray, out hit, 1f)) {

				BloodMapUVHelper bloodmapUVHelper = hit.collider.GetComponent<BloodMapUVHelper> ();
				if (bloodmapUVHelper == null) return;

				Vector2 uv = hit.textureCoord2;
				// Get a reference to the BloodMapTexture that owns this triangle
				BloodMapTexture bloodMapTexture = bloodmapUVHelper.GetBloodMapForTriangle (hit.triangleIndex);
	
				// Set the uv value on the BloodMap as BloodPixel in the BloodMapTexture
				bloodMapTexture.SetPixel (uv, BloodMapPixel.Blood);
			}
		}
	}

	void OnCollisionEnter (Collision c) {
		GetComponent<Rigidbody>().useGravity = true;
		GetComponent<Rigidbody>().drag = targetDrag;
		GetComponent<Rigidbody>().angularDrag = targetAngularDrag;
		// Only the first collision sets the direction. Later contacts keep it, though they reapply
		// gravity and the rolled drag.
		if (applicationVector == Vector3.zero) applicationVector = ( c.contacts[0].point - gameObject.transform.position).normalized;
	}

}
