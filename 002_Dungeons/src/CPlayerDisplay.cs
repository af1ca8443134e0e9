/*
 * Drives the in-game HUD layer. On open it looks up its labels and windows by name; missing
 * windows stay null, and every update method checks for that before writing. The character calls
 * the Update* methods to write counters into the labels' own text buffers. Passing blink makes one
 * label/digits pair flash for a fixed number of frame updates. The pair and its countdown are
 * shared state: starting a new blink first makes the previous pair visible again. Crosshair and
 * ammo windows are shown only for ranged weapons. A timed message window reports a locked gate.
 */
using System.Text;
using System.Diagnostics.CodeAnalysis;
using Engine;
using Engine.Graphics;
using Engine.Input;
using Engine.Audio;
using Engine.Serialization;
using Engine.Animation;
using Engine.Games.Action;
using Engine.Gui;

namespace Dungeons
{
    /// <summary>
    /// HUD Layer
    /// </summary>
    public class CPlayerDisplay : CCharacterDisplayLayer
    {
        #region Fields

        // player's info windows
        CLabel mHealthLabel = null;
        CLabel mHealthDigits = null;
        CLabel mXPLabel = null;
        CLabel mXPDigits = null;
        CLabel mGoldLabel = null;
        CLabel mGoldDigits = null;
        CLabel mAmmoLabel = null;
        CLabel mAmmoDigits = null;
        CLabel mItemLabel = null;
        CLabel mItemDigits = null;
        CLabel mTimeDigits = null;
        CWindow mWhiteCrosshair = null;
        CWindow mRedCrosshair = null;
        CWindow mWeapon = null;

        // message window
        StringBuilder mMessageText = null;

        // blinking info
        CLabel mBlinkingLabel = null;
        CLabel mBlinkingDigits = null;
        /// <summary>
        /// Remaining Update calls of the current blink; zero means no blinking.
        /// </summary>
        int mBlinkCounter = 0;

        #endregion

        #region Init / Release

        public CPlayerDisplay(CLayerParams param)
            : base(param)
        { }

        protected override void OnOpen(object param)
        {
            base.OnOpen(param);

            // get 4-digits counter windows
            mHealthLabel = GetWindow("HealthLabel") as CLabel;
            mHealthDigits = GetWindow("Health") as CLabel;
            mXPLabel = GetWindow("XPLabel") as CLabel;
            mXPDigits = GetWindow("XP") as CLabel;
            mGoldLabel = GetWindow("GoldLabel") as CLabel;
            mGoldDigits = GetWindow("Gold") as CLabel;
            mAmmoLabel = GetWindow("AmmoLabel") as CLabel;
            mAmmoDigits = GetWindow("Ammo") as CLabel;
            mItemLabel = GetWindow("ItemsLabel") as CLabel;
            mItemDigits = GetWindow("Items") as CLabel;
            mTimeDigits = GetWindow("Time") as CLabel;
            mWhiteCrosshair = GetWindow("WhiteCrosshair");
            mRedCrosshair = GetWindow("RedCrosshair");
            mWeapon = GetWindow("Weapon");

            // A single builder is reused by ShowLockedDoorMessage so that showing the message does
            // not create a new string each time.
            mMessageText = new StringBuilder();

            // reset blinking
            if (mBlinkingLabel != null) mBlinkingLabel.Visible = true;
            if (mBlinkingDigits != null) mBlinkingDigits.Visible = true;
            mBlinkingLabel = mBlinkingDigits = null;
            mBlinkCounter = 0;

            // hide some
            HideWindow("WhiteCrosshair", true);
            HideWindow("RedCrosshair", true);
            HideWindow("Message", true);
        }

        protected override void OnClose(bool closingAllLayers)
        {
            base.OnClose(closingAllLayers);
        }

        #endregion

        #region Methods

        public override void Update(TTime elapsed)
        {
            base.Update(elapsed);

            // blink
            if (mBlinkingLabel != null && mBlinkingDigits != null && mBlinkCounter > 0)
            {
                // Visible for six updates and hidden for six, starting visible at 120 because 120
                // % 12 = 0. The 120-update countdown therefore gives ten on/off cycles and ends
                // visible or hidden depending on where the count stops.
                bool visible = (mBlinkCounter % 12 < 6);
                mBlinkingLabel.Visible = visible;
                mBlinkingDigits.Visible = visible;
                mBlinkCounter--;
            }
        }

        private void SetBlinkingLabels(CLabel label, CLabel digits)
        {
            // show previous that was blinking
            if (mBlinkingLabel != null) mBlinkingLabel.Visible = true;
            if (mBlinkingDigits != null) mBlinkingDigits.Visible = true;
            // store
            mBlinkingLabel = label;
            mBlinkingDigits = digits;
            mBlinkCounter = 5 * 24;    // blink for 5 seconds (assuming update is called 24 times/sec)
        }

        // Update weapon's texture
        public void UpdateWeaponTexture(CTextureAnimation texAnim, TVector3 cameraPosition)
        {
            if (texAnim != null && mWeapon != null)
            {
                // update color depending on ambient light
                TColor color = Engine.Graphics.API.SceneManager.CalculateLightingAtPoint(cameraPosition, 1f, 1f);
                mWeapon.Color = color;
                mWeapon.Texture = texAnim.CurrentTexture;
            }
        }

        // Set "X/20" counter
        public void UpdateItemsDisplay(int current, int target, bool blink)
        {
            // current/target
            UpdateDoubleCounterDisplay(mItemDigits, current, target);

            // blink
            if (blink)
            {
                SetBlinkingLabels(mItemLabel, mItemDigits);
            }
        }

