/*
 * Sets up the engine scoreboard layer for this game: scroll timing, row formats and the window
 * that holds the description, while the base layer does the listing. Accept closes it the same way
 * as cancel, Y switches between local and global entries, and the arrow and title overrides only
 * show or hide named windows.
 */
using Engine;
using Engine.Games;
using Engine.Gui;
using Engine.Input;

namespace Dungeons
{
	public class CScoreBoardScreen : CScoreBoardLayer
	{
		// Constructor.
		public CScoreBoardScreen(CLayerParams param) : base(param)
		{
			ScrollingDelay = TTime.FromMilliseconds(70);
			// Score rows have the rank right-aligned in 3 characters, the name left-aligned in 16
			// and the score right-aligned in 9; time rows leave the third column unpadded.
			ScoreDisplayFormat = "{0,3}   {1,-16}   {2,9}";
			TimeDisplayFormat = "{0,3}   {1,-16}   {2}";
			ScoreBoardDescriptionLabel = "Description";
		}

		protected override void OnOpen(object param)
		{
			// Base.
			base.OnOpen(param);
		}

		protected override void OnClose(bool closingAllLayers)
		{
			// Base.
			base.OnClose(closingAllLayers);

			// Force a collect.
			System.GC.Collect();
		}

		public override void Update(TTime elapsed)
		{
			// Base.
			base.Update(elapsed);
		}

		protected override void OnAccept(TAction action, EControllerId controllerId)
		{
			// Accept behaves like cancel.
			base.OnCancel(action, controllerId);
		}

		protected override void OnYButtonPressed(TAction action, EControllerId controllerId)
		{
			// Base.
			base.OnYButtonPressed(action, controllerId);

			// Toggle between local and global entries.
			ToggleLocalGlobal();
		}

		protected override void ShowUpArrow(bool show)
		{
			HideWindow("UpArrow", !show);
		}

		protected override void ShowDownArrow(bool show)
		{
			HideWindow("DownArrow", !show);
		}

		protected override void UpdateTitle(bool showingGlobal)
		{
			HideWindow("GlobalTitle", !showingGlobal);
			HideWindow("LocalTitle", showingGlobal);
			HideWindow("ToggleLocal", !showingGlobal);
			HideWindow("ToggleGlobal", showingGlobal);
		}
	}
}
