using System;
using PAS_901.Models;
using PAS_901.Stores;
using PAS_901.Utilities;
using PAS_901.Services;
using System.Windows;


namespace PAS_901.ViewModels
{
    /// <summary>
    /// Class is used for the Diagnostic Controls.
    /// </summary>
    public class DiagnosticViewModel : BaseViewModel
    {
        #region Private Member Variables

        /// <summary>
        /// Holds the display state of the diagnostic indicators. It reads the shared StatusStore
        /// and re-evaluates every indicator on each StatusChanged event until Dispose unsubscribes.
        /// </summary>
        private readonly PR2DeviceStore _pr2Device;
        private readonly DeviceStore _device;
        private readonly StatusStore _status;
        private readonly PR2ReaderService _pr2ReaderService;
        private Uri _vdcWarningImageUri;
        private Uri _tempSensorWarningImageUri;
        private Uri _highTempLimitWarningImageUri;
        private Uri _lowTempLimitWarningImageUri;
        private Uri _signalErrorImageUri;
        private Uri _positionErrorImageUri;
        private Uri _startupErrorImageUri;
        private Uri _internalMemoryErrorImageUri;
        /// <summary>
        /// These four instances are shared by all indicator properties. The setters compare against
        /// the current value, so PropertyChanged is raised only when an icon switches between
        /// enabled and disabled.
        /// </summary>
        private readonly Uri _hasErrorImageUri = new Uri("/Images/ErrorIconEnabled.png", UriKind.Relative);
        private readonly Uri _hasNoErrorImageUri = new Uri("/Images/ErrorIconDisabled.png", UriKind.Relative);
        private readonly Uri _hasWarningImageUri = new Uri("/Images/WarningIconEnabled.png", UriKind.Relative);
        private readonly Uri _hasNoWarningImageUri = new Uri("/Images/WarningIconDisabled.png", UriKind.Relative);

        #endregion

        #region Public Properties
        /// <summary>
        /// Gets the warning status.
        /// </summary>
        public bool HasWarning
        {
            get
            {
                // While the store holds no status yet, every flag reads false, so all indicators
                // show their disabled icons.
                return _status.CurrentStatus?.HasWarning ?? false;
            }
        }

        /// <summary>
        /// Gets the error status.
        /// </summary>
        public bool HasError
        {
            get
            {
                return _status.CurrentStatus?.HasError ?? false;
            }
        }

        /// <summary>
        /// Gets the Vdc warning status.
        /// </summary>
        public bool HasVdcWarning
        {
            get
            {
                return _status.CurrentStatus?.HasVdcWarning ?? false;
            }
        }

        /// <summary>
        /// Gets the temperature sensor warning status.
        /// </summary>
        public bool HasTempSensorWarning
        {
            get
            {
                return _status.CurrentStatus?.HasTempSensorWarning ?? false;
            }
        }

        /// <summary>
        /// Gets the high limit temperature warning.
        /// </summary>
        public bool HasHighTempLimitWarning
        {
            get
            {
                return _status.CurrentStatus?.HasHighTempLimitWarning ?? false;
            }
        }

        /// <summary>
        /// Gets the low limit temperature warning.
        /// </summary>
        public bool HasLowTempLimitWarning
        {
            get
            {
                return _status.CurrentStatus?.HasLowTempLimitWarning ?? false;
            }
        }

        /// <summary>
        /// Gets the signal error status.
        /// </summary>
        public bool HasSignalError
        {
            get
            {
                return _status.CurrentStatus?.HasSignalError ?? false;
            }
        }

        /// <summary>
        /// Gets the position error status.
        /// </summary>
        public bool HasPositionError
        {
            get
            {
                return _status.CurrentStatus?.HasPositionError ?? false;
            }
        }

        /// <summary>
        /// Gets the startup error status.
        /// </summary>
        public bool HasStartupError
        {
            get
            {
                return _status.CurrentStatus?.HasStartupError ?? false;
            }
        }

        /// <summary>
        /// Gets the internal memory error status.
        /// </summary>
        public bool HasInternalMemoryError
        {
            get
            {
                return _status.CurrentStatus?.HasInternalMemoryError ?? false;
            }
        }

        /// <summary>
        /// Gets or sets the vdc warning image URI.
        /// </summary>
        public Uri VdcWarningImageUri
        {
            get { return _vdcWarningImageUri; }
            set
            {
                // Uri's != operator compares values, not references, so assigning an equal Uri
                // raises no notification.
                if(value != _vdcWarningImageUri)
                {
                    _vdcWarningImageUri = value;
                    OnPropertyChanged(nameof(VdcWarningImageUri));
                }
            }
        }

