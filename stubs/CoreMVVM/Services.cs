// Stand-in for CoreMVVM's dialog services (no registry here serves CoreMVVM): the message box and
// the open and save file dialogs, on WPF's MessageBox and the Microsoft.Win32 file dialogs.
using System.Windows;
using Microsoft.Win32;

namespace CoreMVVM.Services
{
    /// <summary>
    /// Puts WPF's MessageBox and the Microsoft.Win32 open and save dialogs behind three interfaces;
    /// each dialog service stores the dialog's FileName after it closes, whatever the result.
    /// </summary>
    public interface IMessageBoxService
    {
        MessageBoxResult Show(string text, string caption, MessageBoxButton buttons);
    }

    public interface IOpenFileService
    {
        string Filter { get; set; }
        string OpenedFileName { get; }
        bool? ShowDialog(Window owner);
    }

    public interface ISaveFileService
    {
        string Filter { get; set; }
        string SavedFileName { get; }
        bool? ShowDialog(Window owner);
    }

    public class MessageBoxService : IMessageBoxService
    {
        public MessageBoxResult Show(string text, string caption, MessageBoxButton buttons)
        {
            return MessageBox.Show(text, caption, buttons);
        }
    }

    public class OpenFileService : IOpenFileService
    {
        public string Filter { get; set; }
        public string OpenedFileName { get; private set; }

        public bool? ShowDialog(Window owner)
        {
            var dialog = new OpenFileDialog { Filter = Filter };
            bool? result = dialog.ShowDialog(owner);
            OpenedFileName = dialog.FileName;
            return result;
        }
    }

    public class SaveFileService : ISaveFileService
    {
        public string Filter { get; set; }
        public string SavedFileName { get; private set; }

        public bool? ShowDialog(Window owner)
        {
            var dialog = new SaveFileDialog { Filter = Filter };
            bool? result = dialog.ShowDialog(owner);
            SavedFileName = dialog.FileName;
            return result;
        }
    }
}
