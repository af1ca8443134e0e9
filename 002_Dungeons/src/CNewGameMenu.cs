/*
 * Difficulty selection menu. Opening it wires the Easy, Medium and Hard buttons to start a game,
 * and wires their focus events to show the matching help window. Hard is disabled in the demo, and
 * the FullVersion window appears only while Hard has focus in the demo. Choosing a difficulty
 * closes this layer and opens either the demo game mode or the single-player game mode with a new
 * game. Closing the menu clears every callback it registered.
 */
using Microsoft.Xna.Framework;
using Engine;
using Engine.Gui;
using Engine.Audio;
using Engine.Games;

namespace Dungeons
{
  public class CNewGameMenu : CMenu
  {
    public CNewGameMenu(CLayerParams param)
      : base(param)
    {
    }

    protected override void OnOpen(object param)
    {
      RegisterButtonCallback("Easy", OnPlayEasy);
      RegisterButtonCallback("Medium", OnPlayMedium);
      RegisterButtonCallback("Hard", OnPlayHard);

      RegisterFocusCallback("Easy", OnEasyFocus);
      RegisterFocusCallback("Medium", OnMediumFocus);
      RegisterFocusCallback("Hard", OnHardFocus);

      // Hard stays selectable only outside the demo version.
      EnableButton("Hard", !CPlatform.IsDemoVersion);

      // All help windows start hidden, and focus callbacks reveal one at a time.
      HideWindow("EasyHelp", true);
      HideWindow("MediumHelp", true);
      HideWindow("HardHelp", true);
      HideWindow("FullVersion", true);

      base.OnOpen(null);
    }

    protected override void OnClose(bool closingAllLayers)
    {
      // Passing null removes the callbacks registered in OnOpen.
      RegisterFocusCallback("Easy", null);
      RegisterFocusCallback("Medium", null);
      RegisterFocusCallback("Hard", null);

      RegisterButtonCallback("Easy", null);
      RegisterButtonCallback("Medium", null);
      RegisterButtonCallback("Hard", null);

      base.OnClose(closingAllLayers);
    }

    private void StartNewGame(EDifficulty difficulty)
    {
      // The menu closes itself before the game mode layer opens.
      CloseThisLayer();

      object gameParams = null;

      if (CPlatform.IsDemoVersion)
      {
        gameParams = new CDemoGameMode.COpenParams() { Difficulty = difficulty };
        Engine.Gui.API.LayerManager.OpenLayer("DemoGameMode", gameParams);

        return;
      }
      else
      {
        // Outside the demo a new game always starts with ResumeSavedGame false.
        gameParams = new CSinglePlayerGameMode.COpenParams() { ResumeSavedGame = false, Difficulty = difficulty };
        Engine.Gui.API.LayerManager.OpenLayer("SinglePlayerGameMode", gameParams); 
      }
    }

    private void OnPlayEasy()
    {
      StartNewGame(EDifficulty.Easy);
    }

    private void OnPlayMedium()
    {
      StartNewGame(EDifficulty.Medium);
    }

    private void OnPlayHard()
    {
      StartNewGame(EDifficulty.Hard);
    }

    private void OnEasyFocus(CButton button, bool gain)
    { 
      HideWindow("EasyHelp", !gain);
    }

    private void OnMediumFocus(CButton button, bool gain)
    { 
      HideWindow("MediumHelp", !gain);
    }

    private void OnHardFocus(CButton button, bool gain)
    {
      HideWindow("HardHelp", !gain);
      // FullVersion is shown only while Hard has focus and the game is the demo.
      HideWindow("FullVersion", !gain || !CPlatform.IsDemoVersion);
    }
  }
}
