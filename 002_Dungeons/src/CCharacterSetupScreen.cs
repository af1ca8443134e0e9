/*
 * A character setup menu layer that registers spinner and focus callbacks for Strength, Endurance
 * and Agility when it opens, and re-registers each of them with null when it closes.
 */
namespace Dungeons
{
	public class CCharacterSetupScreen : Engine.Games.Action.CCharacterSetupMenu
	{
		public CCharacterSetupScreen(Engine.Gui.CLayerParams param) : base(param)
		{
			// Spinner scrolling repeats every 200 ms.
			ScrollingDelay = Engine.TTime.FromMilliseconds(200);
		}
		
		CProfileData GetProfileData()
		{
			// Reads the profile data stored for controller slot 0.
			return Engine.Input.API.ControllerManager.GetProfileData<CProfileData>(0);
		}
		
		protected override void OnOpen(object param)
		{
			// Callbacks are registered before base.OnOpen runs.
			RegisterSpinnerCallback("Strength", OnStrengthSelection);
			RegisterSpinnerCallback("Endurance", OnEnduranceSelection);
			RegisterSpinnerCallback("Agility", OnAgilitySelection);

			RegisterFocusCallback("Strength", OnStrengthFocus);
			RegisterFocusCallback("Endurance", OnEnduranceFocus);
			RegisterFocusCallback("Agility", OnAgilityFocus);

			base.OnOpen(param);
		}

		protected override void OnClose(bool closingAllLayers)
		{
			// Each registration from OnOpen is undone with null before base.OnClose runs.
			RegisterSpinnerCallback("Strength", null);
			RegisterSpinnerCallback("Endurance", null);
			RegisterSpinnerCallback("Agility", null);

			RegisterFocusCallback("Strength", null);
			RegisterFocusCallback("Endurance", null);
			RegisterFocusCallback("Agility", null);

			base.OnClose(closingAllLayers);
		}
		
		// scene overrides

		public override void Update(Engine.TTime elapsed)
		{
			base.Update(elapsed);
		}

		// button callbacks
		
		void OnStrengthSelection(Engine.Gui.CSpinner spinner, int spinnerValue)
		{
		}
		
		void OnEnduranceSelection(Engine.Gui.CSpinner spinner, int spinnerValue)
		{
		}
		
		void OnAgilitySelection(Engine.Gui.CSpinner spinner, int spinnerValue)
		{
		}
		
		void OnStrengthFocus(Engine.Gui.CButton button, bool gain)
		{			
		}
		
		void OnEnduranceFocus(Engine.Gui.CButton button, bool gain)
		{
		}
		
		void OnAgilityFocus(Engine.Gui.CButton button, bool gain)
		{
		}
	}
}
