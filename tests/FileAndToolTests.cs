/*
 * Tests file saving, report archiving, the encoder calculators, the About text, help links and
 * dialog buttons. Each test works in a fresh temporary directory that the constructor creates and
 * Dispose deletes. The XML tests write a model with one XmlService and read it back through a
 * second instance, so only what went through the file is checked. The report test writes the
 * device stores' models to four files, zips them, and then runs a second zip with three of the
 * files missing.
 */
using PAS_901.Models;
using PAS_901.Services;
using PAS_901.Utilities;
using PAS_901.ViewModels;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Xunit;

namespace PAS_901.Tests
{
    public class FileAndToolTests : IDisposable
    {
        /// <summary>
        /// A new GUID per instance keeps the files of separate tests apart, since xUnit builds a
        /// new class instance for every test.
        /// </summary>
        private readonly string _directory = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        public FileAndToolTests()
        {
            Directory.CreateDirectory(_directory);
        }

        public void Dispose()
        {
            // The recursive flag deletes the directory even when a test left files or an archive
            // in it.
            Directory.Delete(_directory, true);
        }

        [Fact]
        public void SavedConfigurationLoadsBackWithItsWaveform()
        {
            string path = Path.Combine(_directory, "config.xml");
            ConfigurationModel saved = new ConfigurationModel
            {
                Name = "config",
                CyclesPerRevolution = 2048,
                CommutationPolePairs = 3,
                OffsetABZ = 17,
                HasCommutation = true,
                IsCommutationDirectionReversed = true,
                Waveform = new WaveformModel { SelectedQuadDirection = WaveformModel.QuadDirection.BLeadsA, SelectedIndexPolarity = WaveformModel.IndexPolarity.LowGoing,
                                               SelectedIndexWidth = WaveformModel.IndexWidth.NinetyDegrees, SelectedWaveformCode = WaveformModel.WaveformCode.W8 }
            };

            // The reader gets a blank ConfigurationModel, so every asserted value must have come
            // from the file.
            new XmlService<ConfigurationModel>(path, saved).WriteXmlFile();
            ConfigurationModel loaded = new XmlService<ConfigurationModel>(path, new ConfigurationModel()).ReadXmlFile();

            Assert.Equal("config", loaded.Name);
            Assert.Equal(2048u, loaded.CyclesPerRevolution);
            Assert.Equal(3u, loaded.CommutationPolePairs);
            Assert.Equal(17, loaded.OffsetABZ);
            // OffsetUVW was never set on the saved model and still reads back as null rather than
            // a default number.
            Assert.Null(loaded.OffsetUVW);
            Assert.True(loaded.IsCommutationDirectionReversed);
            Assert.Equal(WaveformModel.WaveformCode.W8, loaded.Waveform.SelectedWaveformCode);
            Assert.Equal(WaveformModel.IndexPolarity.LowGoing, loaded.Waveform.SelectedIndexPolarity);

            // A file that is not a configuration fails to load and is left free to be saved over
            File.WriteAllText(path, "not a configuration");
            // Text that is not XML makes the read throw InvalidOperationException instead of
            // returning the blank model.
            Assert.Throws<InvalidOperationException>(() => new XmlService<ConfigurationModel>(path, new ConfigurationModel()).ReadXmlFile());
            // This write succeeding after the failed read shows the read did not keep the file
            // open.
            new XmlService<ConfigurationModel>(path, saved).WriteXmlFile();
        }

        [Fact]
        public void ReportZipsTheDeviceFilesAndDeletesThem()
        {
            Device device = new Device();
            MainViewModel main = device.Connect();
            main.AnalyzeViewModel.StopCount();
            List<string> files = new List<string>
            {
                Path.Combine(_directory, "report_PR2.xml"), Path.Combine(_directory, "report_Device.xml"),
                Path.Combine(_directory, "report_Config.xml"), Path.Combine(_directory, "report_Status.xml")
            };

            // The four files are written from the stores of the device returned by Connect, in the
            // order the list names them.
            new XmlService<PR2DeviceModel>(files[0], device.PR2DeviceStore.ConnectedPR2).WriteXmlFile();
            new XmlService<DeviceModel>(files[1], device.DeviceStore.ConnectedDevice).WriteXmlFile();
            new XmlService<ConfigurationModel>(files[2], device.ConfigurationStore.CurrentConfiguration).WriteXmlFile();
            new XmlService<StatusModel>(files[3], device.StatusStore.CurrentStatus).WriteXmlFile();
            string zipPath = Path.Combine(_directory, "report.zip");
            // A file already exists at the archive path, and the entry assertions below show
            // ZipFiles replaces it instead of adding to it.
            File.WriteAllText(zipPath, "an earlier report");
            ZipFileService.ZipFiles(zipPath, files);

            // ZipFiles deletes each source file once it has been added to the archive.
            Assert.False(files.Any(File.Exists));
            using (ZipArchive zip = ZipFile.OpenRead(zipPath))
            {
                // Entries appear in the order the paths were passed, named by file name only
                // without the directory.
                Assert.Equal(files.Select(Path.GetFileName), zip.Entries.Select(entry => entry.Name));
                using (StreamReader reader = new StreamReader(zip.GetEntry("report_Device.xml").Open()))
                {
                    // The archived device file holds the connected device's serial number as
                    // serialized XML.
                    Assert.Contains("<SerialNumber>901000123</SerialNumber>", reader.ReadToEnd());
                }
            }

            // A missing file stops the report; the archive is still closed with the files it holds
            new XmlService<PR2DeviceModel>(files[0], device.PR2DeviceStore.ConnectedPR2).WriteXmlFile();
            // Only the first file exists now, so the second path raises FileNotFoundException.
            Assert.Throws<FileNotFoundException>(() => ZipFileService.ZipFiles(zipPath, files));
            using (ZipArchive zip = ZipFile.OpenRead(zipPath))
            {
                // The archive was rebuilt from scratch and kept the one entry added before the
                // failure.
                Assert.Equal("report_PR2.xml", Assert.Single(zip.Entries).Name);
            }
        }

