using System.Windows;
using CoreMVVM.ViewModels;

namespace BarModelMaker.Dialogs
{
    /// <summary>
    /// Base of the dialogs: shows its view model and closes with the result that the view model's
    /// close request carries (true for OK, false for Cancel).
    /// </summary>
    public class EditDialog : Window
    {
        public EditDialog()
        {
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            ShowInTaskbar = false;
        }

        protected void Attach(ViewModelBase viewModel)
        {
            DataContext = viewModel;
            viewModel.CloseRequest += (sender, e) => DialogResult = e.Result;
        }
    }
}
