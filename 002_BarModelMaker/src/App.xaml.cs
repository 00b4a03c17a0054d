using System.Windows;

namespace BarModelMaker
{
    public partial class App : Application
    {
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
