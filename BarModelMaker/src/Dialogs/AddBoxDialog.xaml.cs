using BarModelMaker.ViewModels;

namespace BarModelMaker.Dialogs
{
    /// <summary>
    /// Asks for the bar, size, colours and label of a new box.
    /// </summary>
    public partial class AddBoxDialog : EditDialog
    {
        public AddBoxDialog(AddBoxViewModel viewModel)
        {
            InitializeComponent();
            Attach(viewModel);
        }
    }
}
