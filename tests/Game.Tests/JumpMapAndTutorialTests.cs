using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static MiniGameScenes;
using static TutorialScene;
using static Game.Tests.StartTests;

namespace Game.Tests
{
    using Object = UnityEngine.Object;

    public class JumpMapAndTutorialTests : SceneTest
    {
        // The level's player in a canyon level, holding the letters (or not) and the parts for the trip to the jump map.
        static StrafeMan_Controller Level(int letters)
        {
            var player = HubConsoleTests.Level();
            LevelGenManager.CurrentLevel = 5;
            JumpMap.GiveTripParts(player);
            JumpMap.GiveLetters(player.gameObject, letters);
            return player;
        }

        static void Walk(float seconds)
        {
            UnityEngine.Input.SetAxis("Vertical", 1f);
            Engine.RunSeconds(seconds);
            UnityEngine.Input.SetAxis("Vertical", 0f);
        }

        // Holding all seven letters, the player walks into the canyon's exit: the screen goes white, the jump map loads and
        // its own player takes over; a checkpoint touched becomes the point a fall into the void returns him to, as one
        // more attempt, and the shot marks left in the map are swept away.
        [Fact]
        public void AllLettersAtTheCanyonExitOpenTheJumpMapWhereAFallReturnsToTheLastCheckpointTouched()
        {
            var player = Level(1);
            SaveTests.AddInstallingNotice();
            BuildLighting().CurrentDirectional = Go("Sun").AddComponent<Light>();
            JumpMap.CanyonExit(new Vector3(0f, 1f, 3f));
            Engine.RunFrames(2);
            Walk(1f);
            Engine.RunSeconds(12f);

            var map = JumpMapController.TheController;
            Assert.NotNull(map);
            Assert.False(player.gameObject.activeSelf);
            Assert.Equal("StrafeMan_jumpmap", StrafeMan_Controller.playerGameObject.name);
            Assert.Equal(JumpMap.Scene, SceneManager.GetActiveScene().name);
            Assert.All(JumpMap.Letters, n => Assert.Equal(0, player.myEventHandler.GetItemCount.Send(n)));
            Assert.Equal(1, LevelGenManager.TheLevelGenManager.SecretsFoundThisLevel);
            Engine.RunSeconds(1.5f);                            // the entrance fade
            Assert.False(map.TransitionEffect.enabled);
            Assert.Equal(1f, AudioListener.volume);

            Walk(2.5f);                                         // over the start platform's checkpoint
            Assert.Equal(1, map.CurrentCheckpoint);
            Assert.Equal("Checkpoint Position #1", ReturnToCheckpoint.Checkpoint.name);
            var mark = Go("BulletHole");
            mark.AddComponent<JumpMapClearer>();
            Walk(2f);                                           // off its edge
            Engine.RunSeconds(4f);

            var me = StrafeMan_Controller.playerGameObject.transform.position;
            Assert.Equal(ReturnToCheckpoint.Checkpoint.position.z, me.z, 0);
            Assert.Equal(ReturnToCheckpoint.Checkpoint.position.y, me.y, 0);
            Assert.Equal(1, map.CurrentAttempt);
            Assert.True(mark == null);
            Assert.False(map.TransitionEffect.enabled);
        }

        // The hand-over as the canyon exit makes it: the level's player put aside, the map loaded beside the level and its own
        // player set free; then the entrance fade.
        static JumpMapController EnterMap(StrafeMan_Controller player)
        {
            Engine.RunFrames(2);
            Enemy_Controller.Freeze();
            player.DisablePlayerForSecret(null);
            SceneManager.LoadScene(JumpMap.Scene, LoadSceneMode.Additive);
            Engine.RunFrames(1);
            var me = GameObject.Find("JumpMap").transform.Find("StrafeMan_jumpmap");
            me.parent = null;
            SceneManager.SetActiveScene(SceneManager.GetSceneByName(JumpMap.Scene));
            me.gameObject.SetActive(true);
            Engine.RunSeconds(1.5f);
            return JumpMapController.TheController;
        }

