// What the level's monster closets read from the game's assets, built by the host from the real classes.
using System;
using System.Linq;
using UnityEngine;

public static class LevelPopulation
{
    // The closets' look-up of each zone's normal and secret wall, floor and ceiling materials (their art is absent).
    public static void Register()
    {
        Resources.HostAssets["MonsterClosetLookUpTextures"] = () => LevelRooms.Prefab("MonsterClosetLookUpTextures", go =>
            go.AddComponent<MonsterClosetTextures>().ZoneTextures = Enum.GetNames(typeof(LevelGenManager.eCurrentZone)).Select(z =>
                new MonsterClosetTextures.SecretTextureDefinitions
                {
                    NormalWall = new Material(Shader.Find("Standard")), NormalFloor = new Material(Shader.Find("Standard")), NormalCeil = new Material(Shader.Find("Standard")),
                    SecretWall = new Material(Shader.Find("Standard")), SecretFloor = new Material(Shader.Find("Standard")), SecretCeil = new Material(Shader.Find("Standard")),
                }).ToArray());
    }
}
