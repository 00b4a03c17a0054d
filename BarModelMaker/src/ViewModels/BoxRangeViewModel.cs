using System.Collections.ObjectModel;
using BarModel;

namespace BarModelMaker.ViewModels
{
    /// <summary>
    /// Base for the statement dialogs that pick a bar and a run of its boxes, written as
    /// box[b, f] or box[b, f to l] with one-based numbers.
    /// </summary>
    public abstract class BoxRangeViewModel : EditStatementViewModel
    {
        private ObservableCollection<int> m_boxes;
        private int m_firstBoxIndex;
        private int m_lastBoxIndex;

        public BoxRangeViewModel(BMModel model)
            : base(model)
        {
            m_boxes = new ObservableCollection<int>(GetBoxIndices(this.BarIndex));
        }

        public override int BarIndex
        {
            get
            {
                return base.BarIndex;
            }
            set
            {
                // The box list follows the bar before the bar change is announced.
                this.Boxes = new ObservableCollection<int>(GetBoxIndices(value));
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
                // Keeps first <= last, as the other box dialogs do.
                if (m_lastBoxIndex < m_firstBoxIndex)
                {
                    this.LastBoxIndex = m_firstBoxIndex;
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
                    this.FirstBoxIndex = m_lastBoxIndex;
                }
                OnPropertyChanged("LastBoxIndex");
                FormatCode();
            }
        }

        protected bool HasBox
        {
            get { return this.BarIndex >= 0 && m_firstBoxIndex >= 0; }
        }

        protected string FormatBoxes()
        {
            if (m_firstBoxIndex != m_lastBoxIndex)
            {
                return string.Format("box[{0}, {1} to {2}]", this.BarIndex + 1, m_firstBoxIndex + 1, m_lastBoxIndex + 1);
            }

            return string.Format("box[{0}, {1}]", this.BarIndex + 1, m_firstBoxIndex + 1);
        }
    }
}
