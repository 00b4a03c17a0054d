/*
 * Base for the statement-editing dialogs. It holds the model, a list of bar captions, the chosen
 * bar index and the generated Code, and exposes OK and Cancel commands. Subclasses supply
 * FormatCode, which their setters call to rewrite Code, and CanAccept, which enables the OK
 * command. Accepting or cancelling raises a close request with true or false.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using CoreMVVM.ViewModels;
using CoreMVVM.Commands;
using BarModel;

namespace BarModelMaker.ViewModels
{
    public abstract class EditStatementViewModel : ViewModelBase
    {
        private ObservableCollection<string> m_bars = null;
        private int m_barIndex = 0;
        protected string m_code = null;
        private DelegateCommand m_ok = null;
        private DelegateCommand m_cancel = null;

        public BMModel Model { get; private set; }

        public EditStatementViewModel(BMModel model)
        {
            Model = model;

            // Model must be set first, because GetBars reads its bar list.
            string[] bars = GetBars();

            m_bars = new ObservableCollection<string>(bars);
            m_barIndex = 0;
        }

        public ICommand OKCommand
        {
            get
            {
                if (m_ok == null)
                {
                    // The command is created on first use and asks the subclass's CanAccept
                    // whether it may run.
                    m_ok = new DelegateCommand(_Accept, _CanAccept);
                }

                return m_ok;
            }
        }

        public ICommand CancelCommand
        {
            get
            {
                if (m_cancel == null)
                {
                    m_cancel = new DelegateCommand(_Cancel, _CanCancel);
                }

                return m_cancel;
            }
        }

        public string Code
        {
            get
            {
                return m_code;
            }
            set
            {
                m_code = value;
                OnPropertyChanged("Code");
            }
        }

        public ObservableCollection<string> Bars
        {
            get
            {
                return m_bars;
            }
        }

        public virtual int BarIndex
        {
            get
            {
                return m_barIndex;
            }
            // Setting the bar index reformats the statement; subclasses can override this setter
            // to refresh data tied to the bar.
            set
            {
                m_barIndex = value;
                OnPropertyChanged("BarIndex");
                FormatCode();
            }
        }

        public abstract void FormatCode();

        protected virtual void Accept()
        {
            RaiseCloseRequest(true);
        }

        protected virtual void Cancel()
        {
	        RaiseCloseRequest(false);
        }

        protected abstract bool CanAccept();

        protected virtual bool CanCancel()
        {
            return true;
        }

        // Helpers

        protected string[] GetBars()
        {
            string[] bars = new string[Model.Bars.Count];
            for (int i = 0; i < Model.Bars.Count; ++i)
            {
                BMBar bar = Model.Bars[i];
                // Bars are captioned by one-based position, with the title in parentheses when
                // present: a first bar titled Apples gives 1 (Apples), and an untitled second bar
                // gives 2.
                if (!String.IsNullOrEmpty(bar.Title))
                {
                    bars[i] = String.Format("{0} ({1})", i + 1, bar.Title);
                }
                else
                {
                    bars[i] = (i + 1).ToString();
                }
            }

            return bars;
        }

        protected List<int> GetBoxIndices(int barIndex)
        {
            // An index past the last bar yields an empty list. Otherwise the values are one-based
            // counters rather than the boxes themselves: a bar with four atomic boxes gives 1, 2,
            // 3, 4.
            if (Model.Bars.Count > barIndex)
            {
                BMBar bar = Model.Bars[barIndex];
                List<int> boxes = new List<int>();
                int i = 1;
                foreach (var box in bar.AtomicBoxes)
                {
                    boxes.Add(i++);
                }

                return boxes;
            }

            return new List<int>();
        }

        /// <summary>
        /// These private wrappers hand the protected virtual and abstract members to the
        /// DelegateCommand instances.
        /// </summary>
        private void _Accept()
        {
            Accept();
        }

        private bool _CanAccept()
        {
            return CanAccept();
        }

        private void _Cancel()
        {
            Cancel();
        }

        private bool _CanCancel()
        {
            return CanCancel();
        }
    }
}
