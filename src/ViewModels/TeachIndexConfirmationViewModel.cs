/*
 * Backs a confirm-or-cancel dialog for a teach-index step: TeachIndexCommand raises CloseRequested
 * with true and CancelCommand with false, and with no subscriber either press does nothing. It
 * holds no state, and each read of a command property builds a new RelayCommand.
 */
using PAS_901.Services;
using PAS_901.Utilities;
using System;

namespace PAS_901.ViewModels
{
    public class TeachIndexConfirmationViewModel : BaseViewModel, IDialogRequestClose
    {
        public RelayCommand TeachIndexCommand
        {
            get
            {
                return new RelayCommand(execute =>
                {
                    TeachIndex();
                }, null);
            }
        }

        public RelayCommand CancelCommand
        {
            get
            {
                return new RelayCommand(execute =>
                {
                    Cancel();
                }, null);
            }
        }

        public event EventHandler<DialogCloseRequestedEventArgs> CloseRequested;

        private void TeachIndex()
        {
            CloseRequested?.Invoke(this, new DialogCloseRequestedEventArgs(true));
        }

        private void Cancel()
        {
            CloseRequested?.Invoke(this, new DialogCloseRequestedEventArgs(false));
        }
    }
}
