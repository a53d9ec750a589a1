/*
 * Runs the program's jobs against the simulated PR2IO: counting in Analyze mode, status polling in
 * Program mode, programming and reading back settings, factory restore, teach index, commutation
 * settings, diagnostics, calibration and shutdown. Each test builds its own Device, so every test
 * starts from the encoder's defaults, with the shaft at 120 RPM (two revolutions a second) unless
 * ShaftRpm is set. Where the program's own path ends in a WPF dialog, the test calls PR2IO
 * directly. Before doing so it stops the status thread and waits on StatusUpdateManualResetEvent,
 * as ProgramDevice does before it sends.
 */
using MIDEVIO;
using PAS_901.Models;
using PAS_901.Utilities;
using PAS_901.ViewModels;
using System;
using System.Threading;
using Xunit;
using static PAS_901.Models.WaveformModel;

namespace PAS_901.Tests
{
    public class DeviceJobTests
    {
        [Fact]
        public void AnalyzeModeFollowsTheShaft()
        {
            Device device = new Device();
            // Set before Connect so that the first status read already carries 41.5.
            device.PR2IO.Temperature = 41.5;
            MainViewModel main = device.Connect();
            AnalyzeViewModel analyze = main.AnalyzeViewModel;
            int countChanges = 0;
            analyze.CountChanged += () => countChanges++;

            // At 120 RPM, 1.2 seconds is about 2.4 revolutions, so the turn count lands at 2 or 3
            // depending on the time Connect took. The pulse count restarts at every index of 1024
            // cycles, which keeps it between 0 and 1023.
            Thread.Sleep(1200);
            analyze.StopCount();

            Assert.InRange(analyze.TurnsCount.Value, 2, 3);
            Assert.InRange(analyze.PulseCount.Value, 0, 1023);
            Assert.InRange(analyze.RPM.Value, 110, 130);
            Assert.Equal(41.5, analyze.Temperature);
            // At least 8 CountChanged events fired while counting. After StopCount no further
            // event may fire during the next 300 ms.
            int changesWhenStopped = countChanges;
            Assert.True(changesWhenStopped >= 8);
            Thread.Sleep(300);
            Assert.Equal(changesWhenStopped, countChanges);
        }

        [Fact]
        public void ProgramModePollsTheStatusUntilAnalyzeModeReturns()
        {
            Device device = new Device();
            MainViewModel main = device.Connect(programMode: true);
            Assert.True(main.ProgramViewModel.IsActiveView);
            Assert.False(main.AnalyzeViewModel.IsActiveView);
            // The temperature changes only after Connect. The 60 can therefore reach StatusStore
            // only through a poll made during the 1.5-second wait.
            device.PR2IO.Temperature = 60;
            Thread.Sleep(1500);
            Assert.Equal(60, device.StatusStore.CurrentStatus.Temperature);

            main.SwitchModeCommand.Execute(null);
            Assert.True(main.AnalyzeViewModel.IsActiveView);
            // Switching back to Analyze must end the status thread; Join returns true only if the
            // thread has ended within one second.
            Assert.True(device.StatusUpdate.StatusUpdateThread.Join(1000));
            Thread.Sleep(300);
            main.AnalyzeViewModel.StopCount();
            Assert.InRange(main.AnalyzeViewModel.RPM.Value, 110, 130);
        }

