/*
 * Shows windows for view models by looking up the window type that was registered for each view
 * model type, and reports the window it currently tracks.
 */
using PAS_901.ViewModels;
using System;
using System.Windows;

namespace PAS_901.Services
{
    /// <summary>
    /// Shows the windows that belong to view models.
    /// </summary>
    public interface IWindowService
    {
        Window CurrentWindow { get; }

        event EventHandler CloseRequested;

        void RegisterWindowMapping<TViewModel, TView>()
            where TViewModel : BaseViewModel
            where TView : Window;

        void ShowWindow<TViewModel>(TViewModel viewModel) where TViewModel : BaseViewModel;

        /// <summary>
        /// Only view models that raise CloseRequested can be shown this way, and the result is a
        /// nullable WPF-style dialog result.
        /// </summary>
        bool? ShowDialog<TViewModel>(TViewModel viewModel) where TViewModel : IDialogRequestClose;

        void ActivateWindow<TViewModel>(TViewModel viewModel) where TViewModel : BaseViewModel;

        void CloseWindow();
    }
}
