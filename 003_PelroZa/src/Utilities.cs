using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace PelroZa
{
    /// <summary>
    /// Provides various utility methods
    /// </summary>
    public static class Utilities
    {
        /// <summary>
        /// Returns true if the indexed player can purchase premium content
        /// </summary>
        /// <param name="player">The player to test</param>
        /// <returns>True if the player can purchase content, false otherwise</returns>
        public static bool CanPurchaseContent( this PlayerIndex player )
        {
            SignedInGamer gamer = Gamer.SignedInGamers[player];
            // Any pad with no signed-in gamer is treated as not able to buy.
            return (gamer != null) && gamer.Privileges.AllowPurchaseContent;
        }
    }
}
