/// <summary>
/// Handles path of the bot
/// </summary>
public class Luft_Path : Enemy_Path {
    protected override void Awake() {
        GraphMask = Strafe_Utils.AllLayersExcept();
        base.Awake();
    }

    /// <summary>
    /// forcedTarget is ignored; the target is always the object named "LuftMan", which must exist
    /// in the scene.
    /// </summary>
    public override void setTargetToPlayer(UnityEngine.Transform forcedTarget = null) {
        target = UnityEngine.GameObject.Find("LuftMan").transform;
    }
}
