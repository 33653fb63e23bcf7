/*
 * Exercises the save file in each test's temporary folder across simulated restarts. NextRun.Start
 * stands in for quitting and relaunching: it resets the engine, registers the first scene again
 * and nulls STRAFESave's cached save and the settings singleton, so the next GetCachedSave reads
 * from disk. The tests cover a round trip with its backup, recovery from a corrupt file or a
 * foreign serialized type, version migration, mini-game packets unlocking DOS commands, and the
 * seed list file.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine.UI;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // A new start of the game: the engine's scene and the game's process-long statics are gone, the files and assets stay.
    static class NextRun
    {
        public static void Start()
        {
            Engine.Reset();
            FirstScene.Register();
            // Both private statics are found by name; if either is renamed, GetField returns null
            // and the SetValue call throws a NullReferenceException.
            typeof(STRAFESave).GetField("cachedSave", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            typeof(SettingsController).GetField("m_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }
    }

    public class SaveTests : SceneTest
    {
        string SaveFile { get { return Path.Combine(DataPath, "Save.STRAFE"); } }

        /// <summary>
        /// This adds the cache clear on top of SceneTest's own reset.
        /// </summary>
        public SaveTests() { NextRun.Start(); }

        [Fact]
        public void SaveIsWrittenWithItsBackupAndReadBackNextRun()
        {
            // The test's new temporary folder holds no file yet.
            Assert.False(STRAFESave.HasSave());
            var save = STRAFESave.GetCachedSave();
            Assert.False(save.LoadedFromFile);
            save.TotalWins = 2;
            save.DOSUnlocks[3] = 3;
            save.quickSave = new QuickSave { Seed = 4242, CurrentLevel = 5, Lives = 2 };
            STRAFESave.SaveCachedSave();

            NextRun.Start();
            save = STRAFESave.GetCachedSave();
            Assert.True(save.LoadedFromFile);
            Assert.Equal(2, save.TotalWins);
            Assert.Equal(3, save.DOSUnlocks[3]);
            Assert.Equal(4242, save.quickSave.Seed);
            Assert.Equal(5, save.quickSave.CurrentLevel);
            // Loading the saved file has also produced a backup.
            Assert.True(STRAFESave.hasBackUp());

            // The cleared quick save stays null after the next restart, so the clear was written
            // to disk.
            STRAFESave.ClearQuickSave();
            NextRun.Start();
            Assert.Null(STRAFESave.GetCachedSave().quickSave);
        }

        [Fact]
        public void MalformedSaveFallsBackToTheBackupAndWithoutOneToANewSave()
        {
            STRAFESave.Save(new STRAFESave { TotalPlays = 7 });
            STRAFESave.GetCachedSave();      // a good load writes the backup
            // The main file is then overwritten with text that is not a save, leaving the backup
            // as the only good copy.
            File.WriteAllText(SaveFile, "not a save");

            NextRun.Start();
            Assert.Equal(7, STRAFESave.GetCachedSave().TotalPlays);

            // With the backup deleted as well, loading gives a default save that was not read from
            // file and has 25 mod unlock slots.
            File.Delete(Path.Combine(DataPath, "Save_BackUp.STRAFE"));
            NextRun.Start();
            var fresh = STRAFESave.GetCachedSave();
            Assert.Equal(0, fresh.TotalPlays);
            Assert.False(fresh.LoadedFromFile);
            Assert.Equal(25, fresh.ModUnlocks.Length);
        }

        [Serializable]
        public class NotASaveType
        {
            public static bool Built;
            /// <summary>
            /// Built is set only if the binary formatter starts building an instance, which lets
            /// the test tell whether the loader refused the stream before deserializing it.
            /// </summary>
            [OnDeserializing] void Building(StreamingContext context) { Built = true; }
        }

        [Fact]
        public void SaveHoldingATypeTheSaveDoesNotUseIsRefusedUnbuiltForTheBackup()
        {
            STRAFESave.Save(new STRAFESave { TotalPlays = 7 });
            STRAFESave.GetCachedSave();      // a good load writes the backup
            // The main file now holds only a NotASaveType graph.
            using (var file = File.Create(SaveFile)) new BinaryFormatter().Serialize(file, new NotASaveType());

            NextRun.Start();
            Assert.Equal(7, STRAFESave.GetCachedSave().TotalPlays);
            Assert.False(NotASaveType.Built);
        }

        [Fact]
        public void SaveOfAnotherVersionIsMigratedToThisOne()
        {
            // Written before versions were kept, by a player who had won: a new-game-plus skipper.
            STRAFESave.Save(new STRAFESave { TotalWins = 1, ModUnlocks = new bool[10], DOSUnlocks = null, sfxVolume = 0f });
            var save = STRAFESave.GetCachedSave();
            // A save with wins and no version is flagged looper, its arrays are resized to 25 and
            // 12, and the zero sfx volume is raised to 1.
            Assert.True(save.looper);
            // The expected version string is built with 1.4f.ToString(), so it follows the current
            // culture just as the stamped value does.
            Assert.Equal(1.4f.ToString(), save.gameVersion);
            Assert.Equal(25, save.ModUnlocks.Length);
            Assert.Equal(12, save.DOSUnlocks.Length);
            Assert.Equal(1f, save.sfxVolume);

            // A save of another named version is only restamped.
            STRAFESave.Save(new STRAFESave { TotalWins = 1, gameVersion = "1.3" });
            NextRun.Start();
            save = STRAFESave.GetCachedSave();
            Assert.False(save.looper);
            Assert.Equal(1.4f.ToString(), save.gameVersion);
        }

        // The HUD's notice that tells of a found mini-game packet.
        public static InstallingNotice AddInstallingNotice()
        {
            var go = new GameObject("InstallingNotice");
            // The object is kept inactive while the fields are filled, so the component's Awake
            // and OnEnable see them set when go.SetActive(true) runs.
            go.SetActive(false);
            var notice = go.AddComponent<InstallingNotice>();
            notice.MyText = new GameObject("Text").AddComponent<Text>();
            notice.ProgressBar = new GameObject("Bar").AddComponent<RectTransform>();
            notice.Backdrop = new GameObject("Backdrop").AddComponent<MeshRenderer>();
            notice.Backdrop.material = new Material(Shader.Find("Standard"));
            notice.Images = new Image[0];
            go.SetActive(true);
            return notice;
        }

        [Fact]
        public void ThirdPacketOfAMiniGameUnlocksItsDosCommand()
        {
            var notice = AddInstallingNotice();
            Engine.RunFrames(1);
            // Three Gungeon packets are shown one frame apart.
            for (int i = 0; i < 3; i++) { notice.ShowText(InstallingNotice.PacketTypes.Gungeon); Engine.RunFrames(1); }
            // After the third packet the progress bar is 483 wide.
            Assert.Equal(483f, notice.ProgressBar.sizeDelta.x);
            NextRun.Start();
            // The count of 3 survives a restart, so it was written to the save.
            Assert.Equal(3, STRAFESave.GetCachedSave().DOSUnlocks[1]);

            var go = new GameObject("DOS");
            go.SetActive(false);
            var dos = go.AddComponent<DOSMenuController>();
            // The DOS menu gets 19 lines with the last one flagged PS4-only, and 15 commands.
            dos.lines = new DOSMenuController.Lines[19];
            for (int i = 0; i < 19; i++) dos.lines[i].line = new GameObject("Line" + i);
            dos.lines[18].DisabledOnPS4 = true;
            dos.PossibleCommands = new DOSMenuController.Commands[15];
            dos.commandLine = new GameObject("Prompt").AddComponent<CommandLineText>();
            dos.Initialize();
            // Command 10 is unlocked by the Gungeon count, and its neighbour 9 stays locked.
            Assert.True(dos.PossibleCommands[10].Unlocked);
            Assert.False(dos.PossibleCommands[9].Unlocked);
            Assert.True(dos.lines[14].enabled);
            Assert.Equal(18, dos.lines.Length);    // the PS4-only line is dropped
        }

        [Fact]
        public void SeedListGivesEachLongSeedOnceBeforeRepeating()
        {
            Assert.False(SeedFileList.DoesSeedFileExist);
            // The blank line and "7" are not counted as seeds, which leaves 12345 and 99999.
            File.WriteAllLines(Path.Combine(DataPath, "seeds.txt"), new[] { "12345", "", "7", "99999" });
            SeedFileList.usedSeeds.Clear();
            Assert.True(SeedFileList.DoesSeedFileExist);
            var first = SeedFileList.RandomSeedFromList;
            var second = SeedFileList.RandomSeedFromList;
            Assert.Contains(first, new[] { "12345", "99999" });
            Assert.Contains(second, new[] { "12345", "99999" });
            // The first two draws differ, so a seed is not repeated before the list is used up.
            Assert.NotEqual(first, second);
            // A third draw, after both seeds are used, still comes from the same two.
            Assert.Contains(SeedFileList.RandomSeedFromList, new[] { "12345", "99999" });
        }
    }
}
