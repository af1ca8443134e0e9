/*
 * Options menu that binds named spinners to callbacks while open: they are registered before the
 * base OnOpen runs and set back to null before the base OnClose. Each callback shown here works in
 * two directions depending on CopyFromProfile: when set it loads the spinner's index from the
 * profile data, otherwise it stores the spinner value in the profile and sets SaveChanges.
 */
using Engine.Gui;
using Engine.Games.Action;

namespace Dungeons
{
    public class COptionsScreen : COptionsMenu
    {
	    //
	    // Constructor / Destructor
	    //

	    public COptionsScreen(CLayerParams param)  
            : base(param)
	    {
	    }

	    //
	    // COptionsMenu methods
	    //

	    override protected void OnOpen(object param)
	    {
            // Registration comes before base.OnOpen, so the callbacks are already in place during
            // the base class's opening work.
            RegisterSpinnerCallback("MusicVolume", OnMusicVolume);
            RegisterSpinnerCallback("SoundVolume", OnSoundVolume); 
		
		    RegisterSpinnerCallback("InvertYAxis", OnInvertYAxis);
            RegisterSpinnerCallback("AimingSensitivityX", OnAimingSensitivityX);
            RegisterSpinnerCallback("AimingSensitivityY", OnAimingSensitivityY);
		
		    RegisterSpinnerCallback("Rumble",OnRumbleEnabled);

		    base.OnOpen(param);
	    }

	    override protected void OnClose(bool closingAllLayers)
	    {
            // Passing null unregisters each callback, all before base.OnClose runs.
            RegisterSpinnerCallback("MusicVolume", null);
            RegisterSpinnerCallback("SoundVolume", null); 
		
		    RegisterSpinnerCallback("InvertYAxis", null);
            RegisterSpinnerCallback("AimingSensitivityX", null);
            RegisterSpinnerCallback("AimingSensitivityY", null);
		
		    RegisterSpinnerCallback("Rumble", null);

            base.OnClose(closingAllLayers);
	    }	

	    //
	    // Invert Y axis spin control
	    void OnInvertYAxis(Engine.Gui.CSpinner spinner, int spinnerValue)
        {
            // With no profile data the spinner is neither loaded nor saved; both sensitivity
            // callbacks below follow the same pattern.
            CCommonProfileData profileData = GetProfileData();
            if (profileData != null)
            {
                if (CopyFromProfile)
                {
                    // The stored value is used directly as the spinner index, so profile values
                    // and spinner indexes share one range.
                    spinner.CurrentIndex = profileData.InvertYAxis;
                }
                else
                {
                    profileData.InvertYAxis = spinnerValue;
                    // This only flags the profile as changed; no save happens in this callback.
                    SaveChanges = true;
                }
            }
        }

        //
	    // Camera sensitivity for Left/Right of right analog stick or mouse
        void OnAimingSensitivityX(Engine.Gui.CSpinner spinner, int spinnerValue)
        {
            CCommonProfileData profileData = GetProfileData();
            if (profileData != null)
            {
                if (CopyFromProfile)
                {
                    spinner.CurrentIndex = profileData.AimingSensitivityX;
                }
                else
                {
                    profileData.AimingSensitivityX = spinnerValue;
                    SaveChanges = true;
                }
            }
        }

        //
	    // Camera sensitivity for Up/Down of right analog stick or mouse
        void OnAimingSensitivityY(Engine.Gui.CSpinner spinner, int spinnerValue)
        {
            CCommonProfileData profileData = GetProfileData();
            if (profileData != null)
            {
                if (CopyFromProfile)
                {
                    spinner.CurrentIndex = profileData.AimingSensitivityY;
                }
                else
                {
                    profileData.AimingSensitivityY = spinnerValue;
                    SaveChanges = true;
                }
            }
        }
    }
}
