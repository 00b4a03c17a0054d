using BarModelMaker.ViewModels;

namespace BarModelMaker.Dialogs
{
    /// <summary>
    /// Asks which boxes to shift and to which bar.
    /// </summary>
    public partial class ShiftBoxDialog : EditDialog
    {
        public ShiftBoxDialog(ShiftBoxViewModel viewModel)
        {
            InitializeComponent();
            Attach(viewModel);
        }
    }
}
