/*
 * Provides shared view-model plumbing: derived classes raise PropertyChanged through
 * OnPropertyChanged, and the exit command runs OnClosingRequest, which notifies listeners,
 * disposes the view model and then shuts the application down.
 */
using System;
using System.ComponentModel;
using System.Windows;
using PAS_901.Utilities;

namespace PAS_901.ViewModels
{
    public class BaseViewModel : INotifyPropertyChanged
    {
        // Properties
        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler ClosingRequest;

        // Button Commands
        public RelayCommand ExitApplicationCommand => new RelayCommand(execute => OnClosingRequest());

        // Event Handling
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void OnClosingRequest()
        {
            ClosingRequest?.Invoke(this, EventArgs.Empty);
            // Dispose runs after listeners are told, so overrides such as unsubscribing finish
            // before shutdown.
            Dispose();
            Application.Current.Shutdown();
        }

        public virtual void Dispose() { }
    }
}
