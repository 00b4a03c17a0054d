using BarModelMaker.ViewModels;

namespace BarModelMaker.Dialogs
{
    /// <summary>
    /// Asks for the boxes, title and place of a box label.
    /// </summary>
    public partial class AddBoxLabelDialog : EditDialog
    {
        public AddBoxLabelDialog(AddBoxLabelViewModel viewModel)
        {
            InitializeComponent();
            Attach(viewModel);
        }
    }
}
