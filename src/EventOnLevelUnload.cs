/*
 * Invokes the inspector event when the level generation manager starts unloading, listening only
 * while this component is enabled.
 */
using UnityEngine;
using UnityEngine.Events;

public class EventOnLevelUnload : MonoBehaviour
{
	public UnityEvent Event;

	private void OnEnable()
	{
		// If no manager exists at enable time, nothing is subscribed until the next enable.
		if (LevelGenManager.TheLevelGenManager != null)
		{
			LevelGenManager.TheLevelGenManager.OnStartUnload += new LevelGenManager.ManagerDelegate(this.FireEvent);
		}
	}

	private void OnDisable()
	{
		if (LevelGenManager.TheLevelGenManager != null)
		{
			LevelGenManager.TheLevelGenManager.OnStartUnload -= new LevelGenManager.ManagerDelegate(this.FireEvent);
		}
	}

	private void FireEvent()
	{
		if (this.Event != null)
		{
			this.Event.Invoke();
		}
	}
}
