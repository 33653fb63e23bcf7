/*
 * Fires a UnityEvent when the running timer passes CountDown, optionally drawing a new random
 * CountDown between minTime and maxTime at start and after each firing, and switching itself off
 * after one firing when oneShot is set.
 */
using UnityEngine;
using UnityEngine.Events;

public class TimedEvent : MonoBehaviour {

	public float CountDown = 1;
	public UnityEvent ReachedTime;
	public bool oneShot = true;
	public bool RandomTime;
	public float minTime, maxTime;

	public bool on;
	protected float _time;
	// Use this for initialization
	void Start () 
	{
		if(RandomTime)
		{
			CountDown = UnityEngine.Random.Range(minTime,maxTime);
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Paused time keeps the timer from advancing.
		if(Time.timeScale == 0)
			return;

		if(on)
		{
			_time+=Time.deltaTime;
			if(_time/CountDown> 1)
			{
				if(RandomTime)
				{
					CountDown = UnityEngine.Random.Range(minTime,maxTime);
				}
				// Subtracting keeps the overshoot; the freshly drawn CountDown is what is
				// subtracted, so _time can go negative.
				_time -= CountDown;
				if(ReachedTime != null)
					ReachedTime.Invoke();
				if(oneShot)
					on = false;
			}
		}
	}

	public void StartTimer()
	{
		on = true;
	}

	public void StopStop()
	{
		on = false;
	}

	public void RestartTime()
	{
		_time = 0;
	}

	public void Random(bool on)
	{
		RandomTime = on;
	}

}
