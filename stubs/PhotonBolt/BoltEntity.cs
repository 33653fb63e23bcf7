// Stand-in for Photon Bolt (networking middleware): BoltEntity, EntityBehaviour, GlobalEventListener, states, events and hitboxes - entities attach, keep their state and simulate in this process.
using System;
using System.Collections.Generic;
using Bolt;
using UnityEngine;

public class BoltEntity : MonoBehaviour
{
	public PrefabId prefabId;
	private Dictionary<Type, IState> m_states;
	private IEntityBehaviour[] m_behaviours = new IEntityBehaviour[0];

	public bool isAttached { get; private set; }
	public bool isOwner { get; private set; }
	public bool hasControl { get; private set; }
	public bool isControllerOrOwner { get { return hasControl || isOwner; } }
	public bool isControlled { get { return hasControl || controller != null; } }
	public BoltConnection controller { get; private set; }
	// The peer the entity came from (its owner, or for a replica the peer it is seen on); null for one created by this peer.
	public BoltConnection source { get; private set; }

	public T GetState<T>() where T : IState
	{
		if (!isAttached) throw new InvalidOperationException("[Bolt] You can not access the state of " + name + " before it is attached");
		IState state;
		// Any requested state type is made on first access, taken from the first concrete
		// NetworkState class in that assembly that implements it. In Photon Bolt an entity carries
		// the one state its prefab is bound to.
		if (!m_states.TryGetValue(typeof(T), out state))
			m_states[typeof(T)] = state = NetworkState.Create(typeof(T));
		return (T)state;
	}

	public void TakeControl()
	{
		if (!RequireOwner("TakeControl") || hasControl) return;
		controller = null;
		hasControl = true;
		foreach (IEntityBehaviour b in m_behaviours) if (Live(b)) b.ControlGained();
		foreach (GlobalEventListener l in BoltNetwork.LiveListeners()) l.ControlOfEntityGained(this);
	}

	public void ReleaseControl()
	{
		if (!RequireOwner("ReleaseControl") || !hasControl) return;
		hasControl = false;
		foreach (IEntityBehaviour b in m_behaviours) if (Live(b)) b.ControlLost();
		foreach (GlobalEventListener l in BoltNetwork.LiveListeners()) l.ControlOfEntityLost(this);
	}

	public void AssignControl(BoltConnection connection)
	{
		if (!RequireOwner("AssignControl")) return;
		if (connection == null)
		{
			Debug.LogError("[Bolt] AssignControl needs a connection");
			return;
		}
		if (hasControl) ReleaseControl();
		controller = connection;
	}

	// Takes control back from the connection it was given to.
	public void RevokeControl()
	{
		if (!RequireOwner("RevokeControl")) return;
		controller = null;
	}

	// The creating peer owns an entity; one from another peer (source) is a proxy, sharing the given states when replicated in this process.
	internal void Attach(BoltConnection from = null, Dictionary<Type, IState> states = null, bool announce = true)
	{
		m_states = states ?? new Dictionary<Type, IState>();
		source = from;
		isOwner = from == null;
		isAttached = true;
		var mine = new List<IEntityBehaviour>();
		foreach (MonoBehaviour mb in GetComponentsInChildren<MonoBehaviour>(true))
			if (mb is IEntityBehaviour && ((IEntityBehaviour)mb).entity == this) mine.Add((IEntityBehaviour)mb);
		m_behaviours = mine.ToArray();
		if (!BoltNetwork.Entities.Contains(this)) BoltNetwork.Entities.Add(this);
		foreach (IEntityBehaviour b in m_behaviours) b.Initialized();
		foreach (IEntityBehaviour b in m_behaviours) b.Attached();
		if (announce) foreach (GlobalEventListener l in BoltNetwork.LiveListeners()) l.EntityAttached(this);
	}

	internal Dictionary<Type, IState> States { get { return m_states; } }

	// The owner (another peer) gave this peer control of its entity.
	internal void ControlGiven()
	{
		hasControl = true;
		foreach (IEntityBehaviour b in m_behaviours) if (Live(b)) b.ControlGained();
		foreach (GlobalEventListener l in BoltNetwork.LiveListeners()) l.ControlOfEntityGained(this);
	}

	internal void Detach()
	{
		if (!isAttached) return;
		foreach (IEntityBehaviour b in m_behaviours) if ((MonoBehaviour)b != null) b.Detached();
		foreach (GlobalEventListener l in BoltNetwork.LiveListeners()) l.EntityDetached(this);
		isAttached = false;
		hasControl = false;
		controller = null;
		source = null;
		BoltNetwork.Entities.Remove(this);
	}

	internal void Simulate()
	{
		foreach (IEntityBehaviour b in m_behaviours)
		{
			if (!Live(b)) continue;
			if (isOwner) b.SimulateOwner();
			if (hasControl && isAttached) b.SimulateController();
		}
	}

