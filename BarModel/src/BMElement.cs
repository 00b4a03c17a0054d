/*
 * Base for bar-model parts that have a parent element and a box size and must react when a box's
 * size changes.
 */
namespace BarModel
{
    public abstract class BMElement
    {
        public BMElement Parent { get; set; }
        public BMBoxSize BoxSize { get; set; }

        protected BMElement(BMElement parent)
        {
            this.Parent = parent;
        }

        public abstract void OnSizeChanged(BMBox box, double newSize);        
    }
}
