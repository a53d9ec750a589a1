/*
 * Builds the program's object graph at startup. One PR2IO is wrapped by PR2DeviceStore, and the
 * same store instances go to the services and to MainViewModel, which is how they share state. The
 * WindowService learns which window type belongs to each view model before anything can ask it for
 * a window. The PR2 is opened and read before MainViewModel is created, so the main view model
 * starts with IsConnected already set. The main window then gets the view model as its data
 * context and is shown.
 */
using MIDEVIO;
using PAS_901.Services;
using PAS_901.Stores;
using PAS_901.ViewModels;
using PAS_901.Views;
using System.Threading;
using System.Windows;

namespace PAS_901
{
    /// <summary>
    /// Opens the PR2, joins the stores, services and view models, and shows the main window.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            // The base Application startup runs first, before any window is built.
            base.OnStartup(e);

            PR2IO pr2IO = new PR2IO();
            // The device store holds the same PR2IO instance that is opened below.
            PR2DeviceStore pr2DeviceStore = new PR2DeviceStore(pr2IO);
            DeviceStore deviceStore = new DeviceStore();
            ConfigurationStore configurationStore = new ConfigurationStore();
            WaveformStore waveformStore = new WaveformStore();
            StatusStore statusStore = new StatusStore();
            CalibrationStore calibrationStore = new CalibrationStore();

            // Registration must come before a view model asks for its window, because the service
            // looks the view type up from these pairs.
            WindowService windowService = new WindowService();
            windowService.RegisterWindowMapping<AboutViewModel, AboutView>();
            windowService.RegisterWindowMapping<EncoderCalculatorViewModel, EncoderCalculatorView>();
            windowService.RegisterWindowMapping<CalibrationViewModel, CalibrationView>();
            windowService.RegisterWindowMapping<DiagnosticViewModel, DiagnosticView>();
            windowService.RegisterWindowMapping<PositionDataViewModel, PositionDataView>();
            windowService.RegisterWindowMapping<CommutationSettingsViewModel, CommutationSettingsView>();
            windowService.RegisterWindowMapping<ErrorViewModel, ErrorView>();
            windowService.RegisterWindowMapping<SuccessViewModel, SuccessView>();
            windowService.RegisterWindowMapping<ProgramErrorViewModel, ProgramErrorView>();
            windowService.RegisterWindowMapping<ConfirmationViewModel, ConfirmationView>();
            windowService.RegisterWindowMapping<TeachIndexConfirmationViewModel, TeachIndexConfirmationView>();
            windowService.RegisterWindowMapping<TeachIndexResultViewModel, TeachIndexResultView>();

            // The reader service can show windows, so it needs the window service that was filled
            // in above.
            PR2ReaderService pr2ReaderService = new PR2ReaderService(pr2DeviceStore, windowService);
            StatusUpdateService statusUpdateService = new StatusUpdateService(statusStore, pr2ReaderService);

            // The store records whether Open succeeded before the first read.
            pr2DeviceStore.IsConnected = pr2IO.Open();
            pr2ReaderService.ReadPR2Device();

            // MainViewModel gets its own new CancellationTokenSource along with every store and
            // service made above.
            MainViewModel mainViewModel = new MainViewModel(windowService, pr2ReaderService, new CancellationTokenSource(),
                pr2DeviceStore, deviceStore, configurationStore, waveformStore, statusStore, calibrationStore, statusUpdateService);

            // The data context is set before Show so the bindings resolve on first display.
            MainWindow = new MainWindow { DataContext = mainViewModel };
            MainWindow.Show();
        }
    }
}
