/*
 * Shows on-screen diagnostics and keeps named on/off switches. Log calls write text into numbered
 * console rows. A row keeps its text until it is written again. DrawBox queues rectangles that
 * Draw paints once and then discards, so a box must be queued again every frame it should show.
 * Draw uses the engine's shared sprite batch, so it has to run between that batch's Begin and End.
 * The static constructor loads a font through the engine's content manager, so the first use of
 * any member must come after that manager is set up.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PelroZa
{
    public static class Debug
    {
        private static SpriteFont ConsoleFont;
        private static List<string> ConsoleStrings;
        /// <summary>
        /// Named switches. A name that is read before it is ever set is stored as false.
        /// </summary>
        private static Dictionary<string, bool> Flags;

        private static List<Rectangle> DrawBoxes;
        private static List<Line> DrawLines;
        /// <summary>
        /// Pixel height of one console row, taken from the font's line spacing.
        /// </summary>
        private static int RowHeight;

        /// <summary>
        /// Half-transparent red, shared by queued boxes and lines.
        /// </summary>
        private static Color DrawColor = new Color(1.0f, 0.2f, 0.2f, 0.5f);
        private static float LineWidth = 1f;
        private static Vector2 LineOrigin = new Vector2(0, 0.5f);

        static Debug()
        {
            Flags = new Dictionary<string, bool>();
            ConsoleStrings = new List<string>();
            DrawBoxes = new List<Rectangle>();
            DrawLines = new List<Line>();
            

            ConsoleFont = Engine.mContentManager.Load<SpriteFont>("Fonts/ConsoleFont");
            // One empty row exists from the start, so row 0 is always present.
            ConsoleStrings.Add("");
            RowHeight = ConsoleFont.LineSpacing;
        }

        public static void Draw()
        {
            // Rows are drawn top down at y = RowHeight * row. With a line spacing of 20, row 3
            // sits at y = 60.
            for (int i = 0; i < ConsoleStrings.Count; i++)
                Engine.mSpriteBatch.DrawString(
                    ConsoleFont, 
                    ConsoleStrings[i], 
                    new Vector2(0, RowHeight * i), 
                    Color.Black);

            foreach (Rectangle box in DrawBoxes)
                Engine.mSpriteBatch.Draw(
                    Texture.Blank,
                    box,
                    null,
                    DrawColor
                    );
            // Boxes last a single frame.
            DrawBoxes.Clear();

            foreach (Line line in DrawLines)
                Engine.mSpriteBatch.Draw(
                    Texture.Blank,
                    line.StartPoint,
                    null,
                    DrawColor,
                    line.Angle,
                    LineOrigin,
                    new Vector2(line.Length, LineWidth),
                    SpriteEffects.None,
                    0
                    );
            DrawLines.Clear();
        }

        public static void Log(object obj)
        {
            Log("Value0", obj, 0);
        }

        public static void Log(object obj, int row)
        {
            // The default description names the row, so row 2 prints as "Value2: ...".
            Log("Value" + row, obj, row);
        }

        public static void Log(string description, object obj)
        {
            Log(description, obj, 0);
        }

        public static void Log(string description, object obj, int row)
        {
            // Pads the list with empty rows up to the requested one. Logging at row 4 when two
            // rows exist adds rows 2, 3 and 4. Rows are never removed.
            while (ConsoleStrings.Count < row + 1)
                ConsoleStrings.Add("");

            string value;
            if (obj == null)
                value = "null";
            else
                value = obj.ToString();

            ConsoleStrings[row] = description + ": " + value;
        }

        public static void SetFlag(string name, bool value)
        {
            if (Flags.ContainsKey(name))
            {
                Flags[name] = value;
                return;
            }

            Flags.Add(name, value);
        }

        public static void ToggleFlag(string name)
        {
            if (Flags.ContainsKey(name))
            {
                Flags[name] = !Flags[name];
                return;
            }

            // A missing flag counts as false, so the first toggle makes it true.
            Flags.Add(name, true);
        }

        public static bool GetFlag(string name)
        {
            // Reading a missing name stores it as false, so this getter also adds entries.
            if (Flags.ContainsKey(name) == false)
            {
                Flags.Add(name, false);
            }
            
            return Flags[name];
        }


        public static void DrawBox(Rectangle box)
        {
            // Adds the level offset, truncated to whole pixels, before the box is queued.
            box.X += (int)Level.Offset.X;
            box.Y += (int)Level.Offset.Y;


            DrawBoxes.Add(box);
        }

        public static void DrawLine(Vector2 startPoint, Vector2 endPoint)
        {
        }
    }
}
