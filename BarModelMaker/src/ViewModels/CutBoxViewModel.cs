/*
 * Edits one "cut box" statement: the user picks a bar, a range of boxes, and either a parts/ratio
 * text (mode "Into") or a size (any other mode). Every setter rebuilds the statement text through
 * FormatCode. Changing the bar refills Boxes from GetBoxIndices. The first and last box indices
 * stay ordered because each setter adjusts the other. Mode also switches which input is visible
 * and whether a last box may be chosen, and CanAccept checks the inputs for the active mode.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows;
using CoreMVVM.ViewModels;
using CoreMVVM.Commands;
using BarModel;
using BarModelUI.ViewModels;

namespace BarModelMaker.ViewModels
{
    public class CutBoxViewModel : EditStatementViewModel
    {
        public CutBoxViewModel(BMModel model)
            : base(model)
        {
            // The box list is filled for the bar index the base holds after its constructor, and
            // the statement text is built once so Code has a value before any property is edited.
            var list = GetBoxIndices(this.BarIndex);
            m_boxes = new ObservableCollection<int>(list);
            FormatCode();
        }

        public override int BarIndex
        {
            get
            {
                return base.BarIndex;
            }
            set
            {
                // The new bar's box list is built and published as a fresh collection before the
                // value is handed to the base.
                var list = GetBoxIndices(value);
                this.Boxes = new ObservableCollection<int>(list);
                base.BarIndex = value;
            }
        }
        private ObservableCollection<int> m_boxes;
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

        private int m_firstBoxIndex;
        public int FirstBoxIndex
        {
            get
            {
                return m_firstBoxIndex;
            }
            set
            {
                m_firstBoxIndex = value;
                // Keeps first <= last by pulling the last index up. Setting FirstBoxIndex to 3
                // while LastBoxIndex is 1 sets LastBoxIndex to 3. That inner setter finds 3 > 3
                // false, so the setters don't recurse further. FormatCode runs once inside it and
                // again below.
                if (m_lastBoxIndex < m_firstBoxIndex)
                {
                    this.LastBoxIndex = m_firstBoxIndex;
                }
                OnPropertyChanged("FirstBoxIndex");
                FormatCode();
            }
        }

        private int m_lastBoxIndex;
        public int LastBoxIndex
        {
            get
            {
                return m_lastBoxIndex;
            }
            set
            {
                m_lastBoxIndex = value;
                // This mirrors the FirstBoxIndex rule: setting LastBoxIndex below the first index
                // pulls the first index down to match, so first 4 with last set to 2 leaves both
                // at 2.
                if (m_firstBoxIndex > m_lastBoxIndex)
                {
                    this.FirstBoxIndex = m_lastBoxIndex;
                }
                OnPropertyChanged("LastBoxIndex");
                FormatCode();
            }
        }

        private string m_mode = "Into";
        public string Mode
        {
            get
            {
                return m_mode;
            }
            set
            {
                m_mode = value;
                // Only the exact text "Into" selects the parts/ratio form; every other value
                // selects the size form. Each Visibility setter below also calls FormatCode, so
                // one Mode change rebuilds the code text several times.
                if (m_mode == "Into")
                {
                    this.PartsVisibility = Visibility.Visible;
                    this.FromSideVisibility = Visibility.Collapsed;
                    this.AllowLastBox = true;
                }
                else
                {
                    this.PartsVisibility = Visibility.Collapsed;
                    this.FromSideVisibility = Visibility.Visible;
                    // Turning off the last box doesn't reset LastBoxIndex; the non-Into branches
                    // of FormatCode and CanAccept simply ignore it.
                    this.AllowLastBox = false;
                }
                OnPropertyChanged("Mode");
                FormatCode();
            }
        }

        private bool m_allowLastBox = true;
        public bool AllowLastBox
        {
            get
            {
                return m_allowLastBox;
            }
            set
            {
                m_allowLastBox = value;
                OnPropertyChanged("AllowLastBox");
            }
        }

        private Visibility m_partsVisibility = Visibility.Visible;
        public Visibility PartsVisibility
        {
            get
            {
                return m_partsVisibility;
            }
            set
            {
                m_partsVisibility = value;
                OnPropertyChanged("PartsVisibility");
                FormatCode();
            }
        }

        private Visibility m_fromSideVisibility = Visibility.Collapsed;
        public Visibility FromSideVisibility
        {
            get
            {
                return m_fromSideVisibility;
            }
            set
            {
                m_fromSideVisibility = value;
                OnPropertyChanged("FromSideVisibility");
                FormatCode();
            }
        }

        private string m_partsOrRatio;
        public string PartsOrRatio
        {
            get
            {
                return m_partsOrRatio;
            }
            set
            {
                m_partsOrRatio = value;
                OnPropertyChanged("PartsOrRatio");
                FormatCode();
            }
        }

        private double m_size;
        public double Size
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

        #region Overridden Methods

        protected override bool CanAccept()
        {
            // Both modes require non-negative bar and first-box indices. The last box isn't
            // checked here; its setters keep it at or above the first. Into also needs a valid
            // parts/ratio text, and other modes need a size above zero.
            if (m_mode == "Into")
            {
                return (this.BarIndex >= 0 && m_firstBoxIndex >= 0 && IsValidPartsOrRatio(m_partsOrRatio));
            }
            else
            {
                return (this.BarIndex >= 0 && m_firstBoxIndex >= 0 && m_size > 0);
            }
        }

        /// <summary>
        /// Accepts a single positive number such as "3", or positive numbers joined by colons such
        /// as "2:3" or "1 : 2". Null, empty, "0", ":2", "2:" and "2::3" are rejected; the last
        /// fails because the empty piece between the colons doesn't parse.
        /// </summary>
        private bool IsValidPartsOrRatio(string str)
        {
            if (!string.IsNullOrEmpty(str))
            {
                if (str.Contains(':'))
                {
                    if (str.StartsWith(":") || str.EndsWith(":"))
                    {
                        return false;
                    }
                    else
                    {
                        var items = str.Split(':');
                        foreach (var item in items)
                        {
                            double d = 0;
                            // Each piece is trimmed and must parse as a number greater than zero;
                            // the first failing piece ends the check.
                            if (!double.TryParse(item.Trim(), out d) || d <= 0)
                            {
                                return false;
                            }
                        }
                        return true;
                    }
                }
                else
                {
                    double d = 0;
                    return (double.TryParse(str, out d) && d > 0);
                }
            }
            else
            {
                return false;
            }
        }

        public override void FormatCode()
        {
            if (m_mode == "Into")
            {
                // Box indices are stored zero-based and written one-based. With BarIndex 0, boxes
                // 1 to 3 and parts "2:3", this gives "cut box[1, 2 to 4] into 2:3". When first and
                // last match, the range collapses to "cut box[1, 2] into 2:3".
                if (m_firstBoxIndex != m_lastBoxIndex)
                {
                    this.Code = string.Format("cut box[{0}, {1} to {2}] into {3}", this.BarIndex + 1, m_firstBoxIndex + 1, m_lastBoxIndex + 1, this.m_partsOrRatio);
                }
                else
                {
                    this.Code = string.Format("cut box[{0}, {1}] into {2}", this.BarIndex + 1, m_firstBoxIndex + 1, this.m_partsOrRatio);
                }
            }
            else
            {
                // Size is written with a decimal point, as BML reads it.
                this.Code = string.Format(CultureInfo.InvariantCulture, "cut box[{0}, {1}] {2} size={3}",this.BarIndex + 1, m_firstBoxIndex + 1, m_mode.ToLower(), this.m_size);
            }
        }

        #endregion
    }
}