        // Set time digits
        public void UpdateTimeDisplay(TTime time)
        {
            if (mTimeDigits != null)
            {
                StringBuilder text = mTimeDigits.Text;
                // The time is written straight into the label's own text buffer, followed by the
                // same space fill used by the digit counters, starting at position 5.
                time.GetAsStopWatch(text, 0);
                CStringHelper.FillString(' ', text, 5);
            }
        }

        // Set damage digits
        public void UpdateDamageDisplay(int damage, int maxDamage, bool showBlood, bool blink)
        {
            // show blood pass
            if (showBlood)
            {
                // The blood overlay layer opens only when this HUD is open, not fading out, and
                // damage is positive.
                if (IsOpen && !IsFadingOut && damage > 0)
                {
                    // open pass
                    Engine.Gui.API.LayerManager.OpenLayer("PlayerBlood", null);
                }
            }
            
            // update counter
            if (mHealthDigits != null && damage >= 0 && maxDamage >= 0)
            {
                // Health shown is max minus damage, floored at 0. Negative inputs skip the update
                // and the blink entirely.
                int health = CMath.Max(maxDamage - damage, 0);
                int i = 0;
                StringBuilder text = mHealthDigits.Text;
                // Digits are written left-aligned in place. The fill from the end position blanks
                // the remainder, so a shorter number does not leave old digits behind.
                CStringHelper.CopyNumberDigitsLeftAlign(health, text, ref i);
                CStringHelper.FillString(' ', text, i);
                if (blink)
                {
                    SetBlinkingLabels(mHealthLabel, mHealthDigits);
                }
            }
        }

        // Set XP digits
        public void UpdateXPDisplay(int xp, bool blink)
        {
            // update counter
            if (mXPDigits != null && xp >= 0)
            {
                int i = 0;
                StringBuilder text = mXPDigits.Text;
                CStringHelper.CopyNumberDigitsLeftAlign(xp, text, ref i);
                CStringHelper.FillString(' ', text, i);
                if (blink)
                {
                    SetBlinkingLabels(mXPLabel, mXPDigits);
                }
            }
        }

        // Set gold digits
        public void UpdateGoldDisplay(int gold, bool blink)
        {
            // update counter
            if (mGoldDigits != null && gold >= 0)
            {
                int i = 0;
                StringBuilder text = mGoldDigits.Text;
                CStringHelper.CopyNumberDigitsLeftAlign(gold, text, ref i);
                CStringHelper.FillString(' ', text, i);
                if (blink)
                {
                    SetBlinkingLabels(mGoldLabel, mGoldDigits);
                }
            }
        }

        // Update ammo display given currrent weapon
        public void UpdateAmmoDisplay(IWeapon weapon, bool blink)
        {
            // A null weapon or missing ammo windows leave the ammo display unchanged.
            if (weapon != null && mAmmoLabel != null && mAmmoDigits != null)
            {
                // hide ammo display if melee weapon active
                CMedievalWeapon medievalWeapon = weapon as CMedievalWeapon;
                // Anything that is not a ranged medieval weapon counts as melee and hides the ammo
                // label and digits.
                bool ranged = (medievalWeapon != null && medievalWeapon.IsRanged);
                mAmmoLabel.Visible = ranged;
                mAmmoDigits.Visible = ranged;
                if (ranged)
                {
                    int i = 0;
                    StringBuilder text = mAmmoDigits.Text;
                    // Shows loaded plus reserve ammo: 5 in the clip and 20 in reserve display as
                    // 25.
                    int total = ((int)weapon.CurrentClipAmmo + (int)weapon.RemainingClipsAmmo);
                    CStringHelper.CopyNumberDigitsLeftAlign(total, text, ref i);
                    CStringHelper.FillString(' ', text, i);
                    if (blink)
                    {
                        SetBlinkingLabels(mAmmoLabel, mAmmoDigits);
                    }
                }
            }
        }

        // Update crosshair
        public void UpdateCrosshair(IWeapon weapon)
        {
            CMedievalWeapon medievalWeapon = weapon as CMedievalWeapon;
            // A weapon that is not a medieval weapon leaves both crosshairs as they were. Melee
            // hides both, and a ranged weapon shows red when aiming at an enemy and white
            // otherwise.
            if (medievalWeapon != null)
            {
                bool ranged = medievalWeapon.IsRanged;
                bool aiming = (ranged && medievalWeapon.IsAimingAtEnemy);
                if (mWhiteCrosshair != null)
                {
                    mWhiteCrosshair.Visible = (ranged && !aiming);
                }
                if (mRedCrosshair != null)
                {
                    mRedCrosshair.Visible = (ranged && aiming);
                }
            }
        }

        // Show/hide minimap frame
        public void ShowMinimapFrame(bool show)
        {
            HideWindow("MinimapFrame", !show);
        }

        // Show a message when attempting to open a locked door
        public void ShowLockedDoorMessage(int targetKeys)
        {
            // Other timed windows are cleared first, and the reused builder is emptied before the
            // key count is formatted in.
            ClearTimedWindows();
            mMessageText.Length = 0;
            mMessageText.AppendFormat("     The gate is locked.\nYou need to find the {0} keys.",
                targetKeys);
            ChangeLabelText("Message", mMessageText);
            ShowWindow("Message", true, TTime.FromMilliseconds(500));
        }

        #endregion
    }
}