        [Theory]
        [InlineData(QuadDirection.ALeadsB, IndexPolarity.HighGoing, IndexWidth.OneHundredEightyDegrees, 2, 2048u, WaveformCode.B3)]
        [InlineData(QuadDirection.BLeadsA, IndexPolarity.LowGoing, IndexWidth.NinetyDegrees, 4, 1000u, WaveformCode.W8)]
        public void NewSettingsAreProgrammedAndReadBack(QuadDirection direction, IndexPolarity polarity, IndexWidth width, int option, uint cpr, WaveformCode expected)
        {
            Device device = new Device();
            MainViewModel main = device.Connect(programMode: true);
            ProgramViewModel program = main.ProgramViewModel;

            // The selections as the Program panel makes them
            program.QuadratureDirectionSelectionText = program.QuadratureDirectionOptions[direction == QuadDirection.ALeadsB ? 0 : 1];
            (polarity == IndexPolarity.HighGoing ? program.IndexPolarityHighCommand : program.IndexPolarityLowCommand).Execute(null);
            (width == IndexWidth.NinetyDegrees ? program.IndexWidth90Command : program.IndexWidth180Command).Execute(null);
            // The option number is one-based, so option 2 picks index 1, which is
            // SelectOption2Command.
            new[] { program.SelectOption1Command, program.SelectOption2Command, program.SelectOption3Command, program.SelectOption4Command }[option - 1].Execute(null);
            program.NewSettingsCPR = cpr.ToString();
            // Sent below as pairs times two, so 3 pairs become 6 poles. The read back must give 3
            // pole pairs again.
            program.NewSettingsPolePair = "3";

            // What ProgramDevice sends once the status thread has stopped (it ends in a dialog, which Mono cannot show)
            WaveformModel selected = device.WaveformStore.SelectedWaveform;
            device.StatusUpdate.StopThread();
            device.StatusUpdate.StatusUpdateManualResetEvent.WaitOne();
            // Offset 0 is written, so only the CPR, direction, gating and polarity chosen by the
            // row decide the waveform code read back.
            Assert.True(device.PR2IO.SetConfigABZ(PR2IO.CONFIG_TYPE.USER, uint.Parse(program.NewSettingsCPR), selected.SelectedQuadDirection.ToPR2IODirection(),
                selected.SelectedIndexWidth.ToPR2IOGating(selected.SelectedWaveformCode), selected.SelectedIndexPolarity.ToPR2IOPolarity(), 0));
            Assert.True(device.PR2IO.SetConfigUVW(PR2IO.CONFIG_TYPE.USER, (byte)(uint.Parse(program.NewSettingsPolePair) * 2), PR2IO.DIRECTION.NORMAL, PR2IO.POLARITY.ACTIVE_HIGH, 0));

            DeviceModel encoder = device.DeviceStore.ConnectedDevice;
            ConfigurationModel readBack = device.Reader.ReadConfiguration(PR2IO.CONFIG_TYPE.USER, encoder.AbzSignals, encoder.UvwSignals);
            Assert.Equal(expected, readBack.Waveform.SelectedWaveformCode);
            Assert.Equal(cpr, readBack.CyclesPerRevolution);
            Assert.Equal(3u, readBack.CommutationPolePairs);
            Assert.Equal(direction, readBack.Waveform.SelectedQuadDirection);
        }

        [Fact]
        public void FactoryRestoreBringsTheFactoryConfigurationBack()
        {
            Device device = new Device();
            MainViewModel main = device.Connect(programMode: true);
            DeviceModel encoder = device.DeviceStore.ConnectedDevice;
            // Only the USER configuration changes. The simulated PR2IO keeps separate USER and
            // FACTORY configurations, so FACTORY still reads 1024 cycles and A5 below.
            device.PR2IO.SetConfigABZ(PR2IO.CONFIG_TYPE.USER, 500, PR2IO.DIRECTION.REVERSED, PR2IO.GATING.A, PR2IO.POLARITY.ACTIVE_LOW, 0);

            ConfigurationModel factory = device.Reader.ReadConfiguration(PR2IO.CONFIG_TYPE.FACTORY, encoder.AbzSignals, encoder.UvwSignals);
            Assert.Equal(1024u, factory.CyclesPerRevolution);
            Assert.Equal(WaveformCode.A5, factory.Waveform.SelectedWaveformCode);

            // FactoryRestore copies the FACTORY configuration over USER, which brings USER back
            // from 500 cycles to 1024 and from gating A to the A5 code.
            Assert.True(device.PR2IO.FactoryRestore(PR2IO.FACTORY_AREA.ALL));
            ConfigurationModel user = device.Reader.ReadConfiguration(PR2IO.CONFIG_TYPE.USER, encoder.AbzSignals, encoder.UvwSignals);
            Assert.Equal(1024u, user.CyclesPerRevolution);
            Assert.Equal(WaveformCode.A5, user.Waveform.SelectedWaveformCode);
            // Program mode started the status thread; stopping it keeps the thread from outliving
            // the test.
            device.StatusUpdate.StopThread();
        }