        /// <summary>
        /// Gets or sets the temperature sensor warning image URI.
        /// </summary>
        public Uri TempSensorWarningImageUri
        {
            get { return _tempSensorWarningImageUri; }
            set
            {
                if(value != _tempSensorWarningImageUri)
                {
                    _tempSensorWarningImageUri = value;
                    OnPropertyChanged(nameof(TempSensorWarningImageUri));
                }
            }
        }

        /// <summary>
        /// Gets or sets the high temp limit warning image URI.
        /// </summary>
        public Uri HighTempLimitWarningImageUri
        {
            get { return _highTempLimitWarningImageUri; }
            set
            {
                if(value != _highTempLimitWarningImageUri)
                {
                    _highTempLimitWarningImageUri = value;
                    OnPropertyChanged(nameof(HighTempLimitWarningImageUri));
                }
            }
        }

        /// <summary>
        /// Gets or sets the low temp limit warning image URI.
        /// </summary>
        public Uri LowTempLimitWarningImageUri
        {
            get { return _lowTempLimitWarningImageUri; }
            set
            {
                if(value != _lowTempLimitWarningImageUri)
                {
                    _lowTempLimitWarningImageUri = value;
                    OnPropertyChanged(nameof(LowTempLimitWarningImageUri));
                }
            }
        }

        /// <summary>
        /// Gets or sets the signal error image URI.
        /// </summary>
        public Uri SignalErrorImageUri
        {
            get { return _signalErrorImageUri; }
            set
            {
                if(value != _signalErrorImageUri)
                {
                    _signalErrorImageUri = value;
                    OnPropertyChanged(nameof(SignalErrorImageUri));
                }
            }
        }

        /// <summary>
        /// Gets or sets the position error image URI.
        /// </summary>
        public Uri PositionErrorImageUri
        {
            get { return _positionErrorImageUri; }
            set
            {
                if(value != _positionErrorImageUri)
                {
                    _positionErrorImageUri = value;
                    OnPropertyChanged(nameof(PositionErrorImageUri));
                }
            }
        }

        /// <summary>
        /// Gets or sets the startup error image URI.
        /// </summary>
        public Uri StartupErrorImageUri
        {
            get { return _startupErrorImageUri; }
            set
            {
                if(value != _startupErrorImageUri)
                {
                    _startupErrorImageUri = value;
                    OnPropertyChanged(nameof(StartupErrorImageUri));
                }
            }
        }

        /// <summary>
        /// Gets or sets the internal memory error image URI.
        /// </summary>
        public Uri InternalMemoryErrorImageUri
        {
            get { return _internalMemoryErrorImageUri; }
            set
            {
                if(value != _internalMemoryErrorImageUri)
                {
                    _internalMemoryErrorImageUri = value;
                    OnPropertyChanged(nameof(InternalMemoryErrorImageUri));
                }
            }
        }
        #endregion

        #region Relay Commands
        /// <summary>
        /// Gets the RelayCommand that triggers the function which clears the PR2 errors from the PR2.
        /// </summary>
        public RelayCommand ClearErrorStatusCommand
        {
            get
            {
                // A new command instance is returned on every get.
                return new RelayCommand((execute) =>
                {
                    ClearErrors();
                });
            }
        }
        /// <summary>
        /// get the RelayCommand that triggers the function that generates diagnostic report
        /// </summary>
        public RelayCommand ShowGenerateReportCommand
        {
            get
            {
                return new RelayCommand(
                    execute =>
                    {
                        SendGenerateReportRequest();
                    });
            }
        }
        #endregion
        /// <summary>
        /// Raised by ShowGenerateReportCommand. Nothing happens if there are no subscribers.
        /// </summary>
        public event Action GenerateReportRequested;

        #region Constructors

