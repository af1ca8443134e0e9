/*
 * Runs the screen before a level where the first player spends experience points on strength,
 * endurance and agility, picks melee and ranged weapons, and buys locked weapons with gold. OnOpen
 * takes the game mode and the level's attribute cost, sets the spinners from the profile and
 * registers the callbacks that OnClose removes. Each move of an attribute spinner goes straight
 * into the profile, trading attribute points against experience at the attribute cost, and focus
 * events bound each spinner's range and show its help. Weapon spinners remember the last unlocked
 * index and go back to it on focus loss or cancel, and starting the match stores the chosen
 * weapons, saves the profile and calls StartLevel.
 */
using System.Text;
using Engine;
using Engine.Gui;
using Engine.Games;
using Engine.Games.Action;
using Engine.Input;

namespace Dungeons
{
	public class CLevelSetupMenu : CMenu
    {
        /// <summary>
        /// Game mode passed to OnOpen. It is null when that parameter is not an IGameMode; then the
        /// profile setup is skipped and start or cancel notify nobody.
        /// </summary>
        private IGameMode mGameMode;
        /// <summary>
        /// Spinner index of the last unlocked melee weapon that was shown, starting at 0. The melee
        /// spinner goes back to it when it loses focus on a locked weapon or when the menu is
        /// cancelled.
        /// </summary>
        private int mMeleeWeaponSpinnerValue;
        private int mRangedWeaponSpinnerValue;
        /// <summary>
        /// Experience points charged per attribute step, read from the level's AttributeCost
        /// property. UpdateSpinnerMaxLimit raises it to at least 1 before dividing by it.
        /// </summary>
        private int mAttributeCost;
    
        // Constructor.
        public CLevelSetupMenu(CLayerParams param)
			: base(param)
		{
            mGameMode = null;
            mMeleeWeaponSpinnerValue = 0;
            mRangedWeaponSpinnerValue = 0;
            mAttributeCost = 0;
		}

		protected override void OnOpen(object param)
		{
            // Register UI callbacks.  
            RegisterButtonCallback("StartMatch", OnStartMatch);
            RegisterSpinnerCallback("Strength", OnStrengthSelection);
			RegisterSpinnerCallback("Endurance", OnEnduranceSelection);
            RegisterSpinnerCallback("Agility", OnAgilitySelection);
            RegisterSpinnerCallback("MeleeWeapon", OnMeleeWeaponSelection);
            RegisterSpinnerCallback("RangedWeapon", OnRangedWeaponSelection);
			RegisterFocusCallback("Strength", OnStrengthFocus);
			RegisterFocusCallback("Endurance", OnEnduranceFocus);
            RegisterFocusCallback("Agility", OnAgilityFocus);
            RegisterFocusCallback("MeleeWeapon", OnMeleeWeaponFocus);
            RegisterFocusCallback("RangedWeapon", OnRangedWeaponFocus);

            // Cache parameter.
            mGameMode = param as IGameMode;
            if (mGameMode != null)
            {
                // Both the level's custom properties and the profile are needed. If either is
                // missing the spinners keep the values the layout gives them, but the help
                // controls below are still hidden.
                CPropertyParser levelCustomProperties = mGameMode.CurrentLevelParams.GetCustomProperties();
                CProfileData profileData = GetProfileData();
                if (levelCustomProperties != null && profileData != null)
                {
                    // Attribute cost.
                    mAttributeCost = levelCustomProperties.GetIntProperty("AttributeCost");

                    // Update weapons to last selections.
                    SetSpinnerValue("MeleeWeapon", profileData.MeleeWeapon);
                    SetSpinnerValue("RangedWeapon", profileData.RangedWeapon);

                    // Hide cost, lock icon and buy button.
                    HideWindow("WeaponCost", true);
                    HideWindow("Locked", true);
                    HideWindow("BuyButton", true);

                    // Update labels.
                    UpdateXPDisplay();
                    UpdateGoldDisplay();

                    // Limit strength and endurance so we can not exceed the experience points
					// when decrementing.
                    SetSpinnerMinLimit("Strength", profileData.Strength - 1);
                    // Spinner indices are the attribute minus one, since attributes never drop
                    // below 1. With Strength 3 the index and the minimum are both 2, so the player
                    // can lower a value only back to where it stood when the menu opened and
                    // cannot get back points spent before.
                    SetSpinnerMinLimit("Endurance", profileData.Endurance - 1);
                    SetSpinnerMinLimit("Agility", profileData.Agility - 1);

                    // Initialize spinners to the currently set values.
                    SetSpinnerValue("Strength", profileData.Strength - 1);
                    SetSpinnerValue("Endurance", profileData.Endurance - 1);
                    SetSpinnerValue("Agility", profileData.Agility - 1);

                    // Do not loop.
                    SetSpinnerLoop("Strength", false);
                    // Without looping, stepping past an end does not wrap to the other end, which
                    // the selection handlers would treat as one large change in attribute and
                    // experience.
                    SetSpinnerLoop("Endurance", false);
                    SetSpinnerLoop("Agility", false);
                }
            }

            // Hide controls.
            HideWindow("HelpPanel", true);
            // These help and info windows stay hidden until a related spinner gains focus; the
            // focus callbacks toggle them.
            HideWindow("HelpPanelHeader", true);
            HideWindow("XPLabel", true);
            HideWindow("XP", true);
            HideWindow("GoldLabel", true);
            HideWindow("Gold", true);
            HideWindow("StrengthHelp", true);
			HideWindow("EnduranceHelp", true);
            HideWindow("AgilityHelp", true);
            HideWindow("WeaponIcon", true);
            HideWindow("Level", true);
			
			// Base.
			base.OnOpen(null);
		}

