/*
 * Describes a brace by direction, length and radius, and derives its bounding box from them.
 */
namespace BarModel.GraphicModel
{
    public class BMGBrace: BMGElement
    {
        public enum BraceDirection
        {
            Up,
            Down,
            Left,
            Right
        }

        public BMGBrace (BraceDirection dir, double braceLength, double braceRadius)
        {
            Direction = dir;
            BraceLength = braceLength;
            BraceRadius = braceRadius;
            // Up and Down braces lie flat: as wide as the length and twice the radius high. Left
            // and Right swap the two. Example: length 50 and radius 4 give 50 by 8 for Up and 8 by
            // 50 for Right.
            switch (dir) {
            case BraceDirection.Up:
            case BraceDirection.Down:
                Width = braceLength;
                Height = braceRadius * 2.0;
                break;
            default:
                Width = braceRadius * 2.0;
                Height = braceLength;
                break;
            }
        }

        /// <summary>
        /// Changing Direction or BraceLength later leaves Width and Height as computed here.
        /// </summary>
        public BraceDirection Direction { get; set; }
        public double BraceRadius {get; private set;}
        public double BraceLength {get; set;}

        public override object Accept (BMGIVisitor visitor, object data)
        {
            return visitor.VisitBrace (this, data);
        }
    }
}
