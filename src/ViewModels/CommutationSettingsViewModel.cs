/*
 * Edits the UVW commutation direction and polarity of the connected device and writes them to its
 * user configuration. The constructor stops the background status updates and blocks on their
 * reset event before reading the current settings; Dispose starts the updates again, so the two
 * calls must stay paired. Programming sends the settings, reads the configuration back into the
 * shared store and shows a success or error dialog.
 */
using MIDEVIO;
using static MIDEVIO.PR2IO;
using PAS_901.Models;
using PAS_901.Services;
using PAS_901.Stores;
using PAS_901.Utilities;

namespace PAS_901.ViewModels
{
    public class CommutationSettingsViewModel : BaseViewModel
    {
        private readonly DeviceStore _device;
        private readonly ConfigurationStore _configuration;
        private readonly PR2DeviceStore _pr2Device;
        private readonly PR2ReaderService _pr2ReaderService;
        private readonly StatusUpdateService _statusUpdateService;
        private readonly WindowService _windowService;
        private SuccessViewModel _successViewModel;
        private ProgramErrorViewModel _programErrorViewModel;
        private ConfigurationModel _currentConfiguration;
        private bool _isReversed;
        private bool _isInverted;
        /// <summary>
        /// Pole pairs and the UVW offset are read once from the configuration and sent back
        /// unchanged; only direction and polarity can be edited here.
        /// </summary>
        private byte _polePair;
        private int _offsetUVW;
        public bool IsReversed
        {
            get { return _isReversed; }
            set
            {
                if (value != _isReversed)
                {
                    _isReversed = value;
                    OnPropertyChanged(nameof(IsReversed));
                }
            }
        }
        public bool IsInverted
        {
            get { return _isInverted; }
            set
            {
                if (value != _isInverted)
                {
                    _isInverted = value;
                    OnPropertyChanged(nameof(IsInverted));
                }
            }
        }
        public RelayCommand ProgramUVWCommand
        {
            get { return new RelayCommand(execute => ProgramUVW(), null); }
        }
        public RelayCommand CancelCommand
        {
            get { return new RelayCommand(execute => Cancel(), null); }
        }

        public CommutationSettingsViewModel(DeviceStore device, ConfigurationStore configuration, PR2DeviceStore pr2Device, PR2ReaderService pr2ReaderService, StatusUpdateService statusUpdateService, WindowService windowService)
        {
            _device = device;
            _configuration = configuration;
            _pr2Device = pr2Device;
            _pr2ReaderService = pr2ReaderService;
            _statusUpdateService = statusUpdateService;
            _windowService = windowService;
            // Stopping the status thread and blocking on its reset event keeps status polling off
            // the device during the read below.
            _statusUpdateService.StopThread();
            if (_statusUpdateService.StatusUpdateManualResetEvent.WaitOne())
            {
                // If the device read returns null, the stored configuration is used instead.
                _currentConfiguration = _pr2ReaderService.ReadConfiguration(CONFIG_TYPE.USER, _device.ConnectedDevice.AbzSignals, _device.ConnectedDevice.UvwSignals) ?? _configuration.CurrentConfiguration;
            }
            IsReversed = _currentConfiguration.IsCommutationDirectionReversed;
            IsInverted = _currentConfiguration.IsCommutationPolarityInverted;
            _polePair = (byte)_currentConfiguration.CommutationPolePairs.Value;
            _offsetUVW = _currentConfiguration.OffsetUVW.Value;
        }
        private void ProgramUVW()
        {
            _successViewModel = new SuccessViewModel(SuccessViewModel.SuccessType.ProgrammingUVW);
            _programErrorViewModel = new ProgramErrorViewModel();
            // Unchecked options map to NORMAL direction and ACTIVE_HIGH polarity.
            DIRECTION direction = DIRECTION.NORMAL;
            POLARITY polarity = POLARITY.ACTIVE_HIGH;
            // The device receives twice the stored value, for example 8 for 4; the byte cast keeps
            // only the low eight bits of the product.
            var polePairs = (byte)(_polePair * 2);
            if (IsReversed) direction = DIRECTION.REVERSED;
            if (IsInverted) polarity = POLARITY.ACTIVE_LOW;
            if (_pr2Device.PR2IO.SetConfigUVW(CONFIG_TYPE.USER, polePairs, direction, polarity, _offsetUVW))
            {
                // Reading back confirms the write and refreshes the shared configuration; a null
                // read is handled like a failed write.
                ConfigurationModel configuration = _pr2ReaderService.ReadConfiguration(CONFIG_TYPE.USER, _device.ConnectedDevice.AbzSignals, _device.ConnectedDevice.UvwSignals);
                if (configuration != null)
                {
                    _configuration.CurrentConfiguration = configuration;
                    bool? isNormalMode = _windowService.ShowDialog<SuccessViewModel>(_successViewModel);
                    // A false dialog result closes this window.
                    if(!(bool)isNormalMode) Cancel();
                }
                else
                {
                    _windowService.ShowDialog<ProgramErrorViewModel>(_programErrorViewModel);
                }
            }
            else
            {
                _windowService.ShowDialog<ProgramErrorViewModel>(_programErrorViewModel);
            }
        }
        private void Cancel()
        {
            _windowService.CloseWindow();
        }

        /// <summary>
        /// Drops the held references and restarts the status thread that the constructor stopped.
        /// </summary>
        public override void Dispose()
        {
            if(_successViewModel!=null)
            {
                _successViewModel=null;
            }
            if(_programErrorViewModel!=null)
            {
                _programErrorViewModel = null;
            }
            if(_currentConfiguration!=null)
            {
                _currentConfiguration = null;
            }
            _statusUpdateService.StartThread();
        }
    }
}
