/*
 * Runs one dungeon level. It builds a dungeon when the arena is set up, then places door, gate,
 * key and pickup triggers at the dungeon's named spawn points. Pickup amounts come from level
 * properties split across those points; health is skipped on Hard, and ammo is placed only with a
 * valid ranged weapon. Loading first preloads weapon assets, then spawns the player and bots.
 * While playing it updates the minimap, the fire animation, bot awakening and the chase music, and
 * End releases the music and the dungeon.
 */
using System;
using Engine;
using Engine.Gui;
using Engine.Logic;
using Engine.Profiling;
using Engine.Cameras;
using Engine.Games;
using Engine.Games.Action;
using Engine.Graphics;
using Engine.Physics;
using Engine.Input;
using Engine.Audio;

namespace Dungeons
{
  public class CGameLevel : CLevel
  {
    public CGameLevel(CLevelParams param)
      : base(param)
    {
      mDungeon = null;
      mBotSpawnPoints = new CArray<TMatrix>();
      mMaxSimultaneousBots = 1;
      mHealthPoints = 0;
      mArrows = 0;
      mGoldAmount = 0;
      mKeys = 0;

      CPropertyParser propertyParser = param.GetCustomProperties();

      mMaxSimultaneousBots = propertyParser.GetIntProperty("MaxSimultaneousBots");
      mSpawnDistanceMin = propertyParser.GetFloatProperty("BotSpawnDistanceMin");
      mSpawnDistanceMax = propertyParser.GetFloatProperty("BotSpawnDistanceMax");
      mHealthPoints = propertyParser.GetIntProperty("Health");
      mArrows = propertyParser.GetIntProperty("Arrows");
      mGoldAmount = propertyParser.GetIntProperty("Gold");
    }

    protected override void End()
    {
      CChaseMusicPlayer.Singleton.Release();

      if (mDungeon != null)
      {
        mDungeon.Release();
        mDungeon = null;
      }

      base.End();
    }

    private CProfileData GetProfileData()
    {
      return Engine.Input.API.ControllerManager.GetProfileData<CProfileData>(0);
    }

    protected override void InitArena(CArenaParams param)
    {
      base.InitArena(param);

      // mDungeon is created here. InitTriggers, bot spawn setup and player spawn all skip their
      // work while it is null.
      mDungeon = new CDungeon(param);
    }

    protected override void InitTriggers()
    {
      base.InitTriggers();

      if (mDungeon != null)
      {
        CArray<TMatrix> spawnPoints;
        int i;
        int amount = 0;

        spawnPoints = mDungeon.GetSpawnPoints("Door");
        for (i = 0; i < spawnPoints.Size; i++)
        {
          CreateTrigger("Door", spawnPoints.Get(i));
        }

        spawnPoints = mDungeon.GetSpawnPoints("Gate");
        // Only the first Gate spawn point gets a trigger.
        if (spawnPoints.Size > 0)
        {
          CreateTrigger("Gate", spawnPoints.Get(0));
        }

        spawnPoints = mDungeon.GetSpawnPoints("ItemSpawnPoint");
        // The number of key spawn points becomes the player's TargetItems in SpawnPlayer.
        mKeys = spawnPoints.Size;
        for (i = 0; i < spawnPoints.Size; i++)
        {
          CreateTrigger("Key", spawnPoints.Get(i));
        }

        if (LevelParams.Difficulty != (int)EDifficulty.Hard)
        {
          spawnPoints = mDungeon.GetSpawnPoints("HealthSpawnPoint");
          // Health is split evenly and rounded, for example 100 over 3 points gives Round(33.3) =
          // 33 each.
          amount = (spawnPoints.Size > 0) ? CMath.Round((float)mHealthPoints / spawnPoints.Size) : 0;

          DistributeTriggers(spawnPoints, amount, "Health");
        }

        spawnPoints = mDungeon.GetSpawnPoints("GoldSpawnPoint");
        amount = (spawnPoints.Size > 0) ? mGoldAmount / spawnPoints.Size : 0;
        // Rounds the per-point gold up to the next multiple of ten, always adding ten. For
        // example, 250 over 4 points gives 62, then (6 + 1) * 10 = 70, and an exact 60 also
        // becomes 70.
        amount = ((amount / 10) + 1)*10;

        DistributeTriggers(spawnPoints, amount, "Gold");

        CProfileData profileData = GetProfileData();

        if(profileData != null && profileData.IsRangedWeaponValid())
        {
          spawnPoints = mDungeon.GetSpawnPoints("AmmoSpawnPoint");
          amount = (spawnPoints.Size > 0) ? CMath.Round((float)mArrows / spawnPoints.Size) : 0;

          DistributeTriggers(spawnPoints, amount, "Ammo");
        }
      }
    }