        [Fact]
        public void TeachIndexMakesTheShaftPositionTheIndex()
        {
            Device device = new Device();
            MainViewModel main = device.Connect();
            // About 0.7 of a turn at 120 RPM, plus the time Connect took. The shaft is then
            // stopped so that the position stays fixed, and the 200 ms let the count settle on a
            // value other than 0.
            Thread.Sleep(350);
            device.PR2IO.ShaftRpm = 0;
            Thread.Sleep(200);
            Assert.NotEqual(0, main.AnalyzeViewModel.PulseCount);

            // TeachIndex in Analyze mode: stop counting, open the programmer, teach, read back, count again
            main.AnalyzeViewModel.StopCount();
            // The simulated Send fails and counts an error while the programmer is closed, so
            // TeachIndex needs ProgrammerOpen first.
            device.PR2IO.ProgrammerOpen(PR2IO.PROTOCOL.Model36R);
            Assert.True(device.PR2IO.TeachIndex());
            DeviceModel encoder = device.DeviceStore.ConnectedDevice;
            device.ConfigurationStore.CurrentConfiguration = device.Reader.ReadConfiguration(PR2IO.CONFIG_TYPE.USER, encoder.AbzSignals, encoder.UvwSignals);
            device.PR2IO.ProgrammerClose();
            main.AnalyzeViewModel.StartCount((uint)encoder.Configuration.CyclesPerRevolution, encoder.Configuration.Waveform.SelectedWaveformCode, encoder.Configuration.Waveform.SelectedIndexPolarity);
            Thread.Sleep(250);
            main.AnalyzeViewModel.StopCount();

            // TeachIndex stores the shaft position modulo the cycles per revolution, truncated.
            // Example: the shaft stopped at 2764.8 counts gives an offset of 716. The position is
            // then 2764.8 minus 716, which is 2048.8, and the count is (int)(2048.8 mod 1024) = 0.
            // The offset would be 0 only if the shaft stopped exactly on the index.
            Assert.InRange(encoder.Configuration.OffsetABZ.Value, 1, 1023);
            Assert.Equal(0, main.AnalyzeViewModel.PulseCount);
        }

        [Fact]
        public void CommutationSettingsShowTheProgrammedDirectionAndPolarity()
        {
            Device device = new Device();
            MainViewModel main = device.Connect(programMode: true);
            Assert.True(main.ShowCommutationSettingsWindowCommand.CanExecute(null));
            // Writes a reversed, active-low UVW setting, which the new view model must show as
            // reversed and inverted.
            device.PR2IO.SetConfigUVW(PR2IO.CONFIG_TYPE.USER, 8, PR2IO.DIRECTION.REVERSED, PR2IO.POLARITY.ACTIVE_LOW, 0);

            CommutationSettingsViewModel commutation = new CommutationSettingsViewModel(device.DeviceStore, device.ConfigurationStore,
                device.PR2DeviceStore, device.Reader, device.StatusUpdate, null);

            Assert.True(commutation.IsReversed);
            Assert.True(commutation.IsInverted);
            // Disposing the commutation view model must leave the status thread running.
            commutation.Dispose();
            Assert.True(device.StatusUpdate.StatusUpdateThread.IsAlive);

            // A configuration that cannot be read leaves the one read at connect
            device.StatusUpdate.StopThread();
            device.StatusUpdate.StatusUpdateManualResetEvent.WaitOne();
            // With the programmer closed, Send fails, so GetConfigUVW fails. The view model keeps
            // the NORMAL direction read at connect, which is why IsReversed is false.
            device.PR2IO.ProgrammerClose();
            commutation = new CommutationSettingsViewModel(device.DeviceStore, device.ConfigurationStore,
                device.PR2DeviceStore, device.Reader, device.StatusUpdate, null);
            Assert.False(commutation.IsReversed);
            // Reopened so that later calls through Send succeed again.
            device.PR2IO.ProgrammerOpen(PR2IO.PROTOCOL.Model36R);
            commutation.Dispose();

            // An encoder without commutation connected after one with it (the Disconnect path ends in WPF calls)
            main.SwitchModeCommand.Execute(null);
            main.AnalyzeViewModel.StopCount();
            // Stands in for Disconnect. UvwSignals of 0 then makes GetConfigUVW fail and reports
            // no commutation signals at the next Connect. The two mode switches go from Program to
            // Analyze before the connect and back to Program after it.
            main.IsDeviceConnected = false;
            device.PR2IO.UvwSignals = 0;
            main.ConnectDeviceCommand.Execute(null);
            main.SwitchModeCommand.Execute(null);
            Assert.False(main.ShowCommutationSettingsWindowCommand.CanExecute(null));
            device.StatusUpdate.StopThread();
        }