		protected override void OnClose(bool closingAllLayers)
		{
			// Unregister UI callbacks.
            RegisterButtonCallback("StartMatch", null);
            RegisterSpinnerCallback("Strength", null);
			RegisterSpinnerCallback("Endurance", null);
            RegisterSpinnerCallback("Agility", null);
            RegisterSpinnerCallback("MeleeWeapon", null);
            RegisterSpinnerCallback("RangedWeapon", null);
			RegisterFocusCallback("Strength", null);
			RegisterFocusCallback("Endurance", null);
            RegisterFocusCallback("Agility", null);
            RegisterFocusCallback("MeleeWeapon", null);
            RegisterFocusCallback("RangedWeapon", null);

			// Release resources.
			if (mGameMode != null)
			{
                mGameMode = null;
			}

			// Base.
			base.OnClose(closingAllLayers);
		}
		
		/// <summary>
		/// Puts back a weapon spinner left on a locked weapon, notifies the game mode and closes.
		/// Attribute changes were already written to the profile as the spinners moved, and they
		/// are not undone here.
		/// </summary>
		protected override void OnCancel(TAction action, EControllerId controllerId)
		{
            // Get profile data.
            CProfileData profileData = GetProfileData();
            if (profileData != null)
            {
                // Reset the weapon if we didn't buy it.
                if (!profileData.IsMeleeWeaponUnlocked(GetSpinnerLabel("MeleeWeapon")))
                {
                    SetSpinnerValue("MeleeWeapon", mMeleeWeaponSpinnerValue);
                }

                // Reset the weapon if we didn't buy it.
                if (!profileData.IsRangedWeaponUnlocked(GetSpinnerLabel("RangedWeapon")))
                {
                    SetSpinnerValue("RangedWeapon", mRangedWeaponSpinnerValue);
                }
            }

			// Base.
			base.OnCancel(action, controllerId);

            // Notify.
            if (mGameMode != null)
            {
                mGameMode.OnCancelLevelSetup();
            }

			// Close the level setup menu.
            CloseThisLayer();
		}

		public override void Update(TTime elapsed)
		{
			// Base.
			base.Update(elapsed);
		}