    /// <summary>
    /// Places one trigger at every point in random order, removing each point it uses, so the array
    /// passed in ends up empty. A null trigger just gets no amount.
    /// </summary>
    private void DistributeTriggers(CArray<TMatrix> spawnPoints, int itemAmount, string triggerName)
    {
      while (spawnPoints != null && spawnPoints.Size > 0)
      {
        int pos = CMath.GetRandomInt(spawnPoints.Size);
        CTrigger trigger = CreateTrigger(triggerName, spawnPoints.Get(pos));
        spawnPoints.RemoveAt(pos);

        if(trigger != null)
        {
          trigger.ItemAmount = itemAmount;
        }
      }
    }

    /// <summary>
    /// Fills mBotSpawnPoints from the comma-separated room list. The first room supplies one point
    /// that goes to index 0. The remaining rooms are shifted left, for example "A,B,C" becomes B,
    /// C, null, and supply room and non-room points. With only one room the list holds just that
    /// first point, if any.
    /// </summary>
    private void InitBotSpawnPoints()
    { 
      if(mDungeon != null)
      { 
        string[] spawningRooms = CStringHelper.SplitCommaSeparated(LevelParams.BotSpawnPoints, true);
        bool ignoreRoomPos = false;

        if (spawningRooms.Length > 0)
        {
          CArray<TMatrix> combatSpawnPoints = new CArray<TMatrix>();

          mDungeon.GetRoomSpawnPoints(new string[] { spawningRooms[0] }, ignoreRoomPos, combatSpawnPoints);

          if (spawningRooms.Length > 1)
          {
            System.Array.Copy(spawningRooms, 1, spawningRooms, 0, spawningRooms.Length - 1);
            spawningRooms[spawningRooms.Length - 1] = null;

            mDungeon.GetRoomSpawnPoints(spawningRooms, ignoreRoomPos, mBotSpawnPoints);
            mDungeon.GetNonRoomSpawnPoints(spawningRooms, mBotSpawnPoints);
          }
          else
            mBotSpawnPoints = new CArray<TMatrix>();

          if (combatSpawnPoints.Size > 0)
          {
            // Inserting at index 0 makes bot 0 spawn at the first room's point in SpawnBots.
            mBotSpawnPoints.Insert(combatSpawnPoints.Get(0), 0);
          }
        }
      }
    }

    protected override void Update(TTime elapsed)
    {
      base.Update(elapsed);
    }

    protected override void OnLoadingStep(int step)
    {
      base.OnLoadingStep(step);

      // Each engine loading step adds 15 percent to the shown progress.
      CLoadingScreen.ShowLoadingPercentage(step * 15);
    }

    /// <summary>
    /// Step 0 starts loading the melee weapon and, if valid, the ranged one, otherwise passing a
    /// null entry. Later steps finish once loading stops and map the content percent into 50–100,
    /// so 40 percent shows as 70.
    /// </summary>
    protected override void OnCustomLoadingStep(int step, out bool completed)
    {
      completed = false;

      if (step == 0)
      {
        CProfileData profileData = GetProfileData();
        if (profileData != null)
        {
          string prefix = "PreloadWeapons\\";
          string ranged = (profileData.IsRangedWeaponValid()) ? prefix + profileData.RangedWeapon : null;

          ContentLoader.BeginLoadingAssets( new string[] { prefix + profileData.MeleeWeapon, ranged } );
        }
      }
      else
      { 
        completed = !ContentLoader.LoadingInProgress;
        int contentLoadingPercent = ContentLoader.LoadingPercent;
        CLoadingScreen.ShowLoadingPercentage(50 + contentLoadingPercent / 2);
      }
    }

    protected override void OnFinalLoadingStep()
    {
      base.OnFinalLoadingStep();

      InitBotSpawnPoints();

      SpawnPlayer();
      SpawnBots();

      // Runs after the player and bots spawn. It turns off collisions for group pairs 1–3 and 2–3,
      // and the weapon code uses groups 1 and 2 for local and bot owners.
      Engine.Physics.API.Simulator.EnableCollisions(1, 3, false);
      Engine.Physics.API.Simulator.EnableCollisions(2, 3, false);
    }

    protected override void OnGamePurchased()
    {
      base.OnGamePurchased();

      Engine.Gui.API.LayerManager.OpenLayer("PurchaseConfirmationDialog");
    }

    protected override void OnEnterPlayingState()
    {
      base.OnEnterPlayingState();      
    }

    protected override int OnLoopPlayingState(TTime elapsed)
    {
      UpdateMinimap();

      if (mDungeon != null)
      {
        mDungeon.UpdateFireAnimation(elapsed);
      }

      AwakeBots();

      CChaseMusicPlayer.Singleton.Update(elapsed);

      return base.OnLoopPlayingState(elapsed);
    }

