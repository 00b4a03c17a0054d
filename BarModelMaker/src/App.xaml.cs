using System.Windows;

namespace BarModelMaker
{
    public partial class App : Application
    {
        /// <summary>
        /// The dialogs' number boxes update their view model on every key. Set before any text box
        /// exists, so that a box keeps what is typed: "2." stays "2." instead of turning into "2".
        /// </summary>
        public App()
        {
            FrameworkCompatibilityPreferences.KeepTextBoxDisplaySynchronizedWithTextProperty = false;
        }

        /// <summary>
        /// Loads the saved options before the main window opens and draws with them.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            ApplicationOptions.LoadOptions();
            base.OnStartup(e);
        }
    }
}
