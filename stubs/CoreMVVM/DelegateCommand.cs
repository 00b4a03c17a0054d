// Stand-in for CoreMVVM's DelegateCommand (no registry here serves CoreMVVM).
using System;
using System.Windows.Input;

namespace CoreMVVM.Commands
{
    /// <summary>
    /// Runs an action; can-execute is asked again whenever WPF's CommandManager suggests it.
    /// </summary>
    public class DelegateCommand : ICommand
    {
        private readonly Action m_execute;
        private readonly Func<bool> m_canExecute;

        public DelegateCommand(Action execute, Func<bool> canExecute = null)
        {
            m_execute = execute;
            m_canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return m_canExecute == null || m_canExecute();
        }

        public void Execute(object parameter)
        {
            m_execute();
        }
    }
}
