/*
 * Shows remaining ammunition as a column of shot icons over a background panel. The constructor
 * builds one icon per two rounds. Update is given the shots fired so far and hides every icon past
 * the number left. Draw paints the panel, then calls Draw on each icon.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace PelroZa
{
    class AmmoHUD
    {
        Texture2D ammoBackground;
        Vector2 Position;
        Vector2 PositionHUD;
        Vector2 Offset = new Vector2(6, 0);
        List<Sprite> ammoList = new List<Sprite>();
        int maxAmmo = 100;

        public AmmoHUD(int ammo)
        {
            this.Position = new Vector2(99, 500);
            this.maxAmmo = ammo;
            // Two rounds go to each icon, so 100 rounds give 50 icons. The first 10, at the bottom
            // of the column, use the super-shot image.
            for (int i = 0; i < maxAmmo / 2; i++)
            {
                if (i < 10)
                {
                    ammoList.Add(new Sprite("Overlays/SuperShot", this.Position + this.Offset + Level.Offset));
                }
                else
                {
                    ammoList.Add(new Sprite("Overlays/NormalShot", this.Position + this.Offset + Level.Offset));
                }
                // Each icon sits 6 px above the one before. With 100 rounds they run from y 500 up
                // to y 206, plus Level.Offset as it stood at construction.
                Offset.Y -= 6;
            }
            this.ammoBackground = Texture.GetTexture("Overlays/AmmoHUD");
            this.PositionHUD = new Vector2(84, 150);
        }

        public void Update(GameTime gameTime, int shotsFired)
        {
            // Integer division before the float store: with 100 rounds and 3 shots fired,
            // (101 - 3) / 2 = 49 icons stay visible.
            float currAmmo = ((maxAmmo + 1 - shotsFired) / 2);
            for (int i = 0; i < ammoList.Count; i++)
            {
                if (i >= currAmmo)
                {
                    ammoList[i].visible = false;
                }
                else
                {
                    ammoList[i].visible = true;
                }
            }
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(ammoBackground, PositionHUD + Level.Offset, null, Color.White,0,Vector2.Zero,1,SpriteEffects.None,0);
            foreach (Sprite ammo in ammoList)
            {
                ammo.Draw();
            }
        }
    }
}
