using BarModelMaker.ViewModels;

namespace BarModelMaker.Dialogs
{
    /// <summary>
    /// Asks how to cut a box: into parts, by a ratio or from one side.
    /// </summary>
    public partial class CutBoxDialog : EditDialog
    {
        public CutBoxDialog(CutBoxViewModel viewModel)
        {
            InitializeComponent();
            Attach(viewModel);
        }
    }
}
