/*
 * Starts a demo session that plays a single level. Opening reads an optional difficulty and resets
 * the profile of controller 0 to that difficulty with scores sized to LevelCount. It then selects
 * level 0, copies the difficulty onto that level's parameters and opens the level setup menu with
 * this mode as its parameter. Quitting a level closes the black screen layer and then this layer,
 * so a demo never moves on to another level.
 */
#region Using Statements

using Engine;
using Engine.Gui;

#endregion

namespace Dungeons
{
    //#####################################################################
    public class CDemoGameMode : CGameMode
    {
        public class COpenParams
        {
            public COpenParams() { }

            public EDifficulty Difficulty { get; set; }
        }

        private int mDifficulty;

        // ----------------------------------------------------------------------
        public CDemoGameMode( CLayerParams param )
            : base( param )
        {
            mDifficulty = 0;

            ParentMenuName = "MainMenu";
        }

        // ----------------------------------------------------------------------
        private CProfileData GetProfileData()
        {
            return Engine.Input.API.ControllerManager.GetProfileData<CProfileData>( 0 );
        }

        // ----------------------------------------------------------------------
        protected override void OnOpen( object param )
        {
            base.OnOpen( param );

            COpenParams openParams = param as COpenParams;
            // A missing or wrong-typed parameter gives 0, which is EDifficulty.Easy, and the enum
            // value is kept as an int.
            mDifficulty = (int)( openParams != null ? openParams.Difficulty : 0 );

            CProfileData profileData = GetProfileData();
            // Runs only when profile 0 exists, so a demo always starts from a reset profile whose
            // level scores match LevelCount.
            if (profileData != null)
            {
                profileData.InitLevelScores( LevelCount );
                profileData.Reset();
                profileData.Difficulty = mDifficulty;
            }

            // The demo always begins at index 0; CurrentLevelParams is read after this call so it
            // refers to that level.
            SelectLevel( 0 );

            if (CurrentLevelParams != null)
            {
                CurrentLevelParams.Difficulty = mDifficulty;
            }

            Engine.Gui.API.LayerManager.OpenLayer( "LevelSetupMenu", this );
        }

        // ----------------------------------------------------------------------
        protected override void OnClose( bool closingAllLayers )
        {
            base.OnClose( closingAllLayers );
        }

        // ----------------------------------------------------------------------
        public override void Update( TTime elapsed )
        {
            base.Update( elapsed );
        }

        // ----------------------------------------------------------------------
        public override void QuitLevel( bool closingAllLayers )
        {
            base.QuitLevel( closingAllLayers );

            // The black screen is closed before this layer closes itself, whatever
            // closingAllLayers is.
            Engine.Gui.API.LayerManager.CloseLayer( "BlackScreen" );

            CloseThisLayer();
        }
    }
}
