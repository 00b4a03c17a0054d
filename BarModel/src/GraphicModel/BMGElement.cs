/*
 * Positioned drawing elements: each holds a rectangle (X, Y, Width, Height) with derived edges and
 * supports visitor dispatch through Accept. BMGBox places one model BMBox at given coordinates,
 * carries a number with it, and dispatches to VisitBox.
 */
namespace BarModel.GraphicModel
{
	public abstract class BMGElement
	{
		public virtual double X { get; set; }
		public virtual double Y { get; set; }
		public virtual double Width { get; set; }
		public virtual double Height { get; set; }

		public double Left { get { return X; } }
		public double Top { get { return Y; } }
		/// <summary>
		/// Right and Bottom are edges derived from position and extent, e.g. X 10 with Width 30
		/// gives Right 40.
		/// </summary>
		public double Right { get { return X + Width; } }
		public double Bottom { get { return Y + Height; } }

		public abstract object Accept(BMGIVisitor visitor, object data);
	}

	public class BMGBox : BMGElement
	{
		private BMBox m_box;

		/// <summary>
		/// Stores the model box by reference along with its number and rectangle; the number is
		/// fixed after construction.
		/// </summary>
		public BMGBox(BMBox box, int number, double x, double y, double width, double height)
		{
			m_box = box;
			this.Number = number;
			this.X = x;
			this.Y = y;
			this.Width = width;
			this.Height = height;
		}

		public BMBox Box { get { return m_box; } }
		public int Number { get; private set; }

		public override object Accept(BMGIVisitor visitor, object data)
		{
			return visitor.VisitBox(this, data);
		}
	}
}
