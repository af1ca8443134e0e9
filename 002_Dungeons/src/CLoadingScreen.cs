/*
 * Loading screen that shows the level description, clears its loading label, and opens a
 * BlackScreen layer on open that it closes again on close.
 */
using Engine.Graphics;
using Engine.Gui;
using Engine.Sprites;
using Engine;
using Engine.Games.Action;
using Engine.Games;
using Engine.Gui.API;

namespace Dungeons
{
    public class CLoadingScreen : Engine.Games.CLoadingScreen
    {
	    //
	    // Constructor / Destructor
	    //

        public CLoadingScreen(CLayerParams param)  
            : base(param)
	    {
	    }

	    //
	    // CLayer methods
	    //

	    override protected void OnOpen(object param)
    	{
            base.OnOpen(param);

            CLevelParams levelParams = param as CLevelParams;
            // Without CLevelParams the description label is set to an empty string.
            string description = (levelParams != null)?levelParams.LevelDescription:"";

            ChangeLabelText("LevelDescription", description);
            ChangeLabelText(LoadingLabel, "");

            //
            // Open the black screen background layer
            //
            LayerManager.OpenLayer("BlackScreen", null);
        }

        protected override void OnClose(bool closingAllLayers)
        {
            base.OnClose(closingAllLayers);

            //
            // Close the black screen background layer
            //
            LayerManager.CloseLayer("BlackScreen");
        }

        //
        // Update the percentage label on the Loading Screen
        // 
        static public void ShowLoadingPercentage(int percent)
        {
            //
            // Update the loading screen % label if present
            // 
            CLoadingScreen loadingScreen = LayerManager.GetLayer("LoadingScreen") as CLoadingScreen;
            // Static: it reaches the screen by looking up the layer named LoadingScreen and does
            // nothing if that layer is absent or of another type. Example: 45 sets the label to
            // LOADING... 45%.
            if (loadingScreen != null)
            {
                loadingScreen.ChangeLabelText(loadingScreen.LoadingLabel, string.Format("LOADING... {0}%", percent));
            }
        }
    }
}
