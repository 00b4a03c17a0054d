/*
 * Builds the text of a ratio statement from an editable list of box items, each naming a bar, a
 * box or range of boxes in it, and a ratio. Every BoxItem setter calls back into its parent's
 * FormatCode, so Code is rebuilt after each edit, add or delete. The constructor seeds two items
 * on the first two bars. Accepting needs at least two items, and deleting acts on the row index
 * held in SelectedBox.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Input;
using CoreMVVM.Commands;
using CoreMVVM.ViewModels;
using BarModel;

namespace BarModelMaker.ViewModels
{
    /// <summary>
    /// Represents a ratio constraint view model.
    /// </summary>
    public class RatioConstraintViewModel : EditStatementViewModel
    {
        #region Attributes

        // Attributes
        private DelegateCommand m_addBoxCommand;
        private DelegateCommand m_deleteBoxCommand;
        /// <summary>
        /// Order matters: FormatCode writes the items in this order on both sides of the statement,
        /// so the nth ratio belongs to the nth box reference.
        /// </summary>
        private ItemCollection<BoxItem> m_boxItems = new ItemCollection<BoxItem>();

        /// <summary>
        /// -1 means no row is selected; DeleteBox and CanDeleteBox both test for a value of 0 or
        /// more.
        /// </summary>
        private int m_selectedBox = -1;

        #endregion
        
        /// <summary>
        /// Represents a ratio constraint view model.
        /// </summary>
        /// <param name="model">Current model</param>
        public RatioConstraintViewModel(BMModel model)
            : base(model)
        {
            // The initializer runs the BarIndex setter, which reloads Boxes and calls FormatCode
            // before this item has been added to the list.
            var boxItem = new BoxItem(this) { BarIndex = 0 };
            this.m_boxItems.Add(boxItem);

            // The second item starts on the second bar, so the default statement compares two
            // different bars.
            boxItem = new BoxItem(this) { BarIndex = 1 };
            this.m_boxItems.Add(boxItem);

            // Needed because the FormatCode calls made by the setters above ran before both items
            // were in the list.
            this.FormatCode();
        }

        #region Properties
        
        /// <summary>
        /// Box items.
        /// </summary>
        public ItemCollection<BoxItem> BoxItems
        {
            get { return this.m_boxItems; }
        }

        /// <summary>
        /// The selected box.
        /// </summary>
        public int SelectedBox
        {
            get
            {
                return this.m_selectedBox;
            }
            set
            {
                this.m_selectedBox = value;
                this.OnPropertyChanged("SelectedBox");
            }
        }

        #endregion

        #region Commands

        /// <summary>
        /// The command performed when the "add box" command is performed.
        /// </summary>
        public ICommand AddBoxCommand
        {
            get
            {
                if (this.m_addBoxCommand == null)
                {
                    this.m_addBoxCommand = new DelegateCommand(this.AddBox);
                }

                return this.m_addBoxCommand;
            }
        }

        /// <summary>
        /// The command performed when the "delete box" command is performed.
        /// </summary>
        public ICommand DeleteBoxCommand
        {
            get
            {
                if (this.m_deleteBoxCommand == null)
                {
                    this.m_deleteBoxCommand = new DelegateCommand(this.DeleteBox, this.CanDeleteBox);
                }

                return this.m_deleteBoxCommand;
            }
        }

        #endregion

        /// <summary>
        /// Whether to accept the data.
        /// </summary>
        protected override bool CanAccept()
        {
            // A ratio needs at least two terms to compare.
            return this.m_boxItems.Count > 1;
        }

        /// <summary>
        /// Formats the current data to the code.
        /// </summary>
        public override void FormatCode()
        {
            // Box references go into left and their ratios into right, each joined with " : ", and
            // both are combined at the end.
            var left = new StringBuilder();
            var right = new StringBuilder();

            bool first = true;
            foreach (var item in this.m_boxItems)
            {
                if (!first)
                {
                    left.Append(" : ");
                    right.Append(" : ");
                }
                first = false;

                // A single box uses the short form, and a range uses "to"; indices are shown
                // 1-based, and any negative index is written as "?".
                if (item.FirstBoxIndex == item.LastBoxIndex)
                {
                    left.AppendFormat("box[{0}, {1}]",
                        item.BarIndex >= 0 ? (item.BarIndex + 1).ToString() : "?",
                        item.FirstBoxIndex >= 0 ? (item.FirstBoxIndex + 1).ToString() : "?");
                }
                else
                {
                    left.AppendFormat("box[{0}, {1} to {2}]",
                        item.BarIndex >= 0 ? (item.BarIndex + 1).ToString() : "?",
                        item.FirstBoxIndex >= 0 ? (item.FirstBoxIndex + 1).ToString() : "?",
                        item.LastBoxIndex >= 0 ? (item.LastBoxIndex + 1).ToString() : "?");
                }

                // The ratio is written with a decimal point, as BML reads it.
                right.Append(item.Ratio.ToString(CultureInfo.InvariantCulture));
            }

            // Example: bar 0 box 0 with ratio 1, plus bar 1 boxes 0 to 2 with ratio 2, gives
            // "box[1, 1] : box[2, 1 to 3] = 1 : 2".
            this.Code = left + " = " + right;
        }

        /// <summary>
        /// Adds a box.
        /// </summary>
        private void AddBox()
        {
            // The new item starts on bar index 0 with a ratio of 1, set by the BoxItem constructor
            // and field initializer.
            var boxItem = new BoxItem(this);
            this.m_boxItems.Add(boxItem);

            this.m_boxItems.UpdateCollection();
            this.FormatCode();
        }

        /// <summary>
        /// Deletes a box at the selected index.
        /// </summary>
        private void DeleteBox()
        {
            // Nothing is removed when no row is selected.
            if (this.m_selectedBox >= 0)
            {
                this.m_boxItems.RemoveAt(this.m_selectedBox);
                this.m_boxItems.UpdateCollection();
                this.FormatCode();
            }
        }

        /// <summary>
        /// Whether a box can be deleted.
        /// </summary>
        private bool CanDeleteBox()
        {
            return this.m_selectedBox >= 0;
        }

        #region Sub-classes

        /// <summary>
        /// Represents a box item.
        /// </summary>
        public class BoxItem : ViewModelBase
        {
            #region Attributes

            // Attributes
            private RatioConstraintViewModel m_parent;
            /// <summary>
            /// Zero-based index of the bar; FormatCode adds 1 when writing it.
            /// </summary>
            private int m_barIndex;
            /// <summary>
            /// Zero-based index of the first box within the bar.
            /// </summary>
            private int m_firstBoxIndex;
            /// <summary>
            /// Zero-based index of the last box; equal to the first index for a single box.
            /// </summary>
            private int m_lastBoxIndex;
            private double m_ratio = 1;
            /// <summary>
            /// Box indices of the current bar, reloaded from the parent whenever BarIndex changes.
            /// </summary>
            private List<int> m_boxes;

            #endregion

            /// <summary>
            /// Represents a box item.
            /// </summary>
            /// <param name="parent"></param>
            public BoxItem(RatioConstraintViewModel parent)
            {
                this.m_parent = parent;
                this.m_barIndex = 0;
                // Assigns the field directly rather than the Boxes property, so construction
                // raises no property change and does not reformat the code.
                this.m_boxes = this.m_parent.GetBoxIndices(this.m_barIndex);
            }

            #region Properties

            /// <summary>
            /// List of bars.
            /// </summary>
            public System.Collections.ObjectModel.ObservableCollection<string> Bars
            {
                get { return this.m_parent.Bars; }
            }


            /// <summary>
            /// Index of current bar.
            /// </summary>
            public int BarIndex
            {
                get
                {
                    return this.m_barIndex;
                }
                set
                {
                    this.m_barIndex = value;
                    this.OnPropertyChanged("BarIndex");
                    // The Boxes setter also calls FormatCode, so one bar change reformats the code
                    // several times; the last call runs after the indices are reset.
                    this.Boxes = this.m_parent.GetBoxIndices(this.m_barIndex);
                    if (this.Boxes.Count > 0)
                    {
                        // The chained assignment sets LastBoxIndex and then FirstBoxIndex to the
                        // first box, each setter reformatting the code; if the bar has no boxes,
                        // both keep their previous values.
                        this.FirstBoxIndex = this.LastBoxIndex = 0;
                    }
                    this.m_parent.FormatCode();
                }
            }

            /// <summary>
            /// Index of first box.
            /// </summary>
            public int FirstBoxIndex
            {
                get
                {
                    return this.m_firstBoxIndex;
                }
                set
                {
                    this.m_firstBoxIndex = value;
                    this.OnPropertyChanged("FirstBoxIndex");
                    // Each setter refreshes the parent's Code so the shown statement follows every
                    // edit.
                    this.m_parent.FormatCode();
                }
            }

            /// <summary>
            /// Index of last box, which can be equal to the first box index.
            /// </summary>
            public int LastBoxIndex
            {
                get
                {
                    return this.m_lastBoxIndex;
                }
                set
                {
                    this.m_lastBoxIndex = value;
                    this.OnPropertyChanged("LastBoxIndex");
                    this.m_parent.FormatCode();
                }
            }

            /// <summary>
            /// List of boxes.
            /// </summary>
            public List<int> Boxes
            {
                get { return this.m_boxes; }
                set
                {
                    this.m_boxes = value;
                    this.OnPropertyChanged("Boxes");
                    this.m_parent.FormatCode();
                }
            }


            /// <summary>
            /// The ratio value.
            /// </summary>
            public double Ratio
            {
                get
                {
                    return this.m_ratio;
                }
                set
                {
                    this.m_ratio = value;
                    this.OnPropertyChanged("Ratio");
                    // The new ratio goes into the right-hand side of the statement at this item's
                    // position.
                    this.m_parent.FormatCode();
                }
            }

            #endregion
        }

        #endregion
    }
}