	private static bool Live(IEntityBehaviour b)
	{
		var mb = (MonoBehaviour)b;
		return mb != null && mb.enabled && mb.gameObject.activeInHierarchy;
	}

	private bool RequireOwner(string what)
	{
		if (isAttached && isOwner) return true;
		Debug.LogError("[Bolt] Only the owner of an attached entity can call " + what + " on " + name);
		return false;
	}

	protected void OnDestroy()
	{
		if (isAttached) Detach();
	}

	public override string ToString() { return "[Entity " + name + " " + prefabId + "]"; }
}

public class BoltHitbox : MonoBehaviour
{
	public Vector3 hitboxCenter;
	public Vector3 hitboxBoxSize = Vector3.one;
	public float hitboxSphereRadius = 0.5f;
}

public class BoltHitboxBody : MonoBehaviour
{
	public BoltHitbox proximity;
	public BoltHitbox[] hitboxes = new BoltHitbox[0];
}

namespace Bolt
{
	public interface IState { }

	// Base of the state classes generated from the project's Bolt assets.
	public abstract class NetworkState : IState
	{
		internal static IState Create(Type stateInterface)
		{
			foreach (Type t in typeof(NetworkState).Assembly.GetTypes())
				if (!t.IsAbstract && stateInterface.IsAssignableFrom(t) && typeof(NetworkState).IsAssignableFrom(t))
					return (IState)Activator.CreateInstance(t, true);
			throw new ArgumentException("[Bolt] No state of type " + stateInterface.Name);
		}
	}

	// A compound property of a state.
	public abstract class NetworkObject { }

	public class NetworkTransform
	{
		public Transform Simulate { get; private set; }
		public Transform Render { get; private set; }

		/// <summary>
		/// This only stores the two transforms and nothing is synchronised or smoothed, unlike
		/// Bolt, which replicates the simulate transform and interpolates the render one.
		/// </summary>
		public void SetTransforms(Transform simulate, Transform render)
		{
			Simulate = simulate;
			Render = render;
		}
	}

	// Base of the events generated from the project's Bolt assets; Send queues it for the listeners' next Bolt frame.
	public abstract class Event
	{
		public BoltConnection RaisedBy { get; internal set; }
		public bool FromSelf { get { return RaisedBy == null; } }

		public void Send()
		{
			if (!BoltNetwork.isRunning)
			{
				Debug.LogError("[Bolt] You can not send events while Bolt is not running");
				return;
			}
			BoltNetwork.PendingEvents.Add(this);
		}

		internal abstract void Dispatch(GlobalEventListener listener);
	}

	public interface IEntityBehaviour
	{
		BoltEntity entity { get; }
		void Initialized();
		void Attached();
		void Detached();
		void SimulateOwner();
		void SimulateController();
		void ControlGained();
		void ControlLost();
	}

	public abstract class EntityBehaviour : MonoBehaviour, IEntityBehaviour
	{
		private BoltEntity m_entity;

		// The nearest BoltEntity on this object or above it.
		public BoltEntity entity
		{
			get
			{
				if (m_entity == null)
					for (Transform t = transform; t != null && m_entity == null; t = t.parent)
						m_entity = t.GetComponent<BoltEntity>();
				return m_entity;
			}
			set { m_entity = value; }
		}

		public virtual void Initialized() { }
		public virtual void Attached() { }
		public virtual void Detached() { }
		public virtual void SimulateOwner() { }
		public virtual void SimulateController() { }
		public virtual void ControlGained() { }
		public virtual void ControlLost() { }
	}

	public abstract class EntityBehaviour<TState> : EntityBehaviour where TState : IState
	{
		public TState state { get { return entity.GetState<TState>(); } }
	}

	public partial class GlobalEventListener : MonoBehaviour
	{
		protected void OnEnable() { if (!BoltNetwork.Listeners.Contains(this)) BoltNetwork.Listeners.Add(this); }
		protected void OnDisable() { BoltNetwork.Listeners.Remove(this); }

		public virtual void BoltStartBegin() { }
		public virtual void BoltStartDone() { }
		public virtual void BoltShutdownBegin() { }
		public virtual void SceneLoadLocalBegin(string map) { }
		public virtual void SceneLoadLocalDone(string map) { }
		public virtual void Connected(BoltConnection connection) { }
		public virtual void Disconnected(BoltConnection connection) { }
		public virtual void EntityAttached(BoltEntity entity) { }
		public virtual void EntityDetached(BoltEntity entity) { }
		public virtual void ControlOfEntityGained(BoltEntity entity) { }
		public virtual void ControlOfEntityLost(BoltEntity entity) { }
	}
}

namespace bolt
{
	// The lowercase namespace of older Bolt releases, imported by some scripts; messages go to the Unity log.
	public static class BoltLog
	{
		public static void Info(string message) { Debug.Log("[Bolt] " + message); }
		public static void Warn(string message) { Debug.LogWarning("[Bolt] " + message); }
		public static void Error(string message) { Debug.LogError("[Bolt] " + message); }
	}
}
