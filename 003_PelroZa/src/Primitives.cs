using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace PelroZa
{
	/// <summary>
	/// A collection of primitives designed to help with the first steps of new games
	/// </summary>
	class Primitives
	{

		/// <summary>
		/// Private constructor; the class is used only through its static methods.
		/// </summary>
		private Primitives()
        {


        }

		/// <summary>
		/// Draws a line between the points passed in the specified color.
		/// </summary>
		/// <param name="point1">The first end point.</param>
		/// <param name="point2">The second end point.</param>
		public static void DrawLine(SpriteBatch batch, Vector2 point1, Vector2 point2)
		{
			Primitives.DrawLine(batch, point1, point2, Color.Black, 1f);
		}

		/// <summary>
		/// Draws a line between the points passed in the specified color.
		/// </summary>
		/// <param name="point1">The first end point.</param>
		/// <param name="point2">The second end point.</param>
		/// <param name="color">The color of the line drawn.</param>
		public static void DrawLine(SpriteBatch batch, Vector2 point1, Vector2 point2, Color color)
		{
			Primitives.DrawLine(batch, point1, point2, color, 1f);
		}

		/// <summary>
		/// Draws a line between the points passed in the specified color and width using SpriteBatch.
		/// </summary>
		/// <param name="point1">The start point.</param>
		/// <param name="point2">The end point.</param>
		/// <param name="color">The color to use for drawing the line.</param>
		/// <param name="width">The width (thickness) of the line.</param>
		public static void DrawLine(SpriteBatch batch, Vector2 point1, Vector2 point2, Color color, float width)
		{
            //Correct points for camera offset
            point1 += Level.Offset;
            // Points are given in level space and moved into screen space here, so callers must
            // not add the offset themselves.
            point2 += Level.Offset;


            // Calculate the angle and distance between the two points.
            float angle = (float)Math.Atan2(point2.Y - point1.Y, point2.X - point1.X);
            // The line is a one-pixel texture stretched to this length along X and to the width
            // along Y.
            float distance = Vector2.Distance(point1, point2);

            // Origin (0, 0.5) rotates about the middle of the start edge, so the thickness is
            // centred on the line.
            batch.Draw(Texture.Blank, point1, null, color,
                       angle, new Vector2(0f, .5f), new Vector2(distance, width),
                       SpriteEffects.None, 0);
		}
	}
}
