/*
 * Backs a two-line error dialog whose default text is set in the constructor. The OK command
 * raises CloseRequested with true for whatever listens through IDialogRequestClose.
 */
using PAS_901.Services;
using PAS_901.Utilities;
using System;

namespace PAS_901.ViewModels
{
    public class ProgramErrorViewModel : BaseViewModel, IDialogRequestClose
    {
        private string _errorTextLine1;

        private string _errorTextLine2;

        public event EventHandler<DialogCloseRequestedEventArgs> CloseRequested;

        /// <summary>
        /// The setter raises PropertyChanged only on an actual change, so reassigning the same text
        /// causes no refresh.
        /// </summary>
        public string ErrorTextLine1
        {
            get => _errorTextLine1;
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
            get => _errorTextLine2;
            set
            {
                if (value != _errorTextLine2)
                {
                    _errorTextLine2 = value;
                    OnPropertyChanged(nameof(ErrorTextLine2));
                }
            }
        }

        public RelayCommand OkButtonCommand => new RelayCommand(execute => OkButtonPress());

        public ProgramErrorViewModel()
        {
            ErrorTextLine1 = "Please verify settings and";

            ErrorTextLine2 = "connections and try again.";
        }

        private void OkButtonPress()
        {
            // Nothing happens if no dialog has subscribed to CloseRequested.
            CloseRequested?.Invoke(this, new DialogCloseRequestedEventArgs(true));
        }
    }
}