        // The end reached without every letter does nothing until the last letter comes in; then the end screen counts the
        // time and attempts, a run under two minutes earns the gold trophy, and any key takes the player back to the level
        // with the map marked done, the hub's safe opened and the achievement unlocked.
        [Fact]
        public void TheEndWithAllLettersShowsTheTrophyAndAKeyReturnsToTheLevelWithTheMapDone()
        {
            var player = Level(0);
            new GameObject("Achievements").AddComponent<AchievementManager>();
            BuildSecretSafe(new Vector3(5f, 0.5f, 0f), out _);
            var map = EnterMap(player);
            var me = StrafeMan_Controller.playerComponent;
            me.SetPosition(JumpMap.At + new Vector3(0f, 0f, 41f));   // over the gap, as a rocket jump takes him
            Walk(1f);
            Engine.RunSeconds(5f);
            Assert.False(map.TimeTexts.activeSelf);
            Assert.True(map.EndTrigger == null);

            foreach (var n in JumpMap.Letters) me.myEventHandler.AddItem.Try(n, 1);
            Engine.RunSeconds(5f);
            Assert.True(map.TimeTexts.activeSelf && map.AttemptsEndTexts.activeSelf && map.TimesEndTexts.activeSelf);
            Assert.Equal("0", map.AttemptsNumber.text);
            Assert.Equal("Gold", map.MainTrophy.sprite.name);
            Assert.True(map.MainTrophy.gameObject.activeSelf);
            Assert.Same(me, StrafeMan_Controller.playerComponent);    // held on the end screen until a key

            UnityEngine.Input.SetKey(KeyCode.Return, true);
            Engine.RunFrames(2);
            UnityEngine.Input.SetKey(KeyCode.Return, false);
            Engine.RunFrames(2);
            Assert.True(map == null);
            Assert.Null(GameObject.Find("JumpMap"));
            Assert.Same(player, StrafeMan_Controller.playerComponent);
            Assert.True(player.gameObject.activeSelf);
            Assert.True(STRAFESave.GetCachedSave().jumpMapCompleted);
            Assert.True(AchievementManager.HasUnlockedAchievement(AchievementManager.AchievementId.HANGTIME));
            Assert.Equal("Level", SceneManager.GetActiveScene().name);
            Engine.RunSeconds(3.5f);
            Assert.NotNull(GameObject.Find("Credit(Clone)"));          // the safe spits its coins
        }

        // Falling with the bazooka that was picked up in the map takes it away and puts its pickup back, keeping a fresh
        // copy for the next time.
        [Fact]
        public void AFallWithTheMapsBazookaTakesItAndPutsItsPickupBack()
        {
            var map = EnterMap(Level(0));
            var me = StrafeMan_Controller.playerComponent;
            Object.Destroy(map.ItemsToRespawn[0]);                     // the bazooka pickup taken
            PlayerRig.Arm(me.gameObject, "StrafeBazooka");
            Assert.Equal("StrafeBazooka", me.myEventHandler.CurrentWeaponName.Get());
            Walk(3.5f);
            Engine.RunSeconds(4f);

            Assert.Equal(1, map.CurrentAttempt);
            Assert.NotEqual("StrafeBazooka", me.myEventHandler.CurrentWeaponName.Get());
            Assert.Equal(0, me.GetComponent<vp_SimpleInventory>().GetWeaponStatus("StrafeBazooka").Have);
            Assert.True(map.ItemsToRespawn[0].activeSelf);
            Assert.Equal("BazookaPickUp(Clone)", map.ItemsToRespawn[0].name);
            Assert.False(map.SpawnedItems[0].activeSelf);
        }


