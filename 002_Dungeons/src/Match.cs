/*
 * Declares the enums shared by the game: game modes, difficulty, ids for sounds, animations,
 * particle emitters, triggers and weapon animations, aiming sensitivity and a collision group.
 */
#region Using Statements

using Engine;
using Engine.Graphics;
using Engine.Input;
using Engine.Instrumentation;
using Engine.Platform;
using Engine.Games;
using Engine.Gui;
using Engine.Physics;
using Engine.Persistence;

#endregion

namespace Dungeons
{
    //======================================================================
    public enum EGameMode
    {
        /// <summary>
        /// Numbering starts at 1, so the default value 0 matches no named mode.
        /// </summary>
        SinglePlayer = 1,
        Demo
    };

    //======================================================================
    public enum EDifficulty
    {
        /// <summary>
        /// Easy is 0, the value both game modes fall back to when no difficulty is given; they
        /// store it as an int.
        /// </summary>
        Easy,
        Medium,
        Hard
    };

    //======================================================================
    public enum ESoundId
    {
        FootStep = 1,
        Hurt,
        Fall,
        Breathing,
    };

    //======================================================================
    public enum EAnimationId
    {
        Idle = 1,
        Walk,
        Run,
        Attack,
        /// <summary>
        /// Hit is fixed at 6, so 5 has no name here and Death is 7.
        /// </summary>
        Hit = 6,
        Death
    };

    //======================================================================
    public enum EParticleEmitterId
    {
        Blood = 1,
    };

    //======================================================================
    public enum ETriggerId
    {
        Door = 1,
        Gate,
        Ammo,
        Health,
        Gold,
        Key
    };

    //======================================================================
    public enum EWeaponAnimationId
    {
        /// <summary>
        /// Starts at 2, giving SwapIn 3 and SwapOut 4.
        /// </summary>
        Attack = 2,
        SwapIn,
        SwapOut
    };

    //======================================================================
    public enum EAimingSensitivity
    {
        /// <summary>
        /// Medium is 0 and so the default, with High 1 and Low 2; the values do not run from low to
        /// high.
        /// </summary>
        Medium = 0,
        High,
        Low,
    }

    //======================================================================
    public enum ECollisionGroupId
    {
        /// <summary>
        /// Ray group of the bots' sight; groups 1 to 4 are used as numbers elsewhere.
        /// </summary>
        BotVision = 5,
    }
}
