// Stand-in for CoreMVVM's view model base and close request event (no registry here serves
// CoreMVVM), with only the members Bar Model Maker calls.
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace CoreMVVM.Events
{
    /// <summary>
    /// Carries the result the view should close with: true for OK, false for Cancel.
    /// </summary>
    public class CloseRequestEventArgs : EventArgs
    {
        public CloseRequestEventArgs(bool? result)
        {
            Result = result;
        }

        public bool? Result { get; private set; }
    }
}

namespace CoreMVVM.ViewModels
{
    using CoreMVVM.Events;

    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        /// <summary>
        /// One registry of services, shared by every view model.
        /// </summary>
        private static readonly Dictionary<Type, object> s_services = new Dictionary<Type, object>();

        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler<CloseRequestEventArgs> CloseRequest;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Makes the service the one GetService returns for TService.
        /// </summary>
        protected static void RegisterService<TService>(TService service)
        {
            s_services[typeof(TService)] = service;
        }

        public TService GetService<TService>()
        {
            return (TService)s_services[typeof(TService)];
        }

        /// <summary>
        /// Asks the view to close with the given result.
        /// </summary>
        public void RaiseCloseRequest(bool? result)
        {
            CloseRequest?.Invoke(this, new CloseRequestEventArgs(result));
        }
    }
}
