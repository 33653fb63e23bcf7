using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static Game.Tests.StartTests;

namespace Game.Tests
{
    public class LevelSetPieceTests : SceneTest
    {
        // A hall's walls are rock and its ceiling a ProBuilder mesh; ore, stalactite and letter spawners baked in it keep
        // spots on their own surfaces by their rules.
        [Fact]
        public void SpawnablePropsBakeOnTheirSurfaces()
        {
            var rock = new Material(Shader.Find("Standard"));
            var ore = LevelRooms.Prefab("Ore", go => { var o = go.AddComponent<SpawnableOre>(); o.MatsICanSpawnOn = new[] { rock }; o.PizzaSauce = new Material(Shader.Find("Standard")); });
            var stalactite = LevelRooms.Prefab("Stalactite", go => go.AddComponent<SpawnableStalactite>().maxDist = 6.5f);
            var letter = LevelRooms.Prefab("Letter", go => go.AddComponent<SpawnableLetter>());
            var room = LevelRooms.BuildRoom("Big Room");
            foreach (Transform t in room.transform)
                if (t.name.StartsWith("Wall")) t.gameObject.AddComponent<MeshRenderer>().sharedMaterial = rock;
            room.transform.Find("Ceiling").gameObject.AddComponent<pb_Object>();
            room.transform.position = new Vector3(40, 0, 0);

            var ores = LevelRooms.BakeSpawner(room, ore).AllSpawns;
            Assert.NotEmpty(ores);
            Assert.All(ores, s => Assert.Equal(2.3f, s.Position.y, 2));
            Assert.All(ores, s => Assert.Equal(9.55f, Mathf.Max(Mathf.Abs(s.Position.x), Mathf.Abs(s.Position.z)), 2)); // 0.2 off a wall
            var stalactites = LevelRooms.BakeSpawner(room, stalactite).AllSpawns;
            Assert.NotEmpty(stalactites);
            Assert.All(stalactites, s => Assert.Equal(LevelRooms.Height - 1, s.Position.y, 2));
            var letters = LevelRooms.BakeSpawner(room, letter).AllSpawns;
            Assert.NotEmpty(letters);
            Assert.All(letters, s => Assert.True(Mathf.Abs(s.Position.y - 0.3f) < 0.01f && Mathf.Abs(s.Position.x) < 8.5f && Mathf.Abs(s.Position.z) < 8.5f)); // clear of walls
        }

        // Props placed by the generation settle from their spot: a barrel 2 and a shrub 1.5 over the floor below, on
        // it; a stalactite back up against its ceiling; a letter 3 up, in its room.
        [Fact]
        public void PlacedPropsSettleFromTheirSpot()
        {
            var room = LevelRooms.BuildRoom("Big Room");
            var spawner = room.gameObject.AddComponent<Spawner1>();
            spawner.MyNode = room;
            var spot = new ValidSpawn(Quaternion.identity, new Vector3(3, 1, 3), spawner);
            T Place<T>() where T : Component, ISpawnable
            {
                var go = new GameObject(typeof(T).Name);
                go.transform.position = spot.GetPositionInRoom();
                var prop = go.AddComponent<T>();
                prop.PlacedByGeneration(spot);
                return prop;
            }
            var floor = room.transform.Find("Floor");
            var barrel = Place<SpawnableCBarrel>();
            Assert.Equal(new Vector3(3, 2, 3), barrel.transform.position);
            Assert.Same(floor, barrel.transform.parent);
            Assert.Equal(1.5f, Place<SpawnableShrub>().transform.position.y);
            Assert.Equal(2f, Place<SpawnableStalactite>().transform.position.y);
            var letter = Place<SpawnableLetter>();
            Assert.Equal(4f, letter.transform.position.y);
            Assert.Same(room.transform, letter.transform.parent);
        }

