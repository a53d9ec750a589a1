using MIDEVIO;
using PAS_901.Services;
using PAS_901.Stores;
using PAS_901.ViewModels;
using System.Threading;

namespace PAS_901.Tests
{
    /// <summary>
    /// Joins the program's stores, services and main view model to the PR2IO stand-in as the start does,
    /// without the WPF window service.
    /// </summary>
    public class Device
    {
        public PR2IO PR2IO { get; } = new PR2IO();
        public PR2DeviceStore PR2DeviceStore { get; }
        public DeviceStore DeviceStore { get; } = new DeviceStore();
        public ConfigurationStore ConfigurationStore { get; } = new ConfigurationStore();
        public WaveformStore WaveformStore { get; } = new WaveformStore();
        public StatusStore StatusStore { get; } = new StatusStore();
        public CalibrationStore CalibrationStore { get; } = new CalibrationStore();
        public PR2ReaderService Reader { get; }
        public StatusUpdateService StatusUpdate { get; }

        public Device()
        {
            // Construction order follows the dependencies: the store needs PR2IO, the reader needs
            // the store, and the status service needs the reader.
            PR2DeviceStore = new PR2DeviceStore(PR2IO);
            Reader = new PR2ReaderService(PR2DeviceStore, null);
            StatusUpdate = new StatusUpdateService(StatusStore, Reader);
            // The port is opened and its result stored before the first read, so ReadPR2Device
            // runs against an open connection.
            PR2DeviceStore.IsConnected = PR2IO.Open();
            Reader.ReadPR2Device();
        }

        /// <summary>
        /// Builds the main view model and connects the encoder with its Connect command, then switches to Program mode if asked.
        /// </summary>
        public MainViewModel Connect(bool programMode = false)
        {
            MainViewModel main = new MainViewModel(null, Reader, new CancellationTokenSource(), PR2DeviceStore, DeviceStore,
                ConfigurationStore, WaveformStore, StatusStore, CalibrationStore, StatusUpdate);
            // The command reads the encoder and starts counting in Analyze mode. Callers must stop
            // the counter or the status thread themselves.
            main.ConnectDeviceCommand.Execute(null);
            if (programMode)
            {
                // SwitchModeCommand toggles, so a second execution returns to Analyze mode.
                main.SwitchModeCommand.Execute(null);
            }
            return main;
        }
    }
}
