/*
 * Builds an additive constraint statement that sets a sum of box ranges and constants on the left
 * side equal to a sum on the right side. The dialog edits lists of BoxItem and ConstantItem rows.
 * Each row holds a reference to this view model and calls its FormatCode whenever one of its
 * properties changes, and the add and delete commands also reformat after changing a list. A
 * selected row index of -1 disables the delete commands, and accepting needs at least two terms
 * across both lists.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Collections.ObjectModel;
using System.Windows.Input;
using CoreMVVM.ViewModels;
using CoreMVVM.Commands;
using BarModel;

namespace BarModelMaker.ViewModels
{
    public class AdditiveConstraintViewModel : EditStatementViewModel
    {
        private ObservableCollection<string> m_bars = null;
        private DelegateCommand m_addBoxCommand = null;
        private DelegateCommand m_deleteBoxCommand = null;
        private DelegateCommand m_addConstantCommand = null;
        private DelegateCommand m_deleteConstantCommand = null;

        /// <summary>
        /// Rows for box terms and constant terms; UpdateCollection is called after each add or
        /// removal.
        /// </summary>
        private ItemCollection<BoxItem> m_boxes = new ItemCollection<BoxItem>();
        private ItemCollection<ConstantItem> m_constants = new ItemCollection<ConstantItem>();

        /// <summary>
        /// Positions of the selected box and constant rows. CanDeleteBox and CanDeleteConstant
        /// treat any negative value as no selection, and both start at -1.
        /// </summary>
        private int m_selectedBox = -1;
        private int m_selectedConstant = -1;

        public AdditiveConstraintViewModel(BMModel model)
            : base(model)
        {
            // The first box's setters run FormatCode before the box is added, while the list is
            // still empty, so Code stays " = " until the next change.
            BoxItem box = new BoxItem(this);
            box.BarIndex = 0;
            box.Side = "Left";

            m_boxes.Add(box);
        }

        public ObservableCollection<BoxItem> BoxItems
        {
            get
            {
                return m_boxes;
            }
        }

        public ObservableCollection<ConstantItem> ConstantItems
        {
            get
            {
                return m_constants;
            }
        }

        public int SelectedBox
        {
            get
            {
                return m_selectedBox;
            }
            set
            {
                m_selectedBox = value;
                OnPropertyChanged("SelectedBox");
            }
        }

        public int SelectedConstant
        {
            get
            {
                return m_selectedConstant;
            }
            set
            {
                m_selectedConstant = value;
                OnPropertyChanged("SelectedConstant");
            }
        }

        public ICommand AddBoxCommand
        {
            get
            {
                if (m_addBoxCommand == null)
                {
                    m_addBoxCommand = new DelegateCommand(AddBox);
                }

                return m_addBoxCommand;
            }
        }

        public ICommand DeleteBoxCommand
        {
            get
            {
                if (m_deleteBoxCommand == null)
                {
                    m_deleteBoxCommand = new DelegateCommand(DeleteBox, CanDeleteBox);
                }

                return m_deleteBoxCommand;
            }
        }

        public ICommand AddConstantCommand
        {
            get
            {
                if (m_addConstantCommand == null)
                {
                    m_addConstantCommand = new DelegateCommand(AddConstant);
                }

                return m_addConstantCommand;
            }
        }

        public ICommand DeleteConstantCommand
        {
            get
            {
                if (m_deleteConstantCommand == null)
                {
                    m_deleteConstantCommand = new DelegateCommand(DeleteConstant, CanDeleteConstant);
                }

                return m_deleteConstantCommand;
            }
        }

        protected override bool CanAccept()
        {
            // Two terms are needed in total, for example two boxes, or one box and one constant.
            return m_boxes.Count + m_constants.Count > 1;
        }

        public override void FormatCode()
        {
            // Each side is built separately, and all box terms on a side are written before any
            // constant term on that side, whatever order the rows were added in.
            StringBuilder left = new StringBuilder();
            StringBuilder right = new StringBuilder();

            bool isFirstLeft = true;
            bool isFirstRight = true;

            foreach (BoxItem bi in m_boxes)
            {
                // Sides are matched ignoring case, and a side other than left or right drops the
                // term from the statement.
                switch (bi.Side.ToUpper())
                {
                    case "LEFT":
                        if (!isFirstLeft)
                            left.Append("+");
                        
                        isFirstLeft = false;
                        AppendCode(left, bi);
                        break;
                    case "RIGHT":
                        if (!isFirstRight)
                            right.Append("+");

                        isFirstRight = false;
                        AppendCode(right, bi);
                        break;
                }
            }

            foreach(ConstantItem ci in m_constants)
            {
                switch(ci.Side.ToUpper())
                {
                    case "LEFT":
                        // Negative constants bring their own minus sign, so only zero or positive
                        // values after another term get a plus: -2 after a box gives box[1, 1]-2,
                        // and 5 gives box[1, 1]+5.
                        if (ci.Value >= 0 && !isFirstLeft)
                            left.Append("+");

                        // The value is written with a decimal point, as BML reads it.
                        left.AppendFormat(CultureInfo.InvariantCulture, "{0}", ci.Value);
                        isFirstLeft = false;
                        break;
                    case "RIGHT":
                        if (ci.Value >= 0 && !isFirstRight)
                            right.Append("+");
                        
                        right.AppendFormat(CultureInfo.InvariantCulture, "{0}", ci.Value);
                        isFirstRight = false;
                        break;
                }
            }

            string l = left.ToString();
            string r = right.ToString();

            // An empty side becomes 0, so terms only on the left give, for example, box[1, 1]+3 =
            // 0; with no terms at all, Code is just " = ".
            if(!String.IsNullOrEmpty(l) && !String.IsNullOrEmpty(r))
            { 
                Code = l + " = " + r;
            }
            else if (!String.IsNullOrEmpty(l))
            {
                Code = l + " = 0";
            }
            else if (!String.IsNullOrEmpty(r))
            {
                Code = "0 = " + r;
            }
            else
            {
                Code = " = ";
            }
        }

        /// <summary>
        /// Writes one box term with the bar and box indices made one-based: bar index 1 with boxes
        /// 0 to 2 gives box[2, 1 to 3], and equal indices give a single box. A negative box index
        /// prints ?.
        /// </summary>
        private void AppendCode(StringBuilder sb, BoxItem box)
        {
            if (box.FirstBoxIndex != box.LastBoxIndex)
            {
                sb.AppendFormat("box[{0}, {1} to {2}]", box.BarIndex + 1, 
                    box.FirstBoxIndex >= 0 ? (box.FirstBoxIndex + 1).ToString() : "?",
                    box.LastBoxIndex >= 0 ? (box.LastBoxIndex + 1).ToString() : "?");
            }
            else
            {
                sb.AppendFormat("box[{0}, {1}]", box.BarIndex + 1, 
                    box.FirstBoxIndex >= 0 ? (box.FirstBoxIndex + 1).ToString() : "?");
            }
        }

        private void AddBox()
        {
            BoxItem box = new BoxItem(this);
            // A new row starts with bar index 0 and both box indices 0. Setting Side calls
            // FormatCode before the row is in the list, so the explicit FormatCode after the add
            // is what shows the new term.
            box.Side = "Left";

            m_boxes.Add(box);
            m_boxes.UpdateCollection();
            FormatCode();
        }

        private void DeleteBox()
        {
            // Removes the row at the selected position and reformats; with no selection nothing
            // changes.
            if (m_selectedBox >= 0)
            {
                m_boxes.RemoveAt(m_selectedBox);
                m_boxes.UpdateCollection();
                FormatCode();
            }
        }

        private bool CanDeleteBox()
        {
            return m_selectedBox >= 0;
        }

        private void AddConstant()
        {
            // A new constant has value 0 and sits on the right side, so it adds +0, or 0 when it
            // is the first right-hand term.
            ConstantItem constant = new ConstantItem(this);
            constant.Side = "Right";

            m_constants.Add(constant);
            m_constants.UpdateCollection();
            FormatCode();
        }

        private void DeleteConstant()
        {
            if (m_selectedConstant >= 0)
            {
                m_constants.RemoveAt(m_selectedConstant);
                m_constants.UpdateCollection();
                FormatCode();
            }
        }

        private bool CanDeleteConstant()
        {
            return m_selectedConstant >= 0;
        }

        /// <summary>
        /// One box term: a bar, a range of its boxes and the side of the equation it sits on. Every
        /// setter notifies the parent so that its Code follows the row.
        /// </summary>
        public class BoxItem : ViewModelBase
        {
            AdditiveConstraintViewModel m_parent;

            private int m_barIndex;
            private int m_firstBoxIndex;
            private int m_lastBoxIndex;
            private string m_side;
            private List<int> m_boxes;

            public BoxItem(AdditiveConstraintViewModel parent)
            {
                m_parent = parent;
                m_barIndex = 0;
                // Fields are filled directly, bypassing the setters, so constructing a row never
                // calls FormatCode; the box indices start at 0.
                m_boxes = m_parent.GetBoxIndices(m_barIndex);
                m_side = "Left";
            }

            public ObservableCollection<string> Bars
            {
                get
                {
                    // Every row offers the parent's bar list, so all rows choose from the same
                    // bars.
                    return m_parent.Bars;
                }
            }

            public int BarIndex
            {
                get
                {
                    return m_barIndex;
                }
                set
                {
                    // Changing the bar reloads its box numbers and resets the range to the first
                    // box; if the bar has no atomic boxes, the previous indices remain. Each inner
                    // setter reformats too, so the final FormatCode call sees the complete update.
                    m_barIndex = value;
                    OnPropertyChanged("BarIndex");
                    Boxes = m_parent.GetBoxIndices(m_barIndex);
                    if (Boxes.Count > 0)
                    {
                        // The chained assignment sets LastBoxIndex first, then FirstBoxIndex, both
                        // to 0.
                        FirstBoxIndex = LastBoxIndex = 0;
                    }
                    m_parent.FormatCode();
                }
            }

            public int FirstBoxIndex
            {
                get
                {
                    return m_firstBoxIndex;
                }
                set
                {
                    m_firstBoxIndex = value;
                    OnPropertyChanged("FirstBoxIndex");
                    m_parent.FormatCode();
                }
            }

            public int LastBoxIndex
            {
                get
                {
                    return m_lastBoxIndex;
                }
                set
                {
                    m_lastBoxIndex = value;
                    OnPropertyChanged("LastBoxIndex");
                    m_parent.FormatCode();
                }
            }

            public string Side
            {
                get
                {
                    return m_side;
                }
                set
                {
                    m_side = value;
                    OnPropertyChanged("Side");
                    m_parent.FormatCode();
                }
            }

            /// <summary>
            /// One-based numbers of the chosen bar's atomic boxes, for example 1, 2, 3 for a bar of
            /// three.
            /// </summary>
            public List<int> Boxes
            {
                get
                {
                    return m_boxes;
                }
                set
                {
                    m_boxes = value;
                    OnPropertyChanged("Boxes");
                    m_parent.FormatCode();
                }
            }
        }

        /// <summary>
        /// One constant term and its side. Side starts null until AddConstant sets it, and each
        /// setter reformats the parent.
        /// </summary>
        public class ConstantItem : ViewModelBase
        {
            AdditiveConstraintViewModel m_parent;

            private double m_value;
            private string m_side;

            public ConstantItem(AdditiveConstraintViewModel parent)
            {
                m_parent = parent;
            }

            public double Value
            {
                get
                {
                    return m_value;
                }
                set
                {
                    m_value = value;
                    OnPropertyChanged("Value");
                    m_parent.FormatCode();
                }
            }

            public string Side
            {
                get
                {
                    return m_side;
                }
                set
                {
                    m_side = value;
                    OnPropertyChanged("Side");
                    m_parent.FormatCode();
                }
            }
        }
    }
}
