namespace PAS_901.Services
{
    using PAS_901.ViewModels;
    using System;
    using System.ComponentModel;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;

    public class DialogCloseRequestedEventArgs : EventArgs
    {
        public bool? DialogResult { get; }

        public DialogCloseRequestedEventArgs(bool? dialogResult)
        {
            DialogResult = dialogResult;
        }
    }

    /// <summary>
    /// Creates WPF windows from view model types registered in WindowMappings and tracks the last
    /// non-modal one.
    /// </summary>
    public class WindowService : IWindowService
    {
        public static IDictionary<Type, Type> WindowMappings;

        /// <summary>
        /// Gets the current window in view.
        /// </summary>
        public Window CurrentWindow { get; private set; }

        /// <summary>
        /// Occurs on window closing
        /// </summary>
        public event EventHandler CloseRequested;

        public WindowService()
        {
            // The map is static but replaced by every new WindowService, so mappings registered
            // through an earlier instance are lost.
            WindowMappings = new Dictionary<Type, Type>();
        }

        /// <summary>
        /// Associates a ViewModel with a View.
        /// </summary>
        /// <typeparam name="TViewModel">Type of ViewModel.</typeparam>
        /// <typeparam name="TView">Type of View.</typeparam>
        public void RegisterWindowMapping<TViewModel, TView>()
             where TViewModel : BaseViewModel
             where TView : Window
        {
            // Each view model type may be mapped only once; a second registration throws.
            if (WindowMappings.ContainsKey(typeof(TViewModel)))
                throw new ArgumentException($"Type {typeof(TViewModel)} is already mapped to type {typeof(TView)}");

            WindowMappings.Add(typeof(TViewModel), typeof(TView));
        }

        /// <summary>
        /// Associates a ViewModel with a View.  
        /// </summary>
        /// <typeparam name="TViewModel">Type of ViewModel.</typeparam>
        /// <param name="viewModel">ViewModel instance to associate.</param>
        public void ShowWindow<TViewModel>(TViewModel viewModel)
            where TViewModel : BaseViewModel
        {
            // The indexer throws KeyNotFoundException for a view model type that was never
            // registered.
            Type type = WindowMappings[typeof(TViewModel)];

            // Overwrites CurrentWindow, so CloseWindow only reaches the window shown last.
            CurrentWindow = (Window)Activator.CreateInstance(type);
            CancelEventHandler handler = null;
            // The handler detaches itself on the first Closing, so CloseRequested is raised once
            // per window. The CancelEventArgs is passed on as the event args.
            handler = (sender, e) =>
            {
                ((Window)sender).Closing -= handler;
                CloseRequested?.Invoke(sender, e);
            };

            CurrentWindow.Closing += handler;
            CurrentWindow.DataContext = viewModel;
            CurrentWindow.Show();
        }

        /// <summary>
        /// Associates a ViewModel with a View.
        /// </summary>
        /// <typeparam name="TViewModel">Type of ViewModel.</typeparam>
        /// <param name="viewModel">ViewModel instance to associate.</param>
        public bool? ShowDialog<TViewModel>(TViewModel viewModel)
            where TViewModel : IDialogRequestClose
        {
            // The lookup uses the static type argument, not the runtime type of viewModel.
            Type type = WindowMappings[typeof(TViewModel)];
            Window dialog = (Window)Activator.CreateInstance(type);

            // subscribe to CloseWindow event
            EventHandler<DialogCloseRequestedEventArgs> handler = null;
            handler = (sender, e) =>
            {
                viewModel.CloseRequested -= handler;

                if (e.DialogResult.HasValue)
                {
                    dialog.DialogResult = e.DialogResult;
                    dialog.Close();
                }
                else
                    dialog.Close();
            };
            viewModel.CloseRequested += handler;
            // Also unsubscribes when the user closes the dialog directly, so the view model holds
            // no reference to a closed window.
            dialog.Closed += (sender, e) => viewModel.CloseRequested -= handler;

            // set dialog data context
            dialog.DataContext = viewModel;

            // display modal dialog
            return dialog.ShowDialog();
        }

        /// <summary>
        /// Associates a ViewModel with a View. This window will be non modal.
        /// </summary>
        /// <typeparam name="TViewModel">Type of ViewModel</typeparam>
        /// <param name="viewModel">ViewModel instance to associate</param>
        public void ActivateWindow<TViewModel>(TViewModel viewModel) where TViewModel : BaseViewModel
        {
            Type type = WindowMappings[typeof(TViewModel)];

            // Reuses an open window whose DataContext is this same view model instance, so the
            // view model never gets two windows; otherwise a new one is created.
            CurrentWindow = Application.Current.Windows.OfType<Window>().FirstOrDefault(window => window.DataContext == viewModel)
                ?? (Window)Activator.CreateInstance(type);

            CurrentWindow.DataContext = viewModel;
            CurrentWindow.Show();
            CurrentWindow.Activate();
        }

        /// <summary>
        /// Closes the current window
        /// </summary>
        public void CloseWindow()
        {
            // Dialogs from ShowDialog are never stored here, so this only closes windows from
            // ShowWindow or ActivateWindow.
            CurrentWindow?.Close();
        }
    }
}
