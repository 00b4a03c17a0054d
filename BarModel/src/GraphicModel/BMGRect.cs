/*
 * An axis-aligned rectangle used to detect collisions while packing labels into rows or columns.
 */
using System.Collections.Generic;

namespace BarModel.GraphicModel
{
    internal class BMGRect
    {
        internal BMGRect (double x, double y, double width, double height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        internal double X { get; set; }
        internal double Y { get; set; }
        internal double Width { get; set; }
        internal double Height { get; set; }

        internal double Left { get { return X; } }
        internal double Top { get { return Y; } }
        internal double Right { get { return X + Width; } }
        internal double Bottom { get { return Y + Height; } }

        internal void Offset (double dx, double dy)
        {
            X += dx;
            Y += dy;
        }

        internal bool IntersectsWith (BMGRect other)
        {
            // Rectangles count as separate when they overlap by less than 1 unit on either axis,
            // so rects that only touch, as stacked rows do, do not collide. Example: x ranges
            // 0..20 and 20..40 give 20 - 20 = 0 < 1 and return false.
            if (X + Width - other.X < 1.0) {
                return false;
            } else if (other.X + other.Width - X < 1.0) {
                return false;
            } else if (Y + Height - other.Y < 1.0) {
                return false;
            } else if (other.Y + other.Height - Y < 1.0) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// True when rect collides with any rect in the list; an empty list never collides.
        /// </summary>
        internal static bool Overlap (List<BMGRect> rects, BMGRect rect)
        {
            foreach (var r in rects) {
                if (r.IntersectsWith (rect)) {
                    return true;
                }
            }
            return false;
        }
    }
}