        // A scene's point spawners index themselves with its spawn manager when it starts: each joins the stats of the
        // objects its data says it spawns (and leaves those it no longer does); their editor previews are gone in play.
        [Fact]
        public void PointSpawnersJoinTheSpawnManagersStats()
        {
            var crate = new GameObject("Crate");
            var manager = new GameObject("SpawnManager").AddComponent<SpawnManager>();
            manager.savedStats.Add(new SpawnStats(crate, 1, 1));
            manager.savedStats.Add(new SpawnStats(new GameObject("Barrel"), 1, 1));
            PointSpawner Point(bool crates)
            {
                var go = new GameObject("Point");
                go.SetActive(false);
                var p = go.AddComponent<PointSpawner>();
                p.spawnData = new System.Collections.Generic.List<SpawnData> { new SpawnData("Crate", crates), new SpawnData("Barrel", !crates) };
                p.folds.Add(new FoldPreview { go = new GameObject("Preview") });
                go.SetActive(true);
                return p;
            }
            var a = Point(true);
            var b = Point(false);
            Assert.Same(manager.gameObject, a.myManager);
            manager.savedStats[1].spawnReferences.Add(a);
            Engine.RunFrames(1);

            Assert.Equal(new Spawner[] { a }, manager.savedStats[0].spawnReferences);
            Assert.Equal(new Spawner[] { b }, manager.savedStats[1].spawnReferences);
            Assert.Null(GameObject.Find("Preview"));
            Assert.True(a.trySpawn(crate));
            Assert.Equal(Vector3.zero, GameObject.Find("Crate(Clone)").transform.position);
        }

        // The finishing step arms each sector spawner with the enemy handed to it (held, inactive, as its child); turned
        // on, it lets the enemy go and shuts. Under Lock and Load, one not marked for it waits until it is queued by hand.
        [Fact]
        public void SectrSpawnerHoldsItsEnemyUntilTurnedOn()
        {
            SectrSpawner Armed(out GameObject enemy)
            {
                enemy = new GameObject("Enemy");
                enemy.transform.position = new Vector3(4, 0, 4);
                var s = new GameObject("SectrSpawner").AddComponent<SectrSpawner>();
                s.toControl = enemy;
                s.Arm();
                return s;
            }
            var spawner = Armed(out var held);
            Assert.Equal(held.transform.position, spawner.transform.position);
            Assert.False(held.activeSelf);
            spawner.TurnOn();
            Assert.True(held.activeSelf);
            Assert.Null(held.transform.parent);
            Assert.False(spawner.gameObject.activeSelf);

            var empty = new GameObject("Empty").AddComponent<SectrSpawner>();
            empty.Arm();
            Engine.RunFrames(1);
            Assert.True(empty == null); // nothing to hold: it goes

            LevelGenManager.CurrentMod.addMod(LevelGenManager.RunMod.LockAndLoad);
            try
            {
                var waiting = Armed(out var queued);
                waiting.TurnOn();
                Engine.RunFrames(3);
                Assert.False(queued.activeSelf);
                waiting.ManualLockAndLoad = true;
                Engine.RunFrames(2);
                Assert.True(queued.activeSelf);
            }
            finally { LevelGenManager.CurrentMod.Clear(); }
        }

        // The older node generator copies its rule rooms and chains them door to door from the start room to the end room,
        // hangs the rest off the end, frees the doorway to a strict connector left as a dead end, drops the copies it could
        // not place and hides the level; the same seed lays the same level.
        [Fact]
        public void OldNodeGeneratorChainsRoomsFromStartToEnd()
        {
            List<string> Layout(LevelNodeManager m) => m.nodes.Select(n => n.name.Split(' ')[0] + n.transform.position).ToList();
            var manager = SetPieces.OldNodeLevel("7", 6);
            Engine.RunFrames(1);

            var nodes = manager.nodes;
            Assert.Equal("Start", nodes[0].name);
            Assert.Contains(manager.endRoom, nodes);
            Assert.True(nodes.Count > 4, string.Join(",", Layout(manager)));
            Assert.All(nodes, n => Assert.False(n.activeSelf));
            foreach (var a in nodes)
                foreach (var b in nodes.Where(b => b != a))
                    Assert.False(a.GetComponent<Collider>().bounds.Intersects(b.GetComponent<Collider>().bounds), a.name + " overlaps " + b.name);
            var doors = nodes.SelectMany(n => n.GetComponentsInChildren<PluggedDoor>(true)).Where(d => d.getAttached()).ToList();
            Assert.All(doors, d => Assert.True(Vector3.Distance(d.transform.position, d.getDataObject().transform.position) < 0.01f));
            Assert.Contains(nodes, n => n.name.StartsWith("Closet"));
            foreach (var closet in nodes.Where(n => n.name.StartsWith("Closet")))
                Assert.False(closet.GetComponentInChildren<PluggedDoor>(true).getDataObject().GetComponent<PluggedDoor>().getAttached());
            Engine.RunFrames(1);
            Assert.Empty(Engine.AllObjects.OfType<LevelNode>().Where(n => !nodes.Contains(n.gameObject) && n.name.Contains("(Clone)")));

            var layout = Layout(manager);
            Engine.Reset();
            Assert.Equal(layout, Layout(SetPieces.OldNodeLevel("7", 6)));
        }

