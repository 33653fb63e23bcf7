using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class CompanionTests : SceneTest
    {
        [Fact]
        public void TurretBuddyIsThrownFromTheMuzzleAndSwitchedOffUpCloseWithInteract()
        {
            var player = EnemyTests.Player();
            var muzzle = GameObject.Find("muzzle").transform.position;
            var bud = (GameObject)Object.Instantiate(EnemyPrefabs.TurretBuddy());
            Engine.RunFrames(1);
            Assert.True(Vector3.Distance(bud.transform.position, muzzle) < 0.5f);
            Engine.RunFrames(20);
            Assert.True(bud.transform.position.z > muzzle.z);       // flies out the way the player looks
            var item = bud.GetComponent<InventoryItem>();

            bud.GetComponent<Rigidbody>().isKinematic = true;
            bud.transform.position = player.transform.position + new Vector3(0, 1.75f, 8f);   // too far
            UnityEngine.Input.SetButton("Interact", true); Engine.RunFrames(1); UnityEngine.Input.SetButton("Interact", false); Engine.RunFrames(1);
            Assert.False(item.enabled);

            bud.transform.position = player.transform.position + new Vector3(0, 1.75f, 2f);   // in the sights, close by
            UnityEngine.Input.SetButton("Interact", true); Engine.RunFrames(1); UnityEngine.Input.SetButton("Interact", false);
            Assert.True(item.enabled);
            Assert.All(bud.GetComponent<TurretBuddyController>().screens, s => Assert.False(s.activeSelf));
        }

        [Fact]
        public void CompanionDroneFollowsOverThePlayerShootsAVisibleEnemyAndHidesOnHisBody()
        {
            var player = EnemyTests.Player();
            var enemy = EnemyPrefabs.Build(typeof(Enemy_Controller), new Vector3(0, 0, 2));
            enemy.SetActive(true);
            var drone = EnemyPrefabs.EmpathyDrone(new Vector3(4, 1, 10));
            drone.SetActive(true);
            Engine.RunFrames(5);
            player.transform.position += Vector3.forward * 2f;      // the player moves off: the drone makes for his head
            Engine.RunFrames(240);
            Assert.InRange(Vector3.Distance(drone.transform.position, player.transform.position + Vector3.up * 3.2f), 0f, 1.5f);
            Assert.True(HealthHandler.getHandler(enemy).health < 100f);
            Assert.True(drone.GetComponentsInChildren<Transform>().Any(t => t.name == "DroneFlash(Clone)"));

            EmpathyDroneControl.Hide = true;
            Engine.RunFrames(120);
            Assert.False(drone.GetComponentInChildren<MeshRenderer>().enabled);
        }
    }
}