    private void UpdateMinimap()
    {
      CCharacter character = GetLocalCharacter(0);

      if (character != null && mDungeon != null)
      {
        mDungeon.UpdateMinimap(character.Position, character.Orientation);
      }
    }

    protected override bool ObjectiveAchieved
    {
      get
      {
        return base.ObjectiveAchieved;
      }
    }

    protected override void OnEnterFinishingState()
    {
      base.OnEnterFinishingState();

      Engine.Gui.API.LayerManager.OpenLayer("BlackScreen");

      CChaseMusicPlayer.Singleton.FadeOut(0, false);
    }

    protected override int OnLoopFinishingState(TTime elapsed)
    {
      CChaseMusicPlayer.Singleton.Update(elapsed);

      return base.OnLoopFinishingState(elapsed);
    }

    protected override void OnEnterResultsState()
    {
      base.OnEnterResultsState();
    }

    protected override int OnLoopResultsState(TTime elapsed)
    {
      CChaseMusicPlayer.Singleton.Update(elapsed);

      return base.OnLoopResultsState(elapsed);
    }

    protected override void Restart()
    {
      base.Restart();
    }

    private TVector3 GetPlayerPosition()
    {
      CCharacter player = GetLocalCharacter(0);
      // Falls back to the zero vector when there is no local character.
      return (player != null) ? player.Position : new TVector3();
    }

    /// <summary>
    /// Counts bots that are playing, not hidden and not dead, which AwakeBots compares with the
    /// allowed maximum.
    /// </summary>
    private int ActiveBotsCount
    {
      get
      {
        int count = 0;

        int botsCount = BotCharactersCount;
        for (int i = 0; i < botsCount; i++)
        {
          CBotCharacter bot = GetBotCharacter(i) as CBotCharacter;

          count += (bot != null && bot.IsPlaying && !bot.IsHidden && !bot.IsDead) ? 1 : 0;
        }

        return count;
      }
    }

    private void SpawnPlayer()
    {
      CLocalCharacter player = GetLocalCharacter(0) as CLocalCharacter;

      if (player != null && mDungeon != null)
      {
        TVector3 spawnPoint;
        TVector3 initialOrientation;

        mDungeon.GetStartingPositionAndDirection("PlayerSpawnPoint", out spawnPoint, out initialOrientation);

        player.TargetItems = mKeys;

        player.Spawn(spawnPoint, initialOrientation);
      }
    }

    /// <summary>
    /// Bot i spawns at point i facing the player, for as many bots as there are both points and bot
    /// characters.
    /// </summary>
    private void SpawnBots()
    {
      TVector3 playerPos = GetPlayerPosition();

      for (int i = 0; i < mBotSpawnPoints.Size && i < BotCharactersCount; i++)
      {
        TMatrix spawnTransform = mBotSpawnPoints.Get(i);
        CBotCharacter bot = GetBotCharacter(i) as CBotCharacter;

        if (bot != null)
        {
          TVector3 initHeading = new TVector3(playerPos - spawnTransform.Translation);

          bot.Spawn(new TVector3(spawnTransform.Translation), initHeading.GetNormalized());
        }
      }
    }

    private void AwakeBots()
    {
      // With a maximum of 2 and 2 active bots, missingBotCount is 0, so the loop checks only bot
      // 0. The i == 0 clause always lets bot 0 be examined, even when no slot is free.
      int missingBotCount = CMath.Max(mMaxSimultaneousBots - ActiveBotsCount, 0);
      TVector3 playerPos = GetPlayerPosition();

      int maxBots = BotCharactersCount;
      for (int i = 0; (i == 0 || missingBotCount > 0) && i < maxBots; i++)
      {
        CBotCharacter bot = GetBotCharacter(i) as CBotCharacter;

        if (bot != null && bot.IsHidden)
        {
          TVector3 botPos = bot.Position;
          float distance = (botPos - playerPos).Length;

          // A hidden bot awakes only when its distance to the player is strictly between the
          // minimum and maximum spawn distances.
          if (distance > mSpawnDistanceMin && distance < mSpawnDistanceMax)
          {
            // The bot awakes, look at player
            TVector3 initHeading = playerPos - botPos;
            bot.Awake(initHeading);

            --missingBotCount;
          }
        }
      }
    }

    private CDungeon mDungeon;    

    CArray<TMatrix> mBotSpawnPoints;
    int mMaxSimultaneousBots;
    float mSpawnDistanceMin;
    float mSpawnDistanceMax;
    int mHealthPoints;
    int mArrows;
    int mGoldAmount;
    int mKeys;
  }
}
