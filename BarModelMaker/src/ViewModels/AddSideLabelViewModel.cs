/*
 * Builds the statement that labels a single bar or a range of bars. It rewrites Code when the
 * title or either bar index changes and keeps the first index no greater than the last.
 */
using System;
using CoreMVVM.ViewModels;
using BarModel;

namespace BarModelMaker.ViewModels
{
    public class AddSideLabelViewModel : EditStatementViewModel
    {
        private string m_title = null;
        private int m_firstBarIndex = 0;
        private int m_lastBarIndex = 0;

        /// <summary>
        /// FormatCode is not called here, so Code stays null until a property is set.
        /// </summary>
        public AddSideLabelViewModel(BMModel model)
            : base(model)
        {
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

        public int FirstBarIndex
        {
            get
            {
                return m_firstBarIndex;
            }
            set
            {
                m_firstBarIndex = value;
                // Raising the first index past the last pulls the last up to the same value; the
                // reverse setter adjusts the first in the same way.
                if (m_lastBarIndex < m_firstBarIndex)
                {
                    LastBarIndex = m_firstBarIndex;
                }
                OnPropertyChanged("FirstBarIndex");
                FormatCode();
            }
        }

        public int LastBarIndex
        {
            get
            {
                return m_lastBarIndex;
            }
            set
            {
                m_lastBarIndex = value;
                if (m_firstBarIndex > m_lastBarIndex)
                {
                    FirstBarIndex = m_lastBarIndex;
                }
                OnPropertyChanged("LastBarIndex");
                FormatCode();
            }
        }

        protected override bool CanAccept()
        {
            return !String.IsNullOrEmpty(m_title) && m_firstBarIndex >= 0 && m_lastBarIndex >= 0;
        }

        public override void FormatCode()
        {
            // Missing values show as ? so that an unfinished statement still displays.
            string title = String.IsNullOrEmpty(m_title) ? "?" : m_title;
            string first = m_firstBarIndex >= 0 ? (m_firstBarIndex + 1).ToString() : "?";
            string last = m_lastBarIndex >= 0 ? (m_lastBarIndex + 1).ToString() : "?";

            // Bar indices print one-based: 0 to 2 with title Total gives add label title="Total"
            // to bar[1 to 3], and equal indices give a single bar.
            if (m_firstBarIndex != m_lastBarIndex)
            {
                Code = String.Format("add label title=\"{0}\" to bar[{1} to {2}]", title,
                    first, last);
            }
            else
            {
                Code = String.Format("add label title=\"{0}\" to bar[{1}]", title,
                    first);
            }
        }
    }
}
