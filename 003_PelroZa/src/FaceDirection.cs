using Microsoft.Xna.Framework;

namespace PelroZa
{
    /// <summary>
    /// Facing direction along the X axis.
    /// </summary>
    enum FaceDirection
    {
        /// <summary>
        /// The value works as a sign for multiplying along the X axis.
        /// </summary>
        Left = -1,
        Right = 1,
    }
}
