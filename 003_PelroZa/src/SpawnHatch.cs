/*
 * A teleport hatch that plays its animations and shows a countdown meter until its next enemy
 * wave. SetMeter starts a countdown of deployTime minus timeInGame, and Update and Tick add
 * elapsed time to it. DrawFillMeters draws a fill bar whose width shrinks from full to nothing as
 * the countdown runs out. Reset hides the meter again.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace PelroZa
{
    class SpawnHatch
    {
        Texture2D backgroundMeter;
        Texture2D nextWaveMeter;
        public Animation Shrink;
        public Animation Active;
        public Animation Inactive;
        public Animation Grow;
        public Animation Desintigrate;
        public AnimationPlayer sprite;
        Vector2 MeterBGPos;
        Vector2 MeterFillPos;

        public bool deployed = false;
        public bool visible = false;
        float TimeWaited;
        float TimeNeeded;
        float TimeStep;
        Vector2 Scale = new Vector2(0, 1);
        float ScaleValue;
        public List<EnemyWave> Wave = new List<EnemyWave>();

        public int CurrentWave = 0;
        public Vector2 mPosition = Vector2.Zero;
        public bool Done = false;

        public SpawnHatch(Vector2 position)
        {
            // Moves the given point 8 px left and 24 px up to get the draw position. LoadContent
            // derives the meter positions from mPosition, so this must run before it.
            mPosition.X = position.X - 8;
            mPosition.Y = position.Y - 24;
            LoadContent();
        }

        private void LoadContent()
        {
            Shrink = new Animation("Sprites/Effects/teleport_shrink", 7);
            Shrink.mLoop = false;

            Active = new Animation("Sprites/Effects/teleport_active", 16);
            Active.mLoop = true;

            Inactive = new Animation("Sprites/Effects/teleport_inactive", 8);
            Inactive.mLoop = true;

            Grow = new Animation("Sprites/Effects/teleport_grow", 7);
            Grow.mLoop = false;

            Desintigrate = new Animation("Sprites/Effects/teleport_desintigrate", 13);

            nextWaveMeter = Texture.GetTexture("Overlays/EnemyMeterFill");
            backgroundMeter = Texture.GetTexture("Overlays/EnemyMeterBG");
            MeterBGPos = mPosition + new Vector2(8, 16);
            // The fill is inset 1 px inside the meter background.
            MeterFillPos = MeterBGPos + new Vector2(1, 1);

            sprite.PlayAnimation(Inactive);
        }

        public void Update()
        {
            TimeWaited += Engine.mDt;
            // This is the fraction of the countdown elapsed, and the fill's X scale is its
            // complement. With TimeNeeded 10 and 2.5 waited, the bar is drawn at 0.75 width.
            ScaleValue = TimeWaited / TimeNeeded;
            Scale.X = 1.0f - MathHelper.Clamp(ScaleValue, 0.0f, 1.0f);
        }

        /// <summary>
        /// Sets the meter to true and keeps track of the time until the wave shows.
        /// </summary>
        /// <param name="timeInGame">Time in game.</param>
        /// <param name="deployTime">Deploy time.</param>
        public void SetMeter(float timeInGame, float deployTime)
        {
            TimeWaited = 0;
            TimeNeeded = deployTime - timeInGame;
            TimeStep = TimeNeeded / 10.0f;
            // The bar is drawn empty until the next Update computes its scale.
            Scale.X = 0;
            visible = true;
        }

        public void Reset()
        {
            
            Scale.X = 0;
            TimeNeeded = 0;
            TimeWaited = 0;
            Scale.X = 0;
            visible = false;
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            // Draws with Engine.mSpriteBatch and Engine.mDt, not with the arguments passed in.
            sprite.Draw(Engine.mDt, Engine.mSpriteBatch, mPosition, SpriteEffects.None);
        }

        public void DrawFillMeters(GameTime gameTime, SpriteBatch spriteBatch)
        {
            if (visible)
            {
                spriteBatch.Draw(backgroundMeter, MeterBGPos + Level.Offset, null, Color.White, 0, new Vector2(0, 0), 1, SpriteEffects.None, 0);
                // Scale stretches the X axis only; Y stays at 1.
                spriteBatch.Draw(nextWaveMeter, MeterFillPos + Level.Offset, null, Color.White, 0, new Vector2(0, 0), Scale, SpriteEffects.None, 0);
            }
        }

        /// <summary>
        /// Ticks the specified time.
        /// </summary>
        /// <param name="time">The time.</param>
        public void Tick(float time)
        {
            // Adds time without recomputing Scale, so the bar shows the change at the next Update.
            TimeWaited += time;
        }
       

    }
}