        // The player walks onto a Doom lift: it carries him up and stops at the top; stepping off and back on there sends
        // it down again.
        [Fact]
        public void DoomLiftRisesWhenThePlayerStepsOnAndSinksFromTheTop()
        {
            var player = DamageTests.Player();
            var lift = SetPieces.DoomLift(new Vector3(0f, -0.05f, 5f), 6f); // a step up from the floor
            var move = lift.GetComponent<ScriptedMovement>();
            UnityEngine.Input.SetAxis("Vertical", 1f);
            Engine.RunFrames(40);
            UnityEngine.Input.SetAxis("Vertical", 0f);
            Engine.RunFrames(150);
            Assert.Equal(5.95f, lift.transform.position.y, 2);
            Assert.Equal(2, move.getPlayhead());
            Assert.False(move.isPlaying);
            Assert.True(player.transform.position.y > 5.5f, player.transform.position.ToString());

            var ledge = new GameObject("Ledge").AddComponent<BoxCollider>();
            ledge.size = new Vector3(4f, 6.2f, 10f);
            ledge.transform.position = new Vector3(0f, 3.1f, 12f);
            foreach (var walk in new[] { 1f, -1f })
            {
                UnityEngine.Input.SetAxis("Vertical", walk);
                Engine.RunFrames(45);
            }
            UnityEngine.Input.SetAxis("Vertical", 0f);
            Engine.RunFrames(150);
            Assert.Equal(-0.05f, lift.transform.position.y, 2);
            Assert.Equal(1, move.getPlayhead());
            Assert.True(player.transform.position.y < 0.5f, player.transform.position.ToString());

            // Put elsewhere from it (the console's goto, the game's own teleports), he stays where he was put: the lift's
            // carry drew him back onto it, out of an exit tube's trigger put him in (its pod then rose without end).
            player.GetComponent<StrafeMan_Controller>().SetPosition(new Vector3(0f, 0f, -10f));
            Engine.RunFrames(5);
            Assert.True(Vector3.Distance(new Vector3(0f, 0f, -10f), player.transform.position) < 0.2f, player.transform.position.ToString());
        }

        // The player walks into a power lift's updraft and is carried up the shaft; a crate in it rises at the lift's
        // cap for bodies.
        [Fact]
        public void PowerLiftCarriesThePlayerAndBodiesUp()
        {
            var player = DamageTests.Player();
            var lift = SetPieces.PowerLift(new Vector3(0f, 0f, 4f), 20f);
            var crate = new GameObject("Crate");
            crate.transform.position = new Vector3(0.8f, 3f, 4f);
            crate.AddComponent<BoxCollider>().size = Vector3.one * 0.5f;
            var body = crate.AddComponent<Rigidbody>();
            UnityEngine.Input.SetAxis("Vertical", 1f);
            Engine.RunFrames(40);
            UnityEngine.Input.SetAxis("Vertical", 0f);
            Engine.RunFrames(60);
            Assert.True(player.transform.position.y > 3f, player.transform.position.ToString());
            Assert.True(crate.transform.position.y > 3f && body.velocity.y <= lift.maxUpForceRigid, crate.transform.position + " " + body.velocity);
        }