        private CProfileData GetProfileData()
        {
            // Always reads the profile of player index 0. Most handlers fetch it fresh and skip
            // their profile work when it is null.
            int playerIndex = 0;
            return Engine.Input.API.ControllerManager.GetProfileData<CProfileData>(playerIndex);
        }

        /// <summary>
        /// Weapons are stored by spinner label, the same name OnOpen later passes back to
        /// SetSpinnerValue. Within this menu, this is the only place that calls Save.
        /// </summary>
        protected virtual void OnStartMatch()
        {
            // Save the last selected weapons.
            CProfileData profileData = GetProfileData();
            if (profileData != null)
            {
                profileData.MeleeWeapon = GetSpinnerLabel("MeleeWeapon");
                profileData.RangedWeapon = GetSpinnerLabel("RangedWeapon");
                profileData.Save();
            }

            // Close these window and notify.
            if (mGameMode != null)
            {
                mGameMode.StartLevel();
            }

            // Prevent activating again while it is closing.
            RegisterButtonCallback("StartMatch", null);
            CloseThisLayer();
        }

        /// <summary>
        /// The attribute moves by the change in index, and experience moves the opposite way times
        /// the cost. With cost 100, going from index 2 to 3 adds 1 Strength and takes 100 XP, and
        /// going back refunds it. The max limit set on focus keeps the charge within the available
        /// XP.
        /// </summary>
        private void OnStrengthSelection(CSpinner spinner, int spinnerValue)
        {
            CProfileData profileData = GetProfileData();
            if (profileData != null)
            {
                // Update profile.
                profileData.AddStrength(spinnerValue - spinner.PreviousIndex);
                profileData.AddExperiencePoints((spinner.PreviousIndex - spinnerValue) * mAttributeCost);

                // Update the display.
                UpdateXPDisplay();
            }
        }

		/// <summary>
		/// Same exchange as for strength, applied to Endurance.
		/// </summary>
		private void OnEnduranceSelection(CSpinner spinner, int spinnerValue)
		{
 			CProfileData profileData = GetProfileData();
            if (profileData != null)
            {
                // Update profile.
                profileData.AddEndurance(spinnerValue - spinner.PreviousIndex);
                profileData.AddExperiencePoints((spinner.PreviousIndex - spinnerValue) * mAttributeCost);

                // Update the display.
                UpdateXPDisplay();
            }
		}

        /// <summary>
        /// Same exchange as for strength, applied to Agility.
        /// </summary>
        private void OnAgilitySelection(CSpinner spinner, int spinnerValue)
        {
            CProfileData profileData = GetProfileData();
            if (profileData != null)
            {
                // Update profile.
                profileData.AddAgility(spinnerValue - spinner.PreviousIndex);
                profileData.AddExperiencePoints((spinner.PreviousIndex - spinnerValue) * mAttributeCost);

                // Update the display.
                UpdateXPDisplay();
            }
        }

        /// <summary>
        /// Refreshes the cost and icon for the weapon shown, then shows the cost, lock and buy
        /// controls only when that weapon is locked. Only unlocked picks update the remembered
        /// index, so browsing locked weapons leaves the index to go back to unchanged.
        /// </summary>
        private void OnMeleeWeaponSelection(CSpinner spinner, int spinnerValue)
        {
            CProfileData profileData = GetProfileData();
            if (profileData != null)
            {
                UpdateWeaponInfo(spinner);

                // Check unlocked.
                bool unlocked = profileData.IsMeleeWeaponUnlocked(spinner.CurrentLabel);

                // Hide cost, lock icon and buy button.
                HideWindow("WeaponCost", unlocked);
                HideWindow("Locked", unlocked);
                HideWindow("BuyButton", unlocked);

                // Update last spinner value.
                if (unlocked)
                {
                    mMeleeWeaponSpinnerValue = spinner.CurrentIndex;
                }
            }
        }

