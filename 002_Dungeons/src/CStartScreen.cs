/*
 * Start screen that turns off score board sharing when built and writes each loading step, such as
 * LOADING... 30%, into its loading label.
 */
using Engine.Gui;
using Engine;
using Engine.Games.Action;
using Engine.Games;
using Engine.Games.API;

namespace Dungeons
{
    public class CStartScreen : Engine.Games.CStartScreen
    {
        public CStartScreen(CLayerParams param)
            : base(param)
		{
            ScoreBoardManager.SharingEnabled = false;
		}

        protected override void OnLoadingStep(int percent)
        {
            ChangeLabelText(LoadingLabel, string.Format("LOADING... {0}%", percent));
        }
    }
}