        // The player presses Interact at an elevator's call button: the car's doors shut and it rises (the button standing
        // by unlit), then the other door set opens; a press while the car is away from its call height only blinks.
        [Fact]
        public void ElevatorButtonSendsTheCarAndItsDoorsWork()
        {
            DamageTests.Player();
            var button = SetPieces.Elevator(new Vector3(0f, 0f, 4f), 8f, new Vector3(0f, 1.75f, 1.2f));
            var car = button.elevators[0];
            var doors = car.GetComponent<ElevatorConnection>();
            Engine.RunFrames(5);
            Press("Interact", 1);
            Assert.True(car.isPlaying);
            Assert.True(doors.openColliders[0].enabled);      // shut behind the rider
            Engine.RunFrames(20);
            Assert.False(button.onLayer.activeSelf);
            Engine.RunFrames(120);
            Assert.Equal(8f, car.transform.position.y, 2);
            Assert.True(button.onLayer.activeSelf);
            Assert.False(doors.closedColliders[0].enabled);   // the other set opens at the top

            Press("Interact", 1);
            Assert.False(car.isPlaying);
            Assert.False(button.onLayer.activeSelf);          // a blink
        }

        // The player on a Complex level, standing in a room of the given class (or on the plain floor of a hall).
        static GameObject ComplexPlayer(int level, LevelNode1.NodeClass? room, out TestAlarmColors alarm)
        {
            LevelRooms.Register();
            var manager = new GameObject("LevelGenManager");
            manager.SetActive(false);
            manager.AddComponent<LevelGenManager>().StartLevel = level;
            manager.SetActive(true);
            MiniGameScenes.BuildLighting();
            var node = SetPieces.ComplexRoom(Vector3.zero, room ?? LevelNode1.NodeClass.A);
            if (room == null)
            {
                node.transform.position = new Vector3(0f, 0f, 300f);
                new GameObject("Hall Floor").AddComponent<BoxCollider>().size = new Vector3(50f, 0.1f, 50f);
            }
            var player = PlayerRig.Build(new Vector3(0f, 0.1f, 0f));
            alarm = SetPieces.AlarmColors(player);
            Engine.RunFrames(10);
            return player;
        }

        // The player stands in a Complex fire room (class C): the lights turn to the fire look and the embers start; some
        // 45 to 90 s on, the sprinklers of fire rooms come on, the fires die down over 20 s and go, and the lights return.
        [Fact]
        public void FireRoomLightsUpThenSprinklersPutTheFiresOut()
        {
            ComplexPlayer(10, LevelNode1.NodeClass.C, out var alarm);
            var dry = SetPieces.ComplexRoom(new Vector3(0f, 0f, 300f), LevelNode1.NodeClass.A);
            var lighting = LightingSceneAdjuster.TheLightingSceneAdjuster;
            var before = RenderSettings.ambientSkyColor;
            Engine.RunSeconds(6f);
            float Off(Color a, Color b) => Mathf.Abs(a.r - b.r) + Mathf.Abs(a.g - b.g) + Mathf.Abs(a.b - b.b);
            Assert.True(Off(RenderSettings.ambientSkyColor, lighting.ComplexFireSettings.AmbientSkyColor) < Off(before, lighting.ComplexFireSettings.AmbientSkyColor) / 2); // turning (re-sent each poll)
            Assert.True(alarm.Embers.emission.enabled);
            Assert.False(Sprinkler.On);

            Engine.RunSeconds(85f);
            Assert.True(Sprinkler.On);
            var sprinklers = Object.FindObjectsOfType<Sprinkler>();
            Assert.All(sprinklers, s => Assert.Equal(s.transform.root != dry.transform, s.WaterPartciles.emission.enabled));
            Assert.True(alarm.Extinguished);
            Engine.RunSeconds(35f);
            Assert.Empty(Object.FindObjectsOfType<ComplexFire>());
            Assert.Equal(lighting.ComplexRenderSettings.AmbientSkyColor, RenderSettings.ambientSkyColor);
        }

