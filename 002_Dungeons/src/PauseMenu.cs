/*
 * Holds a scrolling minimap layer and the pause menu that controls it. During play the minimap
 * clips to a fixed window and shifts itself so the player's map position sits at the window
 * centre, with an arrow drawn at that position. Opening the pause menu pauses the level through
 * the IGameMode passed as its parameter, and switches the minimap to a full unclipped view at a
 * set position. Closing the menu unpauses the level and restores the clip. Quit unpauses, asks the
 * game mode to quit the level, and closes the menu.
 */
using Engine;
using Engine.Audio;
using Engine.Games.Action;
using Engine.Gui;
using Microsoft.Xna.Framework;

namespace Dungeons
{
  public class CMinimapLayer : CLayer
  {
    public CMinimapLayer(CLayerParams param)
      : base(param)
    {
      CPropertyParser propertyParser = param.GetCustomProperties();

      mClipX = propertyParser.GetIntProperty("ClipX");
      mClipY = propertyParser.GetIntProperty("ClipY");
      mClipWidth = propertyParser.GetIntProperty("ClipWidth");
      mClipHeight = propertyParser.GetIntProperty("ClipHeight");

      mFullMapX = propertyParser.GetIntProperty("FullMapX");
      mFullMapY = propertyParser.GetIntProperty("FullMapY");

      // The centre of the clip rectangle, which UpdateArrow keeps under the player.
      mCenter = new TVector2(mClipX + (mClipWidth / 2), mClipY + (mClipHeight / 2));

      SetClippingArea(mClipX, mClipY, mClipWidth, mClipHeight);
    }

    protected override void OnOpen(object param)
    {
      base.OnOpen(param);

      mArrow = GetWindow("Arrow");
    }

    protected override void OnClose(bool closingAllLayers)
    {
      base.OnClose(closingAllLayers);
    }

    public override void Update(TTime elapsed)
    {
      base.Update(elapsed);
    }

    /// <summary>
    /// With centre (100,100) and position (30,40), the layer moves to (70,60) and the arrow lands
    /// at (30,40). The arrow therefore marks the map position, now shown at the clip centre. The
    /// arrow's rotation is the given angle plus 180 degrees, inverted clockwise.
    /// </summary>
    public void UpdateArrow(TVector2 position, TAngle rotation)
    {
      if (mArrow != null)
      {
        Position = mCenter - position;
        mArrow.Position = (mCenter - Position).ToXnaVector2();
        mArrow.Rotation = (rotation + new TAngle(180.0f)).GetInvertedClockwise();
      }
    }

    /// <summary>
    /// Pausing drops the clip and shows the whole map at FullMapX/FullMapY. Unpausing restores only
    /// the clip, and the layer position returns on the next UpdateArrow.
    /// </summary>
    public void OnPause(bool pause)
    {
      if (pause)
      {
        SetDefaultClippingArea();

        Position = new TVector2(mFullMapX, mFullMapY);
      }
      else
      {
        SetClippingArea(mClipX, mClipY, mClipWidth, mClipHeight);
      }
    }

    private CWindow mArrow;
    private TVector2 mCenter;

    int mClipX;
    int mClipY;
    int mClipWidth;
    int mClipHeight;

    int mFullMapX;
    int mFullMapY;
  }


  public class CPauseMenu : CMenu
  {
    public CPauseMenu(CLayerParams param)
      : base(param)
    {
      mGameMode = null;
      mMinimap = null;
    }

    protected override void OnOpen(object param)
    {
      // A parameter that is not an IGameMode leaves mGameMode null, so the level is not paused.
      mGameMode = param as IGameMode;

      if (mGameMode != null)
      {
        mGameMode.PauseLevel(true);
      }

      RegisterButtonCallback("Quit", OnQuit);

      // The minimap is found by its layer name, and a missing or different layer is skipped.
      mMinimap = Engine.Gui.API.LayerManager.GetLayer("Minimap") as CMinimapLayer;
      if (mMinimap != null)
      {
        mMinimap.OnPause(true);
      }

      base.OnOpen(null);
    }

    protected override void OnClose(bool closingAllLayers)
    {
      RegisterButtonCallback("Quit", null);

      if(mGameMode != null)
      {
        mGameMode.PauseLevel(false);
      }
      mGameMode = null;

      if (mMinimap != null)
      {
        mMinimap.OnPause(false);
      }

      base.OnClose(closingAllLayers);
    }

    /// <summary>
    /// Unpauses before quitting, then closes. OnClose then calls PauseLevel(false) again, because
    /// mGameMode is still set at that point.
    /// </summary>
    private void OnQuit()
    {
      if (mGameMode != null)
      {
        mGameMode.PauseLevel(false);
        mGameMode.QuitLevel(false);
      }

      CloseThisLayer();
    }

    private IGameMode mGameMode;
    private CMinimapLayer mMinimap;
  }
}
