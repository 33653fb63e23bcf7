/*
 * Watches the root object's behavior tree. Once its Target variable has held the player's
 * transform on more than 10 Updates, it removes the root's HostileEnemy, halves any
 * Glutton2_Controller seek speeds and destroys itself. It also destroys itself when the root has
 * no HealthHandler or its health is zero.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;

public class CharmEffect : MonoBehaviour 
{
	int count = 0;
	BehaviorTree tree = null;
	
	void Start()
	{
		tree = transform.root.GetComponent<BehaviorTree>();
	}

	void Update ()
	{
		HealthHandler hand = transform.root.GetComponent<HealthHandler>();
		if (hand == null)
		{
			Destroy(gameObject);
		}
		else if (hand.health == 0f)
		{
			Destroy(gameObject);
		}
		if (tree == null) return;
		SharedVariable var = tree.GetVariable("Target");
		if (var == null) return;
		SharedTransform targtrans = var as SharedTransform;
		if (targtrans == null) return;
		if (targtrans.Value == StrafeMan_Controller.playerComponent.transform)
		{
			count++;
			// count is never reset, so the frames do not need to be consecutive.
			if (count > 10)
			{
				Destroy(transform.root.GetComponent<HostileEnemy>());
				Glutton2_Controller glut = transform.root.GetComponent<Glutton2_Controller>();
				if (glut != null)
				{
					for (int i = 0; i < glut.SeekSpeeds.Length; i++)
					{
						glut.SeekSpeeds[i] /= 2f;
					}
				}
				Destroy(gameObject);
			}
		}
	}

}
