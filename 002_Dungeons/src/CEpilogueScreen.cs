/*
 * Skippable splash screen that sets PollActiveControllersOnly so that only active controllers are
 * polled.
 */
using Microsoft.Xna.Framework.Input;
using Engine;
using Engine.Input;
using Engine.Gui;
using Engine.Profiling;

namespace Dungeons
{
  public class CEpilogueScreen : Engine.Games.CSkippableSplashScreen
  {
    public CEpilogueScreen(CLayerParams param)
      : base(param)
    {
      PollActiveControllersOnly = true;
    }
  }
}
