namespace BarModel.GraphicModel
{
    /// <summary>
    /// Base for everything drawn. X and Y are virtual so a bar panel can mirror its position to its
    /// overlay.
    /// </summary>
    public class BMGElement
    {
        public virtual double X { get; set; }
        public virtual double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }

        public double Left {
            get {
                return X;
            }
        }

        public double Top {
            get {
                return Y;
            }
        }

        public double Right {
            get {
                return X + Width;
            }
        }

        public double Bottom {
            get {
                return Y + Height;
            }
        }

        public virtual object Accept (BMGIVisitor visitor, object data)
        {
            return visitor.VisitGraphicElement (this, data);
        }
    }
}