        [Fact]
        public void DiagnosticsShowTheStatusBitsAndClearThem()
        {
            Device device = new Device();
            MainViewModel main = device.Connect(programMode: true);
            device.StatusUpdate.StopThread();
            device.StatusUpdate.StatusUpdateManualResetEvent.WaitOne();
            // 0x021 splits in PZReadStatus into warnings 0x021 & 0x00F = 0x001 and errors 0x021 &
            // 0x3F0 = 0x020. Bit 0 is the Vdc warning and bit 5 the position error; the signal and
            // temperature sensor flags stay clear.
            device.PR2IO.DiagWord = 0x021;
            device.StatusStore.CurrentStatus = device.Reader.ReadStatus();

            DiagnosticViewModel diagnostic = new DiagnosticViewModel(device.PR2DeviceStore, device.DeviceStore, device.StatusStore, device.Reader);
            Assert.True(diagnostic.HasVdcWarning);
            Assert.True(diagnostic.HasPositionError);
            Assert.False(diagnostic.HasSignalError);
            Assert.False(diagnostic.HasTempSensorWarning);
            Assert.Equal("/Images/ErrorIconEnabled.png", diagnostic.PositionErrorImageUri.OriginalString);
            Assert.Equal("0x00000021", device.DeviceStore.ConnectedDevice.Status.DiagValue);

            // PZClearStatus sets DiagWord to 0, so every flag and the position error icon go back
            // to their cleared state.
            diagnostic.ClearErrorStatusCommand.Execute(null);
            Assert.False(diagnostic.HasError);
            Assert.False(diagnostic.HasVdcWarning);
            Assert.Equal("/Images/ErrorIconDisabled.png", diagnostic.PositionErrorImageUri.OriginalString);
        }

        [Fact]
        public void CalibrationWaitsForSpeedAndRunsOnTheDevice()
        {
            Device device = new Device();
            // With this order code the test expects IsCalibrationEnabled to be true. The speed of
            // 60 RPM lies below the analog minimum of 75 but above the eccentricity minimum of 30.
            device.PR2IO.OrderCode = "ENG-901-D-1-8174-DTX-YYY";
            device.PR2IO.ShaftRpm = 60;
            MainViewModel main = device.Connect();
            Assert.True(main.IsCalibrationEnabled);

            CalibrationViewModel calibration = new CalibrationViewModel(device.DeviceStore, device.CalibrationStore, device.PR2DeviceStore,
                device.StatusStore, main.AnalyzeViewModel, device.Reader, null, true);
            // The wait for an earlier selection ends when another is made, so only Analog's 75 RPM counts
            calibration.CalibrationSelection = "Eccentricity";
            calibration.CalibrationSelection = "Analog";
            Thread.Sleep(2500);
            Assert.StartsWith("Wait", calibration.ProgressText);
            Assert.False(calibration.IsReady);
            // 120 RPM is above the analog minimum of 75, so the wait ends and the view reports
            // Ready.
            device.PR2IO.ShaftRpm = 120;
            Thread.Sleep(2500);
            Assert.Equal("Ready!", calibration.ProgressText);
            Assert.True(calibration.IsReady);
            main.AnalyzeViewModel.StopCount();

            // A run at speed stores new values; a run too slow sets the adjustment error that ReadDiagBits reports
            Assert.True(device.PR2IO.PZCalibrateAnalog(5000));
            Assert.True(device.PR2IO.PZStoreCalibration());
            Assert.NotEqual(0, device.Reader.ReadCalibrationInfo().AnalogCosineOffset);
            // 50 RPM is below the digital minimum of 90, so the duration becomes int.MaxValue,
            // which exceeds 5000. The call sets bit 9 in DiagWord and fails. Bit 8 stays clear
            // because the analog run above succeeded.
            device.PR2IO.ShaftRpm = 50;
            Assert.False(device.PR2IO.PZCalibrateDigital(5000));
            StatusModel status = device.Reader.ReadStatus();
            Assert.True(status.HasDigitalAdjustmentError);
            Assert.False(status.HasAnalogAdjustmentError);
        }

        [Fact]
        public void ExitStopsTheStatusThread()
        {
            Device device = new Device();
            MainViewModel main = device.Connect(programMode: true);
            Thread statusThread = device.StatusUpdate.StatusUpdateThread;
            // As a background thread it would not keep the process alive, but Dispose must still
            // end it.
            Assert.True(statusThread.IsBackground);

            main.Dispose();

            // Join returns true only if Dispose ended the status thread within two seconds.
            Assert.True(statusThread.Join(TimeSpan.FromSeconds(2)));
        }
    }
}
