/*
 * Builds the add-box statement, which appends a box to a bar with an optional size, fill, stroke
 * style and attached label, and rewrites Code on every change. Only values that differ from the
 * defaults set in the constructor are written. Acceptance needs a bar and, when a label is wanted,
 * its title.
 */
using System;
using System.Text;
using CoreMVVM.ViewModels;
using BarModel;
using CoreMVVM.Commands;

namespace BarModelMaker.ViewModels
{
    public class AddBoxViewModel : EditStatementViewModel
    {
        private string m_size;
        private bool m_hasLabel;
        private string m_labelTitle;
        private string m_labelPosition;

        private string m_fill;
        private string m_strokeStyle;

        public AddBoxViewModel(BMModel model)
            : base(model)
        {
            // These defaults are exactly the values FormatCode leaves out of the statement.
            m_fill = "White";
            m_strokeStyle = "Solid";

            m_hasLabel = false;
            m_labelPosition = "Above";

            FormatCode();
        }

        public string Size
        {
            get
            {
                return m_size;
            }
            set
            {
                m_size = value;
                OnPropertyChanged("Size");
                FormatCode();
            }
        }

        public string Fill
        {
            get
            {
                return m_fill;
            }
            set
            {
                m_fill = value;
                OnPropertyChanged("Fill");
                FormatCode();
            }
        }

        public string StrokeStyle
        {
            get
            {
                return m_strokeStyle;
            }
            set
            {
                m_strokeStyle = value;
                OnPropertyChanged("StrokeStyle");
                FormatCode();
            }
        }

        public bool HasLabel
        {
            get
            {
                return m_hasLabel;
            }
            set
            {
                m_hasLabel = value;
                OnPropertyChanged("HasLabel");
                FormatCode();
            }
        }

        public string LabelTitle
        {
            get
            {
                return m_labelTitle;
            }
            set
            {
                m_labelTitle = value;
                OnPropertyChanged("LabelTitle");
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

        public override void FormatCode()
        {
            StringBuilder sb = new StringBuilder("add box");

            if (!String.IsNullOrEmpty(m_size))
            {
                double number;

                // A size that parses as a number in the current culture is written bare and any
                // other text is quoted: 3 gives size=3, and x gives size="x".
                if (Double.TryParse(m_size, out number))
                {
                    sb.AppendFormat(" size={0}", m_size);
                }
                else
                {
                    sb.AppendFormat(" size=\"{0}\"", m_size);
                }
            }

            // Fill is compared case-sensitively, while the stroke style check below ignores case.
            if (Fill != "White")
            {
                sb.AppendFormat(" fill='{0}'", Fill);
            }

            if (String.Compare(StrokeStyle, "Solid", true) != 0)
            {
                sb.AppendFormat(" stroke-style={0}", StrokeStyle);
            }

            // A negative bar index prints ? in place of the one-based bar number.
            sb.AppendFormat(" to bar[{0}]", BarIndex >= 0 ? (BarIndex + 1).ToString() : "?");

            if (m_hasLabel)
            {
                // The position is lowercased, so Above is written as position=above.
                sb.AppendFormat(" with label title=\"{0}\" position={1}", m_labelTitle, m_labelPosition.ToString().ToLower());
            }

            // With size 3, fill Red, a solid stroke, bar index 0 and no label, the result is add
            // box size=3 fill='Red' to bar[1].
            Code = sb.ToString();
        }

        protected override bool CanAccept()
        {
            // Acceptance fails for a negative bar index, the same case FormatCode shows as ?.
            if (BarIndex < 0)
            {
                return false;
            }

            if (m_hasLabel && String.IsNullOrEmpty(m_labelTitle))
            {
                return false;
            }

            return true;
        }
    }
}
