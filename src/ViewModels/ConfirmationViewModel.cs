/*
 * Backs a two-choice dialog that shows factory configuration values and a message, and reports the
 * user's choice through CloseRequested. The four Factory properties and TextMessage are bindable
 * fields that raise PropertyChanged only when the new value differs. Both commands only raise the
 * event, true for restore and false for cancel, and leave closing and any restoring to the
 * subscriber.
 */
using PAS_901.Services;
using PAS_901.Utilities;
using System;

namespace PAS_901.ViewModels
{
    public class ConfirmationViewModel : BaseViewModel, IDialogRequestClose
    {
        #region Property Initialization

        /// <summary>
        /// Nullable, so the dialog can show an unset value; nothing in this class assigns it, so it
        /// stays null until a caller does.
        /// </summary>
        private uint? _factoryCPR;
        public uint? FactoryCPR
        {
            get
            {
                return _factoryCPR;
            }

            set
            {
                // Equal values are skipped so no PropertyChanged fires without a real change; the
                // lifted != on uint? treats two nulls as equal, and null versus any number as
                // different.
                if (value != _factoryCPR)
                {
                    _factoryCPR = value;
                    OnPropertyChanged(nameof(FactoryCPR));
                }
            }
        }

        private string _factoryCommPolePairs;
        public string FactoryCommPolePairs
        {
            get
            {
                return _factoryCommPolePairs;
            }

            set
            {
                // String != compares contents ordinally, so assigning an equal string held in a
                // different instance raises no notification.
                if (value != _factoryCommPolePairs)
                {
                    _factoryCommPolePairs = value;
                    OnPropertyChanged(nameof(FactoryCommPolePairs));
                }
            }
        }

        private string _factoryQuadDirection;
        public string FactoryQuadDirection
        {
            get
            {
                return _factoryQuadDirection;
            }

            set
            {
                if (value != _factoryQuadDirection)
                {
                    _factoryQuadDirection = value;
                    OnPropertyChanged(nameof(FactoryQuadDirection));
                }
            }
        }

        private string _factoryWaveformCode;
        public string FactoryWaveformCode
        {
            get
            {
                return _factoryWaveformCode;
            }

            set
            {
                if(value != _factoryWaveformCode)
                {
                    _factoryWaveformCode = value;
                    OnPropertyChanged(nameof(FactoryWaveformCode));
                }
            }
        }

        private string _textMessage;
        public string TextMessage
        {
            get
            {
                return _textMessage;
            }

            set
            {
                if (value != _textMessage)
                {
                    _textMessage = value;
                    OnPropertyChanged(nameof(TextMessage));
                }
            }
        }

        #endregion //Property Initialization

        /// <summary>
        /// A new RelayCommand is built on every read of this property, and its action only signals
        /// the choice; no configuration is touched here.
        /// </summary>
        public RelayCommand RestoreConfigurationCommand
        {
            get
            {
                return new RelayCommand(execute =>
                {
                    RestoreFactoryConfiguration();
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

        /// <summary>
        /// TextMessage starts as an empty string rather than null; the factory values are left
        /// unset.
        /// </summary>
        public ConfirmationViewModel()
        {
            TextMessage = string.Empty;
        }

        public event EventHandler<DialogCloseRequestedEventArgs> CloseRequested;

        private void RestoreFactoryConfiguration()
        {
            // With no subscriber the null-conditional call does nothing, so the dialog stays open;
            // true marks the restore choice.
            CloseRequested?.Invoke(this, new DialogCloseRequestedEventArgs(true));
        }

        private void Cancel()
        {
            // false lets the subscriber tell a cancel apart from a restore.
            CloseRequested?.Invoke(this, new DialogCloseRequestedEventArgs(false));
        }
    }
}
