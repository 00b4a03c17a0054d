namespace BarModelUI.Views {

using System.Windows.Controls;

/// <summary>
/// Interaction logic for ModelPlotter.xaml
/// </summary>
public partial class ModelPlotter : UserControl {

	public ModelPlotter() {
		SnapsToDevicePixels = true;

		InitializeComponent();
	}

	public void RedrawModel(BarModel.BMModel model) {
		m_model = model;

		// Model may not have finished loading yet so wait until it has
		if (!IsLoaded) {
			// Loaded priority runs after loading completes, so LayoutModel sees the final canvas.
			Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Loaded, (System.Action)(() => LayoutModel()));
			return;
		}

		LayoutModel();
	}

	public void Clear() {
		canvas.Children.Clear();
	}

	private void LayoutModel() {
		// Nothing is drawn until a model has been supplied, including on size changes before then.
		if (m_model == null) return;

		// Removes the previous drawing so that each layout never stacks on the old one.
		canvas.Children.Clear();

		VisualModelBuilder vmb = new VisualModelBuilder();
		vmb.Layout(m_model, canvas, PlotterSettings.GetLayoutParameters());

		scrollViewer.ScrollToBottom();
	}

	private void OnSizeChanged(object sender, System.Windows.SizeChangedEventArgs e) {
		// Any resize lays out the current model again using the new size.
		RedrawModel(m_model);
	}

	private BarModel.BMModel m_model;
}

} // namespace BarModelUI.Views
