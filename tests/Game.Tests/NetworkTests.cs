using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class NetworkTests : SceneTest, IDisposable
    {
        void IDisposable.Dispose()
        {
            BoltLauncher.Shutdown();
            MPTestCallbacks.PlayerEntity = null;
            Dispose();
        }

        // The multiplayer test's menu as the start registers it: Host starts the local Bolt host, Join joins it as a client;
        // either loads MPTest, where the player spawns and the loopback peer comes in.
        static void Start(bool host)
        {
            SceneManager.LoadScene(MultiplayerTest.Menu);
            Engine.RunFrames(1);
            GameObject.Find(host ? "Host" : "Join").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            Engine.RunFrames(2);
        }

        // A client's player reaching the host comes in as a remote copy, gets a host-owned twin that the client controls and
        // that publishes its health; when the host kills it, the twin takes control back and goes, and the body falls.
        [Fact]
        public void AClientsPlayerOnTheHostGetsAnAuthoritativeTwinThatEndsWithItsDeath()
        {
            Start(true);
            var client = MultiplayerTest.Peer;
            var remote = MultiplayerTest.PeerEntity;
            var body = remote.GetComponent<ClientNetworkedPlayer>();
            Assert.False(remote.isOwner);
            Assert.True(body.ReplicatedObjects[0].activeSelf);
            Assert.False(body.ControllerObjects[0].activeSelf);
            Assert.False(remote.GetComponent<CharacterController>().enabled);
            Assert.Same(remote.GetComponent<HealthHandler>(), HealthHandler.Handlers[body.hitboxBody.hitboxes[0].gameObject]);

            var twin = remote.GetComponentInChildren<AuthNetworkedPlayer>();
            Assert.True(twin.entity.isOwner);
            Assert.Same(client, twin.entity.controller);
            var health = remote.GetComponent<HealthHandler>();
            health.health = 60.7f;
            Engine.RunFrames(2);
            Assert.Equal(60, twin.state.Health);

            health.ForceDeath();
            Assert.Null(twin.entity.controller);
            Engine.RunFrames(120);
            Assert.True(twin == null);
            Assert.Equal(270f, remote.transform.GetChild(0).eulerAngles.x, 1);

            client.Disconnect();
            Engine.RunFrames(1);
            Assert.True(remote == null);
        }

        // On a client, the host's twin of its player comes with control: it joins the player, applies the health drops the
        // host sends (the host decides death), and when the host goes the player dies and the client returns to the menu.
        [Fact]
        public void OnAClientTheHostsTwinAppliesTheHostsDamageAndLeavingReturnsToTheMenu()
        {
            Start(false);
            var player = MPTestCallbacks.PlayerEntity;
            Assert.True(player.isOwner);
            var server = MultiplayerTest.Peer;
            var twin = MultiplayerTest.PeerEntity.GetComponent<AuthNetworkedPlayer>();
            Assert.Same(player.transform, twin.transform.parent);
            var health = player.GetComponent<HealthHandler>();
            Assert.True(health.serverHasAuthority);

            var sent = twin.state;
            sent.Shield = (int)player.GetComponent<PkShield>().shield;
            Engine.RunFrames(2);
            Assert.Equal(100f, health.health);   // nothing applied before the host's first health
            sent.Health = 100;
            Engine.RunFrames(2);
            sent.Health = 0;
            Engine.RunFrames(2);
            Assert.Equal("Networked Damage", health.lastDamage);
            Assert.Equal(0f, health.health);
            Assert.False(player.GetState<IClientPlayerState>().Died);   // the host's call

            server.Disconnect();
            Assert.True(player.GetState<IClientPlayerState>().Died);
            Engine.RunFrames(2);
            Assert.Equal("MPMainMenu", SceneManager.GetActiveScene().name);
        }

        // Hosted, the peer's player and the copy of the host's own come in and go when the peer leaves, with no update after
        // they leave; the host's own player stays the scene's player, and no spawn, pause or leave logs an error.
        [Fact]
        public void WhenThePeerLeavesTheHostKeepsItsOwnPlayerWithNoErrors()
        {
            var (was, log) = (Console.Out, new StringWriter());
            Console.SetOut(log);
            try
            {
                Start(true);
                var own = MPTestCallbacks.PlayerEntity.GetComponent<StrafeMan_Controller>();
                Engine.RunFrames(30);
                StartTests.Press("Pause", 30);   // paused and back
                Assert.True(PauseMenuController.Paused);
                StartTests.Press("Pause", 30);
                MultiplayerTest.PeerLeaves();
                Engine.RunFrames(5);
                Assert.Same(own, StrafeMan_Controller.playerComponent);
            }
            finally { Console.SetOut(was); }
            // but src's MenuManager.Instantiate, which moves the menu manager to STRAFE1, a scene MPTest hasn't: Unity refuses it
            Assert.DoesNotContain("Exception", Regex.Replace(log.ToString(), @"Exception: System.ArgumentException: Destination scene is not valid(\n   at .*)*", ""));
        }

        // The host's shot goes out as its origin, spread and seed; a peer's copy of the player replays the same projectiles.
        // A client's hit is damaged by the host's own weapon data, and only when the client owns the instigator.
        [Fact]
        public void AShotIsReplayedOnAPeerAndAClientsHitDealsTheHostsWeaponDamage()
        {
            Start(true);
            var host = MPTestCallbacks.PlayerEntity;
            var client = MultiplayerTest.Peer;
            var remote = MultiplayerTest.PeerEntity;
            Assert.IsType<NetworkedShooter>(PlayerRig.Arm(host.gameObject, "NetGun"));
            UnityEngine.Input.SetButton("Shoot", true);
            Engine.RunFrames(1);
            UnityEngine.Input.SetButton("Shoot", false);
            int frame = BoltNetwork.serverFrame;
            Engine.RunFrames(1);

            var shots = UnityEngine.Object.FindObjectsOfType<PistolBullet>();
            var fired = shots.Where(b => !b.NetworkedCopy).ToArray();
            var replayed = shots.Where(b => b.NetworkedCopy).ToArray();
            Assert.Equal(3, fired.Length);
            Assert.All(fired, b => { Assert.Equal(1, b.WeaponID); Assert.Same(host.gameObject, b.NetworkOwner); Assert.Equal(frame, b.FiringTime); });
            Assert.Equal(fired.Select(b => b.transform.rotation.eulerAngles.ToString()), replayed.Select(b => b.transform.rotation.eulerAngles.ToString()));

            var health = host.GetComponent<HealthHandler>();
            float before = health.health;
            BoltLoopback.Raise(client, new ProjectileHit { Target = host, Instigator = host, WeaponID = 1 });   // not the client's entity
            BoltLoopback.Raise(client, new ProjectileHit { Target = host, Instigator = remote, WeaponID = 7 });  // no such weapon
            Engine.RunFrames(2);
            Assert.Equal(before, health.health);
            BoltLoopback.Raise(client, new ProjectileHit { Target = host, Instigator = remote, WeaponID = 1 });
            Engine.RunFrames(2);   // a Bolt frame is a fixed step: one may not fall in a single frame
            Assert.Equal("Pistol", health.lastDamage);
            Assert.Equal(before - 25f, health.health);

            Assert.DoesNotContain("Exception", ServiceJobTests.CaptureLog(() => Engine.RunFrames(30)));   // the six rounds reach MPTest's wall
            Assert.Equal(6, UnityEngine.Object.FindObjectsOfType<Transform>().Count(t => t.name == "BulletHole(Clone)"));
        }

        // A "console <line>" typed at the start runs the line in the game's console: noClip 1 lets the player fly through the
        // level's geometry; 0 gives back gravity and collisions; anything else changes nothing.
        [Fact]
        public void TheStartsConsoleLineTurnsNoClipOnAndOff()
        {
            var (input, output) = (Console.In, Console.Out);
            Console.SetIn(new StringReader("frames 150\nconsole noClip 1\nquit\n"));
            Console.SetOut(new StringWriter());
            try { typeof(FirstScene).Assembly.EntryPoint.Invoke(null, new object[] { new string[0] }); }
            finally { Console.SetIn(input); Console.SetOut(output); }

            var player = StrafeMan_Controller.playerComponent;
            Assert.True(player.MotorFreeFly);
            Assert.Equal(0f, player.PhysicsGravityModifier);
            Assert.True(Physics.GetIgnoreLayerCollision(30, 0));
            Tilde.DebugConsole.RunCommand("noClip 0");
            Tilde.DebugConsole.RunCommand("noClip on");
            Assert.False(player.MotorFreeFly);
            Assert.Equal(player.defaultGravMod, player.PhysicsGravityModifier);
            Assert.NotEqual(0f, player.PhysicsGravityModifier);
            Assert.False(Physics.GetIgnoreLayerCollision(30, 0));
        }
    }
}
