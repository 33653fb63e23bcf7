// The multiplayer test as the host builds it: the menu scene MPMainMenu (Host starts the local Bolt host, Join joins one
// as a client), the scene MPTest with its PlayerSpawn, and the Bolt prefabs (the networked player, the host's twin).
// The other peer is the stand-in's loopback: it joins the host (its player comes with a twin and sees the host's
// player), or answers the client as its host (the twin of the client's player); `disconnect` makes it leave.
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class MultiplayerTest
{
    public const string Menu = "MPMainMenu", Test = "MPTest";
    public static BoltConnection Peer;
    public static BoltEntity PeerEntity;   // what the peer brings: its player (on the host), the twin of this player (on a client)

    public static void Register()
    {
        foreach (var s in new[] { Menu, Test }) if (!SceneManager.BuildScenes.Contains(s)) SceneManager.BuildScenes.Add(s);
        SceneManager.SceneBuilders[Menu] = BuildMenu;
        SceneManager.SceneBuilders[Test] = BuildTest;
    }

    // The menu: a camera and the two buttons.
    static void BuildMenu()
    {
        new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        var canvas = new GameObject("Canvas");
        canvas.AddComponent<Canvas>();
        FirstScene.Child(canvas, "Host").AddComponent<Button>().onClick.AddListener(() => Start(true));
        FirstScene.Child(canvas, "Join").AddComponent<Button>().onClick.AddListener(() => Start(false));
    }

    // The test level: the spawn point on a floor.
    static void BuildTest()
    {
        var floor = new GameObject("Floor");
        floor.transform.position = new Vector3(0f, -0.5f, 0f);
        floor.AddComponent<BoxCollider>().size = new Vector3(40f, 1f, 40f);
        MiniGameScenes.Walls("Wall", Vector3.zero, 40f, null);
        new GameObject("PlayerSpawn");
        new GameObject("OnlineData").AddComponent<OnlineData>();   // the players' online stats that the stats menu reads
        MiniGameScenes.BuildLighting();   // the scene's lighting, which the player's video settings reset
    }

    static void Start(bool host)
    {
        if (host) BoltLauncher.StartServer(); else BoltLauncher.StartClient();
        BoltNetwork.SetPrefabPool(new Prefabs());
        BoltNetwork.LoadScene(Test);
        SceneManager.sceneLoaded += PeerJoins;   // after Bolt's own: the local player has spawned
    }

    static void PeerJoins(Scene scene, LoadSceneMode mode)
    {
        SceneManager.sceneLoaded -= PeerJoins;
        var player = MPTestCallbacks.PlayerEntity;
        Peer = BoltLoopback.Connect();
        if (BoltNetwork.isServer)
        {
            PeerEntity = BoltLoopback.Proxy(Peer, BoltPrefabs.StrafeMan, player.transform.position + Vector3.right * 5f, Quaternion.identity);
            BoltLoopback.Replica(Peer, player);
            // The peer's copies would live on the peer's machine: this machine's player stays the one its own spawn made.
            var own = player.GetComponent<StrafeMan_Controller>();
            StrafeMan_Controller.playerComponent = own;
            StrafeMan_Controller.playerGameObject = own.gameObject;
        }
        else PeerEntity = BoltLoopback.Proxy(Peer, BoltPrefabs.AuthNetworkPlayer, player.transform.position, player.transform.rotation, true);
    }

    // The other peer leaves: its link goes (for a client, the host going returns it to the menu).
    public static void PeerLeaves()
    {
        if (Peer == null) { Console("! no other peer"); return; }
        Peer.Disconnect();
        Peer = null;
    }
    static void Console(string line) { System.Console.WriteLine(line); }

    // The Bolt prefabs: the networked player (the player rig with its networked gun, music, hitboxes, own and replicated
    // parts) and the host's authoritative twin.
    public sealed class Prefabs : Bolt.IPrefabPool
    {
        public GameObject LoadPrefab(PrefabId id) { return null; }
        public void Destroy(GameObject go) { Object.Destroy(go); }
        public GameObject Instantiate(PrefabId id, Vector3 position, Quaternion rotation)
        {
            if (id == BoltPrefabs.AuthNetworkPlayer)
            {
                var twin = new GameObject("AuthNetworkPlayer");
                twin.AddComponent<BoltEntity>();
                twin.AddComponent<AuthNetworkedPlayer>();
                return twin;
            }
            var root = PlayerRig.Build(position);
            FirstScene.WeaponCamera(root);   // the pause screen's pixel effect
            FirstScene.Notice(root.GetComponent<StrafeMan_Controller>().HudGameObject);
            root.transform.rotation = rotation;
            FirstScene.BuildMusic().transform.SetParent(root.transform);
            root.AddComponent<beenInRoom>(); root.AddComponent<BasicAudioControl>(); root.AddComponent<powerups>();
            root.AddComponent<CustomResolution>(); root.AddComponent<vp_FootstepManager>(); root.AddComponent<e3MusicController>();
            var gun = new GameObject("NetGun");   // active, as the prefab holds its guns until the weapon handler picks one
            gun.transform.SetParent(root.GetComponentInChildren<vp_FPCamera>().transform, false);
            gun.AddComponent<AudioSource>(); gun.AddComponent<vp_FPWeapon>();
            var shooter = gun.AddComponent<NetworkedShooter>();
            shooter.WeaponID = 1; shooter.ProjectileCount = 3; shooter.ProjectileSpread = 5f;
            var bullet = EnemyPrefabs.Round("PistolBullet");   // with the hole it leaves in a wall
            shooter.ProjectilePrefab = bullet.gameObject;
            bullet.Damage = 25f; bullet.DamageMethodName = "Pistol";
            var inv = root.GetComponent<vp_SimpleInventory>();
            inv.m_WeaponTypes.Add(new vp_SimpleInventory.InventoryWeaponStatus { Name = "NetGun", Have = 1, LoadedAmmo = 10 });
            inv.m_ItemStatusDictionary = null;
            root.GetComponent<vp_FPWeaponHandler>().StrafeSort();
            var body = new GameObject("Body");   // the third-person body: the first child, replicated and tilted
            body.transform.SetParent(root.transform, false);
            body.transform.SetAsFirstSibling();
            var arms = new GameObject("Arms");
            arms.transform.SetParent(root.transform, false);
            var hitboxes = root.AddComponent<BoltHitboxBody>();
            hitboxes.hitboxes = new[] { body.AddComponent<BoltHitbox>() };
            var player = root.AddComponent<ClientNetworkedPlayer>();
            player.ControllerObjects = new[] { arms };
            player.ReplicatedObjects = new[] { body };
            player.hitboxBody = hitboxes;
            root.AddComponent<BoltEntity>();
            return root;
        }
    }
}