        // The map's pause menu, moved through with the menu axis: "Restart" puts the player back at the start without counting an
        // attempt, frees the checkpoints, takes the letters and, five seconds on, puts back an item that was taken; "Give up"
        // leaves the map for the level with time running again and the map not marked done.
        [Fact]
        public void ThePauseMenuRestartsTheMapWithItsItemsBackAndGivingUpReturnsToTheLevel()
        {
            var player = Level(0);
            var map = EnterMap(player);
            var me = StrafeMan_Controller.playerComponent;
            Walk(2.5f);
            Assert.True(map.AllCheckpoints[0].Used);
            me.myEventHandler.AddItem.Try("LetterS", 1);
            var taken = map.ItemsToRespawn[3];
            var at = taken.transform.position;
            Object.Destroy(taken);                                      // as its pickup does

            Press("Pause", 1);
            Assert.True(map.PauseScreen.activeSelf);
            Assert.Equal(0f, Time.timeScale);
            Assert.All(map.CenterOptions, o => Assert.False(o.enabled));   // on keys and mouse nothing is lit at first
            UnityEngine.Input.SetAxis("UIVertical", -1f);
            Engine.RunSeconds(0.5f);                                   // down twice, a third of a second apart
            UnityEngine.Input.SetAxis("UIVertical", 0f);
            Assert.True(map.CenterOptions[1].enabled && !map.CenterOptions[0].enabled);
            Press("Submit", 1);
            Assert.False(map.PauseScreen.activeSelf);
            Assert.Equal(1f, Time.timeScale);
            Engine.RunSeconds(1f);
            Assert.Equal(JumpMap.At.z, me.transform.position.z, 0);
            Assert.Equal(0, map.CurrentAttempt);
            Assert.Equal(0, map.CurrentCheckpoint);
            Assert.False(map.AllCheckpoints[0].Used);
            Assert.Equal(0, me.myEventHandler.GetItemCount.Send("LetterS"));
            Engine.RunSeconds(4.5f);
            var back = map.ItemsToRespawn[3];
            Assert.True(back != null && back.activeSelf);
            Assert.Equal(at, back.transform.position);
            Assert.False(map.SpawnedItems[3].activeSelf);              // a fresh copy kept for the next restart

            Press("Pause", 1);
            UnityEngine.Input.SetAxis("UIVertical", -1f);
            Engine.RunSeconds(1.5f);                                   // held down: it stops at the last entry
            UnityEngine.Input.SetAxis("UIVertical", 0f);
            Assert.True(map.CenterOptions[2].enabled);
            Press("Submit", 1);
            Assert.True(map == null);
            Assert.Same(player, StrafeMan_Controller.playerComponent);
            Assert.Equal(1f, Time.timeScale);
            Assert.False(STRAFESave.GetCachedSave().jumpMapCompleted);
        }

        // The tutorial's player on its floor, with subtitles on.
        static StrafeMan_Controller TutorialPlayer()
        {
            var floor = Go("Floor");
            floor.AddComponent<BoxCollider>().size = new Vector3(80f, 1f, 80f);
            floor.transform.position = new Vector3(0f, -0.5f, 0f);
            var player = PlayerRig.Build(Vector3.zero).GetComponent<StrafeMan_Controller>();
            GiveDescriptionText(player);
            SettingsController.Subtitles = true;
            return player;
        }

