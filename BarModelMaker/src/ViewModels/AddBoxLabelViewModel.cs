/*
 * Builds the add-label statement that labels one box or a range of boxes in a bar, rewriting Code
 * on every property change. The selectable box numbers follow the chosen bar. The first and last
 * box indices stay ordered, because moving one past the other nudges the other to match. Without a
 * title the dialog shows a prompt instead of a statement and cannot be accepted.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Collections.ObjectModel;
using CoreMVVM.ViewModels;
using BarModel;

namespace BarModelMaker.ViewModels
{
    public class AddBoxLabelViewModel : EditStatementViewModel
    {
        /// <summary>
        /// One-based numbers of the current bar's atomic boxes, rebuilt whenever the bar changes.
        /// </summary>
        private ObservableCollection<int> m_boxes = null;
        private string m_title = null;
        private int m_firstBoxIndex = 0;
        private int m_lastBoxIndex = 0;
        private string m_labelPosition = null;
        private bool m_isSizedLabel = false;
        private double m_labelSize = 0;
        private string m_labelAlignment = null;

        public AddBoxLabelViewModel(BMModel model)
            : base(model)
        {
            // The base constructor has already set the bar index to 0, so the initial list is for
            // the first bar.
            List<int> boxes = GetBoxIndices(BarIndex);
            m_boxes = new ObservableCollection<int>(boxes);
            m_labelPosition = "Above";
            m_labelAlignment = "Right";

            FormatCode();
        }

        public string Title
        {
            get
            {
                return m_title;
            }
            set
            {
                m_title = value;
                OnPropertyChanged("Title");
                FormatCode();
            }
        }

        public override int BarIndex
        {
            get
            {
                return base.BarIndex;
            }
            set
            {
                List<int> boxes = GetBoxIndices(value);
                // The box list is replaced before the base setter stores the index and reformats;
                // the chosen box indices are not reset.
                Boxes = new ObservableCollection<int>(boxes);

                base.BarIndex = value;
            }
        }

        public ObservableCollection<int> Boxes
        {
            get
            {
                return m_boxes;
            }
            set
            {
                m_boxes = value;
                OnPropertyChanged("Boxes");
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
                // Raising the first index above the last pulls the last up to match. That setter
                // then finds the two equal and does not call back, so the pair never loops.
                if (m_lastBoxIndex < m_firstBoxIndex)
                {
                    LastBoxIndex = m_firstBoxIndex;
                }
                OnPropertyChanged("FirstBoxIndex");
                FormatCode();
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
                if (m_firstBoxIndex > m_lastBoxIndex)
                {
                    FirstBoxIndex = m_lastBoxIndex;
                }
                OnPropertyChanged("LastBoxIndex");
                FormatCode();
            }
        }

        public string LabelPosition
        {
            get
            {
                return m_labelPosition;
            }
            set
            {
                m_labelPosition = value;
                OnPropertyChanged("LabelPosition");
                FormatCode();
            }
        }

        public bool IsSizedLabel
        {
            get
            {
                return m_isSizedLabel;
            }
            set
            {
                m_isSizedLabel = value;
                OnPropertyChanged("IsSizedLabel");
                FormatCode();
            }
        }

        public double LabelSize
        {
            get
            {
                return m_labelSize;
            }
            set
            {
                m_labelSize = value;
                OnPropertyChanged("LabelSize");
                FormatCode();
            }
        }

        public string LabelAlignment
        {
            get
            {
                return m_labelAlignment;
            }
            set
            {
                m_labelAlignment = value;
                OnPropertyChanged("LabelAlignment");
                FormatCode();
            }
        }

        protected override bool CanAccept()
        {
            // Only the title is required; the box indices are not checked.
            return !String.IsNullOrEmpty(m_title);
        }

        public override void FormatCode()
        {
            if (String.IsNullOrEmpty(m_title))
            {
                // With no title, Code shows a prompt rather than a statement.
                Code = "Please specify the title";
                return;
            }

            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("add label title=\"{0}\" position={1}", m_title, m_labelPosition);

            // A sized label names only the first box and ignores the last index. With title x,
            // position Above, size 2.5, alignment Right, bar index 0 and first box 1, it gives add
            // label title="x" position=Above size=2.5 alignment=Right to box[1, 2].
            if (m_isSizedLabel)
            {
                // Invariant culture keeps a decimal point in the size whatever the user's locale.
                sb.AppendFormat(CultureInfo.InvariantCulture, " size={0} alignment={1}", m_labelSize, m_labelAlignment);
                sb.AppendFormat(" to box[{0}, {1}]", BarIndex + 1, m_firstBoxIndex + 1);
            }
            else if (m_firstBoxIndex != m_lastBoxIndex)
            {
                // Indices are zero-based here and one-based in the statement, so bar 0 with boxes
                // 1 to 3 prints box[1, 2 to 4].
                sb.AppendFormat(" to box[{0}, {1} to {2}]", BarIndex + 1, m_firstBoxIndex + 1, m_lastBoxIndex + 1);
            }
            else
            {
                sb.AppendFormat(" to box[{0}, {1}]", BarIndex + 1, m_firstBoxIndex + 1);
            }

            Code = sb.ToString();
        }
    }
}
