/*
 * Character manager that adds nothing to its base and only forwards the level parameters.
 */
using Engine;
using Engine.Audio;
using Engine.Games.Action;
using Engine.Games;

namespace Dungeons
{
  public class CGameCharacterManager : CCharacterManager
  {
    public CGameCharacterManager(CLevelParams param)
      : base(param)
    {
    }
  }
}
