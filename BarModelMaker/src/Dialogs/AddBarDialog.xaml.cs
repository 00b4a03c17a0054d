using BarModelMaker.ViewModels;

namespace BarModelMaker.Dialogs
{
    /// <summary>
    /// Asks for the title of a new bar.
    /// </summary>
    public partial class AddBarDialog : EditDialog
    {
        public AddBarDialog(AddBarViewModel viewModel)
        {
            InitializeComponent();
            Attach(viewModel);
        }
    }
}
