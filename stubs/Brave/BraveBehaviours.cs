// Stand-in for the Brave/Dungeonator engine of the crossover levels: BraveBehaviour, pixel physics (SpeculativeRigidbody, PixelCollider, PhysicsEngine), MinorBreakable, HealthHaver, AttackBehaviorBase, CameraController, GameManager.
using System;
using System.Collections.Generic;
using Dungeonator;
using UnityEngine;

public class BraveBehaviour : MonoBehaviour
{
	private SpeculativeRigidbody m_specRigidbody;
	private MinorBreakable m_minorBreakable;
	private HealthHaver m_healthHaver;

	public SpeculativeRigidbody specRigidbody { get { if (m_specRigidbody == null) m_specRigidbody = GetComponent<SpeculativeRigidbody>(); return m_specRigidbody; } }
	public MinorBreakable minorBreakable { get { if (m_minorBreakable == null) m_minorBreakable = GetComponent<MinorBreakable>(); return m_minorBreakable; } }
	public HealthHaver healthHaver { get { if (m_healthHaver == null) m_healthHaver = GetComponent<HealthHaver>(); return m_healthHaver; } }

	protected virtual void OnDestroy() { }
}

// A pixel-aligned box on a rigidbody: Offset and Dimensions in pixels from the body's position.
[Serializable]
public class PixelCollider
{
	public bool Enabled = true;
	// Layer index of the game's CollisionLayer enum; PlayerHitBox (0) and EnemyHitBox (2) are hit boxes.
	public int CollisionLayer;
	public IntVector2 Offset;
	public IntVector2 Dimensions;
	internal Vector2 Origin;

	public bool IsHitBox { get { return CollisionLayer == 0 || CollisionLayer == 2; } }
	public Vector2 UnitBottomLeft { get { return Origin + PhysicsEngine.PixelToUnit(Offset); } }
	public Vector2 UnitTopRight { get { return UnitBottomLeft + PhysicsEngine.PixelToUnit(Dimensions); } }
	public Vector2 UnitCenter { get { return (UnitBottomLeft + UnitTopRight) * 0.5f; } }

	public bool Overlaps(PixelCollider other)
	{
		Vector2 a0 = UnitBottomLeft, a1 = UnitTopRight, b0 = other.UnitBottomLeft, b1 = other.UnitTopRight;
		return a0.x < b1.x && b0.x < a1.x && a0.y < b1.y && b0.y < a1.y;
	}
}

public class SpeculativeRigidbody : BraveBehaviour
{
	public List<PixelCollider> PixelColliders = new List<PixelCollider>();
	public Vector2 Velocity;

	public Vector2 Position { get { return transform.position.XY(); } }

	public PixelCollider PrimaryPixelCollider { get { return PixelColliders.Count > 0 ? Place(PixelColliders[0]) : null; } }

	public Vector2 UnitCenter { get { PixelCollider c = PrimaryPixelCollider; return c != null ? c.UnitCenter : Position; } }

	// colliderType is the game's ColliderType_Gungeon: Any (0), Ground (1), HitBox (2).
	public PixelCollider GetPixelCollider(Enum colliderType)
	{
		int type = Convert.ToInt32(colliderType);
		foreach (PixelCollider c in PixelColliders)
			if (type == 0 || (type == 2) == c.IsHitBox) return Place(c);
		return null;
	}

	public Vector2 GetUnitCenter(Enum colliderType)
	{
		PixelCollider c = GetPixelCollider(colliderType);
		return c != null ? c.UnitCenter : Position;
	}

	private PixelCollider Place(PixelCollider c) { c.Origin = Position; return c; }

	internal IEnumerable<PixelCollider> Placed()
	{
		foreach (PixelCollider c in PixelColliders)
			if (c.Enabled) yield return Place(c);
	}
}

public class PhysicsEngine : MonoBehaviour
{
	public const int PixelsPerUnit = 16;
	private static PhysicsEngine s_instance;

	public static PhysicsEngine Instance
	{
		get
		{
			if (s_instance == null)
			{
				s_instance = FindObjectOfType<PhysicsEngine>();
				if (s_instance == null) s_instance = new GameObject("PhysicsEngine").AddComponent<PhysicsEngine>();
			}
			return s_instance;
		}
	}

