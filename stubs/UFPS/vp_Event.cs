// Stand-in for vp_Event and its kinds vp_Value, vp_Message, vp_Attempt, vp_Activity (UFPS event system): events bound by name to the registered components' methods.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public abstract class vp_Event
{
	protected string m_Name;
	public string EventName { get { return m_Name; } }
	protected vp_Event(string name = "") { m_Name = name; }

	internal const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

	internal static MethodInfo FindMethod(object target, string name, Type returnType, Type[] args)
	{
		for (Type t = target.GetType(); t != null && t != typeof(object); t = t.BaseType)
			foreach (MethodInfo m in t.GetMethods(Flags))
			{
				if (m.Name != name || m.IsGenericMethodDefinition) continue;
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length != args.Length || !returnType.IsAssignableFrom(m.ReturnType) && returnType != m.ReturnType) continue;
				bool ok = true;
				for (int i = 0; i < ps.Length; i++) if (!ps[i].ParameterType.IsAssignableFrom(args[i])) ok = false;
				if (ok) return m;
			}
		return null;
	}

	internal static PropertyInfo FindProperty(object target, string name)
	{
		for (Type t = target.GetType(); t != null && t != typeof(object); t = t.BaseType)
		{
			PropertyInfo p = t.GetProperty(name, Flags);
			if (p != null) return p;
		}
		return null;
	}

	internal static D Bind<D>(object target, string name) where D : class
	{
		MethodInfo inv = typeof(D).GetMethod("Invoke");
		MethodInfo m = FindMethod(target, name, inv.ReturnType, inv.GetParameters().Select(p => p.ParameterType).ToArray());
		if (m == null) return null;
		return (D)(object)Delegate.CreateDelegate(typeof(D), target, m, false);
	}

	internal static D Remove<D>(D del, object target) where D : class
	{
		Delegate d = del as Delegate;
		if (d == null) return del;
		foreach (Delegate x in d.GetInvocationList())
			if (ReferenceEquals(x.Target, target)) d = Delegate.Remove(d, x);
		return (D)(object)d;
	}

	internal static IEnumerable<D> Each<D>(D del) where D : class
	{
		Delegate d = del as Delegate;
		if (d == null) yield break;
		foreach (Delegate x in d.GetInvocationList()) yield return (D)(object)x;
	}

	public abstract void Register(object target);
	public abstract void Unregister(object target);
}

// A value owned by one component: Get and Set reach the property OnValue_<name> of the latest registrant.
public class vp_Value<V> : vp_Event
{
	public delegate T Getter<T>();
	public delegate void Setter<T>(T o);
	public Getter<V> Get;
	public Setter<V> Set;
	readonly List<KeyValuePair<object, PropertyInfo>> m_Owners = new List<KeyValuePair<object, PropertyInfo>>();

	public vp_Value(string name = "") : base(name) { Get = GetValue; Set = SetValue; }

	PropertyInfo Owner(out object target)
	{
		target = null;
		if (m_Owners.Count == 0) return null;
		var kv = m_Owners[m_Owners.Count - 1];
		target = kv.Key;
		return kv.Value;
	}

	V GetValue()
	{
		object t; PropertyInfo p = Owner(out t);
		if (p == null || !p.CanRead) return default(V);
		return (V)p.GetValue(t, null);
	}

	void SetValue(V value)
	{
		object t; PropertyInfo p = Owner(out t);
		if (p != null && p.CanWrite) p.SetValue(t, value, null);
	}

	public override void Register(object target)
	{
		PropertyInfo p = FindProperty(target, "OnValue_" + m_Name);
		if (p == null || p.PropertyType != typeof(V)) return;
		Unregister(target);
		m_Owners.Add(new KeyValuePair<object, PropertyInfo>(target, p));
	}

	public override void Unregister(object target) { m_Owners.RemoveAll(kv => ReferenceEquals(kv.Key, target)); }
}

