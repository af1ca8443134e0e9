/*
 * Runs the title menu, whose buttons depend on whether the platform reports a demo build and
 * whether the first player's profile shows progress. The buttons close this layer and open either
 * the new game menu or the single player game mode set to resume. New game asks for confirmation
 * first when there is progress to overwrite. Unlock opens the platform marketplace when the active
 * controller may purchase, and a finished purchase switches the menu to the full set of buttons.
 */
using Engine;
using Engine.Gui;
using Engine.Input;

namespace Dungeons
{
    public class CMainMenu : CMenu
    {
        // Constructor.
        public CMainMenu(CLayerParams param)
            : base(param)
        {
        }

        private CProfileData GetProfileData()
        {
            int playerIndex = 0;
            return Engine.Input.API.ControllerManager.GetProfileData<CProfileData>(playerIndex);
        }

        /// <summary>
        /// Progress exists once UnlockedLevels is above 1; a missing profile counts as no progress.
        /// </summary>
        private bool CanResumeGame
        {
            get
            {
                CProfileData profileData = GetProfileData();
                if (profileData == null)
                {
                    return false;
                }

                // Using 1 indicates the player has not started the game.
                return profileData.UnlockedLevels > 1;
            }
        }

        /// <summary>
        /// The demo shows DemoLevel and Unlock. The full version shows NewGame, plus ResumeGame
        /// only when there is progress to resume.
        /// </summary>
        private void ShowAvailableButtons(bool demo)
        {
            HideWindow("DemoLevel", !demo);
            HideWindow("ResumeGame", demo || !CanResumeGame);
            HideWindow("NewGame", demo);
            HideWindow("Unlock", !demo);

            // Hide these at all times.
            HideWindow("HelpPanel", true);
            HideWindow("FullVersion", true);
        }

        protected override void OnOpen(object param)
		{
            // Register UI callbacks.
            RegisterButtonCallback("DemoLevel", OnPlayDemoLevel);
            RegisterButtonCallback("ResumeGame", OnResumeGame);
            RegisterButtonCallback("NewGame", OnNewGame);
            RegisterButtonCallback("Unlock", OnUnlock);
            RegisterFocusCallback("Unlock", OnUnlockButtonFocus);

            // Enable/disable buttons.
            bool demo = CPlatform.IsDemoVersion;
            ShowAvailableButtons(demo);

            // Base.
            base.OnOpen(null);
        }

        protected override void OnClose(bool closingAllLayers)
        {
            // Unregister UI callbacks.
            RegisterButtonCallback("DemoLevel", null);
            RegisterButtonCallback("ResumeGame", null);
            RegisterButtonCallback("NewGame", null);
            RegisterButtonCallback("Unlock", null);
            RegisterFocusCallback("Unlock", null);

            // Base.
            base.OnClose(closingAllLayers);
        }

        public override void Update(TTime elapsed)
        {
            // Base.
            base.Update(elapsed);
        }

        /// <summary>
        /// The demo path leads to the same NewGameMenu as a confirmed new game.
        /// </summary>
        private void OnPlayDemoLevel()
        {
            CloseThisLayer();
            Engine.Gui.API.LayerManager.OpenLayer("NewGameMenu", null);
        }

        private void OnResumeGame()
        {
            CloseThisLayer();

            // The open parameters carry ResumeSavedGame set to true to the game mode layer.
            CSinglePlayerGameMode.COpenParams param = new CSinglePlayerGameMode.COpenParams();
            param.ResumeSavedGame = true;

            Engine.Gui.API.LayerManager.OpenLayer("SinglePlayerGameMode", param);
        }

        /// <summary>
        /// Confirmation is needed only when progress exists; otherwise the confirm handler runs at
        /// once.
        /// </summary>
        private void OnNewGame()
        {
            // Overwrites current game.
            if (CanResumeGame)
            {
                CDialogParams dialogParam = new CDialogParams(OnConfirmOverwrite, null);
                Engine.Gui.API.LayerManager.OpenLayer("OverwriteSavedGameDialog", dialogParam);
            }
            else
            {
                OnConfirmOverwrite();
            }
        }

        private void OnConfirmOverwrite()
        {
            CloseThisLayer();
            Engine.Gui.API.LayerManager.OpenLayer("NewGameMenu", null);
        }

        /// <summary>
        /// Uses the active controller at index 0. With no controller, or one that cannot purchase,
        /// a purchase-not-allowed dialog opens instead.
        /// </summary>
        private void OnUnlock()
        {
            // Check purchasing allowed.
            IController controller = Engine.Input.API.ControllerManager.GetActiveController(0);
            if (controller != null && controller.CanPurchase)
            {
                // This dialog will purchase the unlocked version.
                CPlatform.ShowMarketplaceDialog(controller.PlayerIndex);
            }
            else
            {
                Engine.Gui.API.LayerManager.OpenLayer("PurchaseNotAllowedDialog", null);
            }
        }

        /// <summary>
        /// After the purchase the menu shows the full version's buttons, which hides Unlock. Focus
        /// is then cleared and reset before the confirmation dialog opens.
        /// </summary>
        protected override void OnGamePurchased()
        {
            // Base.
            base.OnGamePurchased();

            // Disables unlock button.
            ShowAvailableButtons(false);
            ClearFocus();
            ResetFocus();

            // Show the purchase confirmation.
            Engine.Gui.API.LayerManager.OpenLayer("PurchaseConfirmationDialog", null);
        }

        /// <summary>
        /// The full-version help shows only while Unlock has focus; otherwise ShowAvailableButtons
        /// keeps it hidden.
        /// </summary>
        private void OnUnlockButtonFocus(CButton button, bool gain)
        {
            // Show/hide help.
            HideWindow("HelpPanel", !gain);
            HideWindow("FullVersion", !gain);
        }
    }
}
