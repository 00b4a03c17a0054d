using BarModelMaker.ViewModels;

namespace BarModelMaker.Dialogs
{
    /// <summary>
    /// Asks for the boxes and numbers on each side of a sum.
    /// </summary>
    public partial class AdditiveConstraintDialog : EditDialog
    {
        public AdditiveConstraintDialog(AdditiveConstraintViewModel viewModel)
        {
            InitializeComponent();
            Attach(viewModel);
        }
    }
}
