using System;
using System.ComponentModel;
using System.Windows;
using BarModelMaker.ViewModels;

namespace BarModelMaker
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// True while the view model's close request handler runs, so the Close() it calls goes
        /// through.
        /// </summary>
        private bool m_closeRequested;

        public MainWindow()
        {
            InitializeComponent();

            ViewModel = new MainWindowViewModel(this, editor, player, recentFiles);
            DataContext = ViewModel;
            recentFiles.FileSelected += ViewModel.OpenFile;
        }

        public MainWindowViewModel ViewModel { get; private set; }

        /// <summary>
        /// The X button hands the decision to the view model's close request handler. WPF forbids
        /// Close() while Closing runs, so this close is cancelled and the handler runs right after;
        /// it closes the window itself unless the user cancels.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            if (m_closeRequested)
            {
                return;
            }

            e.Cancel = true;
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // An application shutdown (Exit) closes the window without asking here.
                if (!IsVisible)
                {
                    return;
                }

                m_closeRequested = true;
                ViewModel.RaiseCloseRequest(null);
                m_closeRequested = false;
            }));
        }
    }
}
