/*
 * Every checkInterval seconds, destroys this object once the blood map pixel sampled at its
 * transform is not Toxic. The first check happens on the first Update, because nextCheck starts at
 * -1.
 */
using UnityEngine;

public class CheckToxicPersistence : MonoBehaviour 
{
	public float checkInterval = 0.3f;
	protected float nextCheck = -1f;
	
	void Update()
	{
		if (Time.time > nextCheck)
		{
			Check();
			nextCheck = Time.time + checkInterval;
		}
	}
	
	void Check()
	{
		BloodMapPixel pixel = BloodMapUtil.GetBloodMapPixel(transform, 0.25f);
		if (pixel != BloodMapPixel.Toxic)
		{
			Destroy(gameObject);
		}
	}
}
