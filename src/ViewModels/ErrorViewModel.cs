/*
 * Supplies the title and two text lines of an error dialog, chosen from an error kind, and asks
 * the dialog host to close when OK is pressed. Other view models build it with a kind and pass it
 * to the window service's ShowDialog, which shows it.
 */
using PAS_901.Services;
using PAS_901.Utilities;
using System;

namespace PAS_901.ViewModels
{
    /// <summary>
    /// Implements IDialogRequestClose so that the dialog host can subscribe to CloseRequested.
    /// </summary>
    public class ErrorViewModel : BaseViewModel, IDialogRequestClose
    {
        /// <summary>
        /// Each kind except None selects a fixed title and message pair in the constructor.
        /// </summary>
        public enum ErrorType
        {
            None,
            Connection,
            Calibration_Analog,
            Calibration_Digital,
            Communication,
            Configuration,
            Program
        }
        private string _title;
        private string _errorTextLine1;
        private string _errorTextLine2;
        public string Title
        {
            get { return _title; }
            set
            {
                if (value != _title)
                {
                    _title = value;
                    OnPropertyChanged(nameof(Title));
                }
            }
        }
        public string ErrorTextLine1
        {
            get { return _errorTextLine1; }
            set
            {
                if (value != _errorTextLine1)
                {
                    _errorTextLine1 = value;
                    OnPropertyChanged(nameof(ErrorTextLine1));
                }
            }
        }
        public string ErrorTextLine2
        {
            get { return _errorTextLine2; }
            set
            {
                if (value != _errorTextLine2)
                {
                    _errorTextLine2 = value;
                    OnPropertyChanged(nameof(ErrorTextLine2));
                }
            }
        }
        /// <summary>
        /// A new command is built on each get; it only raises CloseRequested.
        /// </summary>
        public RelayCommand OkButtonCommand
        {
            get { return new RelayCommand(execute => OkButtonPress(), null); }
        }
        public event EventHandler<DialogCloseRequestedEventArgs> CloseRequested;
        public ErrorViewModel(ErrorType errorType)
        {
            // Every listed kind except None sets all three texts; None, or any value without a
            // case, leaves them null.
            switch (errorType)
            {
                case ErrorType.None:
                    break;
                case ErrorType.Connection:
                    Title = "Connection Error!";
                    ErrorTextLine1 = "Please verify connection to device";
                    ErrorTextLine2 = "and try again.";
                    break;
                case ErrorType.Calibration_Analog:
                    Title = "Calibration Error!";
                    ErrorTextLine1 = "Analog adjustment value out of range.";
                    ErrorTextLine2 = "Press OK to try again.";
                    break;
                case ErrorType.Calibration_Digital:
                    Title = "Calibration Error!";
                    ErrorTextLine1 = "Digital adjustment value out of range.";
                    ErrorTextLine2 = "Press OK to try again.";
                    break;
                case ErrorType.Communication:
                    Title = "Communication Error!";
                    ErrorTextLine1 = "Device communication error.";
                    ErrorTextLine2 = "Try again or seek technical support.";
                    break;
                case ErrorType.Configuration:
                    Title = "Configuration Error!";
                    ErrorTextLine1 = "Invalid configuration";
                    ErrorTextLine2 = "Settings invalid for device type";
                    break;
                case ErrorType.Program:
                    Title = "Programming Error!";
                    ErrorTextLine1 = "Invalid configuration";
                    ErrorTextLine2 = "Select a valid Index Alignment";
                    break;
            }
        }
        private void OkButtonPress()
        {
            // Passes true as the dialog result. Callers such as ReadDiagBits ignore it, but the
            // success dialog in the commutation screen checks its own result.
            CloseRequested?.Invoke(this, new DialogCloseRequestedEventArgs(true));
        }
    }
}