        // The tutorial opens on its intro movie: the movie and its sound play on the screen with the player held, its
        // subtitle comes and goes on time, the picture fades out over its last second and, at its end, the screen goes and
        // the move station's voice starts after its delay with its own subtitle; the station's checkpoints count up as the
        // player walks through them and the last one moves the tutorial on to the next station.
        [Fact]
        public void TheIntroMoviePlaysWithSubtitlesThenTheVoicedMoveStationCountsItsCheckpointsAndMovesOn()
        {
            var player = TutorialPlayer();
            Screens(Line("0001", 0.5f, 1f, false), Line("0002", 0f, 1.5f));
            var move = Station("MoveStation", Vector3.zero);
            var zone = MoveStation(move, new Vector3(0f, 1f, 4f), new Vector3(0f, 1f, 8f));
            var next = Station("NextStation", new Vector3(20f, 0f, 0f));
            var voiced = State(move);
            voiced.Audio = AudioClip.Create("MoveVoice", 44100 * 5, 1, 44100, false);
            voiced.AudioStartDelay = 0.5f;
            voiced.SubtitleNumber = 1;
            voiced.TimeDelayToEndState = 0.5f;
            var movie = Movie("Intro", 3f);
            var tutorial = Controller(0, null, 0f, MovieState(movie, 1f), voiced, State(next));
            tutorial.gameObject.SetActive(true);
            Engine.RunSeconds(1f);

            var screen = GameObject.Find("MovieScreen").GetComponent<MeshRenderer>();
            var sound = GameObject.Find("MoviePlayer").GetComponent<AudioSource>();
            var line = TutorialSubtitles.Subs.MyText;
            Assert.Same(movie.movieTexture, screen.sharedMaterial.mainTexture);
            Assert.True(movie.IsMoviePlaying() && sound.isPlaying);
            Assert.Same(movie.movieTexture.audioClip, sound.clip);
            Assert.False(player.myInput.AllowGameplayInput);
            Assert.Equal("0001", line.text);
            Engine.RunSeconds(1.5f);
            Assert.Equal("", line.text);
            Assert.InRange(screen.sharedMaterial.color.a, 0.3f, 0.7f);   // half way through its fade

            Engine.RunSeconds(0.75f);
            Assert.False(screen.transform.parent.gameObject.activeSelf);
            Assert.True(move.activeSelf);
            var voice = tutorial.GetComponent<AudioSource>();
            Assert.Same(voiced.Audio, voice.clip);
            Assert.Equal("", line.text);
            Engine.RunSeconds(0.5f);
            Assert.True(voice.isPlaying);
            Assert.Equal("0002", line.text);
            var count = CenterTextController.Instance.GetComponentsInChildren<Text>().Select(t => t.text).Single(t => t != "");
            Assert.Equal("0/2 0250", count);

            Walk(1f);
            Assert.Contains("1/2 0250", CenterTextController.Instance.GetComponentsInChildren<Text>().Select(t => t.text));
            Walk(1f);
            Engine.RunSeconds(0.75f);
            Assert.False(move.activeSelf);
            Assert.True(next.activeSelf);
            Assert.Equal(20f, player.transform.position.x, 1);
            Assert.Equal("MoveDone", voice.clip.name);
        }

        // The last state is the outro movie: it stays on screen, the end menu comes up after its delay with the cursor free
        // and the machine gun put away and taken; "Play STRAFE" marks the tutorial done in the save and loads the first scene to go
        // straight into the game.
        [Fact]
        public void TheOutroMovieBringsUpTheEndMenuWhosePlayEntrySavesTheTutorialDoneAndLoadsTheGame()
        {
            var player = TutorialPlayer();
            FirstScene.Register();
            Screens(Line("0001", 0f, 1f));
            var last = Station("LastStation", new Vector3(0f, 0f, 10f));
            var menu = EndMenu(new Vector3(5f, 0f, 0f));
            var outro = Movie("Outro", 3f);
            var tutorial = Controller(1, menu.gameObject, 2f, State(Station("Intro", Vector3.zero)), State(last), MovieState(outro, 0f));
            tutorial.gameObject.SetActive(true);
            Engine.RunFrames(2);
            PlayerRig.Arm(player.gameObject, "StrafeMachineGun");
            TutorialController.GoToNextState();                // as the last station does when done
            Engine.RunSeconds(1f);
            Assert.False(last.activeSelf);
            Assert.True(TutorialController.IsPlayingMovie());
            Assert.False(menu.gameObject.activeSelf);
            Engine.RunSeconds(3f);

            Assert.True(menu.gameObject.activeSelf);
            Assert.True(GameObject.Find("MovieScreen") != null);     // the last movie's picture stays under the menu
            Assert.Equal(CursorLockMode.None, Cursor.lockState);
            Assert.Equal("", player.myEventHandler.CurrentWeaponName.Get());   // weapon 0: the machine gun put away, then taken
            Assert.Equal(0, player.GetComponent<vp_SimpleInventory>().GetWeaponStatus("StrafeMachineGun").Have);
            var play = GameObject.Find("PlayStrafe");                // a click on "Play STRAFE"
            var click = new UnityEngine.EventSystems.PointerEventData(MenuManager.MenuManagerEventSystem);
            UnityEngine.EventSystems.ExecuteEvents.Execute(play, click, UnityEngine.EventSystems.ExecuteEvents.pointerDownHandler);
            UnityEngine.EventSystems.ExecuteEvents.Execute(play, click, UnityEngine.EventSystems.ExecuteEvents.pointerUpHandler);
            UnityEngine.EventSystems.ExecuteEvents.Execute(play, click, UnityEngine.EventSystems.ExecuteEvents.pointerClickHandler);
            Engine.RunFrames(2);

            Assert.True(TutorialController.TutorialCompleted && TutorialController.GoToGameOnTutorialCompleted);
            Assert.True(STRAFESave.GetCachedSave().tutorialSkipped);
            Assert.True(STRAFESave.Load().tutorialSkipped);
            Assert.Equal(FirstScene.Loader, SceneManager.GetActiveScene().name);
        }