// A message sent to every registrant's OnMessage_<name>.
public class vp_Message : vp_Event
{
	public delegate void Sender();
	public Sender Send;
	Sender m_Targets;
	public vp_Message(string name = "") : base(name) { Send = () => { if (m_Targets != null) m_Targets(); }; }
	public override void Register(object target) { var d = Bind<Sender>(target, "OnMessage_" + m_Name); if (d != null) m_Targets += d; }
	public override void Unregister(object target) { m_Targets = Remove(m_Targets, target); }
}

public class vp_Message<V> : vp_Event
{
	public delegate void Sender<T>(T value);
	public Sender<V> Send;
	Sender<V> m_Targets;
	public vp_Message(string name = "") : base(name) { Send = v => { if (m_Targets != null) m_Targets(v); }; }
	public override void Register(object target) { var d = Bind<Sender<V>>(target, "OnMessage_" + m_Name); if (d != null) m_Targets += d; }
	public override void Unregister(object target) { m_Targets = Remove(m_Targets, target); }
}

// A message with a reply: every registrant is called, the last one's answer is returned.
public class vp_Message<V, VResult> : vp_Event
{
	public delegate R Sender<T, R>(T value);
	public Sender<V, VResult> Send;
	Sender<V, VResult> m_Targets;
	public vp_Message(string name = "") : base(name)
	{
		Send = v => { VResult r = default(VResult); foreach (var d in Each(m_Targets)) r = d(v); return r; };
	}
	public override void Register(object target) { var d = Bind<Sender<V, VResult>>(target, "OnMessage_" + m_Name); if (d != null) m_Targets += d; }
	public override void Unregister(object target) { m_Targets = Remove(m_Targets, target); }
}

// An attempt: OnAttempt_<name> of the registrants decide; it succeeds when there are some and none refuses.
public class vp_Attempt : vp_Event
{
	public delegate bool Tryer();
	public Tryer Try;
	Tryer m_Targets;
	public vp_Attempt(string name = "") : base(name)
	{
		Try = () => { bool any = false; foreach (var d in Each(m_Targets)) { any = true; if (!d()) return false; } return any; };
	}
	public override void Register(object target) { var d = Bind<Tryer>(target, "OnAttempt_" + m_Name); if (d != null) m_Targets += d; }
	public override void Unregister(object target) { m_Targets = Remove(m_Targets, target); }
}

public class vp_Attempt<V> : vp_Event
{
	public delegate bool Tryer<T>(T value);
	public Tryer<V> Try;
	Tryer<V> m_Targets;
	public vp_Attempt(string name = "") : base(name)
	{
		Try = v => { bool any = false; foreach (var d in Each(m_Targets)) { any = true; if (!d(v)) return false; } return any; };
	}
	public override void Register(object target) { var d = Bind<Tryer<V>>(target, "OnAttempt_" + m_Name); if (d != null) m_Targets += d; }
	public override void Unregister(object target) { m_Targets = Remove(m_Targets, target); }
}

// The attempt kind whose argument list is loose (item name, amount): Try("Scrap", 1) and Try(new object[] { "Scrap", 1 }) both reach OnAttempt_<name>(object[]).
public class vp_AttemptArgs : vp_Event
{
	public delegate bool Tryer(params object[] args);
	public Tryer Try;
	Tryer m_Targets;
	public vp_AttemptArgs(string name = "") : base(name)
	{
		Try = a => { bool any = false; foreach (var d in Each(m_Targets)) { any = true; if (!d(a)) return false; } return any; };
	}
	public override void Register(object target) { var d = Bind<Tryer>(target, "OnAttempt_" + m_Name); if (d != null) m_Targets += d; }
	public override void Unregister(object target) { m_Targets = Remove(m_Targets, target); }
}

