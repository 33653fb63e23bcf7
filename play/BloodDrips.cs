// The ceiling drip prefab the project's art holds (Resources/GIBS/BloodSprays/BloodDrip_Ceil): a drip emitter whose drops
// fall under gravity, collide with the level, and die on their first hit.
using UnityEngine;

public static class BloodDrips
{
    public static void Register()
    {
        Resources.HostAssets["GIBS/BloodSprays/BloodDrip_Ceil"] = () => LevelRooms.Prefab("BloodDrip_Ceil", go =>
        {
            var ps = go.AddComponent<ParticleSystem>();
            var main = ps.main;
            main.startSpeed = 0f; main.gravityModifier = 1f; main.startLifetime = 2f;
            main.simulationSpace = ParticleSystemSimulationSpace.World;
            var collision = ps.collision;
            collision.enabled = true; collision.sendCollisionMessages = true; collision.lifetimeLoss = 1f;
            go.AddComponent<CeilingDrip>();
        });
    }
}
