using BarModelMaker.ViewModels;

namespace BarModelMaker.Dialogs
{
    /// <summary>
    /// Edits the drawing and playing options.
    /// </summary>
    public partial class OptionsDialog : EditDialog
    {
        public OptionsDialog(OptionsViewModel viewModel)
        {
            InitializeComponent();
            Attach(viewModel);
        }
    }
}