// An activity: started and stopped, with conditions (CanStart_/CanStop_), callbacks (OnStart_/OnStop_/OnFailStart_/OnFailStop_), minimum pause and duration, and an automatic stop.
public class vp_Activity : vp_Event
{
	public delegate void Callback();
	public delegate bool Condition();
	public Condition StartConditions, StopConditions;
	public Callback StartCallbacks, StopCallbacks, FailStartCallbacks, FailStopCallbacks;
	public float MinPause, MinDuration, AutoDuration;
	public object Argument;
	protected bool m_Active;
	protected float m_NextAllowedStartTime, m_NextAllowedStopTime;
	protected vp_Timer.Handle m_AutoStopTimer = new vp_Timer.Handle();

	public vp_Activity(string name = "") : base(name) { }

	public float NextAllowedStartTime { get { return m_NextAllowedStartTime; } set { m_NextAllowedStartTime = value; } }
	public float NextAllowedStopTime { get { return m_NextAllowedStopTime; } set { m_NextAllowedStopTime = value; } }

	public bool Active
	{
		get { return m_Active; }
		set { if (value && !m_Active) Start(); else if (!value && m_Active) Stop(); }
	}

	static bool All(Condition c) { foreach (var d in Each(c)) if (!d()) return false; return true; }

	public bool TryStart(bool startIfAllowed = true)
	{
		if (m_Active || Time.time < m_NextAllowedStartTime || !All(StartConditions))
		{
			if (FailStartCallbacks != null) FailStartCallbacks();
			Argument = null;
			return false;
		}
		if (startIfAllowed) Start();
		return true;
	}

	public bool TryStart<T>(T argument)
	{
		Argument = argument;
		return TryStart(true);
	}

	public bool TryStop(bool stopIfAllowed = true)
	{
		if (!m_Active || Time.time < m_NextAllowedStopTime || !All(StopConditions))
		{
			if (FailStopCallbacks != null) FailStopCallbacks();
			return false;
		}
		if (stopIfAllowed) Stop();
		return true;
	}

	public void Start(float forcedActiveDuration = 0.0f)
	{
		m_Active = true;
		m_NextAllowedStopTime = Time.time + Mathf.Max(MinDuration, forcedActiveDuration);
		if (StartCallbacks != null) StartCallbacks();
		m_AutoStopTimer.Cancel();
		if (AutoDuration > 0.0f && m_Active)
			vp_Timer.In(AutoDuration, () => Stop(), m_AutoStopTimer);
	}

	public void Stop(float forcedPauseDuration = 0.0f)
	{
		m_AutoStopTimer.Cancel();
		bool was = m_Active;
		m_Active = false;
		m_NextAllowedStartTime = Time.time + Mathf.Max(MinPause, forcedPauseDuration);
		if (was && StopCallbacks != null) StopCallbacks();
		Argument = null;
	}

	public void Disallow(float duration) { m_NextAllowedStartTime = Time.time + duration; }

	public override void Register(object target)
	{
		StartConditions += Bind<Condition>(target, "CanStart_" + m_Name);
		StopConditions += Bind<Condition>(target, "CanStop_" + m_Name);
		StartCallbacks += Bind<Callback>(target, "OnStart_" + m_Name);
		StopCallbacks += Bind<Callback>(target, "OnStop_" + m_Name);
		FailStartCallbacks += Bind<Callback>(target, "OnFailStart_" + m_Name);
		FailStopCallbacks += Bind<Callback>(target, "OnFailStop_" + m_Name);
	}

	public override void Unregister(object target)
	{
		StartConditions = Remove(StartConditions, target);
		StopConditions = Remove(StopConditions, target);
		StartCallbacks = Remove(StartCallbacks, target);
		StopCallbacks = Remove(StopCallbacks, target);
		FailStartCallbacks = Remove(FailStartCallbacks, target);
		FailStopCallbacks = Remove(FailStopCallbacks, target);
	}
}

public class vp_Activity<V> : vp_Activity
{
	public vp_Activity(string name = "") : base(name) { }
}