        // "Continue training" puts the player at the continue point free to move, look and jump, and hides the movie and menu.
        [Fact]
        public void TheEndMenusContinueEntryPutsThePlayerBackToTrainingWithTheScreenGone()
        {
            var player = TutorialPlayer();
            Screens(Line("0001", 0f, 1f));
            var menu = EndMenu(new Vector3(5f, 0f, 3f));
            var tutorial = Controller(0, menu.gameObject, 0.5f, MovieState(Movie("Outro", 1f), 0f));
            tutorial.gameObject.SetActive(true);
            Engine.RunSeconds(2f);
            Assert.True(menu.gameObject.activeSelf);
            Assert.False(player.myInput.AllowGameplayInput);

            menu.OnContinueTraining();
            Engine.RunFrames(2);
            Assert.Equal(5f, player.transform.position.x, 2);
            Assert.Equal(3f, player.transform.position.z, 2);
            Assert.True(player.myInput.AllowGameplayInput && player.myInput.AllowMouseLook && player.myInput.AllowJump);
            Assert.False(menu.gameObject.activeSelf);
            Assert.False(menu.MoviePlayer.activeSelf);
            Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        }

        // A Going Home voice-over: its subtitle is up at full strength while the voice plays; the follow-up line takes over
        // with its own; after the last line the subtitle fades out and the voice-over's object goes. With subtitles off in
        // English a new line is not shown.
        [Fact]
        public void AVoiceOversSubtitlesStayWhileEachLinePlaysThenFadeAndSubtitlesOffShowsNone()
        {
            var home = Go("GoingHome");
            home.SetActive(false);
            home.AddComponent<GoingHome>().Ambience = new AudioSource[0];
            home.SetActive(true);
            SettingsController.Subtitles = true;
            var subs = Go("Subtitles").AddComponent<SubtitlesController>();
            var text = Go("Text", subs.transform).AddComponent<Text>();
            var go = Go("VoiceOver");
            go.AddComponent<AudioSource>();
            var vo = go.AddComponent<GoingHomeVO>();
            vo.VoiceOver = AudioClip.Create("VO1", 44100, 1, 44100, false);
            vo.FollowUpVoice = AudioClip.Create("VO2", 44100, 1, 44100, false);
            vo.Subtitle = "GH_01"; vo.FollowUpSubtitle = "GH_02"; vo.AddItemToInventory = "";
            Engine.RunFrames(2);

            vo.ForceTrigger();
            Engine.RunSeconds(0.75f);
            Assert.Equal("GH_01", text.text);
            Assert.Equal(1f, text.color.a);
            Engine.RunSeconds(0.75f);
            Assert.Equal("GH_02", text.text);
            Assert.Equal(1f, text.color.a);
            Engine.RunSeconds(1.5f);
            Assert.InRange(text.color.a, 0.05f, 0.95f);
            Assert.True(vo == null);
            Engine.RunSeconds(2.5f);
            Assert.True(text.color.a <= 0f);

            SettingsController.Subtitles = false;
            subs.SetText("GH_03", null, 2f);
            Engine.RunFrames(2);
            Assert.Equal("", text.text);
        }

        // A movie screen without AutoPlay waits for Space; then its movie loops on past its length until Space stops it.
        [Fact]
        public void AMovieScreenStartsOnSpaceLoopsAndStopsOnSpace()
        {
            var movie = Movie("Screen", 1f).movieTexture;
            var go = Go("MovieScreen");
            go.SetActive(false);
            go.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Standard")) { mainTexture = movie };
            go.AddComponent<PlayMovie>();
            go.SetActive(true);
            Engine.RunSeconds(0.5f);
            Assert.False(movie.isPlaying);

            void Space() { UnityEngine.Input.SetKey(KeyCode.Space, true); Engine.RunFrames(1); UnityEngine.Input.SetKey(KeyCode.Space, false); Engine.RunFrames(1); }
            Space();
            Engine.RunSeconds(2.5f);
            Assert.True(movie.isPlaying && movie.loop);
            Space();
            Assert.False(movie.isPlaying);
        }

