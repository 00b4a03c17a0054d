/*
 * Sets up a panel with a text editor and a plotter. Before InitializeComponent it loads a
 * highlighting definition from an embedded XSHD resource and registers it as Bml for .bml files,
 * so the definition is present when the XAML is parsed. It then creates a ModelPlayerViewModel
 * over the plotter and editor and makes it the DataContext for bindings.
 */
namespace BarModelUI.Views {

using System;
using System.Reflection;
using System.Windows.Controls;
using ICSharpCode.AvalonEdit.Highlighting;
using ICSharpCode.AvalonEdit.Highlighting.Xshd;
using System.Xml;
using BarModelUI.ViewModels;
using System.Windows;

/// <summary>
/// Interaction logic for ModelPlayer.xaml
/// </summary>
public partial class ModelPlayer : UserControl {

	private Window m_mainWindow;

	public ModelPlayer() {
		// A missing resource yields a null stream, so construction throws rather than carrying on
		// without highlighting. Registration repeats for every new ModelPlayer.
		using (System.IO.Stream s = typeof(ModelPlayer).Assembly.GetManifestResourceStream("BarModelUI.BmlHighlighting.xshd")) {
			if (s == null)
				throw new InvalidOperationException("Could not find embedded resource");
			using (XmlReader reader = new XmlTextReader(s)) {
				var xshd = HighlightingLoader.Load(reader, HighlightingManager.Instance);
				HighlightingManager.Instance.RegisterHighlighting("Bml", new[] { ".bml" }, xshd);
			}
		}

		InitializeComponent();

		ViewModel = new ModelPlayerViewModel(this, plotter, textEditor);
		DataContext = ViewModel;
	}

	public ModelPlayerViewModel ViewModel { get; private set; }
}

} // namespace BarModelUI.Views
