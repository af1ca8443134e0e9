/*
 * Game weapon that turns off angle animation and automatic fire and swap-in sounds, and reads a
 * Ranged flag from its properties. Around each bullet shot, it turns off collisions between the
 * owner's group and group 4 and turns them back on afterwards: group 1 for a local owner, group 2
 * for a bot owner. IsAimingAtEnemy runs the base bullet impact probe and reports whether the hit
 * body is a character controller that resolves to a bot entity.
 */
using Engine;
using Engine.Games.Action;
using Engine.Physics;

namespace Dungeons
{
  public class CMedievalWeapon : CWeapon
  {
    public bool IsRanged { get; private set; }

    public CMedievalWeapon(int entityId, CWeaponParams param)
      : base(entityId, param)
    {
      AngleAnimationEnabled = false;

      AutoPlayFireSound = false;
      AutoPlaySwapInSound = false;

      CPropertyParser propertyParser = param.GetCustomProperties();
      IsRanged = propertyParser.GetBoolProperty("Ranged");
    }

    public override void Release()
    {
      base.Release();
    }

    public override void Update(TTime elapsed)
    {
      base.Update(elapsed);
    }

    protected override void OnEnterFiringState()
    {
      base.OnEnterFiringState();
    }

    protected override int OnLoopFiringState(TTime elapsed)
    {
      return base.OnLoopFiringState(elapsed);
    }

    protected override void OnLeaveFiringState()
    {
      base.OnLeaveFiringState();
    }

    /// <summary>
    /// Paired with AfterShootBullet, which turns on the same group pair again. Other owner types
    /// change nothing.
    /// </summary>
    protected override void BeforeShootBullet()
    {
      if (OwnerType == CCharacterParams.EOwner.Local)
      {
        Engine.Physics.API.Simulator.EnableCollisions(1, 4, false);
      }
      else if (OwnerType == CCharacterParams.EOwner.Bot)
      {
        Engine.Physics.API.Simulator.EnableCollisions(2, 4, false);
      }
    }

    protected override void AfterShootBullet()
    {
      if (OwnerType == CCharacterParams.EOwner.Local)
      {
        Engine.Physics.API.Simulator.EnableCollisions(1, 4, true);
      }
      else if (OwnerType == CCharacterParams.EOwner.Bot)
      {
        Engine.Physics.API.Simulator.EnableCollisions(2, 4, true);
      }
    }

    /// <summary>
    /// Reports true only when the probe hits a character controller whose body id maps to a
    /// CBotCharacter. A miss or any other body gives false.
    /// </summary>
    public bool IsAimingAtEnemy
    {
      get
      {
        bool isAimingAtEnemy = false;

        ICollisionData collisionData = null;
        DetectBulletImpact(ref collisionData);

        if( collisionData != null &&
            collisionData.IsCharacterController)
        {
          CBotCharacter bot = 
            Engine.Logic.API.World.GetEntityAs<CBotCharacter>(collisionData.BodyId);

          if (bot != null)
          {
            isAimingAtEnemy = true;
          }  
        }

        return isAimingAtEnemy;
      }
    }
  }
}
