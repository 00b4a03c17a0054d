/*
 * Represents one bar as a tree under a single root box. Boxes added through the bar become
 * children of the root, the root's size grows by each new box's size, and the model is then told
 * the root's new size. The bar's size, its atomic-box list, variable reset and assignment, and
 * equation generation are all handed to the root box. Labels are kept in a separate list that the
 * bar owns.
 */
using System.Collections.Generic;
using System.Linq;

namespace BarModel
{
    public class BMBar : BMElement
    {
        private BMModel m_model;
        private BMBox m_rootBox;
        private List<BMBoxLabel> m_labels = new List<BMBoxLabel>();

        /// <summary>
        /// The model is passed to the base class as this bar's parent element, and it is also kept
        /// for size notifications.
        /// </summary>
        public BMBar(BMModel model) : base(model)
        {
            this.m_model = model;
            // The root starts as an unnamed unknown of ratio 1.0 and size 0, so the bar is as long as
            // the boxes added to it.
            var unknown = model.GetUnknownSize("", 1.0, false);
            m_rootBox = new BMBox(this, this, unknown) { IsRoot = true };
        }

        public BMModel Model
        {
            get
            {
                return m_model;
            }
        }

        public BMBox RootBox
        {
            get
            {
                return m_rootBox;
            }
        }

        public string Title { get; set; }

        public List<BMBoxLabel> Labels
        {
            get
            {
                return m_labels;
            }
        }

        /// <summary>
        /// Builds a new list on every read by asking the root box to collect its atomic boxes, so
        /// changing the returned list does not change the bar.
        /// </summary>
        public List<BMBox> AtomicBoxes
        {
            get
            {
                List<BMBox> boxes = new List<BMBox>();
                m_rootBox.GetAtomicBoxes(boxes);
                return boxes;
            }
        }

        public double Size
        {
            get
            {
                return m_rootBox.Size;
            }
            set
            {
                m_rootBox.Size = value;
            }
        }

        /// <summary>
        /// Whichever box reported the change, the model is told about the root box with the
        /// reported size.
        /// </summary>
        public override void OnSizeChanged(BMBox box, double newSize)
        {
            Model.OnSizeChanged(m_rootBox, newSize);
        }
        
        // Clone a bar including its boxes
        public BMBar Clone()
        {
            // The copy is rebuilt from the atomic boxes only. Each is re-added at the new root
            // with its size, fill, stroke color and stroke style, so any nesting left by earlier
            // cuts is flattened.
            var newBar = new BMBar(Model);

            foreach (var box in this.AtomicBoxes)
            {
                newBar.AddBox(box.BoxSize, box.FillColor, box.StrokeColor, box.StrokeStyle);
            }

            return newBar;
        }

        public BMBox AddBox(BMBoxSize size)
        {
            var newBox = m_rootBox.Add(size);
            // The root size is raised after the add and before the model is notified. For example,
            // a root of 3 plus a new box of 2 becomes 5, and 5 is the value the model receives.
            m_rootBox.BoxSize.Size += newBox.Size;
            Model.OnSizeChanged(m_rootBox, m_rootBox.Size);
            return newBox;
        }
        
        public BMBox AddBox(BMBoxSize size, BMColor? fill, BMColor? stroke, BMStrokeStyle strokeStyle)
        {
            var newBox = m_rootBox.Add(size, fill, stroke, strokeStyle);
            m_rootBox.BoxSize.Size += newBox.Size;
            Model.OnSizeChanged(m_rootBox, m_rootBox.Size);
            return newBox;
        }

        /// <summary>
        /// The box performs the cut itself, and this method sends no size notification to the
        /// model.
        /// </summary>
        public void CutBox(BMBox box, BMSide from, BMBoxSize size)
        {
            box.Cut(from, size);
        }

        public void CutBox(BMBox box, List<double> ratios)
        {
            box.Cut(ratios);
        }

        public void AddLabel(BMBoxLabel label)
        {
            m_labels.Add(label);
        }

        public void ResetVariables()
        {
            m_rootBox.ResetVariables();
        }

        public void AssignVariables(BMIVariableProvider nameProvider)
        {
            m_rootBox.AssignVariables(nameProvider);
        }

        public void GenerateEquation(LinearEquation.EquationGroup equations)
        {
            m_rootBox.GenerateEquation(equations);
        }
    }
}
