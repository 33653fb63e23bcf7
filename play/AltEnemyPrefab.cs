// The alternative enemy as a scene would hold it (no code of the game names it): the enemy body with AltEnemy_Controller, its
// seeker and path, and the scrap prefab it loads from Resources when it dies.
using UnityEngine;

public static class AltEnemyPrefab
{
    public static AltEnemy_Controller Build(Vector3 position, int scrap)
    {
        Resources.HostAssets["Economy/scrapfab"] = () => LevelRooms.Prefab("scrapfab", g => { g.AddComponent<Rigidbody>(); g.AddComponent<SphereCollider>(); });
        var go = EnemyPrefabs.Build(typeof(AltEnemy_Controller), position);
        go.AddComponent<Seeker>();
        go.AddComponent<Enemy_Path>();
        var alt = go.GetComponent<AltEnemy_Controller>();
        alt.scrapAmount = scrap;
        go.SetActive(true);
        return alt;
    }
}