        /// <summary>
        /// DiagnosticViewModel constructor.
        /// </summary>
        public DiagnosticViewModel(PR2DeviceStore pr2Device, DeviceStore device, StatusStore status, PR2ReaderService readerService)
        {
            _pr2Device = pr2Device;
            _device = device;
            _status = status;
            _pr2ReaderService = readerService;

            // Set the initial values for the images
            SetErrorImages();
            SetWarningImages();

            // Subscribe to the StatusChanged event.
            _status.StatusChanged += OnStatusChanged;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// OnStatusChanged is subscribed to in the viewmodels constructor, each time the read status is performed
        /// the arguments from the cmd/rsp have been assigned to the StatusStores CurrentStatus
        /// </summary>
        /// <param name="obj"></param>
        private void OnStatusChanged(StatusModel obj)
        {
            // If the status has changed, call the property changed on all of the
            // status properties to reevaluate if the values have changed.
            OnPropertyChanged(nameof(HasWarning));
            OnPropertyChanged(nameof(HasError));
            OnPropertyChanged(nameof(HasVdcWarning));
            OnPropertyChanged(nameof(HasTempSensorWarning));
            OnPropertyChanged(nameof(HasHighTempLimitWarning));
            OnPropertyChanged(nameof(HasLowTempLimitWarning));
            OnPropertyChanged(nameof(HasSignalError));
            OnPropertyChanged(nameof(HasPositionError));
            OnPropertyChanged(nameof(HasStartupError));
            OnPropertyChanged(nameof(HasInternalMemoryError));
            SetWarningImages();
            SetErrorImages();
        }

        /// <summary>
        /// Sets the warning images based on the warning status.
        /// </summary>
        public void SetWarningImages()
        {
            // The aggregate HasWarning flag gates the individual ones. When it is false, all four
            // warning icons are disabled even if a specific warning flag is set.
            if (!HasWarning)
            {
                VdcWarningImageUri = _hasNoWarningImageUri;
                TempSensorWarningImageUri = _hasNoWarningImageUri;
                HighTempLimitWarningImageUri = _hasNoWarningImageUri;
                LowTempLimitWarningImageUri = _hasNoWarningImageUri;
            }
            else
            {
                if (HasVdcWarning)
                {
                    VdcWarningImageUri = _hasWarningImageUri;
                }
                else
                {
                    VdcWarningImageUri = _hasNoWarningImageUri;
                }

                if (HasTempSensorWarning)
                {
                    TempSensorWarningImageUri = _hasWarningImageUri;
                }
                else
                {
                    TempSensorWarningImageUri = _hasNoWarningImageUri;
                }

                if (HasHighTempLimitWarning)
                {
                    HighTempLimitWarningImageUri = _hasWarningImageUri;
                }
                else
                {
                    HighTempLimitWarningImageUri = _hasNoWarningImageUri;
                }

                if (HasLowTempLimitWarning)
                {
                    LowTempLimitWarningImageUri = _hasWarningImageUri;
                }
                else
                {
                    LowTempLimitWarningImageUri = _hasNoWarningImageUri;
                }
            }
        }

        /// <summary>
        /// Sets the error images based on the error status.
        /// </summary>
        public void SetErrorImages()
        {
            // The aggregate HasError flag gates the individual ones. When it is false, all four
            // error icons are disabled even if a specific error flag is set.
            if (!HasError)
            {
                SignalErrorImageUri = _hasNoErrorImageUri;
                PositionErrorImageUri = _hasNoErrorImageUri;
                StartupErrorImageUri = _hasNoErrorImageUri;
                InternalMemoryErrorImageUri = _hasNoErrorImageUri;
            }
            else
            {
                if (HasSignalError)
                {
                    SignalErrorImageUri = _hasErrorImageUri;
                }
                else
                {
                    SignalErrorImageUri = _hasNoErrorImageUri;
                }

                if (HasPositionError)
                {
                    PositionErrorImageUri = _hasErrorImageUri;
                }
                else
                {
                    PositionErrorImageUri = _hasNoErrorImageUri;
                }

                if (HasStartupError)
                {
                    StartupErrorImageUri = _hasErrorImageUri;
                }
                else
                {
                    StartupErrorImageUri = _hasNoErrorImageUri;
                }

                if (HasInternalMemoryError)
                {
                    InternalMemoryErrorImageUri = _hasErrorImageUri;
                }
                else
                {
                    InternalMemoryErrorImageUri = _hasNoErrorImageUri;
                }
            }
        }

        /// <summary>
        /// Handles the logic of clearing the errors.
        /// </summary>
        private void ClearErrors()
        {
            // The status is read back only if the device reports that the clear succeeded. On
            // failure, the store keeps the previous status and the indicators stay as they were.
            if (_pr2Device.PR2IO.PZClearStatus())
            {
                // Update the status to show the errors are cleared.
                _status.CurrentStatus = _pr2ReaderService.ReadStatus();
            }
        }

        private void SendGenerateReportRequest()
        {
            // The null-conditional call skips the invocation when no handler is attached.
            GenerateReportRequested?.Invoke();
        }

        public override void Dispose()
        {
            // Must remove the same handler that the constructor added.
            _status.StatusChanged -= OnStatusChanged;
        }
        #endregion

    }
}
