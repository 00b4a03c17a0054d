/*
 * Builds the BML update statement for the chosen boxes. Code is rewritten at construction and on
 * each Fill or StrokeStyle change, so the statement shown always matches the current settings.
 * CanAccept adds a non-empty fill to the box check; the stroke style is not checked.
 */
using BarModel;

namespace BarModelMaker.ViewModels
{
    /// <summary>
    /// Builds "update box[1, 2] fill='Red' stroke-style=Dashed"; both settings are always written.
    /// </summary>
    public class UpdateBoxViewModel : BoxRangeViewModel
    {
        /// <summary>
        /// These defaults give a fresh statement ending fill='White' stroke-style=Solid before
        /// anything is picked.
        /// </summary>
        private string m_fill = "White";
        private string m_strokeStyle = "Solid";

        public UpdateBoxViewModel(BMModel model)
            : base(model)
        {
            FormatCode();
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

        protected override bool CanAccept()
        {
            return this.HasBox && !string.IsNullOrEmpty(m_fill);
        }

        public override void FormatCode()
        {
            this.Code = string.Format("update {0} fill='{1}' stroke-style={2}", FormatBoxes(), m_fill, m_strokeStyle);
        }
    }
}
