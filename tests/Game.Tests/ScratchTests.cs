using UnityEngine;
using Xunit;
using Xunit.Abstractions;
namespace Game.Tests
{
    public class ScratchTests : SceneTest
    {
        [Fact]
        public void Jump()
        {
            var floor = new GameObject("Floor");
            floor.AddComponent<BoxCollider>().size = new Vector3(200, 1, 200);
            floor.transform.position = new Vector3(0, -0.5f, 0);
            var player = PlayerRig.Build(Vector3.zero);
            var m = player.GetComponent<StrafeMan_Controller>();
            var ev = player.GetComponent<vp_FPPlayerEventHandler>();
            Engine.RunFrames(30);
            UnityEngine.Input.SetButton("Jump", true);
            for (int i = 0; i < 60; i++) { if (i==10) UnityEngine.Input.SetButton("Jump", false);
                Engine.RunFrames(2);
                System.Console.WriteLine($"SCR g={m.Grounded} act={ev.Jump.Active} ang={m.GroundAngle} done={m.m_MotorJumpDone} thr={m.m_MotorThrottle} y={player.transform.position.y} btn={UnityEngine.Input.GetButton("Jump")} can={m.CanJump} allow={m.allowMovement} try={ev.Jump.TryStart(false)}");
            }
        }
    }
}