        // On the Complex's second level the fire alarm goes off 60 to 90 s in (the player out in a hall, where no room's
        // lighting is being switched to): the alarm lights turn to their lit strip
        // stepping along, the ambient light pulses to red and back with the siren at each red hold; turned off, the light
        // settles back.
        [Fact]
        public void ComplexFireAlarmPulsesTheLightsAndSoundsUntilTurnedOff()
        {
            ComplexPlayer(11, null, out var colors);
            var start = RenderSettings.ambientLight;
            var alarm = Object.FindObjectOfType<ComplexAlarm>();
            Engine.RunSeconds(59f);
            Assert.False(ComplexAlarm.On);
            for (int i = 0; i < 32 * 60 && !ComplexAlarm.On; i++) Engine.RunFrames(1);
            Assert.True(ComplexAlarm.On);
            Engine.RunFrames(1);
            Assert.Same(alarm.OnTexture, alarm.Renderer.sharedMaterial.mainTexture);
            bool red = false, siren = false;
            for (int i = 0; i < 240; i++)
            {
                Engine.RunFrames(1);
                red |= RenderSettings.ambientLight == colors.Dest && RenderSettings.ambientIntensity == colors.DestIntensity;
                siren |= Object.FindObjectsOfType<AudioSource>().Any(a => a.clip == colors.alarmSFX && a.isPlaying);
                Assert.Equal(0f, alarm.Renderer.sharedMaterial.mainTextureOffset.x % alarm.minMove, 3);
            }
            Assert.True(red && siren);
            colors.TurnOffAlarm();
            Engine.RunFrames(2);
            Assert.Equal(start, RenderSettings.ambientLight);
            Assert.False(colors.usePhase);
        }

        // The player walks into a Complex chute's mouth: his track rider takes the chute's track and slides down it,
        // speeding up; past its end the player stands where the ride left off, free to move, and the level clock runs.
        [Fact]
        public void ComplexChuteRidesThePlayerDownItsTrack()
        {
            var player = DamageTests.Player();
            PlayerRig.Arm(player, PlayerRig.Guns[0][0]);
            MiniGameScenes.BuildMusicController();
            var track = new[] { new Vector3(0f, 1.75f, 0f), new Vector3(0f, -2f, 10f), new Vector3(0f, -6f, 20f), new Vector3(10f, -10f, 30f) };
            var chute = SetPieces.Chute(player, new Vector3(0f, 0f, 4f), track);
            var rider = player.GetComponentInChildren<StrafeManTrackRider>(true);
            Engine.RunFrames(5);
            UnityEngine.Input.SetAxis("Vertical", 1f);
            for (int i = 0; i < 60 && !rider.enabled; i++) Engine.RunFrames(1);
            UnityEngine.Input.SetAxis("Vertical", 0f);
            Assert.True(rider.enabled);
            Assert.Same(chute.GetComponent<TrackData>(), rider.FirstTrack);
            Engine.RunFrames(30);
            Assert.True(rider.isMoving);
            for (int i = 0; i < 1200 && rider.enabled; i++) Engine.RunFrames(1);

            Assert.False(rider.enabled);
            var end = chute.transform.TransformPoint(track[3]);
            var man = player.GetComponent<StrafeMan_Controller>();
            Assert.True(Vector3.Distance(end, man.myCamera.transform.position) < 1.5f, man.myCamera.transform.position + " " + end);
            Assert.True(man.allowMovement);
            Assert.True(LevelGenManager.TheLevelGenManager.TimerStarted);
        }

        // A player with no gun in hand rides the chute too: past its end he is let go as an armed one is.
        [Fact]
        public void ComplexChuteLetsAnUnarmedPlayerGoAtItsEnd()
        {
            var player = DamageTests.Player();
            MiniGameScenes.BuildMusicController();
            var track = new[] { new Vector3(0f, 1.75f, 0f), new Vector3(0f, -2f, 10f), new Vector3(0f, -6f, 20f), new Vector3(10f, -10f, 30f) };
            SetPieces.Chute(player, new Vector3(0f, 0f, 4f), track);
            var rider = player.GetComponentInChildren<StrafeManTrackRider>(true);
            var man = player.GetComponent<StrafeMan_Controller>();
            Engine.RunFrames(5);
            Assert.Null(man.myEventHandler.CurrentWeapon.Get());
            UnityEngine.Input.SetAxis("Vertical", 1f);
            for (int i = 0; i < 60 && !rider.enabled; i++) Engine.RunFrames(1);
            UnityEngine.Input.SetAxis("Vertical", 0f);
            Assert.True(rider.enabled);
            for (int i = 0; i < 1200 && rider.enabled; i++) Engine.RunFrames(1);

            Assert.False(rider.enabled);
            Assert.True(man.allowMovement);
            Assert.True(man.myCamera.enabled);
        }