        [Fact]
        public void CalculatorsFillTheBlankValue()
        {
            EncoderCalculatorViewModel calculator = new EncoderCalculatorViewModel();

            calculator.CprRpmFreqCalc.CyclesPerRevolution = 1000;
            calculator.CprRpmFreqCalc.RevolutionsPerMinute = 3000;
            // 1000 cycles at 3000 revolutions per minute is 1000 × 3000 / 60 = 50,000 cycles per
            // second, which the calculator reports as 50.
            calculator.CprRpmFreqCalc.CalculateCprRpmFreqCommand.Execute(null);
            Assert.Equal(50, calculator.CprRpmFreqCalc.Frequency);
            // Once all three values are filled, the calculate command is disabled. It needs a
            // blank value to fill.
            Assert.False(calculator.CprRpmFreqCalc.CalculateCprRpmFreqCommand.CanExecute(null));

            calculator.CprCirResolution.LinearResolution = 0.5;
            calculator.CprCirResolution.WheelCircumference1 = 200;
            // 200 / 0.5 = 400 cycles per revolution.
            calculator.CprCirResolution.CalculateCprCircResCommand.Execute(null);
            Assert.Equal(400, calculator.CprCirResolution.CyclesPerRevolution2);

            calculator.CprCirPpu.CyclesPerRevolution3 = 1024;
            calculator.CprCirPpu.PulsesPerUnit = 4;
            // 1024 / 4 = 256 for the circumference.
            calculator.CprCirPpu.CalculateCprCircPpuCommand.Execute(null);
            Assert.Equal(256, calculator.CprCirPpu.WheelCircumference2);

            calculator.CprRpmFreqCalc.ResetCprRpmFreqCommand.Execute(null);
            Assert.Null(calculator.CprRpmFreqCalc.CyclesPerRevolution);
            Assert.Null(calculator.CprRpmFreqCalc.Frequency);
            // Reset clears the inputs and the computed value, which makes the calculate command
            // available again.
            Assert.True(calculator.CprRpmFreqCalc.CalculateCprRpmFreqCommand.CanExecute(null));
        }

        [Fact]
        public void AboutShowsTheAssemblyInformation()
        {
            AboutViewModel about = new AboutViewModel(new AboutModel());

            Assert.Equal("PR2 Programmer Software", about.Title);
            Assert.Equal("1.9.0.0", about.Version);
            Assert.StartsWith("Copyright", about.Copyright);
            Assert.False(string.IsNullOrEmpty(about.Description));
            Assert.False(string.IsNullOrEmpty(about.Company));
        }

        [Fact]
        public void HelpPagesOpenOnlyWebAddresses()
        {
            Assert.False(WebSupport.OpenUri("www.device-vendor.example/pr2-programmer"));
            Assert.False(WebSupport.OpenUri("file:///etc/passwd"));
            // Every documentation, support and registration link must be an absolute https
            // address.
            Assert.All(new[] { new MainModel().DocumentationUri, new MainModel().SupportUri, new MainModel().RegistrationUri },
                uri => Assert.True(Uri.IsWellFormedUriString(uri, UriKind.Absolute) && uri.StartsWith("https://")));
        }

        [Fact]
        public void DialogsCloseWithTheResultOfTheirButtons()
        {
            List<bool?> results = new List<bool?>();
            // One handler is shared by all the dialogs, so results are recorded in the order the
            // commands run.
            EventHandler<DialogCloseRequestedEventArgs> record = (sender, e) => results.Add(e.DialogResult);
            ErrorViewModel error = new ErrorViewModel(ErrorViewModel.ErrorType.Connection);
            SuccessViewModel success = new SuccessViewModel(SuccessViewModel.SuccessType.Programming);
            ProgramErrorViewModel programError = new ProgramErrorViewModel();
            ConfirmationViewModel confirmation = new ConfirmationViewModel();
            TeachIndexConfirmationViewModel teachIndexConfirmation = new TeachIndexConfirmationViewModel();
            TeachIndexResultViewModel teachIndexResult = new TeachIndexResultViewModel(false);
            foreach (IDialogRequestClose dialog in new IDialogRequestClose[] { error, success, programError, confirmation, teachIndexConfirmation, teachIndexResult })
            {
                dialog.CloseRequested += record;
            }

            error.OkButtonCommand.Execute(null);
            success.ExitProgrammingModeCommand.Execute(null);
            success.ContinueProgrammingCommand.Execute(null);
            programError.OkButtonCommand.Execute(null);
            confirmation.RestoreConfigurationCommand.Execute(null);
            confirmation.CancelCommand.Execute(null);
            teachIndexConfirmation.TeachIndexCommand.Execute(null);
            teachIndexConfirmation.CancelCommand.Execute(null);
            teachIndexResult.OkButtonCommand.Execute(null);

            // Confirming buttons close with true and cancelling buttons close with false. Both
            // buttons of SuccessViewModel close it, with exit giving true and continue giving
            // false.
            Assert.Equal(new bool?[] { true, true, false, true, true, false, true, false, true }, results);
        }
    }
}
