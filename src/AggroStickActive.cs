/*
 * While its stick is stuck, picks a point to draw enemies to. On each tick it sets that point as
 * the "Target" behavior-tree variable of nearby Glutton2_Controller objects, until LifeTime passes
 * and the stick is made to fall. The point is the parent HealthHandler's transform or a spawned
 * anchor 0.5 units above the ground below the stick, and the anchor is destroyed once the stick
 * falls.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;

public class AggroStickActive : MonoBehaviour
{
	public LayerMask LayerMask;

	public float AggroRadius = 20.0f;

	public float AggroTickRate = 0.1f;

	public float LifeTime;

	private float _timer;

    protected Collider[] colBuffer = new Collider[100];

	private float _lifeTimer;

	private int maxAggro = 10;

	protected AggroStickControl stickControl;

	protected bool fallen;

	protected Transform aggroSpot;

	private GameObject _anchorObj;

	void Start()
	{
		stickControl = GetComponent<AggroStickControl>();
	}
	
	void Update()
	{
		if(!stickControl.isStuck)
			return;

		if (stickControl.hasFallen)
		{
			if (_anchorObj != null)
				Destroy(_anchorObj);
			return;
		}
		
		if(aggroSpot == null)
		{
			HealthHandler health = GetComponentInParent<HealthHandler>();
			if(health != null)
			{
				aggroSpot = health.transform;
				// Returning here delays the first tick to the next frame.
				return;
			}
			else
			{
				// The ray starts one unit behind the stick's forward and looks 25 units straight
				// down, hitting only the World layer.
				Ray ray = new Ray(transform.position - transform.forward, Vector3.down);
				RaycastHit gHit;
				if(Physics.Raycast(ray, out gHit, 25f, Strafe_Utils.OnlyTheseLayers(LayerNumber.World)))
				{
					GameObject obj = new GameObject ();
					_anchorObj = obj;
					aggroSpot = obj.transform;
					aggroSpot.position = gHit.point + (Vector3.up*0.5f);
				}
			}
		}

		_timer += Time.deltaTime;
		if(_timer >= AggroTickRate && aggroSpot != null)
		{
			// Keeps the overshoot, e.g. a 0.1 tick and a timer of 0.23 leave 0.03.
			_timer %= AggroTickRate;

            int count = Physics.OverlapSphereNonAlloc(transform.position, AggroRadius, colBuffer, LayerMask.value);

            // Only the first ten colliders of the overlap are checked, including ones without a
            // Glutton2_Controller, so fewer than ten may be retargeted.
            if (count > maxAggro)
                count = maxAggro;

            for (int i = 0; i < count; i++)
            {
                Collider hit = colBuffer[i];

                Glutton2_Controller soldier;
				if ((soldier = hit.GetComponent<Glutton2_Controller>()))
				{
					soldier.getTree.SetVariable("Target", (SharedTransform)aggroSpot);
				}
			}
		}
		_lifeTimer += Time.deltaTime;
		if(_lifeTimer > LifeTime)
			Die();
	}

	private void Die()
	{
		if (stickControl.hasFallen)
			return;

		stickControl.Fall();
		if (_anchorObj != null)
			Destroy(_anchorObj);
		aggroSpot = null;
		Destroy(this);
	}
}