        /// <summary>
        /// Ranged version of the melee selection handler, using the ranged unlock set and
        /// remembered index.
        /// </summary>
        private void OnRangedWeaponSelection(CSpinner spinner, int spinnerValue)
        {
            CProfileData profileData = GetProfileData();
            if (profileData != null)
            {
                UpdateWeaponInfo(spinner);

                // Check unlocked.
                bool unlocked = profileData.IsRangedWeaponUnlocked(spinner.CurrentLabel);

                // Hide cost, lock icon and buy button.
                HideWindow("WeaponCost", unlocked);
                HideWindow("Locked", unlocked);
                HideWindow("BuyButton", unlocked);

                // Update last spinner value.
                if (unlocked)
                {
                    mRangedWeaponSpinnerValue = spinner.CurrentIndex;
                }
            }
        }

        /// <summary>
        /// X acts as the buy button for whichever weapon spinner has focus and shows a locked
        /// weapon. With enough gold, the unlock dialog opens with the matching unlock handler in
        /// its parameters; otherwise the not-enough-gold dialog opens. Gold is only checked here
        /// and is charged later, when the handler runs.
        /// </summary>
        protected override void OnXButtonPressed(TAction action, EControllerId controllerId)
        {
            // Base.
            base.OnXButtonPressed(action, controllerId);

            // Check unlocked state.
            CProfileData profileData = GetProfileData();
            CSpinner spinner = GetWindow("MeleeWeapon") as CSpinner;
            if (spinner != null && spinner.HasFocus && profileData != null && !profileData.IsMeleeWeaponUnlocked(spinner.CurrentLabel))
            {
                // Check enough gold.
                if (profileData.Gold >= GetWeaponCost(spinner.CurrentLabel))
                {
                    CDialogParams param = new CDialogParams(OnUnlockMeleeWeapon, null);
                    Engine.Gui.API.LayerManager.OpenLayer("UnlockWeaponDialog", param);
                }
                else
                {
                    Engine.Gui.API.LayerManager.OpenLayer("NotEnoughGoldDialog", null);
                }

                // Done.
                return;
            }

            // Check unlocked state.
            spinner = GetWindow("RangedWeapon") as CSpinner;
            // Reached only when the melee spinner did not match, so each press opens at most one
            // dialog.
            if (spinner != null && spinner.HasFocus && profileData != null && !profileData.IsRangedWeaponUnlocked(spinner.CurrentLabel))
            {
                // Check enough gold.
                if (profileData.Gold >= GetWeaponCost(spinner.CurrentLabel))
                {
                    CDialogParams param = new CDialogParams(OnUnlockRangedWeapon, null);
                    Engine.Gui.API.LayerManager.OpenLayer("UnlockWeaponDialog", param);
                }
                else
                {
                    Engine.Gui.API.LayerManager.OpenLayer("NotEnoughGoldDialog", null);
                }
            }
        }

        /// <summary>
        /// Reads the spinner label when the purchase is confirmed, unlocks that melee weapon and
        /// subtracts its database cost, and AddGold clamps gold at 0. Once it is unlocked, focus
        /// loss no longer sends the spinner back to the remembered index.
        /// </summary>
        private void OnUnlockMeleeWeapon()
        {
            CProfileData profileData = GetProfileData();
            if (profileData != null)
            {
                // Unlock.
                string name = GetSpinnerLabel("MeleeWeapon");
                profileData.UnlockMeleeWeapon(name);

                // Update gold.
                profileData.AddGold(-GetWeaponCost(name));
                UpdateGoldDisplay();

                // Hide cost, lock icon and buy button.
                HideWindow("WeaponCost", true);
                HideWindow("Locked", true);
                HideWindow("BuyButton", true);
            }
        }