        // Once the level is done, a room's monorail finds its rail, starts off and carries the player standing on it along
        // the rail's corners, looping back to its start.
        [Fact]
        public void MonorailCarriesThePlayerRoundItsRail()
        {
            new GameObject("Floor").AddComponent<BoxCollider>().size = new Vector3(200f, 1f, 200f);
            GameObject.Find("Floor").transform.position = new Vector3(0f, -0.5f, 0f);
            LevelRooms.Register();
            new GameObject("LevelGenManager").AddComponent<LevelGenManager>();
            var rail = new[] { new Vector3(0f, 0.05f, 0f), new Vector3(0f, 0.05f, 20f), new Vector3(20f, 0.05f, 20f), new Vector3(20f, 0.05f, 0f), new Vector3(0f, 0.05f, 0f) };
            var train = SetPieces.Monorail(Vector3.zero, 4f, rail);
            var player = PlayerRig.Build(new Vector3(0f, 0.4f, 0f));
            Engine.RunSeconds(6f);
            Assert.True(train.isMoving);
            Assert.True(train.transform.position.z > 8f, train.transform.position.ToString());
            Assert.True(Vector3.Distance(new Vector3(player.transform.position.x, 0.05f, player.transform.position.z), train.transform.position) < 2f, player.transform.position + " " + train.transform.position);
            bool corner = false, back = false;
            for (int i = 0; i < 40 * 60 && !back; i++)
            {
                Engine.RunFrames(1);
                corner |= Vector3.Distance(train.transform.position, rail[2]) < 1f;
                back = corner && Vector3.Distance(train.transform.position, rail[0]) < 1f;
            }
            Assert.True(back);
        }

        // An elevator away at the top comes down when the player walks up to its bottom call trigger; stepping onto its
        // platform sends it up again with him.
        [Fact]
        public void ElevatorPlatformComesWhenCalledAndRidesThePlayerUp()
        {
            var player = DamageTests.Player();
            var platform = SetPieces.ElevatorShaft(new Vector3(0f, -0.05f, 6f), 6f);
            var move = platform.transform.parent.GetComponent<ScriptedMovement>();
            move.play();
            Engine.RunFrames(120);
            Assert.Equal(2, move.getPlayhead());                       // waiting at the top
            UnityEngine.Input.SetAxis("Vertical", 1f);
            Engine.RunFrames(25);                                        // into the bottom call trigger
            UnityEngine.Input.SetAxis("Vertical", 0f);
            Assert.True(move.isPlaying);
            Engine.RunFrames(120);
            Assert.Equal(-0.05f, platform.transform.position.y, 2);
            UnityEngine.Input.SetAxis("Vertical", 1f);
            Engine.RunFrames(25);                                        // onto the platform
            UnityEngine.Input.SetAxis("Vertical", 0f);
            Engine.RunFrames(150);
            Assert.Equal(5.95f, platform.transform.position.y, 2);
            Assert.True(player.transform.position.y > 5.5f, player.transform.position.ToString());
        }

        // The player walks up to the Icarus exit door: its screen shows the opening screen and its panels slide apart (at
        // the door's slowed pace); shut again, the panels come back and the exit music plays.
        [Fact]
        public void ExitDoorOpensAsThePlayerApproachesAndShuts()
        {
            DamageTests.Player();
            var music = MiniGameScenes.BuildMusicController();
            while (music.IcarusZone.Count < 9) music.IcarusZone.Add(AudioClip.Create("Icarus exit " + music.IcarusZone.Count, 441, 1, 44100, false)); // its exit tracks up to 8
            music.setAndPlayTrackByLevel(MusicController.Zone.Icarus, 1); // the level's music
            var door = SetPieces.ExitDoor(new Vector3(0f, 0f, 6f));
            var panel = door.Anims[1].transform;
            Engine.RunFrames(5);
            UnityEngine.Input.SetAxis("Vertical", 1f);
            Engine.RunFrames(30);
            UnityEngine.Input.SetAxis("Vertical", 0f);
            Assert.Same(door.OpeningTextures[0], door.Screen.GetComponent<MeshRenderer>().sharedMaterial.mainTexture);
            Engine.RunSeconds(4f);
            Assert.Equal(3f, panel.localPosition.x, 2);
            Assert.Equal(3f, door.Anims[0].duration, 2);             // 0.1 s, slowed thirty times

            door.Close();
            Engine.RunSeconds(4f);
            Assert.Equal(1f, panel.localPosition.x, 2);
            Assert.Equal(8, music.CurrentTrack);
        }
    }
}
