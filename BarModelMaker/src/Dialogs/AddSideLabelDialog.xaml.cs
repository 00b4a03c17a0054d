using BarModelMaker.ViewModels;

namespace BarModelMaker.Dialogs
{
    /// <summary>
    /// Asks for the bars and title of a side label.
    /// </summary>
    public partial class AddSideLabelDialog : EditDialog
    {
        public AddSideLabelDialog(AddSideLabelViewModel viewModel)
        {
            InitializeComponent();
            Attach(viewModel);
        }
    }
}
