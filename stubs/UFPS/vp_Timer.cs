// Stand-in for vp_Timer (UFPS): delayed and repeating callbacks, run each frame by a hidden "Timers" object, cancelled through handles.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class vp_Timer : MonoBehaviour
{
	public delegate void Callback();
	public delegate void ArgCallback(object args);

	static GameObject m_MainObject;
	static vp_Timer m_Instance;
	static readonly List<Event> m_Active = new List<Event>();
	static int m_NextId = 1;
	static bool m_Hooked;

	public static vp_Timer Instance
	{
		get
		{
			if (m_Instance == null)
			{
				if (!m_Hooked) { m_Hooked = true; Engine.ResetHooks += () => { m_Active.Clear(); m_Instance = null; m_MainObject = null; }; }
				m_MainObject = new GameObject("Timers");
				DontDestroyOnLoad(m_MainObject);
				m_Instance = m_MainObject.AddComponent<vp_Timer>();
			}
			return m_Instance;
		}
	}

	public static bool WasAddedCorrectly { get { return Application.isPlaying; } }

	public class Event
	{
		public int Id;
		public Callback Function;
		public ArgCallback ArgFunction;
		public object Arguments;
		public int Iterations = 1;
		public float Interval = -1.0f;
		public float Delay;
		public float StartTime, DueTime, LifeTime;
		public bool Paused;
		public float PauseTime;
		public string MethodName { get { Delegate d = (Delegate)Function ?? ArgFunction; return d != null ? d.Method.Name : ""; } }
		public Handle Handle;
	}

	public class Handle
	{
		Event m_Event;
		int m_Id;
		internal void Attach(Event e) { m_Event = e; m_Id = e.Id; e.Handle = this; }
		Event Live { get { return m_Event != null && m_Event.Id == m_Id && m_Active.Contains(m_Event) ? m_Event : null; } }
		public bool Active { get { return Live != null; } }
		public int Id { get { return m_Id; } }
		public bool Paused
		{
			get { Event e = Live; return e != null && e.Paused; }
			set
			{
				Event e = Live; if (e == null || e.Paused == value) return;
				if (value) e.PauseTime = Time.time; else e.DueTime += Time.time - e.PauseTime;
				e.Paused = value;
			}
		}
		public float TimeLeft { get { Event e = Live; return e == null ? 0.0f : Mathf.Max(0.0f, e.DueTime - (e.Paused ? e.PauseTime : Time.time)); } }
		public float TimeOfInitiation { get { Event e = Live; return e == null ? 0.0f : e.StartTime; } }
		public float TimeOfFirstIteration { get { Event e = Live; return e == null ? 0.0f : e.StartTime + e.Delay; } }
		public float Delay { get { Event e = Live; return e == null ? 0.0f : e.Delay; } }
		public float Interval { get { Event e = Live; return e == null ? 0.0f : e.Interval; } }
		public int IterationsLeft { get { Event e = Live; return e == null ? 0 : e.Iterations; } }
		public string MethodName { get { Event e = Live; return e == null ? "" : e.MethodName; } }
		public object Arguments { get { Event e = Live; return e == null ? null : e.Arguments; } }
		public void Cancel() { Event e = Live; if (e != null) m_Active.Remove(e); m_Event = null; }
		public void Execute() { Event e = Live; if (e != null) { e.DueTime = Time.time; vp_Timer.Fire(e); } }
	}

	public static void In(float delay, Callback callback, Handle timerHandle = null) { Schedule(delay, callback, null, null, timerHandle, 1, -1.0f); }
	public static void In(float delay, Callback callback, int iterations, Handle timerHandle = null) { Schedule(delay, callback, null, null, timerHandle, iterations, -1.0f); }
	public static void In(float delay, Callback callback, int iterations, float interval, Handle timerHandle = null) { Schedule(delay, callback, null, null, timerHandle, iterations, interval); }
	public static void In(float delay, ArgCallback callback, object arguments, Handle timerHandle = null) { Schedule(delay, null, callback, arguments, timerHandle, 1, -1.0f); }
	public static void In(float delay, ArgCallback callback, object arguments, int iterations, Handle timerHandle = null) { Schedule(delay, null, callback, arguments, timerHandle, iterations, -1.0f); }
	public static void In(float delay, ArgCallback callback, object arguments, int iterations, float interval, Handle timerHandle = null) { Schedule(delay, null, callback, arguments, timerHandle, iterations, interval); }
	public static void Start(Handle timerHandle) { Schedule(315360000.0f, () => { }, null, null, timerHandle, 1, -1.0f); }

	// iterations 0 repeats until cancelled; a negative interval repeats at the delay
	static void Schedule(float delay, Callback f, ArgCallback af, object args, Handle handle, int iterations, float interval)
	{
		if (f == null && af == null) return;
		if (Instance == null) return;
		if (handle != null) handle.Cancel();
		delay = Mathf.Max(0.0f, delay);
		Event e = new Event
		{
			Id = m_NextId++, Function = f, ArgFunction = af, Arguments = args, Iterations = iterations < 0 ? 1 : iterations,
			Interval = interval < 0.0f ? delay : interval, Delay = delay, StartTime = Time.time, DueTime = Time.time + delay
		};
		if (handle != null) handle.Attach(e);
		m_Active.Add(e);
	}

	static void Fire(Event e)
	{
		bool last = e.Iterations == 1;
		if (last) m_Active.Remove(e);
		else { if (e.Iterations > 1) e.Iterations--; e.DueTime += Mathf.Max(e.Interval, 0.0001f); }
		try
		{
			if (e.Function != null) e.Function(); else e.ArgFunction(e.Arguments);
		}
		catch (Exception ex) { Debug.LogException(ex); }
	}

	void Update()
	{
		if (this != m_Instance) return;
		float now = Time.time;
		Event[] due = m_Active.FindAll(e => !e.Paused && e.DueTime <= now).ToArray();
		foreach (Event e in due)
			if (m_Active.Contains(e) && !e.Paused && e.DueTime <= now) Fire(e);
	}

	public static void CancelAll() { m_Active.Clear(); }
	public static void CancelAll(string methodName) { m_Active.RemoveAll(e => e.MethodName == methodName); }
	public static void DestroyAll() { m_Active.Clear(); if (m_MainObject != null) Destroy(m_MainObject); }

	public static IEnumerator FixedUpdateDelayedAction(Action action)
	{
		yield return new WaitForFixedUpdate();
		if (action != null) action();
	}
}