        /// <summary>
        /// Ranged version of OnUnlockMeleeWeapon.
        /// </summary>
        private void OnUnlockRangedWeapon()
        {
            CProfileData profileData = GetProfileData();
            if (profileData != null)
            {
                // Unlock.
                string name = GetSpinnerLabel("RangedWeapon");
                profileData.UnlockRangedWeapon(name);

                // Update gold.
                profileData.AddGold(-GetWeaponCost(name));
                UpdateGoldDisplay();

                // Hide cost, lock icon and buy button.
                HideWindow("WeaponCost", true);
                HideWindow("Locked", true);
                HideWindow("BuyButton", true);
            }
        }

		/// <summary>
		/// The help panel, XP readout and strength help are visible only while the strength spinner
		/// has focus. Gaining focus also works out its max limit again from the current XP, since
		/// other spinners may have spent or refunded points in the meantime.
		/// </summary>
		private void OnStrengthFocus(CButton button, bool gain)
		{
			// Show/hide help.
			HideWindow("HelpPanel", !gain);
			HideWindow("HelpPanelHeader", !gain);
			HideWindow("XPLabel", !gain);
			HideWindow("XP", !gain);
			HideWindow("StrengthHelp", !gain);

            // Update limits on focus.
            if (gain)
            {
                UpdateSpinnerMaxLimit(button as CSpinner);
            }
		}

		private void OnEnduranceFocus(CButton button, bool gain)
		{
			// Show/hide help.
			HideWindow("HelpPanel", !gain);
			HideWindow("HelpPanelHeader", !gain);
			HideWindow("XPLabel", !gain);
			HideWindow("XP", !gain);
			HideWindow("EnduranceHelp", !gain);
			
            // Update limits on focus.
            if (gain)
            {
                UpdateSpinnerMaxLimit(button as CSpinner);
            }
		}

        private void OnAgilityFocus(CButton button, bool gain)
        {
            // Show/hide help.
            HideWindow("HelpPanel", !gain);
            HideWindow("HelpPanelHeader", !gain);
            HideWindow("XPLabel", !gain);
            HideWindow("XP", !gain);
            HideWindow("AgilityHelp", !gain);

            // Update limits on focus.
            if (gain)
            {
                UpdateSpinnerMaxLimit(button as CSpinner);
            }
        }

        /// <summary>
        /// Gold, icon and help are shown while the spinner has focus. Cost, lock and buy are hidden
        /// on every focus change and come back only after a selection lands on a locked weapon. On
        /// focus loss a locked choice goes back to the remembered unlocked index.
        /// </summary>
        private void OnMeleeWeaponFocus(CButton button, bool gain)
        {
            // Show/hide help.
            HideWindow("HelpPanel", !gain);
            HideWindow("HelpPanelHeader", !gain);
            HideWindow("GoldLabel", !gain);
            HideWindow("Gold", !gain);
            HideWindow("WeaponIcon", !gain);

            // Hide cost, lock icon and buy button.
            HideWindow("WeaponCost", true);
            HideWindow("Locked", true);
            HideWindow("BuyButton", true);

            // Update weapon cost when focused.
            UpdateWeaponInfo(button as CSpinner);

            // If lost focus and the melee weapon is not unlocked then revert 
            // back to the previous valid weapon.
            CProfileData profileData = GetProfileData();
            if (!gain && profileData != null && !profileData.IsMeleeWeaponUnlocked(GetSpinnerLabel("MeleeWeapon")))
            {
                SetSpinnerValue("MeleeWeapon", mMeleeWeaponSpinnerValue);
            }
        }

        /// <summary>
        /// Ranged version of the melee focus handler.
        /// </summary>
        private void OnRangedWeaponFocus(CButton button, bool gain)
        {
            // Show/hide help.
            HideWindow("HelpPanel", !gain);
            HideWindow("HelpPanelHeader", !gain);
            HideWindow("GoldLabel", !gain);
            HideWindow("Gold", !gain);
            HideWindow("WeaponIcon", !gain);

            // Hide cost, lock icon and buy button.
            HideWindow("WeaponCost", true);
            HideWindow("Locked", true);
            HideWindow("BuyButton", true);

            // Update weapon cost when focused.
            UpdateWeaponInfo(button as CSpinner);

            // If lost focus and the ranged weapon is not unlocked then revert 
            // back to the previous valid weapon.
            CProfileData profileData = GetProfileData();
            if (!gain && profileData != null && !profileData.IsRangedWeaponUnlocked(GetSpinnerLabel("RangedWeapon")))
            {
                SetSpinnerValue("RangedWeapon", mRangedWeaponSpinnerValue);
            }
        }

