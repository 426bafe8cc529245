/*
 * Caches textures loaded through the engine's content manager by asset name, and holds a single
 * white pixel texture. Initialize must run with a graphics device before Blank is read; until then
 * Blank returns null.
 */
using Microsoft.Xna.Framework.Graphics;

using System.Collections.Generic;

namespace PelroZa
{
    public static class Texture
    {
        /// <summary>
        /// Entries are added on first request and never removed.
        /// </summary>
        static Dictionary<string, Texture2D> mTextureMap;
        #region Getters/Setters
        public static Texture2D Blank { get { return blank; } }
        #endregion getters/setters
        static Texture2D blank;
        static Texture()
        {
            mTextureMap = new Dictionary<string, Texture2D>();
        }
        public static void Initialize(GraphicsDevice graphicsDevice)
        {
            // One white pixel that can be stretched and tinted to draw solid areas.
            blank = new Texture2D(graphicsDevice, 1, 1, false, SurfaceFormat.Color);
            blank.SetData(new Microsoft.Xna.Framework.Color[] { Microsoft.Xna.Framework.Color.White });
        }
        /// <summary>
        /// Retrives a texture by name.
        /// </summary>
        /// <param name="textureName">The name of the texture to retrive.</param>
        /// <returns>A reference to the texture with the given name.</returns>
        public static Texture2D GetTexture(string textureName)
        {
            // The first request for a name loads it; later ones return the cached instance. If
            // Load throws, nothing is added.
            if (!mTextureMap.ContainsKey(textureName))
            {
                Texture2D texture = Engine.mContentManager.Load<Texture2D>(textureName);
                mTextureMap.Add(textureName, texture);
            }
            return mTextureMap[textureName];
        }
    }
}
