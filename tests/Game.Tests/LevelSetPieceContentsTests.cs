using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Game.Tests.LevelContentsTests;

namespace Game.Tests
{
    public class LevelSetPieceContentsTests : SceneTest
    {
        // A barrel that level 1 placed in its rooms, shot, blows up and hurts the player standing beside it.
        [Fact]
        public void ABarrelOfLevelOneBlowsUpAndHurtsThePlayerBesideIt()
        {
            Run(1);
            var barrel = Object.FindObjectsOfType<Barrel>().First(b => b.name == "Barrel(Clone)");
            var player = StrafeMan_Controller.playerGameObject;
            var events = player.GetComponent<vp_FPPlayerEventHandler>();
            StrafeMan_Controller.playerComponent.SetPosition(barrel.transform.position + Vector3.right * 2f);
            Engine.RunFrames(10);
            float before = HealthHandler.getHandler(player).health + events.Shield.Get();
            var hh = barrel.GetComponent<HealthHandler>();
            hh.sendDamage(player, hh, "Bullet", 50f);
            Engine.RunFrames(5);
            Assert.True(barrel == null);
            Assert.True(HealthHandler.getHandler(player).health + events.Shield.Get() < before);
        }

        // Level 2's end room holds a breakable supply box: shot to pieces, it gives way to its shrapnel.
        [Fact]
        public void ABreakableOfLevelTwoBreaksIntoItsShrapnel()
        {
            Run(2);
            var box = Object.FindObjectsOfType<GenericBreakable>().First(b => b.name == "SupplyBox");
            var hh = box.GetComponent<HealthHandler>();
            hh.sendDamage(StrafeMan_Controller.playerGameObject, hh, "Bullet", 50f);
            Engine.RunFrames(2);
            Assert.True(box == null);
            Assert.NotNull(GameObject.Find("SupplyBoxShards(Clone)"));
        }

        // A complex hall (as the level's generator loads its scene on level 10) holds a laser lockdown across its far doorway:
        // locked while an enemy stands in the hall; holding Interact 7 s at its monitor overrides it.
        [Fact]
        public void AComplexHallsLockdownHoldsWhileItsEnemyLivesAndItsOverrideOpensIt()
        {
            Run(10);
            SceneManager.LoadScene("Room Hall", LoadSceneMode.Additive);
            SceneManager.ProcessPendingLoads();
            var grid = Object.FindObjectsOfType<LaserGrid>().Single(g => g.transform.position == new Vector3(0f, 0f, 7.4f));
            grid.LockDownNode.transform.position = new Vector3(500f, 0f, 0f);
            // The hall's own scientist (its SectrSpawner's, never armed: the level's end came before this load) is taken out:
            // left awake under the room, the lockdown can't count him, and his grenade's blast shoves the player off the monitor.
            Object.Destroy(grid.LockDownNode.GetComponentInChildren<SectrSpawner>().gameObject);
            EnemyPrefabs.Build(typeof(Enemy_Controller), new Vector3(500f, 0f, -4f), 100f).SetActive(true);
            StrafeMan_Controller.playerComponent.SetPosition(new Vector3(502.5f, 0f, 5.4f));
            Engine.RunFrames(30);
            Assert.Equal(1, grid.EnemyCount);
            Assert.True(grid.Disable[0].activeSelf);

            UnityEngine.Input.SetButton("Interact", true);
            Engine.RunFrames(460);
            UnityEngine.Input.SetButton("Interact", false);
            Engine.RunFrames(30);
            Assert.False(grid.Disable[0].activeSelf);
            Assert.Equal(1, grid.EnemyCount);
        }

        // On level 2 the end room's door takes severed heads: its scanner hangs on the end room's wall by the doorway, and the
        // level's key cards (raised to three) lie as the three heads, one of them the face the scanner asks for. Seed 1173479901
        // leaves a room that fits no free doorway: the generator's hole filling takes it out rather than trying for good.
        [Fact]
        public void IcarusLevelTwosEndDoorTakesTheSeveredHeadsTheLevelPlaces()
        {
            var manager = Run(2, "1173479901");
            var end = manager.CurrentGeoGenerator.CurrentlyPlacedNodes.First(n => n.name == "End");
            Assert.Same(end.transform.Find("Blocker").GetComponent<KeyDoor>(), KeyDoor.HeadKeyDoor);
            var scanner = Object.FindObjectOfType<Scanner>();
            Assert.Same(end.transform, scanner.transform.parent);
            Assert.True(end.GetComponent<BoxCollider>().bounds.Contains(scanner.transform.position));
            var cards = Object.FindObjectsOfType<TestKeyCard>().Where(c => c.name.EndsWith("(Clone)")).ToList();
            Assert.Equal(3, cards.Count);
            Assert.All(cards, c => Assert.True(c.isHeadKeyCard));
            Assert.Contains(Object.FindObjectsOfType<HeadGrab>(), h => h.HeadID == scanner.ChosenFace);
        }
    }
}