        /// <summary>
        /// Writes into the XP label's own StringBuilder in place: the digits from position 0, then
        /// spaces from the index where the digits end.
        /// </summary>
        private void UpdateXPDisplay()
        {
            CLabel ctrl = GetWindow("XP") as CLabel;
            CProfileData profileData = GetProfileData();
            if (ctrl != null && profileData != null)
            {
                // Write out number of XP.
                int index = 0;
                StringBuilder text = ctrl.Text;
                CStringHelper.CopyNumberDigitsLeftAlign(profileData.ExperiencePoints, text, ref index);
                CStringHelper.FillString(' ', text, index);
            }
        }

        /// <summary>
        /// Same in-place rewrite as the XP display, for the gold label.
        /// </summary>
        private void UpdateGoldDisplay()
        {
            CLabel ctrl = GetWindow("Gold") as CLabel;
            CProfileData profileData = GetProfileData();
            if (ctrl != null && profileData != null)
            {
                // Write out number of gold.
                int index = 0;
                StringBuilder text = ctrl.Text;
                CStringHelper.CopyNumberDigitsLeftAlign(profileData.Gold, text, ref index);
                CStringHelper.FillString(' ', text, index);
            }
        }

        /// <summary>
        /// The max index is the current index plus the number of further steps the remaining XP can
        /// buy, using integer division. At index 2 with 250 XP and cost 100, the limit is 4. A cost
        /// of 0 counts as 1, which avoids dividing by zero.
        /// </summary>
        private void UpdateSpinnerMaxLimit(CSpinner spinner)
        {
            CProfileData profileData = GetProfileData();
            if (spinner != null && profileData != null)
            {
                int attributeCost = CMath.Max(mAttributeCost, 1);
                spinner.MaxLimit = spinner.CurrentIndex + profileData.ExperiencePoints / attributeCost;
            }
        }

        /// <summary>
        /// Cost text and icon follow the spinner's current label. A null spinner, such as a focused
        /// control that is not a CSpinner, changes nothing.
        /// </summary>
        private void UpdateWeaponInfo(CSpinner spinner)
        {
            if (spinner != null)
            {
                // Update cost.
                ChangeLabelText("WeaponCost", string.Format("Cost: {0} Gold.", GetWeaponCost(spinner.CurrentLabel)));

                // Update texture.
                CWindow icon = GetWindow("WeaponIcon");
                if (icon != null)
                {
                    icon.TextureName = GetWeaponIcon(spinner.CurrentLabel);
                }
            }
        }

        /// <summary>
        /// A weapon that is not in the database costs 0, which always passes the gold check in
        /// OnXButtonPressed.
        /// </summary>
        private int GetWeaponCost(string weaponName)
        {
            int cost = 0;

            // Weapon.
            CWeaponParams param = CDatabase.Singleton.GetWeaponParams(weaponName);
            if (param != null)
            {
                // Get cost.
                cost = param.GetCustomProperties().GetIntProperty("Cost");
            }

            // Done.
            return cost;
        }

        /// <summary>
        /// Returns null for a weapon that is not in the database, and UpdateWeaponInfo assigns that
        /// null to the icon's TextureName as is.
        /// </summary>
        private string GetWeaponIcon(string weaponName)
        {
            CWeaponParams param = CDatabase.Singleton.GetWeaponParams(weaponName);
            if (param == null)
            {
                return null;
            }
            return param.Icon;
        }
	}
}
