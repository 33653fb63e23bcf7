/*
 * Draws a vertical fill bar and turns a look direction into a fraction of the way along it. Start
 * measures directions from a point 2.2 units above PlayerGroundPosition to the bar's two ends,
 * keeping only the axis they spread along. GetLookAtWeight compares a look direction against those
 * ends. Update redraws the bar when MeterValue changes and completes the meter at 0.95, which
 * changes the light and plays a sound.
 */
using UnityEngine;

public class LookMeter : MonoBehaviour
{
	[Range(0f, 1f)]
	[SerializeField]
	public float MeterValue;
    public AudioClip completeSound;
	[SerializeField]
	Transform PlayerGroundPosition;

	[SerializeField]
	Transform ForegroundMeter;
	[SerializeField]
	MeshRenderer CompletionLight;
	[SerializeField]
	Material CompleteLightMat;
	[SerializeField]
	Material NonCompleteLightMat;
	[SerializeField]
	Material DisabledLightMat;
	[SerializeField]
	RTAreaLight AreaLight;
	        
	[SerializeField]
	Color CompleteLightColor;

	[SerializeField]
	Color NonCompleteLightColor;
    public UnityEngine.Audio.AudioMixerGroup group;

	Material foregroundMeterMat;
	bool completed;

	public bool IsCompleted
	{
		get
		{
			return completed;
		}
		// Setting true lights the indicator in its completed colours and plays the clip with
		// spatialBlend 0, so it is heard without position. Setting false goes through Reset.
		protected set
		{
			if(value)
			{
                completed = true;
				SetLightActive(true);
				CompletionLight.sharedMaterial = CompleteLightMat;

                var NewPoint = Strafe_Utils.PlayAudioAt(completeSound, transform.position, 1, 3, 0, group);
                NewPoint.spatialBlend = 0;
            }
			else
			{
                completed = false;
				Reset();
			}
		}
	}

	/// <summary>
	/// The value -1 makes the first Update see a change and redraw the bar.
	/// </summary>
	float oldMeterVal = -1;

	Vector3 initialScale;
	Vector3 initialPosition;

	Vector3 minLookAtDir;
	Vector3 maxLookAtDir;
	float maxLookAtProjection;
	float maxAngleBetween;
	void Start()
	{
		initialScale = ForegroundMeter.localScale;
		initialPosition = ForegroundMeter.localPosition;

		// The bar's length is its local x scale, but its ends are offset along local up. For
		// example, scale.x 2 places the ends 1 unit below and 1 unit above its centre.
		var localMinLookAt = initialPosition - Vector3.up * (initialScale.x * 0.5f);
		var localMaxLookAt = initialPosition + Vector3.up * (initialScale.x * 0.5f);

		var minLookAt = transform.TransformPoint(localMinLookAt);
		var maxLookAt = transform.TransformPoint(localMaxLookAt);

		Vector3 playerPos = PlayerGroundPosition.position;
		playerPos += Vector3.up * 2.2f;

		minLookAtDir = minLookAt - playerPos;
		maxLookAtDir = maxLookAt - playerPos;


		// check which axis is the linear one
		if(Mathf.Abs(minLookAtDir.x) > Mathf.Abs(minLookAtDir.y))
		{
			minLookAtDir.y = maxLookAtDir.y = 0;
		}
		else
		{
			minLookAtDir.x = maxLookAtDir.x = 0;
		}

		minLookAtDir.Normalize();
		maxLookAtDir.Normalize();
		// This is the smallest dot product a look inside the span can have with either end, and
		// GetLookAtWeight uses it as its cutoff.
		maxLookAtProjection = Vector3.Dot(maxLookAtDir, minLookAtDir);
		maxAngleBetween = Vector3.Angle(minLookAtDir, maxLookAtDir);

		foregroundMeterMat = ForegroundMeter.GetComponent<MeshRenderer>().material;
		foregroundMeterMat.mainTextureScale = Vector2.one;

		SetLightActive(false);

		Debug.DrawRay(playerPos, minLookAtDir, Color.red, 60);
		Debug.DrawRay(playerPos, maxLookAtDir, Color.green, 60);
	}

	public void Reset()
	{
		completed = false;
		MeterValue = 0;
        oldMeterVal = 0;
		CompletionLight.sharedMaterial = NonCompleteLightMat;
		UpdateMeter();
	}

	/// <summary>
	/// Returns the angle from the min end divided by the whole span, so a look 12 degrees into a
	/// 30-degree span gives 0.4. Looks outside the span return 0. The exception is a look past the
	/// max end but within 10 degrees of it, which gives a ratio above 1.
	/// </summary>
	public float GetLookAtWeight(Vector3 lookNormal)
	{
		// make sure the normal is on the linear axis
		if(Mathf.Abs(minLookAtDir.x) > Mathf.Abs(minLookAtDir.y))
		{
			lookNormal.y = 0;
		}
		else
		{
			lookNormal.x = 0;
		}
		lookNormal.Normalize();

		float minLookDot = Vector3.Dot(lookNormal, minLookAtDir);
		float maxLookDot = Vector3.Dot(lookNormal, maxLookAtDir);

		float minAngle = Mathf.Acos(minLookDot) * Mathf.Rad2Deg;
		float maxAngle = Mathf.Acos(maxLookDot) * Mathf.Rad2Deg;

		// Don't want them to have to rotate the controller enough to look upwards
		if(minAngle > maxAngleBetween && maxAngle < 10)
		{
			// Do nothing
		}
		else if(minLookDot < maxLookAtProjection || maxLookDot < maxLookAtProjection)
			return 0;

		var angleBetween = Vector3.Angle(minLookAtDir, lookNormal);
		var r = angleBetween / maxAngleBetween;

		return r;
	}

	public void SetLightActive(bool active)
	{
		if(active)
		{
			AreaLight.enabled = true;
			AreaLight.LightColor = completed ? CompleteLightColor : NonCompleteLightColor;
			CompletionLight.sharedMaterial = completed ? CompleteLightMat : NonCompleteLightMat;
		}
		else
		{
			AreaLight.enabled = false;
			CompletionLight.sharedMaterial = DisabledLightMat;
		}
	}

	void UpdateMeter()
	{
		var meterVal = Mathf.Clamp01(MeterValue);

		// Shortens the bar and moves its centre so the lower end stays fixed. With centre y 0 and
		// length 2, a value of 0.5 gives length 1 and centre -0.5, spanning -1 to 0.
		float smallestY = initialPosition.y - initialScale.x * 0.5f;
		Vector3 scale = initialScale;
		scale.x *= meterVal;

		Vector3 pos = initialPosition;
		pos.y = smallestY + scale.x * 0.5f;

		ForegroundMeter.localScale = scale;
		ForegroundMeter.localPosition = pos;
		// Change the texture scale to match the fill
		Vector2 texScale = Vector2.one;
		texScale.x *= meterVal;
		foregroundMeterMat.mainTextureScale = texScale;
	}

	void Update()
	{
		// A completed meter ignores MeterValue until Reset.
		if(completed)
			return;

		// Update the meter if the value changed
		if(MeterValue != oldMeterVal)
		{
			if(MeterValue >= 0.95f)
			{
				MeterValue = 1;
				IsCompleted = true;
			}

			UpdateMeter();
			oldMeterVal = MeterValue;
		}
	}
}
