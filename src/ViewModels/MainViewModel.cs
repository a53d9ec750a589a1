/*
 * Coordinates the main window with a connected encoder reached through a PR2 programmer, switching
 * between an Analyze mode that counts pulses and a Program mode that polls status.
 * ConnectDisconnectDevice reads device info, configuration, status and calibration into shared
 * stores, then enters Analyze mode through SetCounter. SwitchMode moves the programmer port and
 * the background work between the two modes, and TeachIndex, GenerateReport and the child-window
 * methods borrow the port or change mode for a while and then put both back. Store events copy
 * fresh values into the connected device and refresh the byte counters. Child windows are tracked
 * through a shared CloseRequested event.
 */
using MIDEVIO;
using PAS_901.Models;
using PAS_901.Services;
using PAS_901.Stores;
using PAS_901.Utilities;
using PAS_901.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Remoting.Messaging;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace PAS_901.ViewModels
{
    /// <summary>
    /// AnalyzeViewModel.IsActiveView and ProgramViewModel.IsActiveView are each flipped by
    /// SwitchMode, so the code relies on exactly one of them being true while a device is
    /// connected; setting one without the other breaks the toggle.
    /// </summary>
    public class MainViewModel : BaseViewModel
    {
        #region Initialization

            #region Fields

                // Members for Models
                private readonly MainModel _mainModel;

                // Members for ViewModels
                private readonly AboutViewModel _aboutViewModel;

                // Members for Stores
                private readonly PR2DeviceStore _pr2Device;
                /// <summary>
                /// ConnectedDevice holds the connected encoder's info, configuration, status and
                /// calibration; the disconnect paths set it to null, and most handlers check for
                /// null before writing into it.
                /// </summary>
                private readonly DeviceStore _device;
                private readonly ConfigurationStore _configuration;
                private readonly WaveformStore _waveform;
                private readonly StatusStore _status;
                private readonly CalibrationStore _calibration;

                // Members for Services
                private readonly PR2ReaderService _pr2ReaderService;
                /// <summary>
                /// Runs the Program-mode status polling; callers that need the port stop its thread
                /// and then wait on StatusUpdateManualResetEvent before using the programmer
                /// themselves.
                /// </summary>
                private readonly StatusUpdateService _statusUpdateService;
                private readonly WindowService _windowService;

                // Members for controlling UIs
                private bool _isEnabled;
                /// <summary>
                /// Backing field for IsDeviceConnected; its setter also updates the connect button
                /// text, so assign the property rather than this field.
                /// </summary>
                private bool _isDeviceConnected;
                /// <summary>
                /// Set only when ShowDiagnosticWindow leaves Analyze mode, so that closing the
                /// diagnostic window switches back only in that case.
                /// </summary>
                private bool _isModeSwitchedForDiag;

                // Members for feature control
                private bool _hasRecentConfigList;
                /// <summary>
                /// Set from the device's HasCommutation on connect and read by the canExecute of
                /// ShowCommutationSettingsWindowCommand together with Program mode.
                /// </summary>
                private bool _isCommutationSettingsEnabled;
                /// <summary>
                /// Set on each successful configuration read during connect: true only when the
                /// device model number equals "ENG" regardless of case.
                /// </summary>
                public bool IsCalibrationEnabled;
                /// <summary>
                /// Set in SetCounter from the waveform code, and read by the canExecute of
                /// TeachIndexCommand.
                /// </summary>
                public bool IsTeachIndexEnabled;

                // Members for storing recent configuration
                private ObservableCollection<ConfigurationModel> _recentConfigurations;

                /// <summary>
                /// Token source handed in from outside; Dispose cancels and disposes it unless
                /// cancellation was already requested.
                /// </summary>
                public CancellationTokenSource CTS;

                #region Properties
                    /// <summary>
                    /// Provides access to the IO object, which contains this device.
                    /// </summary>
                    private PR2IO PR2IO { get => _pr2Device.PR2IO; }

                    /// <summary>
                    /// Indicates whether a PR2 device is connected.
                    /// </summary>
                    public bool IsPR2DeviceConnected { get => _pr2Device.IsConnected; }
                #endregion

            #endregion

            #region Constructors

            /// <summary>
            /// Defines the <see cref="MainViewModel" /> class.
            /// </summary>
            public MainViewModel(
                WindowService windowService,
                PR2ReaderService pr2ReaderService,
                CancellationTokenSource cts,
                PR2DeviceStore pr2Device,
                DeviceStore device,
                ConfigurationStore configuration,
                WaveformStore waveform,
                StatusStore status,
                CalibrationStore calibration,
                StatusUpdateService statusUpdateService
                               ) 
            {
                // Initialize models
                _mainModel = new MainModel();
                // Local only; the about view model keeps it, and the window is shown through
                // _aboutViewModel.
                AboutModel aboutModel = new AboutModel();
                
                // Initialize view models
                _aboutViewModel = new AboutViewModel(aboutModel);
                // These two view models are created once and reused for every opening of the
                // calculator and teach-index windows, unlike the child view models that are made
                // and disposed per window.
                EncoderCalculatorViewModel = new EncoderCalculatorViewModel();
                TeachIndexConfirmationViewModel = new TeachIndexConfirmationViewModel();

                // Initialize services
                _windowService = windowService;
                _pr2ReaderService = pr2ReaderService;
                _statusUpdateService = statusUpdateService;

                // Initialize stores
                _pr2Device = pr2Device;
                _device = device;
                _configuration = configuration;
                _waveform = waveform;
                _status = status;
                _calibration = calibration;

                // Kept public so other code can reach the same token source; Dispose is the only
                // place here that cancels it.
                CTS = cts;

                // Initialize app states
                AnalyzeViewModel    = new AnalyzeViewModel              (_pr2Device, _device, _status, _pr2ReaderService);
                // ProgramViewModel must exist before SetConnectButtonContent below, which writes
                // ConnectButtonContent on it and would throw on null.
                ProgramViewModel    = new ProgramViewModel              (_windowService, _pr2ReaderService, _statusUpdateService, _pr2Device, _device, _configuration, _waveform, _calibration);

                // Initialize button's content
                SetConnectButtonContent(IsDeviceConnected);

                // Initialize observable collection for storing recent configurations
                _recentConfigurations = new ObservableCollection<ConfigurationModel>();
                // The backing field starts false, so this assignment changes the value and raises
                // PropertyChanged for IsEnabled.
                IsEnabled = true;

                // Prevent loading recent configuration unless user saves at least one configuration
                HasRecentConfigList = false;

                // Subscribe events
                _pr2Device.ConnectionChanged += OnConnectionChanged;
                // Every subscription here except ForceDisconnect is removed in Dispose.
                ProgramViewModel.ModeChanged += OnModeChanged;
                ProgramViewModel.ForceDisconnect += OnForceDisconnect;
                _configuration.ConfigurationChanged += OnConfigurationChanged;
                _status.StatusChanged += OnStatusChanged;
                _calibration.CalibrationChanged += OnCalibrationChanged;
            }

            #endregion
        #endregion

        #region Event handlers
            /// <summary>
            /// The bool argument is ignored: the handler flips the state using the view model's own
            /// flag, so when IsDeviceConnected is true it disconnects, and when false it tries to
            /// connect. The byte counters are refreshed afterwards from PR2IO.
            /// </summary>
            private void OnConnectionChanged(bool obj)
            {
                OnPropertyChanged(nameof(IsPR2DeviceConnected));
                ConnectDisconnectDevice(IsDeviceConnected);
                SetByteCount(PR2IO.ProgrammerTxByteCount, PR2IO.ProgrammerTxErrorCount);
            }

            /// <summary>
            /// Shared by ProgramViewModel and any open CalibrationViewModel, which both subscribe
            /// it to their ModeChanged events.
            /// </summary>
            private void OnModeChanged()
            {
                SwitchMode();
            }

            /// <summary>
            /// Does the same teardown as the disconnect branch of ConnectDisconnectDevice, but does
            /// not stop the count or the status thread first. The power is turned off only when
            /// closing the programmer port reports success.
            /// </summary>
            private void OnForceDisconnect()
            {
                if (PR2IO.ProgrammerClose())
                {
                    PR2IO.SetPower(PR2IO.POWER.OFF);
                }
                IsDeviceConnected = false;
                ProgramViewModel.IsActiveView = false;
                ProgramViewModel.UpdateNewSettings(null);
                ProgramViewModel.RestoreScreen(null);
                _device.ConnectedDevice = null;
                _configuration.CurrentConfiguration = null;
                _waveform.SelectedWaveform = null;
                AnalyzeViewModel.PulseCount = null;
                AnalyzeViewModel.TurnsCount = null;
                AnalyzeViewModel.RPM = null;
                AnalyzeViewModel.Temperature = null;
            }

            /// <summary>
            /// Copies the incoming configuration into the connected device's own configuration so
            /// that later reads of _device, such as restarting the count, see the new values.
            /// Nothing is copied when either side is null.
            /// </summary>
            private void OnConfigurationChanged(ConfigurationModel configuration)
            {
                SetByteCount(PR2IO.ProgrammerTxByteCount, PR2IO.ProgrammerTxErrorCount);
                if(configuration != null && _device.ConnectedDevice != null && _device.ConnectedDevice.Configuration != null)
                {
                    _device.ConnectedDevice.Configuration.CyclesPerRevolution = configuration.CyclesPerRevolution;
                    _device.ConnectedDevice.Configuration.HasCommutation = configuration.HasCommutation;
                    _device.ConnectedDevice.Configuration.OffsetABZ = configuration.OffsetABZ;

                    // Tested after HasCommutation has already been copied, so the commutation
                    // fields follow the incoming value; when it is false, the pole pairs,
                    // direction, polarity and UVW offset keep their old values.
                    if (_device.ConnectedDevice.Configuration.HasCommutation)
                    {
                        _device.ConnectedDevice.Configuration.CommutationPolePairs = configuration.CommutationPolePairs;
                        _device.ConnectedDevice.Configuration.IsCommutationDirectionReversed = configuration.IsCommutationDirectionReversed;
                        _device.ConnectedDevice.Configuration.IsCommutationPolarityInverted = configuration.IsCommutationPolarityInverted;
                        _device.ConnectedDevice.Configuration.OffsetUVW = configuration.OffsetUVW;
                    }

                    // The waveform is assigned as a whole instead of field by field.
                    _device.ConnectedDevice.Configuration.Waveform = configuration.Waveform;
                }
            }

            /// <summary>
            /// A non-null status updates the device's status fields, and only when a device with a
            /// status object is present.
            /// </summary>
            private void OnStatusChanged(StatusModel status)
            {
                SetByteCount(PR2IO.ProgrammerTxByteCount, PR2IO.ProgrammerTxErrorCount);
                if (status != null)
                {
                    if(_device.ConnectedDevice != null && _device.ConnectedDevice.Status != null)
                    {
                        _device.ConnectedDevice.Status.Temperature = status.Temperature;
                        _device.ConnectedDevice.Status.HasWarning = status.HasWarning;
                        _device.ConnectedDevice.Status.HasError = status.HasError;
                        _device.ConnectedDevice.Status.HasVdcWarning = status.HasVdcWarning;
                        _device.ConnectedDevice.Status.HasTempSensorWarning = status.HasTempSensorWarning;
                        _device.ConnectedDevice.Status.HasHighTempLimitWarning = status.HasHighTempLimitWarning;
                        _device.ConnectedDevice.Status.HasLowTempLimitWarning = status.HasLowTempLimitWarning;
                        _device.ConnectedDevice.Status.HasSignalError = status.HasSignalError;
                        _device.ConnectedDevice.Status.HasPositionError = status.HasPositionError;
                        _device.ConnectedDevice.Status.HasStartupError = status.HasStartupError;
                        _device.ConnectedDevice.Status.HasInternalMemoryError = status.HasInternalMemoryError;
                        _device.ConnectedDevice.Status.DiagValue = status.DiagValue;
                    }
                }
                else
                {
                    // A null status calls the toggle twice in a row. When connected, the first
                    // call disconnects and sets IsDeviceConnected to false, and the second then
                    // runs the full connect sequence again. When not connected, the first call
                    // tries to connect and, on success, the second disconnects.
                    ConnectDisconnectDevice(IsDeviceConnected);
                    ConnectDisconnectDevice(IsDeviceConnected);
                }
            }

            /// <summary>
            /// Copies every calibration value into the connected device, and only when the incoming
            /// value, the device and its calibration are all non-null.
            /// </summary>
            private void OnCalibrationChanged(CalibrationModel calibration)
            {
                SetByteCount(PR2IO.ProgrammerTxByteCount, PR2IO.ProgrammerTxErrorCount);
                if(calibration != null && _device.ConnectedDevice != null && _device.ConnectedDevice.Calibration != null)
                {
                    _device.ConnectedDevice.Calibration.AnalogCosineOffset = calibration.AnalogCosineOffset;
                    _device.ConnectedDevice.Calibration.AnalogSineOffset = calibration.AnalogSineOffset;
                    _device.ConnectedDevice.Calibration.AnalogGain = calibration.AnalogGain;
                    _device.ConnectedDevice.Calibration.AnalogPhase = calibration.AnalogPhase;
                    _device.ConnectedDevice.Calibration.DigitalScale = calibration.DigitalScale;
                    _device.ConnectedDevice.Calibration.DigitalPhase = calibration.DigitalPhase;
                    _device.ConnectedDevice.Calibration.EccentricityAmplitude = calibration.EccentricityAmplitude;
                    _device.ConnectedDevice.Calibration.EccentricityPhase = calibration.EccentricityPhase;
                    _device.ConnectedDevice.Calibration.EccentricityEnabled = calibration.EccentricityEnabled;
                }
                
            }

        #endregion

        #region Properties

            // View model properties
            public AnalyzeViewModel AnalyzeViewModel { get; private set; }
            /// <summary>
            /// PositionData, Diagnostic, Calibration and CommutationSettings view models are
            /// created when their window opens and set back to null when it closes, so null means
            /// the window is not open, except during GenerateReport.
            /// </summary>
            public ProgramViewModel ProgramViewModel { get; private set; }
            public PositionDataViewModel PositionDataViewModel { get; private set; }
            public DiagnosticViewModel DiagnosticViewModel { get; private set; }
            public CalibrationViewModel CalibrationViewModel { get; private set; }
            public CommutationSettingsViewModel CommutationSettingsViewModel { get; private set; }
            /// <summary>
            /// Read-only and assigned once in the constructor.
            /// </summary>
            public EncoderCalculatorViewModel EncoderCalculatorViewModel { get; }
            public TeachIndexConfirmationViewModel TeachIndexConfirmationViewModel { get; }

            // Instances and collections properties
            public IEnumerable<ConfigurationModel> RecentConfigurations => _recentConfigurations;

            // Controls properties
            public double ControlFontSize { get; set; }
            /// <summary>
            /// Plain auto-properties with no change notification, so bound views see only the value
            /// present when they bind.
            /// </summary>
            public double ProgramControlFontSize { get; set; }

            #region Program control

                /// <summary>
                /// Provides access to IsEnabled property.
                /// </summary>
                public bool IsEnabled
                {
                    // Cleared while a child window opened from this view model is open and set
                    // back when that window closes.
                    get => _isEnabled;
                    set
                    {
                        if (value != _isEnabled)
                        {
                            _isEnabled = value;
                            OnPropertyChanged(nameof(IsEnabled));
                        }
                    }
                }

                /// <summary>
                /// Provides access to the IsDeviceConnected property.
                /// </summary>
                public bool IsDeviceConnected
                {
                    get => _isDeviceConnected;
                    set
                    {
                        if (value != _isDeviceConnected)
                        {
                            _isDeviceConnected = value;
                            OnPropertyChanged(nameof(IsDeviceConnected));
                            // Keeps the Connect/Disconnect button text in step with the flag, and
                            // only on a real change.
                            SetConnectButtonContent(IsDeviceConnected);
                        }
                    }
                }

                /// <summary>
                /// Provides access to HasRecentConfigList property.
                /// </summary>
                public bool HasRecentConfigList
                {
                    get => _hasRecentConfigList;
                    set
                    {
                        if (value != _hasRecentConfigList)
                        {
                            _hasRecentConfigList = value;
                            // Set to true by SaveConfiguration once the list holds an entry; the
                            // code here never sets it back to false after the constructor.
                            OnPropertyChanged(nameof(HasRecentConfigList));
                        }
                    }
                }
            #endregion

            #region Commands
                /// <summary>
                /// Each of these expression-bodied properties builds a new RelayCommand on every
                /// get. The canExecute lambdas read ProgramViewModel.IsActiveView when evaluated,
                /// so loading and saving are offered only in Program mode.
                /// </summary>
                public RelayCommand LoadConfigurationCommand => new RelayCommand(execute => LoadConfigurationFromFile()      , canExecute => ProgramViewModel.IsActiveView );
                public RelayCommand SaveConfigurationCommand => new RelayCommand(execute => SaveConfiguration(_configuration.CurrentConfiguration), canExecute => ProgramViewModel.IsActiveView );
                public RelayCommand LoadRecentConfigurationCommand => new RelayCommand(execute => LoadConfigurationFromList(execute) , canExecute => ProgramViewModel.IsActiveView );
                //FileMenu commands
                public RelayCommand ShowDiagnosticWindowCommand => new RelayCommand(execute => ShowDiagnosticWindow());
                public RelayCommand ShowGenerateReportCommand => new RelayCommand(execute => GenerateReport());

                //ToolsMenu commands
                public RelayCommand ShowPositionDataWindowCommand => new RelayCommand(execute => ShowPositionDataWindow());
                public RelayCommand ShowCalculatorWindowCommand => new RelayCommand(execute => _windowService.ShowWindow(EncoderCalculatorViewModel));
                /// <summary>
                /// IsCalibrationEnabled is a plain field with no change notification, so the
                /// command state follows it only when canExecute is queried again.
                /// </summary>
                public RelayCommand ShowCalibrationWindowCommand => new RelayCommand(execute => ShowCalibrationWindow(), canExecute => IsCalibrationEnabled);
                public RelayCommand TeachIndexCommand => new RelayCommand(execute => ShowTeachIndexWindow(), canExecute => IsTeachIndexEnabled);
                /// <summary>
                /// Requires both a device whose configuration has commutation and Program mode.
                /// </summary>
                public RelayCommand ShowCommutationSettingsWindowCommand => new RelayCommand(execute => ShowCommutationSettingsWindow(), canExecute => _isCommutationSettingsEnabled && ProgramViewModel.IsActiveView);

                //HelpMenu commands
                public RelayCommand ShowDocumentationWebPageCommand => new RelayCommand(execute => _mainModel.ShowDocumentationWebPage());
                public RelayCommand ShowSupportWebPageCommand => new RelayCommand(execute => _mainModel.ShowSupportWebPage());
                public RelayCommand ShowRegistrationWebPageCommand => new RelayCommand(execute => _mainModel.ShowRegistrationWebPage());
                /// <summary>
                /// Reuses the same about view model for every opening.
                /// </summary>
                public RelayCommand ShowAboutWindowCommand => new RelayCommand(execute => _windowService.ShowWindow(_aboutViewModel));

                // Commands for buttons
                public RelayCommand ConnectDeviceCommand => new RelayCommand(execute => ConnectDisconnectDevice(IsDeviceConnected));
                /// <summary>
                /// Calls the same toggle that runs when ProgramViewModel or CalibrationViewModel
                /// raise ModeChanged.
                /// </summary>
                public RelayCommand SwitchModeCommand => new RelayCommand(execute => SwitchMode());
            #endregion

        #endregion

        #region Methods

            /// <summary>
            /// Writes the label directly onto ProgramViewModel; called from the constructor and
            /// from the IsDeviceConnected setter.
            /// </summary>
            private void SetConnectButtonContent(bool isConnected)
            {
                if (isConnected)
                {
                    ProgramViewModel.ConnectButtonContent = "Disconnect";
                }
                else
                {
                    ProgramViewModel.ConnectButtonContent = "Connect";
                }
            }

            /// <summary>
            /// Stores a fresh copy, never the passed object. With null input, nullable numbers stay
            /// null, the booleans become false, index polarity becomes None, and the other waveform
            /// enums take default(), which is whichever member has the value zero.
            /// </summary>
            private void InitializeConfiguration(ConfigurationModel configuration)
            {
                _configuration.CurrentConfiguration = new ConfigurationModel
                {
                    CyclesPerRevolution = configuration?.CyclesPerRevolution,
                    HasCommutation = configuration?.HasCommutation ?? false,
                    OffsetABZ = configuration?.OffsetABZ,
                    OffsetUVW = configuration?.OffsetUVW,
                    CommutationPolePairs = configuration?.CommutationPolePairs,
                    IsCommutationDirectionReversed = configuration?.IsCommutationDirectionReversed ?? false,
                    IsCommutationPolarityInverted = configuration?.IsCommutationPolarityInverted ?? false,
                    Waveform = new WaveformModel
                    {
                        SelectedQuadDirection = configuration?.Waveform?.SelectedQuadDirection ?? default(WaveformModel.QuadDirection),
                        SelectedIndexPolarity = configuration?.Waveform?.SelectedIndexPolarity ?? WaveformModel.IndexPolarity.None,
                        SelectedIndexWidth = configuration?.Waveform?.SelectedIndexWidth ?? default(WaveformModel.IndexWidth),
                        SelectedWaveformCode = configuration?.Waveform?.SelectedWaveformCode ?? default(WaveformModel.WaveformCode),
                    }
                };
            }

            /// <summary>
            /// Unlike InitializeConfiguration, a null waveform or field falls back to the None
            /// member for all four enums.
            /// </summary>
            private void InitializeWaveform(WaveformModel waveform)
            {
                _waveform.SelectedWaveform = new WaveformModel()
                {
                    SelectedQuadDirection   = waveform?.SelectedQuadDirection   ?? WaveformModel.QuadDirection.None,
                    SelectedIndexPolarity   = waveform?.SelectedIndexPolarity   ?? WaveformModel.IndexPolarity.None,
                    SelectedIndexWidth      = waveform?.SelectedIndexWidth      ?? WaveformModel.IndexWidth.None,
                    SelectedWaveformCode    = waveform?.SelectedWaveformCode    ?? WaveformModel.WaveformCode.None,
                };
            }

            private void InitializeStatus(StatusModel status)
            {
                // A null status gives a temperature of 0, every flag false and an empty DiagValue,
                // so the store never holds null fields from this path.
                _status.CurrentStatus = new StatusModel
                {
                    Temperature                 = status?.Temperature               ?? 0,
                    HasError                    = status?.HasError                  ?? false,
                    HasWarning                  = status?.HasWarning                ?? false,
                    HasVdcWarning               = status?.HasVdcWarning             ?? false,
                    HasTempSensorWarning        = status?.HasTempSensorWarning      ?? false,
                    HasHighTempLimitWarning     = status?.HasHighTempLimitWarning   ?? false,
                    HasLowTempLimitWarning      = status?.HasLowTempLimitWarning    ?? false,
                    HasSignalError              = status?.HasSignalError            ?? false,
                    HasPositionError            = status?.HasPositionError          ?? false,
                    HasStartupError             = status?.HasStartupError           ?? false,
                    HasInternalMemoryError      = status?.HasInternalMemoryError    ?? false,
                    DiagValue                   = status?.DiagValue                 ?? string.Empty,
                };
            }

            private void InitializeCalibration(CalibrationModel calibration)
            {
                // A null calibration gives zero for every numeric value and EccentricityEnabled
                // false.
                _calibration.CurrentCalibration = new CalibrationModel
                {
                    AnalogCosineOffset          = calibration?.AnalogCosineOffset   ?? 0,
                    AnalogSineOffset            = calibration?.AnalogSineOffset     ?? 0,
                    AnalogGain                  = calibration?.AnalogGain           ?? 0,
                    AnalogPhase                 = calibration?.AnalogPhase          ?? 0,
                    DigitalScale                = calibration?.DigitalScale         ?? 0,
                    DigitalPhase                = calibration?.DigitalPhase         ?? 0,
                    EccentricityAmplitude       = calibration?.EccentricityAmplitude?? 0,
                    EccentricityPhase           = calibration?.EccentricityPhase    ?? 0,
                    EccentricityEnabled         = calibration?.EccentricityEnabled  ?? false,
                };
            }

            /// <summary>
            /// Generates a report based on required criteria.
            /// </summary>
            private void OnGenerateReportRequested() => GenerateReport(true);

            /// <summary>
            /// Sets PR2 byte counters based on the input from <see cref="PR2IO"/> class. 
            /// </summary>
            private void SetByteCount(int txBytes, int txErrors)
            {
                // Dereferences ConnectedPR2 without a null check, so every handler that calls this
                // needs a PR2 record in the store.
                _pr2Device.ConnectedPR2.TxByteCount = txBytes;
                _pr2Device.ConnectedPR2.TxErrorCount = txErrors;
            }

            /// <summary>
            /// Loads a configuration from a file.
            /// </summary>
            private void LoadConfigurationFromFile()
            {
                // The filter is passed to the file dialog as "description | pattern".
                var dialog = new FileDialogService<ConfigurationModel>(fileFilter: "XML Files | *.xml");
                string title = "Load Configuration File";

                // OpenFile returns a nullable bool; only an explicit true (the user confirmed a
                // file) loads anything.
                if (dialog.OpenFile(title, out string filePath) == true)
                {
                    ConfigurationModel deviceConfiguration = new ConfigurationModel();
                    var xmlService = new XmlService<ConfigurationModel>(filePath, deviceConfiguration);
                    // The model built just above is only the object handed to the XML service; the
                    // value actually used is the one read back from the file.
                    deviceConfiguration = xmlService.ReadXmlFile();
                    xmlService.Dispose();

                    // The loaded configuration is passed to ProgramViewModel as new settings and
                    // does not go to the device here.
                    ProgramViewModel.UpdateNewSettings(deviceConfiguration);
                }
            }

            /// <summary>
            /// Saves a configuration to a file.
            /// </summary>
            private void SaveConfiguration(ConfigurationModel configurationModel)
            {
                // The configuration model is handed to the dialog as well as the filter and the
                // "xml" extension.
                var dialog = new FileDialogService<ConfigurationModel>(fileFilter: "XML Files | *.xml", fileExtension: "xml", configurationModel);
                string title = "Save Configuration File";

                if (dialog.SaveFile(title, out string filePath, out string fileName) == true)
                {
                    // The name taken from the chosen file becomes the key for the recent list, so
                    // saving twice under the same name replaces rather than duplicates.
                    configurationModel.Name = fileName;

                    List<ConfigurationModel> restoreList = new List<ConfigurationModel>();

                    // Collects every entry whose Name matches, though only the first match is
                    // removed below.
                    foreach (var item in _recentConfigurations)
                    {
                        if (item.Name == configurationModel.Name)
                        {
                            restoreList.Add(item);
                        }
                    }

                    // Example: with recent entries "A" then "B", saving as "A" removes the old "A"
                    // and appends the new one, giving "B", "A".
                    if (restoreList.Count > 0)
                    {
                        _recentConfigurations.Remove(restoreList[0]);
                    }

                    // The entry added is the same object that is written to disk, not a copy.
                    _recentConfigurations.Add(configurationModel);
                    var xmlService = new XmlService<ConfigurationModel>(filePath, configurationModel);
                    xmlService.WriteXmlFile();
                    xmlService.Dispose();
                }

                // Runs even when the dialog was cancelled, so an earlier save still turns the
                // recent list on.
                if (_recentConfigurations.Count > 0)
                {
                    HasRecentConfigList = true;
                }
            }

            /// <summary>
            /// The parameter comes from the command binding; anything that is not a
            /// ConfigurationModel, including null, is ignored.
            /// </summary>
            private void LoadConfigurationFromList(object parameter)
            {
                ConfigurationModel selectedItem = parameter as ConfigurationModel;

                if (selectedItem != null)
                {
                    ProgramViewModel.UpdateNewSettings(selectedItem);
                }
            }

            /// <summary>
            /// Creates an instance for the device calibration view model.
            /// </summary>
            private void ShowCalibrationWindow()
            {
                // Records the starting mode before any switch, and that value is handed to the
                // calibration view model.
                bool isAnalyzeView = AnalyzeViewModel.IsActiveView;

                if (!isAnalyzeView)
                {
                    // Calibration needs Analyze mode, so a Program-mode caller is switched first.
                    SwitchMode();
                }

                // Only one calibration window at a time; a second request while one exists does
                // nothing beyond the possible mode switch above.
                if (CalibrationViewModel == null)
                {
                    CalibrationViewModel = new CalibrationViewModel(_device, _calibration, _pr2Device, _status, AnalyzeViewModel, _pr2ReaderService, _windowService, isAnalyzeView);
                    _windowService.ShowWindow(CalibrationViewModel);
                    IsEnabled = false;
                    // CloseRequested belongs to the shared window service, so the handler below is
                    // attached for the life of this window only.
                    _windowService.CloseRequested += OnCalibrationCloseRequested;
                    CalibrationViewModel.ModeChanged += OnModeChanged;
                }
            }
            /// <summary>
            /// Unlike the other close handlers, this one detaches itself on the first close request
            /// it gets, whatever the sender.
            /// </summary>
            private void OnCalibrationCloseRequested(object sender, EventArgs e)
            {
                _windowService.CloseRequested -= OnCalibrationCloseRequested;
                CancelEventArgs cancel = e as CancelEventArgs;

                if(CalibrationViewModel != null )
                {
                    // While a calibration runs, closing is held back and an abort is started
                    // instead; cleanup then waits for AbortComplete.
                    if (CalibrationViewModel.IsRunning)
                    {
                        cancel.Cancel = true;
                        CalibrationViewModel.AbortComplete += OnAbortComplete;
                        // The current calibration selection is passed to the abort.
                        CalibrationViewModel.AbortCalibration(CalibrationViewModel.CalibrationSelection, true);
                    }
                    else
                    {
                        // Idle case: the window may close, and the view model is released in the
                        // order dispose, unhook ModeChanged, clear the reference, re-enable.
                        cancel.Cancel = false;
                        CalibrationViewModel.Dispose();
                        CalibrationViewModel.ModeChanged -= OnModeChanged;
                        CalibrationViewModel = null;
                        IsEnabled = true;
                    }
                }
            }
            /// <summary>
            /// Ends a close that was held back: the same release as the idle case, plus removing
            /// this handler from AbortComplete.
            /// </summary>
            private void OnAbortComplete(object sender, EventArgs e)
            {
                CalibrationViewModel.Dispose();
                CalibrationViewModel.ModeChanged -= OnModeChanged;
                CalibrationViewModel.AbortComplete -= OnAbortComplete;
                CalibrationViewModel = null;
                IsEnabled = true;
            }
            /// <summary>
            /// Creates an instance for the diagnostic view model.
            /// </summary>
            private void ShowDiagnosticWindow()
            {
                // The diagnostic window works in Program mode, so Analyze mode is left here and
                // the flag records that this method did the switch.
                if (AnalyzeViewModel.IsActiveView)
                {
                    SwitchMode();
                    // Set even when a diagnostic view model already exists and no new window is
                    // opened.
                    _isModeSwitchedForDiag = true;
                }
                
                // A single diagnostic window; its report requests go to GenerateReport(true).
                if (DiagnosticViewModel == null)
                {
                    DiagnosticViewModel = new DiagnosticViewModel(_pr2Device, _device, _status, _pr2ReaderService);
                    _windowService.ShowWindow(DiagnosticViewModel);
                    IsEnabled = false;
                    _windowService.CloseRequested += OnDiagnosticCloseRequested;
                    // Lets the diagnostic window start a report that keeps the window alive, via
                    // OnGenerateReportRequested.
                    DiagnosticViewModel.GenerateReportRequested += OnGenerateReportRequested;
                }
            }

            /// <summary>
            /// The shared CloseRequested also fires for other windows, so this handler acts only
            /// when the sender is a DiagnosticView and otherwise stays subscribed.
            /// </summary>
            private void OnDiagnosticCloseRequested(object sender, EventArgs e)
            {
                // Only close requests from a DiagnosticView get past this test.
                if (sender is DiagnosticView)
                {
                    _windowService.CloseRequested -= OnDiagnosticCloseRequested;
                    if (DiagnosticViewModel != null)
                    {
                        DiagnosticViewModel.GenerateReportRequested -= OnGenerateReportRequested;
                        DiagnosticViewModel.Dispose();
                        DiagnosticViewModel = null;
                        IsEnabled = true;
                    }
                    // Returns to Analyze mode only if this window caused the switch and the device
                    // is still connected; after a disconnect the flag stays set.
                    if(_isModeSwitchedForDiag && IsDeviceConnected)
                    {
                        SwitchMode();
                        _isModeSwitchedForDiag = false;
                    }
                }
            }

            /// <summary>
            /// Creates an instance for the position data view model.
            /// </summary>
            private void ShowPositionDataWindow()
            {
                // A single position-data window, built on the Analyze view model's data.
                if(PositionDataViewModel == null)
                {
                    // Wraps AnalyzeViewModel rather than the stores, so the window reads the live
                    // count values.
                    PositionDataViewModel = new PositionDataViewModel(AnalyzeViewModel);
                    _windowService.ShowWindow(PositionDataViewModel);
                    IsEnabled = false;
                    _windowService.CloseRequested += OnPositionCloseRequested;
                }
            }
            /// <summary>
            /// Same pattern as the diagnostic handler: act only for a PositionDataView sender,
            /// otherwise stay subscribed.
            /// </summary>
            private void OnPositionCloseRequested(object sender, EventArgs e)
            {
                // Only a PositionDataView sender gets past this test.
                if(sender is PositionDataView positionDataView)
                {
                    _windowService.CloseRequested -= OnPositionCloseRequested;
                    if (PositionDataViewModel != null)
                    {
                        PositionDataViewModel.Dispose();
                        PositionDataViewModel = null;
                        IsEnabled = true;
                    }
                }
            }

            /// <summary>
            /// The confirmation view model is reused for every dialog.
            /// </summary>
            private void ShowTeachIndexWindow()
            {
                // ShowDialog returns a nullable bool; false or null means the user did not
                // confirm, and nothing is sent to the device.
                bool? result = _windowService.ShowDialog(TeachIndexConfirmationViewModel);
                if (result == true)
                {
                    TeachIndex();
                }
            }

            /// <summary>
            /// A single commutation settings window; it gets the same stores and services as
            /// program mode.
            /// </summary>
            private void ShowCommutationSettingsWindow()
            {
                if(CommutationSettingsViewModel == null)
                {
                    // The view model receives the device and configuration stores, the PR2 store,
                    // the reader and status services, and the window service.
                    CommutationSettingsViewModel = new CommutationSettingsViewModel(_device, _configuration, _pr2Device, _pr2ReaderService, _statusUpdateService, _windowService);
                    _windowService.ShowWindow(CommutationSettingsViewModel);
                    IsEnabled = false;
                    _windowService.CloseRequested += OnCommutationSettingsCloseRequested;
                }
            }

            /// <summary>
            /// Acts only for a CommutationSettingsView sender; other windows' close requests leave
            /// it subscribed.
            /// </summary>
            private void OnCommutationSettingsCloseRequested(object sender, EventArgs e)
            {
                // Only a CommutationSettingsView sender gets past this test.
                if (sender is CommutationSettingsView commutSettingsView)
                {
                    _windowService.CloseRequested -= OnCommutationSettingsCloseRequested;
                    if (CommutationSettingsViewModel != null)
                    {
                        CommutationSettingsViewModel.Dispose();
                        CommutationSettingsViewModel = null;
                        IsEnabled = true;
                    }
                }
            }

            /// <summary>
            /// Invokes the device function <see cref="PR2IO.TeachIndex"/>.
            /// </summary>
            private void TeachIndex()
            {
                // The device is reached only through the programmer port, so each mode frees it
                // differently and the same flag restores it at the end.
                bool isAnalyzeView = AnalyzeViewModel.IsActiveView;

                if (isAnalyzeView)
                {
                    AnalyzeViewModel.StopCount();
                    // In Analyze mode the port is kept closed while counting, so it is opened just
                    // for this command.
                    _pr2Device.PR2IO.ProgrammerOpen(PR2IO.PROTOCOL.Model36R);
                }
                else
                {
                    _statusUpdateService.StopThread();
                    // Blocks until the status thread signals that it has stopped, so the thread
                    // and the teach command never use the port together.
                    _statusUpdateService.StatusUpdateManualResetEvent.WaitOne();
                }

                // Success re-reads the user configuration, because the device's stored
                // configuration may now differ, and puts it into the store.
                if (_pr2Device.PR2IO.TeachIndex())
                {
                    // Passes the device's ABZ and UVW signals to the configuration read.
                    ConfigurationModel configuration = _pr2ReaderService.ReadConfiguration(PR2IO.CONFIG_TYPE.USER, _device.ConnectedDevice.AbzSignals, _device.ConnectedDevice.UvwSignals);
                    _configuration.CurrentConfiguration = configuration;

                    TeachIndexResultViewModel teachIndexResultViewModel = new TeachIndexResultViewModel(true);
                    _windowService.ShowDialog(teachIndexResultViewModel);
                }
                else
                {
                    TeachIndexResultViewModel teachIndexResultViewModel = new TeachIndexResultViewModel(false);
                    _windowService.ShowDialog(teachIndexResultViewModel);
                }

                // Restores the mode found at the start. In Analyze mode the count restarts from
                // the device's configuration; in Program mode polling resumes.
                if (isAnalyzeView)
                {
                    _pr2Device.PR2IO.ProgrammerClose();
                    // Uses _device.ConnectedDevice.Configuration, not the store value just
                    // assigned above.
                    AnalyzeViewModel.StartCount((uint)_device.ConnectedDevice.Configuration.CyclesPerRevolution, _device.ConnectedDevice.Configuration.Waveform.SelectedWaveformCode, _device.ConnectedDevice.Configuration.Waveform.SelectedIndexPolarity);
                }
                else
                {
                    // Resumes Program-mode polling, which was stopped at the start of this method.
                    _statusUpdateService.StartThread();
                }
            }

            /// <summary>
            /// Collects informations from the PR2 device and the encoder through <see cref="PR2IO"/>, and combines them into xml file.
            /// </summary>
            private void GenerateReport(bool isEventTriggered = false)
            {
                // In Analyze mode the port is opened briefly so the status in the report is
                // current; it is closed again whether or not the open succeeded.
                if (AnalyzeViewModel.IsActiveView)
                {
                    if(_pr2Device.PR2IO.ProgrammerOpen(PR2IO.PROTOCOL.Model36R))
                    {
                        _status.CurrentStatus = _pr2ReaderService.ReadStatus();
                    }
                    // Closes the port in Analyze mode whether or not the open above succeeded.
                    _pr2Device.PR2IO.ProgrammerClose();
                }
                // Zip filter and extension; the remaining paths are built from the chosen file's
                // directory and name.
                var dialog = new FileDialogService<MainViewModel>(fileFilter: "Zip Files | *.zip*", fileExtension: "zip");
                string title = "Generate Report";
                
                // A cancelled dialog skips the whole report, including the screenshots and the
                // garbage collection below.
                if (dialog.SaveFile(title, out string zipPath, out string fileName) == true)
                {
                    string directory    = Path.GetDirectoryName(zipPath);
                    // Example: choosing C:\out\rep.zip gives C:\out/rep_PR2.xml, rep_Device.xml,
                    // rep_Config.xml and rep_Status.xml beside the zip.
                    string path1        = directory + @"/" + fileName + "_PR2.xml";
                    string path2        = directory + @"/" + fileName + "_Device.xml";
                    string path3        = directory + @"/" + fileName + "_Config.xml";
                    string path4        = directory + @"/" + fileName + "_Status.xml";

                    List<string> outputFilesList = new List<string>() { path1, path2, path3, path4 };

                    // Names handed to the screenshot helper, one per window to capture.
                    List<string> windowNames = new List<string>() {
                        "Diagnostic",
                        "Main",
                        "About",
                        "PositionData"
                    };

                    //if DiagnosticViewModel doesn't exist instantiate it so the DiagnosticView window can be captured and activated 
                    if (DiagnosticViewModel == null)
                    {
                        // Created only so the helper has a view model to capture; it is disposed
                        // again below unless the diagnostic window asked for the report.
                        DiagnosticViewModel = new DiagnosticViewModel(_pr2Device, _device, _status, _pr2ReaderService);
                    }
                    //if PositionDataViewModel doesn't exist instantiate it so the PositionDataView can be captured and activated 
                    if (PositionDataViewModel == null)
                    {
                        PositionDataViewModel = new PositionDataViewModel(AnalyzeViewModel);
                    }

                    ScreenshotHelper screenshotHelper = new ScreenshotHelper(_windowService);
                    // Result blocks this thread until every capture task finishes, and the
                    // returned screenshot paths are zipped with the XML files.
                    List<string> screenshotFiles = screenshotHelper.CaptureWindows(windowNames, _aboutViewModel, DiagnosticViewModel,
                                                                                     PositionDataViewModel, directory, fileName, isEventTriggered).Result;

                    // When the diagnostic window started the report it stays open, so its view
                    // model is kept.
                    if(!isEventTriggered)
                    {
                        DiagnosticViewModel.Dispose();
                        DiagnosticViewModel = null;
                    }
                    // PositionDataViewModel is disposed and cleared here in every case.
                    PositionDataViewModel.Dispose();
                    PositionDataViewModel = null;

                    // The four XML paths come first in the list, followed by the screenshot paths.
                    outputFilesList.AddRange(screenshotFiles);
                    WriteToXmlFile(path1, _pr2Device.ConnectedPR2);
                    WriteToXmlFile(path2, _device.ConnectedDevice);
                    WriteToXmlFile(path3, _configuration.CurrentConfiguration);
                    WriteToXmlFile(path4, _status.CurrentStatus);
                    // Each XML file is written before this call, so the zip sees complete files.
                    ZipFileService.ZipFiles(zipPath, outputFilesList);
                    SuccessViewModel successViewModel = new SuccessViewModel(SuccessViewModel.SuccessType.GenerateReport);
                    _windowService.ShowDialog(successViewModel);
                    if(isEventTriggered)
                    {
                        // After the success dialog, focus returns to the diagnostic window that
                        // asked for the report.
                        _windowService.ActivateWindow(DiagnosticViewModel);
                    }
                    // Collect, run pending finalizers, then collect again so objects released by
                    // those finalizers are freed in the same pass.
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                    GC.Collect();
                }
            }

            /// <summary>
            /// Writes .xml file from a passed parameter.
            /// </summary>
            private void WriteToXmlFile<TModel>(string fileName, TModel model)
            {
                // The service is disposed right after writing; this is a generic helper, so one
                // path serves the PR2, device, configuration and status models.
                var xmlService = new XmlService<TModel>(fileName, model);
                xmlService.WriteXmlFile();
                xmlService.Dispose();
            }

            /// <summary>
            /// Reached after connect: it switches the programmer from command use to counting, with
            /// the port closed, power normal, the pull-up set and the count started. If the close
            /// fails, nothing here happens.
            /// </summary>
            private void SetCounter()
            {
                // The count runs with the programmer port closed, so everything below needs the
                // close to succeed.
                if (_pr2Device.PR2IO.ProgrammerClose())
                {
                    PR2IO.POWER power;

                    _pr2Device.PR2IO.GetPower(out power);
                    // Power is set only when it is not already normal; if setting it fails, the
                    // method returns without starting the count.
                    if (power != PR2IO.POWER.NORMAL && !_pr2Device.PR2IO.SetPower(PR2IO.POWER.NORMAL))
                        return;

                    // The pull-up is switched on when the order code contains "OC" or "OD", and
                    // off otherwise.
                    if (_device.ConnectedDevice.OrderCode.Contains("OC") || _device.ConnectedDevice.OrderCode.Contains("OD"))
                    {
                        _pr2Device.PR2IO.SetPullup(PR2IO.PULLUP.ON);
                    }
                    else
                    {
                        _pr2Device.PR2IO.SetPullup(PR2IO.PULLUP.OFF);
                    }

                    WaveformModel.WaveformCode waveformCode = _device.ConnectedDevice.Configuration.Waveform.SelectedWaveformCode;
                    WaveformModel.IndexPolarity indexPolarity = _device.ConnectedDevice.Configuration.Waveform.SelectedIndexPolarity;
                    // Teach index is disabled for waveform codes A0, Q0 and K0 and enabled for
                    // every other code.
                    switch (waveformCode)
                    {
                        case WaveformModel.WaveformCode.A0:
                        case WaveformModel.WaveformCode.Q0:
                        case WaveformModel.WaveformCode.K0:
                            IsTeachIndexEnabled = false;
                            break;
                        default:
                            IsTeachIndexEnabled = true;
                            break;
                    }

                    // The configured cycles per revolution is cast to uint for StartCount.
                    uint cyclesPerRevolution = (uint)_device.ConnectedDevice.Configuration.CyclesPerRevolution;
                    
                    // The count uses the device's own configuration values, not the configuration
                    // store.
                    AnalyzeViewModel.StartCount(cyclesPerRevolution, waveformCode, indexPolarity);
                }
            }

            /// <summary>
            /// Dispatcher.Invoke runs the dialog on the UI thread and blocks the caller until it
            /// closes, so this can be called from a worker thread.
            /// </summary>
            private void ShowErrorWindow(ErrorViewModel.ErrorType errorType)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    ErrorViewModel errorViewModel = new ErrorViewModel(errorType);
                    // Clearing the local only drops this reference; the dialog result has no other
                    // effect.
                    if (_windowService.ShowDialog(errorViewModel) == true)
                    {
                        errorViewModel = null;
                    }
                });
            }
        #endregion

        #region Execute Methods

            /// <summary>
            /// Connects or disconnects the device depending on its current state.
            /// </summary>
            private void ConnectDisconnectDevice(bool isConnected)
            {
                //Connect Action - Performs reading whether the device is connected or not, and UI appropriate Actions
                if (!isConnected)
                {
                    // Opens the selected port
                    if (!PR2IO.IsProgrammerOpen && !PR2IO.ProgrammerOpen(PR2IO.PROTOCOL.Model36R))
                    {
                        // The port is opened only if it is not open already; if the open fails,
                        // connection stops here with IsDeviceConnected still false.
                        ShowErrorWindow(ErrorViewModel.ErrorType.Connection);
                        return;
                    }

                    // Reads Device Information
                    _device.ConnectedDevice                                             = _pr2ReaderService.ReadDeviceInfo();
                    // Counters are refreshed after the first exchange even when the read failed,
                    // so the PR2 display shows the traffic.
                    SetByteCount(PR2IO.ProgrammerTxByteCount, PR2IO.ProgrammerTxErrorCount);
                    if (_device.ConnectedDevice == null)
                    {
                        ShowErrorWindow(ErrorViewModel.ErrorType.Communication);
                        return;
                    }

                    // Decided once per connect, with a case-insensitive match on the model number.
                    if (_device.ConnectedDevice.ModelNumber.ToUpper() == "ENG")
                    {
                        IsCalibrationEnabled = true;
                    }
                    else
                    {
                        IsCalibrationEnabled = false;
                    }

                    // Reads Configuration
                    _device.ConnectedDevice.Configuration                               = _pr2ReaderService.ReadConfiguration(PR2IO.CONFIG_TYPE.USER, _device.ConnectedDevice.AbzSignals, _device.ConnectedDevice.UvwSignals);
                    // Each read below stops the connect on null. Anything already written to the
                    // stores stays there, and IsDeviceConnected stays false.
                    if(_device.ConnectedDevice.Configuration == null)
                    {
                        ShowErrorWindow(ErrorViewModel.ErrorType.Communication);
                        return;
                    }
                    // The store gets a copy built from the device's configuration, not the device
                    // object itself.
                    InitializeConfiguration(_device.ConnectedDevice.Configuration);
                    if (_device.ConnectedDevice.Configuration.HasCommutation)
                    {
                        _isCommutationSettingsEnabled = true;
                    }
                    else
                    {
                        _isCommutationSettingsEnabled = false;
                    }

                    // The waveform store is likewise filled with a copy.
                    InitializeWaveform(_device.ConnectedDevice.Configuration.Waveform);
                    
                    // Reads Status
                    _device.ConnectedDevice.Status                                      = _pr2ReaderService.ReadStatus();
                    if (_device.ConnectedDevice.Status == null)
                    {
                        ShowErrorWindow(ErrorViewModel.ErrorType.Communication);
                        return;
                    }
                    // Status is copied into the status store the same way.
                    InitializeStatus(_device.ConnectedDevice.Status);

                    // Reads Calibration
                    _device.ConnectedDevice.Calibration = _pr2ReaderService.ReadCalibrationInfo();
                    if (_device.ConnectedDevice.Calibration == null)
                    {
                        ShowErrorWindow(ErrorViewModel.ErrorType.Communication);
                        return;
                    }
                    // Calibration is copied into the calibration store last, after all four reads
                    // have succeeded.
                    InitializeCalibration(_device.ConnectedDevice.Calibration);

                    // Stop the animation
                    IsDeviceConnected = true;

                    // Hands the device's waveform to ProgramViewModel to set its quadrature
                    // direction and waveform images.
                    ProgramViewModel.CurrentQuadratureDirection = ProgramViewModel.SetCurrentQuadratureDirection(_device.ConnectedDevice.Configuration.Waveform.SelectedQuadDirection);
                    ProgramViewModel.SetWaveformCurrentSettingsImage(_device.ConnectedDevice.Configuration.Waveform);
                    ProgramViewModel.SetWaveformImages(_device.ConnectedDevice.Configuration.Waveform);

                    // A fresh connection always starts in Analyze mode; the Program flag is not
                    // set here and keeps whatever value it had.
                    AnalyzeViewModel.IsActiveView = true;

                    // Closes the port and starts counting, so after a successful connect the port
                    // is held by the counter rather than by command traffic.
                    SetCounter();
                }

                //Disconnect Action - Performs UI Appropriate action depending on Current App State, and Disconnects device
                else
                {
                    // Prepare for disconnect (it depends if user is in Analyze Mode or Program Mode)
                    if (AnalyzeViewModel.IsActiveView)
                    {
                        // Stops the thread from TickCount (in AnalyzeViewModel)
                        AnalyzeViewModel.StopCount();
                    }
                    // Whichever mode is active has its background work stopped before the port is
                    // closed, so no thread uses a closed port.
                    if(ProgramViewModel.IsActiveView)
                    {
                        // Stops the thread from StatusUpdate (in ProgramViewModel)
                        _statusUpdateService.StopThread();
                    }
                    
                    // Closes the port and disconnects from device
                    if (PR2IO.ProgrammerClose())
                    {
                        // Power is cut only when the close reports success.
                        PR2IO.SetPower(PR2IO.POWER.OFF);
                    }
                    // Set before clearing the data, so the button text changes first.
                    IsDeviceConnected = false;

                    // Clear the Device Information on user interface - reseting the instances
                    ProgramViewModel.IsActiveView = false;
                    // Null settings and a null screen reset ProgramViewModel's display; the stores
                    // and live readings are then cleared so nothing from the old device remains.
                    ProgramViewModel.UpdateNewSettings(null);
                    ProgramViewModel.RestoreScreen(null);
                    _device.ConnectedDevice = null;
                    _configuration.CurrentConfiguration = null;
                    _waveform.SelectedWaveform = null;
                    AnalyzeViewModel.PulseCount = null;
                    AnalyzeViewModel.TurnsCount = null;
                    AnalyzeViewModel.RPM = null;
                    AnalyzeViewModel.Temperature = null;
                }

            }

            /// <summary>
            /// Checks current state and performs appropriate action on the UI and animation.
            /// </summary>
            public void SwitchMode()
            {
                // Both flags are inverted, not set, so they must start opposite; the branch below
                // then follows the new value of the Analyze flag.
                AnalyzeViewModel.IsActiveView   = !AnalyzeViewModel.IsActiveView;
                ProgramViewModel.IsActiveView   = !ProgramViewModel.IsActiveView ;
                // Entering Analyze mode: stop polling, wait until the thread confirms, close the
                // port, then count. The count starts only if all three checks succeed and a device
                // is present.
                if (AnalyzeViewModel.IsActiveView)
                {
                    _statusUpdateService.StopThread();
                    // Short-circuit order matters: the port is closed only after the thread has
                    // stopped, and the device is checked last.
                    if (_statusUpdateService.StatusUpdateManualResetEvent.WaitOne() && _pr2Device.PR2IO.ProgrammerClose() && _device.ConnectedDevice != null)
                    {
                        AnalyzeViewModel.StartCount((uint)_device.ConnectedDevice.Configuration.CyclesPerRevolution, _device.ConnectedDevice.Configuration.Waveform.SelectedWaveformCode, _device.ConnectedDevice.Configuration.Waveform.SelectedIndexPolarity);
                    }
                }
                else
                {
                    AnalyzeViewModel.StopCount();
                    // Entering Program mode: counting stops first, then the port is opened, and
                    // polling starts only if the open succeeded.
                    if (_pr2Device.PR2IO.ProgrammerOpen(PR2IO.PROTOCOL.Model36R))
                    {
                        _statusUpdateService.StartThread();
                    }
                }
            }
        #endregion

        #region Cleaning
            /// <summary>
            /// Child view models are disposed before their events are unhooked.
            /// </summary>
            public override void Dispose()
            {
                AnalyzeViewModel.Dispose();
                ProgramViewModel.Dispose();
                _pr2Device.ConnectionChanged    -= OnConnectionChanged;
                ProgramViewModel.ModeChanged    -= OnModeChanged;
                _configuration.ConfigurationChanged -= OnConfigurationChanged;
                _status.StatusChanged           -= OnStatusChanged;
                _calibration.CalibrationChanged -= OnCalibrationChanged;

                // The token source is cancelled and disposed only when cancellation has not been
                // requested yet.
                if (!CTS.IsCancellationRequested)
                {
                    CTS?.Cancel();
                    CTS?.Dispose();
                }
                // Base cleanup runs last, after every handler here has been detached.
                base.Dispose();
            }
        #endregion
    }
}
