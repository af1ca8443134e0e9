/*
 * Runs a campaign of levels tied to the profile of controller 0. Opening either resumes at the
 * farthest unlocked level with the saved difficulty or resets the profile to the chosen
 * difficulty, then selects the level and opens the level setup menu. When a finished level is
 * quit, an achieved objective moves to and unlocks the next level, a missed one reopens the setup
 * menu for the same level, and progress is saved. The layer closes in every other case, including
 * after the last level or while all layers are closing.
 */
#region Using Statements

using Engine;
using Engine.Gui;

#endregion

namespace Dungeons
{
    //#####################################################################
    public class CSinglePlayerGameMode : CGameMode
    {
        public class COpenParams
        {
            public COpenParams() { }

            public bool ResumeSavedGame { get; set; }

            public EDifficulty Difficulty { get; set; }
        }

        private int   mDifficulty;

        // ----------------------------------------------------------------------
        public CSinglePlayerGameMode( CLayerParams param ) : base( param )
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
            // A missing or wrong-typed parameter gives 0, which is Easy; resuming may replace it
            // with the saved difficulty below.
            mDifficulty = (int)( openParams != null ? openParams.Difficulty : 0 );

            CProfileData profileData = GetProfileData();
            if (profileData != null)
            {
                profileData.InitLevelScores( LevelCount );
            }

            int levelIndex = 0;
            // Without both a parameter and a profile, play starts at level 0 and only the score
            // table is touched.
            if (openParams != null && profileData != null)
            {
                // With 5 levels, UnlockedLevels 3 gives index 2, while 0 gives 0 and 9 gives 4
                // through the clamp.
                if (openParams.ResumeSavedGame)
                {
                    // Go to the farthest level the player has unlocked
                    levelIndex = CMath.Clamp( profileData.UnlockedLevels - 1, 0, LevelCount - 1 );
                    // Resuming keeps the stored difficulty and overrides the one passed in.
                    mDifficulty = profileData.Difficulty;
                }
                else
                {
                    // A new game resets progress and stores the chosen difficulty.
                    profileData.Reset();
                    profileData.Difficulty = mDifficulty;
                }
            }

            SelectLevel( levelIndex );

            // Set after SelectLevel because CurrentLevelParams refers to the selected level.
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
            // Captured before the base call so the choice below uses the state of the level being
            // quit.
            bool finished = LevelFinished;
            bool achievedObjective = finished && LevelObjectiveAchieved;

            base.QuitLevel( closingAllLayers );

            Engine.Gui.API.LayerManager.CloseLayer( "BlackScreen" );

            bool loadedNextLevel = false;
            // While all layers are closing, nothing is opened or saved and the layer just closes.
            if (finished && !closingAllLayers)
            {
                if (achievedObjective)
                {
                    loadedNextLevel = AdvanceToNextLevel();
                }
                else
                {
                    // Missing the objective replays the same level, and the flag keeps the layer
                    // open.
                    loadedNextLevel = true;
                    Engine.Gui.API.LayerManager.OpenLayer( "LevelSetupMenu", this );
                }
                // Saved after either outcome, including a completed last level, after which the
                // layer closes.
                SaveProgress();
            }

            if (!loadedNextLevel)
            {
                CloseThisLayer();
            }
        }

        // ----------------------------------------------------------------------
        private bool AdvanceToNextLevel()
        {
            // With 5 levels, index 3 can advance to 4 but index 4 cannot, and false makes
            // QuitLevel close the layer.
            bool next = CurrentLevelIndex < LevelCount - 1;

            if (next)
            {
                MoveToNextLevel();
                if (CurrentLevelParams != null)
                {
                    CurrentLevelParams.Difficulty = mDifficulty;
                }
                // The new level gets the difficulty and is unlocked before the menu opens.
                UnlockLevelInProfile( CurrentLevelIndex );
                Engine.Gui.API.LayerManager.OpenLayer( "LevelSetupMenu", this );
            }

            return next;
        }

        // ----------------------------------------------------------------------
        private void UnlockLevelInProfile( int levelIndex )
        {
            CProfileData profileData = GetProfileData();
            if (profileData != null)
            {
                // UnlockedLevels only grows: index 2 with 3 already unlocked changes nothing, and
                // index 3 raises it to 4.
                if (levelIndex >= profileData.UnlockedLevels)
                {
                    profileData.UnlockedLevels = levelIndex + 1;
                }
            }
        }

        // ----------------------------------------------------------------------
        private void SaveProgress()
        {
            CProfileData profileData = GetProfileData();
            if (profileData != null)
            {
                profileData.Save();
            }
        }
    }
}
