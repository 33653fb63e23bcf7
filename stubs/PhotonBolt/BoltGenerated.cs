// Stand-in for the code Photon Bolt generates from the project's Bolt assets: player states, the ProjectileHit event and the prefab ids.
using Bolt;
using UnityEngine;

/// <summary>
/// The states and the ProjectileHit event here are plain properties kept in memory, unlike Bolt's
/// generated code, whose state properties are replicated to other peers.
/// </summary>
public interface IAuthPlayerState : IState
{
	int Health { get; set; }
	int Shield { get; set; }
}

public interface IClientPlayerState : IState
{
	NetworkTransform PlayerTransform { get; }
	bool Died { get; set; }
	FireInfo LastFireInfo { get; }
}

public class FireInfo : NetworkObject
{
	public int PrimaryFireCount { get; set; }
	public int WeaponID { get; set; }
	public Vector3 Position { get; set; }
	public Quaternion Orientation { get; set; }
	public float Spread { get; set; }
	public int Seed { get; set; }
}

internal class AuthPlayerState : NetworkState, IAuthPlayerState
{
	public int Health { get; set; }
	public int Shield { get; set; }
}

internal class ClientPlayerState : NetworkState, IClientPlayerState
{
	private readonly NetworkTransform m_transform = new NetworkTransform();
	private readonly FireInfo m_fireInfo = new FireInfo();
	public NetworkTransform PlayerTransform { get { return m_transform; } }
	public bool Died { get; set; }
	public FireInfo LastFireInfo { get { return m_fireInfo; } }
}

public class ProjectileHit : Bolt.Event
{
	public BoltEntity Target { get; set; }
	public BoltEntity Instigator { get; set; }
	public int WeaponID { get; set; }

	public static ProjectileHit Create() { return new ProjectileHit(); }

	internal override void Dispatch(GlobalEventListener listener) { listener.OnEvent(this); }
}

namespace Bolt
{
	public partial class GlobalEventListener
	{
		public virtual void OnEvent(ProjectileHit evnt) { }
	}
}

public static class BoltPrefabs
{
	public static readonly PrefabId StrafeMan = new PrefabId(1);
	public static readonly PrefabId AuthNetworkPlayer = new PrefabId(2);

	private static readonly string[] s_names = { null, "StrafeMan", "AuthNetworkPlayer" };

	internal static string NameOf(PrefabId id) { return id.Value > 0 && id.Value < s_names.Length ? s_names[id.Value] : "Prefab" + id.Value; }
}
