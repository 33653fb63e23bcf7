// The hub's mini games joined to the start: the scenes and Resources assets that the hub's pieces load (Luftenstein's rooms
// behind the arcade cabinet, the secret scenes' eyes, the jump map), registered with the start's one registration.
using UnityEngine;
using static MiniGameScenes;

public static class HubGames
{
    // Where the mini games' own scenes stand, away from the hub and the level.
    public static readonly Vector3 LuftAt = new Vector3(3000f, 0f, 0f);

    public static void Register()
    {
        LuftensteinRooms.RegisterLuftensteinLevel(LuftAt, 4);
        RegisterSecretAssets();
        JumpMap.Register();
    }
}
