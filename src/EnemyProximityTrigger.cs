/*
 * Polls every 0.2 seconds for enemies within radius and invokes Event once any are found.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class EnemyProximityTrigger : MonoBehaviour
{
	public float radius;

	public UnityEvent Event;

	public bool DisableOnTrigger = true;

	private void Start()
	{
		base.StartCoroutine(this.CheckForProximity());
	}

	private IEnumerator CheckForProximity()
	{
		while (!Strafe_Utils.CheckEnemiesInArea(base.transform.position, this.radius))
		{
			yield return new WaitForSeconds(0.2f);
		}
		this.Event.Invoke();
		// When DisableOnTrigger is false, a fresh coroutine resumes polling after 0.2 seconds, so
		// Event repeats while enemies stay nearby.
		if (!this.DisableOnTrigger)
		{
			yield return new WaitForSeconds(0.2f);
			base.StartCoroutine(this.CheckForProximity());
		}
	}
}
