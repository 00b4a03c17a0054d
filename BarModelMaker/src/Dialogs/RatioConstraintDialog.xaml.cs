using BarModelMaker.ViewModels;

namespace BarModelMaker.Dialogs
{
    /// <summary>
    /// Asks for the boxes of a ratio and the number of each.
    /// </summary>
    public partial class RatioConstraintDialog : EditDialog
    {
        public RatioConstraintDialog(RatioConstraintViewModel viewModel)
        {
            InitializeComponent();
            Attach(viewModel);
        }
    }
}
