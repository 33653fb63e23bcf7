// Stand-in for the SteamManager script that ships with Steamworks.NET: initialises the (local) Steam API once and pumps its callbacks every frame.
using Steamworks;
using UnityEngine;

[DisallowMultipleComponent]
public class SteamManager : MonoBehaviour
{
	private static SteamManager s_instance;
	private bool m_bInitialized;

	protected static SteamManager Instance
	{
		get
		{
			if (s_instance == null)
				return new GameObject("SteamManager").AddComponent<SteamManager>();
			return s_instance;
		}
	}

	public static bool Initialized { get { return Instance.m_bInitialized; } }

	protected virtual void Awake()
	{
		if (s_instance != null)
		{
			Destroy(gameObject);
			return;
		}
		s_instance = this;
		DontDestroyOnLoad(gameObject);
		m_bInitialized = SteamAPI.Init();
	}

	protected virtual void OnDestroy()
	{
		if (s_instance != this) return;
		s_instance = null;
		if (m_bInitialized) SteamAPI.Shutdown();
	}

	protected virtual void Update()
	{
		if (m_bInitialized) SteamAPI.RunCallbacks();
	}
}
