using Engine;
using Engine.Games.Action;

namespace Dungeons
{
  /// <summary>
  /// The main class.
  /// </summary>
  static class Program
  {
    /// <summary>
    /// The main entry point for the application.
    /// </summary>
    static void Main(string[] args)
    {
      CReflectionHelper.AddCurrentAssembly();

      // Starts the game from the Xbox game parameter file.
      CActionGame.Run(mGameParamsFileName, "ActionGameParams", "fonts\\Debug");
    }

    private const string mGameParamsFileName = "GameParamsXbox";
  }
}
