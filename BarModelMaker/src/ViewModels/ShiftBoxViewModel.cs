using BarModel;

namespace BarModelMaker.ViewModels
{
    /// <summary>
    /// Builds "shift box[1, 2] to bar[2]" or "shift box[1, 2 to 3] to bar[2]".
    /// </summary>
    public class ShiftBoxViewModel : BoxRangeViewModel
    {
        // A shift needs two bars, so the second bar is the first target offered.
        private int m_targetBarIndex = 1;

        public ShiftBoxViewModel(BMModel model)
            : base(model)
        {
            FormatCode();
        }

        public int TargetBarIndex
        {
            get
            {
                return m_targetBarIndex;
            }
            set
            {
                m_targetBarIndex = value;
                OnPropertyChanged("TargetBarIndex");
                FormatCode();
            }
        }

        /// <summary>
        /// A box can only be shifted to another bar.
        /// </summary>
        protected override bool CanAccept()
        {
            return this.HasBox && m_targetBarIndex >= 0 && m_targetBarIndex != this.BarIndex;
        }

        public override void FormatCode()
        {
            this.Code = string.Format("shift {0} to bar[{1}]", FormatBoxes(), m_targetBarIndex + 1);
        }
    }
}
