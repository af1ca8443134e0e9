// Part of the plain stand-in for the engine that Dungeons was written against: headless, driven by typed commands.
using Microsoft.Xna.Framework;

using Engine.Games.Action;
using Engine.Instrumentation;

namespace Engine.Input.API
{
    /// <summary>One controller (0), signed in as "Player1", that can purchase unless a test says otherwise.</summary>
    public static class ControllerManager
    {
        private static readonly CController mController = new CController();

        /// <summary>The signed-in profile of controller 0.</summary>
        internal static CCommonProfileData Profile;

        internal static void Reset() => Profile = null;

        public static T GetProfileData<T>(int playerIndex) where T : CCommonProfileData => playerIndex == 0 ? Profile as T : null;

        public static T GetProfileData<T>(EControllerId controllerId) where T : CCommonProfileData => GetProfileData<T>((int)controllerId);

        public static IController GetActiveController(int playerIndex) => playerIndex == 0 ? mController : null;

        public static IController GetController(EControllerId controllerId) => GetActiveController((int)controllerId);

        private class CController : IController
        {
            private float mAmount;

            public bool CanPurchase => Engine.Platform.CMarketplace.PurchaseAllowed;
            public PlayerIndex PlayerIndex => PlayerIndex.One;
            public TTime LeftMotorVibrationTimer { get; set; }

            public float LeftMotorVibrationAmount
            {
                get => mAmount;
                set
                {
                    mAmount = value;
                    if (value > 0)
                        CEventLog.Write("rumble");
                }
            }
        }
    }
}
