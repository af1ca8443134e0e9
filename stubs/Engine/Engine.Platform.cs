// Part of the plain stand-in for the engine that Dungeons was written against: headless, driven by typed commands.
using Microsoft.Xna.Framework;

using Engine.Games.Action;
using Engine.Gui;
using Engine.Gui.API;
using Engine.Instrumentation;

namespace Engine.Platform
{
    /// <summary>
    /// The marketplace stand-in: it sells nothing and answers unpaid. Only the tests set Paid; the
    /// frame after it turns true, the open layers (and the running level) hear OnGamePurchased.
    /// </summary>
    internal static class CMarketplace
    {
        private static bool mAnnounced;

        /// <summary>Set by tests only.</summary>
        internal static bool Paid;

        /// <summary>Whether the player may purchase (IController.CanPurchase); turned off by tests only.</summary>
        internal static bool PurchaseAllowed = true;

        /// <summary>A run that starts paid has nothing to announce.</summary>
        internal static void Reset() => mAnnounced = Paid;

        internal static void Show(PlayerIndex playerIndex)
        {
            CEventLog.Write("marketplace: the stand-in sells nothing; the game stays unpaid");
        }

        /// <summary>Called each frame: announces a purchase once.</summary>
        internal static void Update()
        {
            if (!Paid || mAnnounced)
                return;
            mAnnounced = true;
            foreach (CLayer layer in LayerManager.Open.ToArray())
            {
                layer.OnGamePurchased();
                (layer as CGameMode)?.NotifyGamePurchased();
            }
        }
    }
}
