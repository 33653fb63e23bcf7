// The hub's mini games joined to the start: the scenes and Resources assets that the hub's pieces load (Luftenstein's rooms
// behind the arcade cabinet, the secret scenes' eyes, the jump map), registered with the start's one registration.
using System;
using UnityEngine;
using TMGame = RenlaDex.TrappyMine.GameController;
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

    // What the player sees of a mini game for the host's status line: the Game Boy's battery and the mine's run, the
    // LuftMan's place and HUD.
    public static void Status()
    {
        var gb = UnityEngine.Object.FindObjectOfType<GameboyController>();
        var tm = RenlaDex.TrappyMine.TrappyMine.Instance;
        var over = UnityEngine.Object.FindObjectOfType<RenlaDex.TrappyMine.GameOver>();
        if (gb != null || tm != null)
            Console.WriteLine("  game boy:" + (gb != null ? " battery " + (int)gb.batteryCurrentLife + " of " + gb.batteryLife + " s" : "") + (tm != null ? ", mine score " + tm.CurrentScore + ", high " + tm.HighScore : "") +
                              (TMGame.Instance != null ? ", time " + Get<int>(TMGame.Instance, "currentTimeInt") + ", depth " + Get<int>(TMGame.Instance, "depthInt") + ", blocks " + TMGame.Instance.BlocksDestroyed +
                              (Get<bool>(TMGame.Instance, "treasureFound") ? ", treasure found" : "") + (TMGame.Instance.IsGameOver ? ", game over" : "") : "") + (over != null ? ", game over screen: " + Get<RenlaDex.TrappyMine.GameOverType>(over, "gameOverType") : "") +
                              (STRAFESave.GetCachedSave().trappyCompleted ? ", mine completed" : ""));
        var luft = LuftMan.TheLuftMan;
        if (luft != null && luft.activeInHierarchy)
        {
            var hud = UnityEngine.Object.FindObjectOfType<orthoHell>();
            Console.WriteLine("  luftenstein: LuftMan at " + luft.transform.position + (hud != null ? ", time " + hud.Timer_text.Text + ", health " + hud.Health_text.Text + ", soldiers " + hud.SoldierCount_text.Text + ", ammo " + hud.Ammo_text.Text : ""));
        }
    }
}

