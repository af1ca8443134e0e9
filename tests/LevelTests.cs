/*
 * Drives the program through menu scripts with Host.Run, then keeps working on the layers, level
 * and profile that the run leaves behind. Wait advances the console host frame by frame, Accept
 * presses pad A on the top input layer, and Win or Lose ends the level through the player.
 * Host.Run deletes the Profiles folder unless keepProfiles is set, so the restart tests play,
 * rerun with keepProfiles and compare. Counts of "profile saved" are taken before and after a step
 * to see whether that step saved.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Dungeons;
using Engine;
using Engine.Games.Action;
using Engine.Gui;
using Engine.Gui.API;
using Engine.Input;
using Engine.Input.API;
using Engine.Instrumentation;
using Microsoft.Xna.Framework.Input;
using Xunit;
using EngineGameMode = Engine.Games.Action.CGameMode;

namespace Tests
{
    /// <summary>The level jobs and the rules of levels, game modes and profiles.</summary>
    [Collection("Host")]
    public class LevelTests
    {
        /// <summary>
        /// Both scripts leave a level playing: the demo on Easy and a new single-player game on
        /// Medium. The tests run NewGame with paid: true.
        /// </summary>
        private const string Demo = "accept\npress DemoLevel\npress Easy\npress StartMatch\nwait 1\n";
        private const string NewGame = "accept\npress NewGame\npress Medium\npress StartMatch\nwait 1\n";

        private static CProfileData Profile => ControllerManager.GetProfileData<CProfileData>(0);

        private static EngineGameMode Mode(string name) => (EngineGameMode)LayerManager.GetLayer(name);

        private static CLevel Level(string mode) => Mode(mode).Level;

        private static CLocalCharacter Player(string mode) => (CLocalCharacter)Level(mode).GetLocalCharacter(0);

        private static string Label(string layer, string name) => ((CLabel)Host.Window(layer, name)).Text.ToString();

        private static int Count(string line) => CEventLog.History.Count(l => l == line);

        /// <summary>Runs the host's frames after a scripted run, as `wait` does.</summary>
        private static void Wait(float seconds)
        {
            // Fractional times round up to whole frames: Wait(0.04f) gives 0.04 * 30 = 1.2, so two
            // frames, and each "wait 0.034" in the loading test also runs two.
            for (int i = 0; i < seconds * 30; i++)
                Engine.Sprites.CConsoleHost.Frame();
        }

        /// <summary>Pad A on the top-most layer that captures input (accept, or the focused button).</summary>
        private static void Accept()
        {
            // The two frames let the layers react before the next check.
            LayerManager.TopInputLayer.Dispatch(new TAction(TAction.EDescriptor.Gamepad, Buttons.A, null));
            Wait(0.04f);
        }

        /// <summary>The boss is killed by the player, then a bot; the level ends after the boss's last moments and the results show.</summary>
        private static void Win(string mode)
        {
            Player(mode).OnEnemyKilled(200, true);
            Player(mode).OnEnemyKilled(0, false);
            Wait(8);
        }

        /// <summary>The player takes full damage.</summary>
        private static void Lose(string mode)
        {
            Player(mode).OnBulletImpact(new TVector3(), 10000, 2, 0);
            Wait(3);
        }

        /// <summary>
        /// In the tests here, id 3 is ammo, 4 is health, 5 is gold and 6 is keys.
        /// </summary>
        private static int[] Amounts(string mode, int triggerId) =>
            Level(mode).Triggers.Where(t => t.Id == triggerId).Select(t => t.ItemAmount).ToArray();

        [Fact]
        public void LevelSetupSpendsXPUnlocksAWeaponAndStartMatchSavesAndLoads()
        {
            string output = Host.Run("accept\npress DemoLevel\npress Easy\nfocus Strength\nspin Strength +1\nspin Strength +1\n"
                + "spin Strength +1\nfocus MeleeWeapon\nspin MeleeWeapon +1\nx\naccept\npress StartMatch\n", hookLine: 3, hook: () =>
                {
                    Profile.AddGold(1000);
                    Profile.AddExperiencePoints(250);
                });
            Assert.Equal(3, Profile.Strength);
            Assert.Equal(50, Profile.ExperiencePoints);
            Assert.Contains("open UnlockWeaponDialog", output);
            Assert.True(Profile.IsMeleeWeaponUnlocked("Sword"));
            Assert.Equal(700, Profile.Gold);
            Assert.Equal("Sword", Profile.MeleeWeapon);
            Assert.True(Host.IsOpen("LoadingScreen"));

            // Cancel on the level setup menu returns to the main menu without opening the game
            // mode.
            Host.Run("accept\npress DemoLevel\npress Easy\ncancel\n");
            Assert.False(Host.IsOpen("DemoGameMode"));
            Assert.True(Host.IsOpen("MainMenu"));
        }

        [Fact]
        public void LevelSetupRevertsALockedWeaponPickedWithoutGoldWhenTheMatchStarts()
        {
            // Without gold, the locked picks revert to the defaults when the match starts.
            Host.Run("accept\npress DemoLevel\npress Easy\nspin MeleeWeapon +1\nspin RangedWeapon +1\npress StartMatch\n");
            Assert.Equal("Hatchet", Profile.MeleeWeapon);
            Assert.Equal("None", Profile.RangedWeapon);
        }

        [Fact]
        public void LoadingShowsTheDescriptionAndRisingPercentagesThenCloses()
        {
            string output = Host.Run("accept\npress DemoLevel\npress Easy\npress StartMatch\n" + string.Concat(Enumerable.Repeat("wait 0.034\n", 14)));
            output = output.Substring(output.IndexOf("> press StartMatch"));
            // Percentages are parsed from every LOADING line after StartMatch. They must never
            // fall, must include 15 and a value between 50 and 100, and must end at 100.
            int[] percents = Regex.Matches(output, @"LOADING\.\.\. (\d+)%").Select(m => int.Parse(m.Groups[1].Value)).ToArray();
            Assert.Contains("LevelDescription: The Crypt", output);
            Assert.Equal(percents.OrderBy(p => p), percents);
            Assert.Contains(15, percents);
            Assert.Contains(percents, p => p > 50 && p < 100);
            Assert.Equal(100, percents.Last());
            Assert.False(Host.IsOpen("LoadingScreen"));
            Assert.Equal(CLevel.Playing, Level("DemoGameMode").State);
        }

        [Fact]
        public void DemoLevelWonShowsResultsStoresTheScoreAndReturnsToTheMainMenu()
        {
            Host.Run(Demo);
            // Saves are counted before the win, so the check after Accept shows that winning and
            // leaving the demo save no profile.
            int saves = Count("profile saved");
            Win("DemoGameMode");
            Assert.True(Host.IsOpen("LevelResults"));
            Assert.Equal("Player1", Label("LevelResults", "Gamertag"));
            Assert.Contains("250", Label("LevelResults", "XP"));
            Assert.True(Profile.GetTotalScore() > 0);
            // The demo's local score line names mode 2.
            Assert.Contains(CEventLog.History, l => l.StartsWith("local score Player1") && l.Contains("(mode 2,"));
            Assert.Contains(CEventLog.History, l => l.StartsWith("global score Player1"));

            Accept();
            Assert.False(Host.IsOpen("DemoGameMode"));
            Assert.True(Host.IsOpen("MainMenu"));
            Assert.Equal(saves, Count("profile saved"));
        }

        [Fact]
        public void SinglePlayerAdvancesOnAWinRepeatsAfterALossAndShowsTheEpilogueAtTheEnd()
        {
            Host.Run(NewGame, paid: true);
            int saves = Count("profile saved");
            Win("SinglePlayerGameMode");
            Accept();
            CSinglePlayerGameMode mode = (CSinglePlayerGameMode)Mode("SinglePlayerGameMode");
            Assert.True(Host.IsOpen("LevelSetupMenu"));
            // After the first win, the next level is index 1 at difficulty 1, the Medium chosen,
            // with two levels unlocked and one profile save.
            Assert.Equal(1, mode.CurrentLevelIndex);
            Assert.Equal(1, mode.CurrentLevelParams.Difficulty);
            Assert.Equal(2, Profile.UnlockedLevels);
            Assert.Equal(saves + 1, Count("profile saved"));

            Accept();
            Wait(1);
            // A loss returns to the setup menu at the same level index.
            Lose("SinglePlayerGameMode");
            Accept();
            Assert.True(Host.IsOpen("LevelSetupMenu"));
            Assert.Equal(1, mode.CurrentLevelIndex);

            Accept();
            Wait(1);
            // Winning index 1, the last level, closes the game mode and opens the epilogue; the
            // resume test below also clamps to that index.
            Win("SinglePlayerGameMode");
            Accept();
            Assert.False(mode.IsOpen);
            Assert.True(Host.IsOpen("Epilogue"));
        }

        [Fact]
        public void PauseStopsTheLevelCancelResumesAndQuitEndsWithoutResults()
        {
            string output = Host.Run(Demo + "key Escape\nwait 1\n");
            Assert.True(Host.IsOpen("PauseMenu") && Mode("DemoGameMode").Paused);
            Assert.Contains("  Paused", output);
            // The time label is read while paused and must stay the same over two more seconds.
            string time = Label("PlayerDisplay", "Time");
            Wait(2);
            Assert.Equal(time, Label("PlayerDisplay", "Time"));

            Host.Run(Demo + "key Escape\ncancel\nwait 2\n");
            Assert.False(Host.IsOpen("PauseMenu") || Mode("DemoGameMode").Paused);
            Assert.Equal(CLevel.Playing, Level("DemoGameMode").State);

            output = Host.Run(Demo + "key Escape\npress Quit\nwait 1\n");
            Assert.True(Host.IsOpen("MainMenu"));
            Assert.False(Host.IsOpen("DemoGameMode") || Host.IsOpen("PauseMenu"));
            Assert.DoesNotContain("LevelResults", output);
            Assert.Equal(1, Count("profile saved"));
        }

        [Fact]
        public void ProgressSurvivesARestart()
        {
            Host.Run(NewGame, paid: true);
            Win("SinglePlayerGameMode");
            Accept();
            int xp = Profile.ExperiencePoints, score = Profile.GetTotalScore();
            Assert.True(score > 0);

            // keepProfiles keeps the save from the first run, so resuming lands on the level
            // unlocked by the win, with the same XP and score.
            Host.Run("accept\npress ResumeGame\n", paid: true, keepProfiles: true);
            CSinglePlayerGameMode mode = (CSinglePlayerGameMode)Mode("SinglePlayerGameMode");
            Assert.Equal(1, mode.CurrentLevelIndex);
            Assert.Equal(1, mode.CurrentLevelParams.Difficulty);
            Assert.Equal(2, Profile.UnlockedLevels);
            Assert.Equal(xp, Profile.ExperiencePoints);
            Assert.Equal(score, Profile.GetTotalScore());
        }

        [Fact]
        public void VoiceSamplesPlayWhenPlayStartsAndWhenTheLevelIsLost()
        {
            Host.Run(Demo);
            Assert.Equal(1, Count("sound VoiceStart"));
            Lose("DemoGameMode");
            Assert.Equal(1, Count("sound VoiceLost"));
            Assert.Equal(0, Count("sound VoiceWon"));
        }

        [Fact]
        public void GameLevelSharesHealthAndGoldOutAndPlacesAKeyPerItemSpawnPoint()
        {
            Host.Run(Demo);
            int[] health = Amounts("DemoGameMode", 4), gold = Amounts("DemoGameMode", 5);
            Assert.NotEmpty(health);
            // Health splits 100 evenly with rounding, so three spawns get 33 each. Gold gives each
            // spawn one step of ten above its integer share, e.g. 200 / 3 = 66, 66 / 10 = 6, (6 +
            // 1) * 10 = 70. No ammo is placed without a ranged weapon, and the key count sets the
            // player's target items.
            Assert.All(health, a => Assert.Equal(CMath.Round(100f / health.Length), a));
            Assert.All(gold, a => Assert.Equal((200 / gold.Length / 10 + 1) * 10, a));
            Assert.Empty(Amounts("DemoGameMode", 3));
            Assert.Equal(Amounts("DemoGameMode", 6).Length, Player("DemoGameMode").TargetItems);
        }

        [Fact]
        public void GameLevelPlacesNoHealthOnHardAndArrowsForARangedWeapon()
        {
            Host.Run("accept\npress NewGame\npress Hard\nspin RangedWeapon +1\npress StartMatch\nwait 1\n", paid: true,
                hookLine: 3, hook: () => Profile.UnlockRangedWeapon("Crossbow"));
            Assert.Empty(Amounts("SinglePlayerGameMode", 4));
            int[] arrows = Amounts("SinglePlayerGameMode", 3);
            Assert.NotEmpty(arrows);
            // Hard places no health; ten arrows split over the spawns, so three spawns get 3 each.
            Assert.All(arrows, a => Assert.Equal(CMath.Round(10f / arrows.Length), a));
        }

        [Fact]
        public void GameLevelWakesBotsOnlyInsideTheSpawnDistancesAndNoMoreThanAllowed()
        {
            Host.Run(Demo);
            CLevel level = Level("DemoGameMode");
            CBotCharacter[] bots = Enumerable.Range(0, 3).Select(i => (CBotCharacter)level.GetBotCharacter(i)).ToArray();
            CLocalCharacter player = Player("DemoGameMode");
            // With the player at (1000,0,1000), every bot hides.
            player.Position = new TVector3(1000, 0, 1000);
            Wait(0.5f);
            Assert.All(bots, b => Assert.True(b.IsHidden));

            // Standing five units from bot 1 wakes it, and no more than two bots are awake.
            player.Position = bots[1].Position + new TVector3(5, 0, 0);
            Wait(0.1f);
            Assert.False(bots[1].IsHidden);
            Assert.True(bots.Count(b => !b.IsHidden) <= 2);
        }

        [Fact]
        public void SinglePlayerResumeClampsToTheLastLevelWithTheSavedDifficulty()
        {
            // The folder is cleared first, so the save written next is the only one the run loads.
            if (Directory.Exists("Profiles"))
                Directory.Delete("Profiles", true);
            new CProfileData("Player1") { UnlockedLevels = 5, Difficulty = 2 }.Save();
            Host.Run("accept\npress ResumeGame\n", paid: true, keepProfiles: true);
            // Five unlocked levels clamp to index 1, the last level, keeping difficulty 2.
            Assert.Equal(1, ((CSinglePlayerGameMode)Mode("SinglePlayerGameMode")).CurrentLevelIndex);
            Assert.Equal(2, Mode("SinglePlayerGameMode").CurrentLevelParams.Difficulty);
        }

        [Fact]
        public void ProfileDataClampsUnlocksOnceAndRoundTripsThroughItsSave()
        {
            if (Directory.Exists("Profiles"))
                Directory.Delete("Profiles", true);
            CProfileData profile = new CProfileData("Tester") { UnlockedLevels = 2, Difficulty = 1, MeleeWeapon = "Sword" };
            // Gold does not go below 0, and strength does not go below 1.
            profile.AddGold(-5);
            profile.AddStrength(-3);
            Assert.Equal(0, profile.Gold);
            Assert.Equal(1, profile.Strength);
            profile.AddGold(40);
            profile.AddExperiencePoints(70);
            profile.AddEndurance(2);
            // Repeated, null and empty unlocks add nothing that counts as unlocked. Hatchet and
            // None count as unlocked from the start.
            profile.UnlockMeleeWeapon("Sword");
            profile.UnlockMeleeWeapon("Sword");
            profile.UnlockMeleeWeapon(null);
            profile.UnlockRangedWeapon("");
            Assert.False(profile.IsRangedWeaponUnlocked("") || profile.IsMeleeWeaponUnlocked(null));
            Assert.True(profile.IsMeleeWeaponUnlocked("Hatchet") && profile.IsRangedWeaponUnlocked("None"));
            profile.Save();

            CProfileData loaded = new CProfileData("Tester");
            loaded.Load();
            // Endurance 3 after adding 2 shows that a new profile starts at 1.
            Assert.Equal((40, 70, 3, 2, 1, "Sword"), (loaded.Gold, loaded.ExperiencePoints, loaded.Endurance, loaded.UnlockedLevels, loaded.Difficulty, loaded.MeleeWeapon));
            Assert.True(loaded.IsMeleeWeaponUnlocked("Sword") && loaded.IsMeleeWeaponUnlocked("Hatchet"));
            Assert.False(loaded.IsRangedWeaponUnlocked("Crossbow"));
        }
    }
}
