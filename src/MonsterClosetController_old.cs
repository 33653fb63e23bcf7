/*
 * Holds any enemy that walks into its trigger: each one is deactivated and remembered. When the
 * monsterCloset's ScriptedMovement starts playing, all of them are reactivated once. After that,
 * new entrants are ignored.
 */
using UnityEngine;
using System.Collections.Generic;


public class MonsterClosetController_old : MonoBehaviour {

	public GameObject monsterCloset;
	private ScriptedMovement movement;
	private bool beenOpened;

	private List<Enemy_Controller> enemys = new List<Enemy_Controller>();
	


	private void Start()
	{
		movement = monsterCloset.GetComponent<ScriptedMovement>();
	
	}
	
	protected virtual void Update()
	{
	if (movement != null && movement.isPlaying && !beenOpened)
	{
		beenOpened = true;
		foreach (Enemy_Controller e in enemys)
		{
			e.gameObject.SetActive(true);
		}
	}
	}
	private void OnTriggerEnter(Collider c)
	{
	if (beenOpened)
	{
		return;
	}	
	Enemy_Controller e2 = c.gameObject.GetComponent<Enemy_Controller>();

	if (e2 != null)
	{
		enemys.Add(e2);
		e2.gameObject.SetActive(false);
	}
	}
}
