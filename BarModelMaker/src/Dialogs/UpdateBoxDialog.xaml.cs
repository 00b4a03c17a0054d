using BarModelMaker.ViewModels;

namespace BarModelMaker.Dialogs
{
    /// <summary>
    /// Asks for the new fill and stroke style of boxes.
    /// </summary>
    public partial class UpdateBoxDialog : EditDialog
    {
        public UpdateBoxDialog(UpdateBoxViewModel viewModel)
        {
            InitializeComponent();
            Attach(viewModel);
        }
    }
}
