using System.Windows.Controls;
using BarModelMaker.ViewModels;

namespace BarModelMaker.Views
{
    /// <summary>
    /// The BML editor beside the drawing of its model, with the statement buttons and the errors.
    /// </summary>
    public partial class BarModelEditor : UserControl
    {
        public BarModelEditor()
        {
            InitializeComponent();

            // As ModelPlayer does it: the view model needs the named parts made above.
            ViewModel = new ModelEditorViewModel(this, plotter, editor);
            DataContext = ViewModel;
        }

        public ModelEditorViewModel ViewModel { get; private set; }

        private void OnErrorSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ViewModel.OnErrorSelectionChanged(errorList.SelectedIndex);
        }
    }
}
