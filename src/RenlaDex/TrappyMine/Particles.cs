using UnityEngine;
using System.Collections;

namespace RenlaDex.TrappyMine
{
	public class Particles : MonoBehaviour
	{
		[SerializeField]
		private float lifespan = 2f;
		private WaitForSeconds lifespanWait;
		private bool hasStarted;

		private void OnEnable()
		{
			// Start runs only once, so a pooled instance that is enabled again restarts its timer here.
			if(hasStarted)
				StartCoroutine(Start());
		}

		private IEnumerator Start()
		{	
			hasStarted = true;
			
			// The wait object is created once and reused when a pooled instance starts again.
			if(lifespanWait == null)
				lifespanWait = new WaitForSeconds(lifespan);
			
			yield return lifespanWait;
		
			// The particles go back to the pool rather than being destroyed.
			ObjectPoolController.Destroy(gameObject);
		}	
	}
}