	public static Vector2 PixelToUnit(IntVector2 pixel) { return new Vector2(pixel.x, pixel.y) / PixelsPerUnit; }

	// Enabled bodies whose enabled colliders on a layer in the mask overlap one of this body's colliders.
	public List<SpeculativeRigidbody> GetOverlappingRigidbodies(SpeculativeRigidbody body, int mask)
	{
		var result = new List<SpeculativeRigidbody>();
		if (body == null) return result;
		foreach (SpeculativeRigidbody other in FindObjectsOfType<SpeculativeRigidbody>())
		{
			if (other == body || !other.enabled) continue;
			bool hit = false;
			foreach (PixelCollider mine in body.Placed())
			{
				foreach (PixelCollider theirs in other.Placed())
					if ((mask & (1 << theirs.CollisionLayer)) != 0 && mine.Overlaps(theirs)) { hit = true; break; }
				if (hit) break;
			}
			if (hit) result.Add(other);
		}
		return result;
	}
}

public class MinorBreakable : BraveBehaviour
{
	public bool destroyOnBreak = true;
	public Action OnBreak;

	public bool IsBroken { get; private set; }
	public Vector2 BreakDirection { get; private set; }

	public void Break(Vector2 direction)
	{
		if (IsBroken) return;
		IsBroken = true;
		BreakDirection = direction;
		if (specRigidbody != null) specRigidbody.enabled = false;
		if (OnBreak != null) OnBreak();
		if (destroyOnBreak) Destroy(gameObject);
	}
}

public class HealthHaver : BraveBehaviour
{
	[SerializeField]
	protected float maximumHealth = 10f;
	protected float currentHealth = -1f;

	public float GetMaxHealth() { return maximumHealth; }

	public float GetCurrentHealth() { return currentHealth < 0f ? maximumHealth : currentHealth; }
}

[Serializable]
public abstract class AttackBehaviorBase
{
}

public class CameraController : BraveBehaviour
{
}

public class GameManager : BraveBehaviour
{
	public enum StrafegeonState
	{
		MAIN_MENU,
		GAMEPLAY,
		GAME_OVER
	}

	private static GameManager s_instance;
	private Dungeon m_dungeon;
	private CameraController m_camera;

	public StrafegeonState CurrentState = StrafegeonState.MAIN_MENU;

	public bool IsPaused { get; private set; }

	// Frame time that ignores Time.timeScale.
	public static float INVARIANT_DELTA_TIME { get { return Time.unscaledDeltaTime; } }

	public static GameManager Instance
	{
		get
		{
			if (s_instance == null)
			{
				s_instance = FindObjectOfType<GameManager>();
				if (s_instance == null) s_instance = new GameObject("_GameManager").AddComponent<GameManager>();
			}
			return s_instance;
		}
	}

	public Dungeon Dungeon
	{
		get { if (m_dungeon == null) m_dungeon = FindObjectOfType<Dungeon>(); return m_dungeon; }
		set { m_dungeon = value; }
	}

	// The camera controller on the main camera.
	public CameraController MainCameraController
	{
		get
		{
			if (m_camera == null && Camera.main != null)
			{
				m_camera = Camera.main.GetComponent<CameraController>();
				if (m_camera == null) m_camera = Camera.main.gameObject.AddComponent<CameraController>();
			}
			return m_camera;
		}
	}

	public void Unpause() { IsPaused = false; }

	// The dungeon run played to its end (the dungeon's own game code is not here): the win or the loss is handed to the
	// scripts that take it, as the game's end does (their DoVictory or DoGameOver).
	public void EndGame(bool won)
	{
		if (CurrentState != StrafegeonState.GAMEPLAY) { Debug.Log("[Brave] no dungeon run is being played"); return; }
		Debug.Log("[Brave] the dungeon run ends: " + (won ? "won" : "lost"));
		var reached = new HashSet<GameObject>();
		foreach (MonoBehaviour b in FindObjectsOfType<MonoBehaviour>())
			if (reached.Add(b.gameObject)) b.gameObject.SendMessage(won ? "DoVictory" : "DoGameOver", SendMessageOptions.DontRequireReceiver);
	}
}
