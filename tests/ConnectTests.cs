/*
 * Connects the simulated PR2IO encoder through Device.Connect, then checks that its identity,
 * configuration, status and calibration reach the DeviceStore and that Analyze mode becomes active
 * and counts the shaft. The expected values are the defaults of the simulated PR2IO: order code,
 * serial number, 1024 cycles, 25 degrees and gain 1.0. Changing those defaults breaks these
 * assertions.
 */
using PAS_901.Models;
using PAS_901.ViewModels;
using System.Threading;
using Xunit;

namespace PAS_901.Tests
{
    public class ConnectTests
    {
        [Fact]
        public void ConnectReadsTheEncoderAndStartsCounting()
        {
            Device device = new Device();
            MainViewModel main = device.Connect();
            try
            {
                DeviceModel encoder = device.DeviceStore.ConnectedDevice;
                Assert.True(main.IsDeviceConnected);
                Assert.Equal("PAS-901-D-1-8174-DTX-YYY", encoder.OrderCode);
                Assert.Equal("PAS", encoder.ModelNumber);
                Assert.Equal("901000123", encoder.SerialNumber);
                Assert.Equal(1024u, encoder.Configuration.CyclesPerRevolution);
                Assert.Equal(WaveformModel.WaveformCode.A5, encoder.Configuration.Waveform.SelectedWaveformCode);
                Assert.Equal(25.0, encoder.Status.Temperature);
                Assert.Equal(1.0, encoder.Calibration.AnalogGain);
                Assert.True(main.AnalyzeViewModel.IsActiveView);

                // The simulated shaft turns at 120 RPM from the moment PR2IO is built. Half a
                // second gives the Analyze view time to measure it, and the range of 100 to 140
                // allows for timing jitter.
                Thread.Sleep(500);
                Assert.InRange(main.AnalyzeViewModel.RPM.Value, 100, 140);
            }
            finally
            {
                // Kept in finally so that the counting started by Connect stops even when an
                // assertion above fails.
                main.AnalyzeViewModel.StopCount();
            }
        }

        [Fact]
        public void SignalMasksAreReadAsHex()
        {
            Device device = new Device();
            // Both masks are set before Connect because Connect reads them from the simulated
            // GetManufactureInfo; setting them afterwards would leave the default 0x07 in the
            // model.
            device.PR2IO.AbzSignals = 0x0B;
            device.PR2IO.UvwSignals = 0x0A;
            MainViewModel main = device.Connect();
            main.AnalyzeViewModel.StopCount();

            ConfigurationModel configuration = device.DeviceStore.ConnectedDevice.Configuration;
            Assert.Equal(WaveformModel.WaveformCode.A0, configuration.Waveform.SelectedWaveformCode);
            Assert.True(configuration.HasCommutation);
            Assert.False(main.IsTeachIndexEnabled);
        }
    }
}