        // The scrap station counts the player's scrap in pieces of 500 against the pieces laid out; the last piece ends it,
        // but as its voice must be heard out the tutorial only moves on when the voice has finished.
        [Fact]
        public void TheScrapStationCountsPiecesAndItsEndWaitsOutItsVoice()
        {
            var player = TutorialPlayer();
            Screens(Line("0001", 0f, 1f));
            var scrap = Station("ScrapStation", Vector3.zero);
            var pieces = Go("Scraps", scrap.transform);
            Go("Scrap0", pieces.transform); Go("Scrap1", pieces.transform);
            Set(scrap.AddComponent<ScrapZoneController>(), "ScrapsParent", pieces.transform);
            var next = Station("NextStation", new Vector3(20f, 0f, 0f));
            var voiced = State(scrap);
            voiced.Audio = AudioClip.Create("ScrapVoice", 44100 * 3, 1, 44100, false);
            voiced.ForceListenToAudioClip = true;
            Controller(1, null, 0f, State(Station("Intro", Vector3.zero)), voiced, State(next)).gameObject.SetActive(true);
            Engine.RunFrames(3);
            string Count() => CenterTextController.Instance.GetComponentsInChildren<Text>().Select(t => t.text).Single(t => t != "");
            Assert.Equal("0/2 0096", Count());

            player.myEventHandler.AddItem.Try("Scrap", 500);   // as a scrap pickup gives
            Engine.RunFrames(1);
            Assert.Equal("1/2 0096", Count());
            player.myEventHandler.AddItem.Try("Scrap", 750);
            Engine.RunSeconds(1f);
            Assert.Equal("2/2 0096", Count());
            Assert.True(scrap.activeSelf);                       // the voice still speaking
            Engine.RunSeconds(2f);
            Assert.False(scrap.activeSelf);
            Assert.True(next.activeSelf);
        }

        // With time stopped (the pause menu) the tutorial's movie and its sound pause and its end waits; with time running
        // again it plays on from where it was and moves to the next state at its end.
        [Fact]
        public void StoppedTimePausesTheTutorialMovieAndItsEndUntilTimeRunsAgain()
        {
            TutorialPlayer();
            Screens(Line("0001", 0f, 1f));
            var first = Station("FirstStation", Vector3.zero);
            var movie = Movie("Intro", 2f);
            Controller(0, null, 0f, MovieState(movie, 0f), State(first)).gameObject.SetActive(true);
            Engine.RunSeconds(1f);
            var sound = GameObject.Find("MoviePlayer").GetComponent<AudioSource>();
            Time.timeScale = 0f;
            Engine.RunSeconds(3f);
            Assert.False(movie.IsMoviePlaying() || sound.isPlaying);
            Assert.False(first.activeSelf);

            Time.timeScale = 1f;
            Engine.RunFrames(2);
            Assert.True(movie.IsMoviePlaying() && sound.isPlaying);
            Engine.RunSeconds(1.25f);
            Assert.True(first.activeSelf);
        }

        // A movie started over one still playing takes its place: the first one's end and fade no longer come.
        [Fact]
        public void AMovieStartedOverAPlayingOneOutlastsTheFirstOnesEndAndFade()
        {
            var player = TutorialPlayer();
            Screens(Line("0001", 0f, 1f));
            var first = Station("FirstStation", Vector3.zero);
            Controller(0, null, 0f, MovieState(Movie("Intro", 2f), 1f), State(first)).gameObject.SetActive(true);
            Engine.RunSeconds(1.25f);
            var screen = GameObject.Find("MovieScreen").GetComponent<MeshRenderer>();
            TutorialMovieController.PlayMovie(Movie("Next", 3f), 0f, false);
            Engine.RunSeconds(1.5f);
            Assert.True(screen.transform.parent.gameObject.activeSelf);
            Assert.False(player.myInput.AllowGameplayInput);     // the tutorial stays at the movie
            Assert.Equal(1f, screen.sharedMaterial.color.a);
        }
    }
}
