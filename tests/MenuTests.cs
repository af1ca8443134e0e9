/*
 * Drives the game's menus through Host.Run, which plays a script of one command per line (accept,
 * cancel, press, focus, spin, wait, y) and returns the printed output. The layers and windows each
 * run leaves behind are then read back through Host. Every script starts at the start screen with
 * accept. paid runs the full version, keepProfiles lets a run read a profile saved just before,
 * and a hook runs at a given script line to change state mid-script. The Host collection stops
 * these tests from running in parallel, because they share the host and the Profiles folder.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Dungeons;
using Engine.Gui;
using Engine.Gui.API;
using Engine.Input.API;
using Xunit;

namespace Tests
{
    /// <summary>The menu jobs and the menu rules of the game, run through the console host.</summary>
    [Collection("Host")]
    public class MenuTests
    {
        /// <summary>
        /// Reads the Visible flag of a named window on a layer, as the last run left it.
        /// </summary>
        private static bool Shown(string layer, string window) => Host.Window(layer, window).Visible;

        /// <summary>
        /// Casts the named window to a spinner and returns its selected index, so the window must
        /// be a CSpinner.
        /// </summary>
        private static int Index(string layer, string spinner) => ((CSpinner)Host.Window(layer, spinner)).CurrentIndex;

        /// <summary>
        /// Profile data of controller 0, read after a run to see what the menus stored.
        /// </summary>
        private static CProfileData Profile => ControllerManager.GetProfileData<CProfileData>(0);

        /// <summary>A save of Player1 with progress, as a finished level leaves it.</summary>
        private static void SaveProgress(int unlockedLevels, int difficulty)
        {
            // Deleting the folder first makes the new Player1 save the only profile, whatever
            // earlier tests wrote.
            if (Directory.Exists("Profiles"))
                Directory.Delete("Profiles", true);
            new CProfileData("Player1") { UnlockedLevels = unlockedLevels, Difficulty = difficulty }.Save();
        }

        [Fact]
        public void StartScreenCountsLoadingThenAcceptOpensMainMenu()
        {
            string output = Host.Run("accept\n");
            // Collects each percentage printed by the loading line. There must be at least three,
            // in non-decreasing order, and the last must be 100.
            int[] percents = Regex.Matches(output, @"Loading: LOADING\.\.\. (\d+)%").Select(m => int.Parse(m.Groups[1].Value)).ToArray();
            Assert.True(percents.Length >= 3);
            Assert.Equal(percents.OrderBy(p => p), percents);
            Assert.Equal(100, percents.Last());
            Assert.False(Host.IsOpen("StartScreen"));
            Assert.True(Host.IsOpen("MainMenu"));
        }

        [Fact]
        public void DemoMainMenuUnlockShowsMarketplaceAndStaysUnpaid()
        {
            // Unpaid, the main menu shows the demo set of buttons, and Unlock reaches the
            // marketplace without any purchase confirmation.
            string output = Host.Run("accept\nfocus Unlock\npress Unlock\n");
            Assert.True(Shown("MainMenu", "DemoLevel") && Shown("MainMenu", "Unlock"));
            Assert.False(Shown("MainMenu", "ResumeGame") || Shown("MainMenu", "NewGame"));
            Assert.True(Shown("MainMenu", "HelpPanel") && Shown("MainMenu", "FullVersion"));
            Assert.Contains("marketplace: the stand-in sells nothing", output);
            Assert.DoesNotContain("PurchaseConfirmationDialog", output);
        }

        [Fact]
        public void UnlockWhereThePlayerMayNotPurchaseOpensPurchaseNotAllowed()
        {
            // The hook turns purchasing off before Unlock is pressed, so the not-allowed dialog
            // opens and the marketplace is never reached.
            string output = Host.Run("accept\npress Unlock\n", hookLine: 1, hook: () => Engine.Platform.CMarketplace.PurchaseAllowed = false);
            Assert.Contains("open PurchaseNotAllowedDialog", output);
            Assert.DoesNotContain("marketplace:", output);
        }

        [Fact]
        public void PurchaseSwitchesMainMenuToFullVersion()
        {
            // Host.Pay runs at the wait line, and the short wait lets the menu react: the
            // confirmation dialog opens and the buttons switch to the full version set.
            string output = Host.Run("accept\nfocus Unlock\nwait 0.1\n", hookLine: 2, hook: Host.Pay);
            Assert.Contains("open PurchaseConfirmationDialog", output);
            Assert.True(Shown("MainMenu", "NewGame"));
            Assert.False(Shown("MainMenu", "DemoLevel") || Shown("MainMenu", "Unlock") || Shown("MainMenu", "ResumeGame"));
            Assert.False(Shown("MainMenu", "HelpPanel"));
        }

        [Fact]
        public void DemoNewGameMenuDisablesHardAndStartsTheDemoMode()
        {
            string output = Host.Run("accept\npress DemoLevel\nfocus Hard\npress Hard\n");
            // In the demo, Hard is printed as disabled, and pressing it leaves the new game menu
            // open with the full version notice and the Hard help shown.
            Assert.Contains("[Hard] Hard (disabled) <", output);
            Assert.True(Shown("NewGameMenu", "FullVersion") && Shown("NewGameMenu", "HardHelp"));
            Assert.True(Host.IsOpen("NewGameMenu"));

            // A separate run picks Medium instead, which opens the demo game mode and stores
            // Medium in the profile.
            Host.Run("accept\npress DemoLevel\npress Medium\n");
            Assert.True(Host.IsOpen("DemoGameMode"));
            Assert.Equal((int)EDifficulty.Medium, Profile.Difficulty);
        }

        [Fact]
        public void PaidNewGameStartsSinglePlayerAndCancelReturns()
        {
            // In the paid version, Easy opens the single player mode rather than the demo mode.
            Host.Run("accept\npress NewGame\npress Easy\n", paid: true);
            Assert.True(Host.IsOpen("SinglePlayerGameMode"));
            Assert.False(Host.IsOpen("DemoGameMode"));

            // In the unpaid version, cancel from the new game menu returns to the main menu.
            Host.Run("accept\npress DemoLevel\ncancel\n");
            Assert.False(Host.IsOpen("NewGameMenu"));
            Assert.True(Host.IsOpen("MainMenu"));
        }

        [Fact]
        public void NewGameWithSavedProgressAsksToOverwrite()
        {
            // Three unlocked levels count as saved progress, so New Game first asks about
            // overwriting it.
            SaveProgress(3, 2);
            // Cancel on the dialog goes back to the main menu, while accept below continues to the
            // new game menu.
            Host.Run("accept\npress NewGame\ncancel\n", paid: true, keepProfiles: true);
            Assert.True(Host.IsOpen("MainMenu"));
            Assert.False(Host.IsOpen("OverwriteSavedGameDialog") || Host.IsOpen("NewGameMenu"));

            string output = Host.Run("accept\npress NewGame\naccept\n", paid: true, keepProfiles: true);
            Assert.Contains("open OverwriteSavedGameDialog", output);
            Assert.True(Host.IsOpen("NewGameMenu"));
            Assert.False(Host.IsOpen("MainMenu"));
        }

        [Fact]
        public void ResumeOpensTheFarthestLevelWithTheSavedDifficulty()
        {
            // Two unlocked levels give level index 1, the last unlocked level counted from zero,
            // and difficulty 2 comes from the save.
            SaveProgress(2, 2);
            Host.Run("accept\npress ResumeGame\n", paid: true, keepProfiles: true);
            CSinglePlayerGameMode mode = (CSinglePlayerGameMode)LayerManager.GetLayer("SinglePlayerGameMode");
            Assert.True(mode.IsOpen);
            Assert.Equal(1, mode.CurrentLevelIndex);
            Assert.Equal(2, mode.CurrentLevelParams.Difficulty);
        }

        [Fact]
        public void OptionsAreStoredSavedAndShownAfterARestart()
        {
            // Each spin moves one spinner by a step, and leaving with cancel saves the profile.
            string output = Host.Run("accept\npress Options\nspin InvertYAxis +1\nspin AimingSensitivityX -1\nspin MusicVolume -1\nspin Rumble +1\ncancel\n");
            Assert.Contains("profile saved", output);
            Assert.True(Profile.YAxisInverted);
            Assert.False(Profile.RumbleEnabled);

            // A new run with the kept profile must show the stored choices; for example,
            // MusicVolume 7 is one step below the 8 that a fresh save shows in the last test.
            Host.Run("accept\npress Options\n", keepProfiles: true);
            Assert.Equal(1, Index("OptionsScreen", "InvertYAxis"));
            Assert.Equal(2, Index("OptionsScreen", "AimingSensitivityX"));
            Assert.Equal(7, Index("OptionsScreen", "MusicVolume"));
            Assert.Equal(0, Index("OptionsScreen", "Rumble"));
        }

        [Fact]
        public void ScoreBoardTogglesLocalAndGlobalAndAcceptLeaves()
        {
            // The board opens on the local view, with the toggle offering the global view.
            Host.Run("accept\npress Scores\n");
            Assert.True(Shown("ScoreBoard", "LocalTitle") && Shown("ScoreBoard", "ToggleGlobal"));
            Assert.False(Shown("ScoreBoard", "GlobalTitle") || Shown("ScoreBoard", "ToggleLocal"));

            // One y switches to the global view, a second y switches back, and accept then leaves
            // for the main menu.
            Host.Run("accept\npress Scores\ny\n");
            Assert.True(Shown("ScoreBoard", "GlobalTitle") && Shown("ScoreBoard", "ToggleLocal"));
            Assert.False(Shown("ScoreBoard", "LocalTitle"));

            Host.Run("accept\npress Scores\ny\ny\naccept\n");
            Assert.True(Shown("ScoreBoard", "LocalTitle"));
            Assert.False(Host.IsOpen("ScoreBoard"));
            Assert.True(Host.IsOpen("MainMenu"));
        }

        [Fact]
        public void CharacterSetupOpensWithThreeSpinnersAndCancelCloses()
        {
            string output = Host.Run("accept\npress Character\ncancel\n");
            Assert.Contains("open CharacterSetup", output);
            // Each attribute spinner starts at 1. The trailing < appears only after Strength, as
            // it did after Hard once Hard was focused above.
            Assert.Contains("Strength: < 1 > <", output);
            Assert.Contains("Endurance: < 1 >", output);
            Assert.Contains("Agility: < 1 >", output);
            Assert.False(Host.IsOpen("CharacterSetup"));
            Assert.True(Host.IsOpen("MainMenu"));
        }

        [Fact]
        public void EpilogueClosesOnAcceptOrAfterItsTimeAndOpensMainMenu()
        {
            // The hook closes the start screen and opens the epilogue directly, before the
            // script's commands act on it.
            void ShowEpilogue()
            {
                LayerManager.CloseLayer("StartScreen");
                LayerManager.OpenLayer("Epilogue");
            }
            Host.Run("wait 1\naccept\n", hookLine: 0, hook: ShowEpilogue);
            Assert.False(Host.IsOpen("Epilogue"));
            Assert.True(Host.IsOpen("MainMenu"));

            // Nine seconds leave the epilogue open and 10.1 seconds close it on its own, so its
            // timeout lies between the two.
            Host.Run("wait 9\n", hookLine: 0, hook: ShowEpilogue);
            Assert.True(Host.IsOpen("Epilogue"));
            Host.Run("wait 10.1\n", hookLine: 0, hook: ShowEpilogue);
            Assert.True(Host.IsOpen("MainMenu"));
        }

        [Fact]
        public void MainMenuShowsResumeOnlyWithSavedProgress()
        {
            // Paid with no profile, the menu shows New Game but no Resume.
            Host.Run("accept\n", paid: true);
            Assert.False(Shown("MainMenu", "ResumeGame"));
            Assert.True(Shown("MainMenu", "NewGame"));

            // With saved progress, the paid menu adds Resume, gives it focus and keeps the demo
            // buttons hidden.
            SaveProgress(2, 0);
            Host.Run("accept\n", paid: true, keepProfiles: true);
            Assert.True(Shown("MainMenu", "ResumeGame") && Shown("MainMenu", "NewGame"));
            Assert.False(Shown("MainMenu", "DemoLevel") || Shown("MainMenu", "Unlock") || Shown("MainMenu", "HelpPanel"));
            Assert.True(((CButton)Host.Window("MainMenu", "ResumeGame")).HasFocus);

            // In the unpaid version, the same save still leaves Resume hidden.
            SaveProgress(2, 0);
            Host.Run("accept\n", keepProfiles: true);
            Assert.False(Shown("MainMenu", "ResumeGame"));
        }

        [Fact]
        public void NewGameMenuDemoRulesOnlyForTheDemo()
        {
            // In the paid version, Hard is enabled and shows its help, but the full version notice
            // stays hidden.
            Host.Run("accept\npress NewGame\nfocus Hard\n", paid: true);
            Assert.DoesNotContain("(disabled)", Host.Window("NewGameMenu", "Hard").Line());
            Assert.False(Shown("NewGameMenu", "FullVersion"));
            Assert.True(Shown("NewGameMenu", "HardHelp"));

            // In the demo, moving focus from Hard to Easy swaps the help to Easy and hides the
            // full version notice.
            Host.Run("accept\npress DemoLevel\nfocus Hard\nfocus Easy\n");
            Assert.False(Shown("NewGameMenu", "FullVersion") || Shown("NewGameMenu", "HardHelp"));
            Assert.True(Shown("NewGameMenu", "EasyHelp"));
        }

        [Fact]
        public void OptionsScreenCopiesFromProfileWithoutSavingAndBackOnChange()
        {
            SaveProgress(1, 0);
            string output = Host.Run("accept\npress Options\ncancel\n", keepProfiles: true);
            // Only the output from the press Options line onward is searched, so opening and
            // cancelling the screen without changes must print no save.
            Assert.DoesNotContain("profile saved", output.Substring(output.IndexOf("> press Options")));
            // A fresh save shows MusicVolume at 8 and Rumble at 1.
            Assert.Equal(8, Index("OptionsScreen", "MusicVolume"));
            Assert.Equal(1, Index("OptionsScreen", "Rumble"));

            // One change before cancel is enough to save, and AimingSensitivityY then reads 1 in
            // the profile.
            output = Host.Run("accept\npress Options\nspin AimingSensitivityY +1\ncancel\n", keepProfiles: true);
            Assert.Equal(1, Profile.AimingSensitivityY);
            Assert.Contains("profile saved", output);
        }
    }
}
