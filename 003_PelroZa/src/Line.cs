/*
 * A line segment given by start point, length and angle rather than two end points.
 */
using Microsoft.Xna.Framework;

namespace PelroZa
{
    public struct Line
    {
        public Vector2 StartPoint;
        public float Length;
        public float Angle;
    }
}
