/*
 * Builds the add-bar statement for the edit dialog, rewriting Code whenever the title changes.
 */
using System;
using CoreMVVM.ViewModels;
using BarModel;

namespace BarModelMaker.ViewModels
{
    public class AddBarViewModel : EditStatementViewModel
    {
        private string m_title = null;

        public AddBarViewModel(BMModel model)
            : base(model)
        {
            // Formatting here gives the dialog a statement before any edit is made.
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

        public override void FormatCode()
        {
            // An empty title drops the title clause: no title gives add bar, and Sales gives add
            // bar title="Sales".
            if (String.IsNullOrEmpty(m_title))
            {
                Code = String.Format("add bar");
            }
            else
            {
                Code = String.Format("add bar title=\"{0}\"", m_title);
            }
        }

        protected override bool CanAccept()
        {
            return true;
        }
    }
}
