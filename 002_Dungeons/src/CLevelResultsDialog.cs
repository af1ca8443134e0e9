/*
 * Dialog that fills its labels from a CLevelResults passed on open, showing the first entry's
 * name, time, kills, XP and gold.
 */
using Engine.Gui;
using Engine.Games.Action;
using Engine;
using Engine.Audio;

namespace Dungeons
{
    public class CLevelResultsDialog : CDialog
    {
        //
        // CONSTRUCTOR / DESTRUCTOR
        //

        public CLevelResultsDialog(CLayerParams param)
            : base(param)
		{
		}

		//
		// CLayer Methods
		//

		override protected void OnOpen(object param)
		{
            // Call CDialog.OnOpen so that it can call ChangeLabelText
            base.OnOpen(null);

            // Any other param type, or null, leaves the labels as the base open set them.
            CLevelResults results = param as CLevelResults;
            if (results != null)
            {
                ShowResults(results);
                PlaySounds(results);
            }
        }

        override protected void OnClose(bool closingAllLayers)
        {
            base.OnClose(closingAllLayers);
        }

        //
        // Private Methods
        //

        //
        // Music and sound
        private void PlaySounds(CLevelResults results)
        {
        }

        //
        // Show the results text on the dialog  
        //
        private void ShowResults(CLevelResults results)
        {
            // Only entry 0 is shown; with no entries no label changes.
            if (results.NumEntries > 0)
            {
                //
                // Level results, local player only 
                //
                CPlayerResults result = results.GetEntry(0);
                ChangeLabelText("Gamertag", result.PlayerName);
                int min, sec, millisec;
                result.Time.GetAsStopWatch(out min, out sec, out millisec);
                // Minutes are padded to two columns and seconds to two digits, so 3 minutes 7
                // seconds shows as 3m07s after a leading space.
                ChangeLabelText("LevelTime", string.Format("Level time:     {0,2}m{1,2:D2}s", min, sec));
                ChangeLabelText("Enemies", string.Format("Enemies killed:    {0,3}", result.Kills));
                ChangeLabelText("XP", string.Format("XP earned:       {0,5}", result.XP));
                ChangeLabelText("Gold", string.Format("Gold collected:  {0,5}", result.Gold));
            }
        }
    }
}
