using System.Windows;
using CoreMVVM.ViewModels;
using BarModelMaker.ViewModels;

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

    public partial class AddBarDialog : EditDialog
    {
        public AddBarDialog(AddBarViewModel viewModel) { InitializeComponent(); Attach(viewModel); }
    }

    public partial class AddBoxDialog : EditDialog
    {
        public AddBoxDialog(AddBoxViewModel viewModel) { InitializeComponent(); Attach(viewModel); }
    }

    public partial class AddBoxLabelDialog : EditDialog
    {
        public AddBoxLabelDialog(AddBoxLabelViewModel viewModel) { InitializeComponent(); Attach(viewModel); }
    }

    public partial class AddSideLabelDialog : EditDialog
    {
        public AddSideLabelDialog(AddSideLabelViewModel viewModel) { InitializeComponent(); Attach(viewModel); }
    }

    public partial class CutBoxDialog : EditDialog
    {
        public CutBoxDialog(CutBoxViewModel viewModel) { InitializeComponent(); Attach(viewModel); }
    }

    public partial class ShiftBoxDialog : EditDialog
    {
        public ShiftBoxDialog(ShiftBoxViewModel viewModel) { InitializeComponent(); Attach(viewModel); }
    }

    public partial class UpdateBoxDialog : EditDialog
    {
        public UpdateBoxDialog(UpdateBoxViewModel viewModel) { InitializeComponent(); Attach(viewModel); }
    }

    public partial class RatioConstraintDialog : EditDialog
    {
        public RatioConstraintDialog(RatioConstraintViewModel viewModel) { InitializeComponent(); Attach(viewModel); }
    }

    public partial class AdditiveConstraintDialog : EditDialog
    {
        public AdditiveConstraintDialog(AdditiveConstraintViewModel viewModel) { InitializeComponent(); Attach(viewModel); }
    }

    public partial class OptionsDialog : EditDialog
    {
        public OptionsDialog(OptionsViewModel viewModel) { InitializeComponent(); Attach(viewModel); }
    }
}
