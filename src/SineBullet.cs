/*
 * Bullet that moves along a straight base line by bulletspeed per fixed step while being pushed
 * along its up axis by a sine wave of amplitude MaxArcHeight. The same wave tints a renderer
 * between LowColor and HighColor. Each step first raycasts from the current position toward the
 * new one. It then optionally runs an auto-aim sphere check, and only after both commits the new
 * position.
 */
using UnityEngine;
using System.Collections;

public class SineBullet : AcidLoogieBullet {
	public float addedHeight;
	public float sinOffset;
	public float sinSpeed = 1f;
	public Color LowColor;
	public Color HighColor;

	public Renderer RendererToChangeColor;

	protected override void Start() 
	{
		// Height is added before base.Start runs.
		transform.position += Vector3.up * addedHeight;
		base.Start();
	}

	public override void CustomMovement()
	{
		// Destroy takes effect later in the frame, so the rest of this step still runs.
		lifeTime -= Time.fixedDeltaTime;
		if (lifeTime < 0) {
			Destroy(gameObject);
		}
		float frameMove = Time.fixedDeltaTime * bulletspeed;
		float st = Time.time - startedTime;
		st += sinOffset;
		float lastUpMod = currentUpModifier;
		// With sinSpeed 1 the wave has a period of 2 seconds; sinOffset shifts the phase by that
		// many seconds.
		float sin = Mathf.Sin(Mathf.PI * st * sinSpeed);
		// (sin + 1) / 2 maps -1..1 to a 0..1 blend, so at sin 0 the color is halfway between the
		// two.
		RendererToChangeColor.material.SetColor("_TintColor", Color.Lerp(LowColor, HighColor, (sin + 1) / 2));
		currentUpModifier = sin * MaxArcHeight;
		// Records this step's vertical change.
		fixedUpModifierDelta = currentUpModifier - lastUpMod;
		Vector3 newStraightLine = straightLinePos + transform.forward*frameMove;
		
		Vector3 newPosition = newStraightLine + transform.up*currentUpModifier;
		
		Vector3 forward = (newPosition-transform.position).normalized;
		FxContainer.forward = forward;
		
		Ray r = new Ray(transform.position, forward);
		RaycastHit hit;
		// Both branches ignore hits on the owner's hierarchy; the second also requires that the
		// bullet itself is not under the owner's root.
		if (BulletDiameter == 0) 
		{
			if(Physics.Raycast(r, out hit, frameMove, StrafeLayerMask))
			{
				if (owner != hit.transform.root.gameObject)
				{
					HasHit(r, hit);
					Destroy(gameObject);
					return;
				}
				
			}
		}
		else 
		{
			if (BulletDiameter > 0 && owner != transform.root.gameObject &&
			    Physics.Raycast(r, out hit, frameMove, StrafeLayerMask) &&
			    owner != hit.transform.root.gameObject)
			{
				HasHit(r, hit);
				Destroy(gameObject);
				return;
			}
		}
		
		if(AutoAimDiameter != 0)
		{
			// Any collider within the auto-aim radius, other than the owner's, destroys the bullet,
			// with or without a HealthHandler.
			Collider[] hitColliders = Physics.OverlapSphere(transform.position,AutoAimDiameter, StrafeLayerMask);
			foreach (Collider c in hitColliders)
			{
				if (owner == c.transform.root.gameObject) continue;
				HealthHandler h = HealthHandler.getHandler(c.gameObject);
				if (h != null) {
					h.sendDamage(gameObject, h, DamageMethodName, (int)Damage, false);
					shouldLerp = false;
					playImpact();
					TryDestroy();
				}
				Destroy(gameObject);
				if (h != null) break;
			}
		}
		
		// Reached only when no hit returned early.
		straightLinePos = newStraightLine;
		transform.position = newPosition;
	}

	/// <summary>
	/// Waits one frame and does nothing else, in place of the base behavior.
	/// </summary>
	protected override IEnumerator DeferredFXContainerDestruction()
	{
		yield return new WaitForEndOfFrame();
	}

}
