using PAS_901.Services;
using PAS_901.ViewModels;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace PAS_901.Utilities
{
    /// <summary>
    /// Saves pictures of the program's windows for a report.
    /// </summary>
    public class ScreenshotHelper
    {
        private readonly WindowService _windowService;

        public ScreenshotHelper(WindowService windowService)
        {
            _windowService = windowService;
        }

        /// <summary>
        /// Saves one PNG a window name as directory/fileName_Name.png. A window that is not open is opened for
        /// the picture and closed again. The work is done at once on the calling (UI) thread.
        /// </summary>
        public Task<List<string>> CaptureWindows(List<string> windowNames, AboutViewModel aboutViewModel, DiagnosticViewModel diagnosticViewModel,
                                                 PositionDataViewModel positionDataViewModel, string directory, string fileName, bool isEventTriggered)
        {
            // Unknown names are skipped and left out of the result, so the returned list can be
            // shorter than windowNames.
            List<string> screenshotFiles = new List<string>();

            foreach (string windowName in windowNames)
            {
                // E.g. fileName "rep" with "Main" gives "rep_Main.png" in directory.
                string path = Path.Combine(directory, fileName + "_" + windowName + ".png");

                switch (windowName)
                {
                    case "Main":
                        SaveWindowImage(Application.Current.MainWindow, path);
                        break;
                    case "Diagnostic":
                        CaptureViewModelWindow(diagnosticViewModel, path);
                        break;
                    case "About":
                        CaptureViewModelWindow(aboutViewModel, path);
                        break;
                    case "PositionData":
                        CaptureViewModelWindow(positionDataViewModel, path);
                        break;
                    default:
                        continue;
                }

                screenshotFiles.Add(path);
            }

            // Everything above ran synchronously on the calling thread; the task is already
            // complete.
            return Task.FromResult(screenshotFiles);
        }

        /// <summary>
        /// Captures the open window of the view model, or opens one, captures it and closes it.
        /// </summary>
        private void CaptureViewModelWindow<TViewModel>(TViewModel viewModel, string path)
            where TViewModel : BaseViewModel
        {
            // Matches by DataContext reference, the same rule ActivateWindow uses to find an open
            // window.
            Window openWindow = Application.Current.Windows.OfType<Window>().FirstOrDefault(window => window.DataContext == viewModel);

            if (openWindow != null)
            {
                SaveWindowImage(openWindow, path);
                return;
            }

            // ShowWindow sets CurrentWindow to the new window, so CloseWindow closes the window
            // opened here and no other.
            _windowService.ShowWindow(viewModel);
            SaveWindowImage(_windowService.CurrentWindow, path);
            _windowService.CloseWindow();
        }

        private void SaveWindowImage(Window window, string path)
        {
            // Lets the window finish its layout and bindings before it is rendered
            window.Dispatcher.Invoke(() => { }, DispatcherPriority.Background);

            // At 96 DPI one device-independent unit is one pixel. Sizes are truncated, e.g. 800.6
            // gives 800.
            RenderTargetBitmap bitmap = new RenderTargetBitmap((int)window.ActualWidth, (int)window.ActualHeight, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(window);

            PngBitmapEncoder encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmap));

            // FileMode.Create overwrites an existing picture with the same name.
            using (FileStream stream = new FileStream(path, FileMode.Create))
            {
                encoder.Save(stream);
            }
        }
    }
}
