/*
 * Counts encoder pulses and turns through the PR2 on a background thread and works out the speed
 * from the change in position between reads. StartCount sets up and clears the PR2 counter and
 * then starts the loop. StopCount ends the loop and joins the thread, and Dispose calls it before
 * unsubscribing. Temperature follows the StatusStore through its StatusChanged event. The other
 * values are set from the worker thread.
 */
using MIDEVIO;
using PAS_901.Models;
using PAS_901.Services;
using PAS_901.Stores;
using PAS_901.Utilities;
using System;
using System.Diagnostics;
using System.Threading;

namespace PAS_901.ViewModels
{
    /// <summary>
    /// Counts the encoder's pulses through the PR2 while the program is in Analyze mode.
    /// </summary>
    public class AnalyzeViewModel : BaseViewModel
    {
        #region Fields

            /// <summary>
            /// The sleep in milliseconds between reads, so there are at most about ten updates a
            /// second.
            /// </summary>
            private const int CountInterval = 100;

            private readonly PR2DeviceStore _pr2Device;
            private readonly DeviceStore _device;
            private readonly StatusStore _status;

            private bool _isActiveView;
            /// <summary>
            /// These are null until first set, and Temperature returns to null whenever the status
            /// is null.
            /// </summary>
            private int? _pulseCount;
            private int? _turnsCount;
            private double? _rpm;
            private double? _temperature;

            private Thread _countThread;
            /// <summary>
            /// The field is volatile so that the worker thread sees the false written by StopCount
            /// on another thread.
            /// </summary>
            private volatile bool _isCounting;

        #endregion

        #region Constructors

            public AnalyzeViewModel(PR2DeviceStore pr2Device, DeviceStore device, StatusStore status, PR2ReaderService pr2ReaderService)
            {
                _pr2Device = pr2Device;
                _device = device;
                _status = status;

                // The current temperature is taken at once. After that only changes arrive through
                // the event.
                Temperature = _status.CurrentStatus?.Temperature;
                _status.StatusChanged += OnStatusChanged;
            }

        #endregion

        #region Properties

            /// <summary>
            /// Provides access to the IO object, which contains this device.
            /// </summary>
            private PR2IO PR2IO { get => _pr2Device.PR2IO; }

            public DeviceModel ConnectedDevice => _device.ConnectedDevice;

            /// <summary>
            /// This event is raised on the worker thread after each successful read.
            /// </summary>
            public event Action CountChanged;

            public bool IsActiveView
            {
                get => _isActiveView;
                set
                {
                    // Each setter raises PropertyChanged only when the value actually changes.
                    if (value != _isActiveView)
                    {
                        _isActiveView = value;
                        OnPropertyChanged(nameof(IsActiveView));
                    }
                }
            }

            public int? PulseCount
            {
                get => _pulseCount;
                set
                {
                    if (value != _pulseCount)
                    {
                        _pulseCount = value;
                        OnPropertyChanged(nameof(PulseCount));
                    }
                }
            }

            public int? TurnsCount
            {
                get => _turnsCount;
                set
                {
                    if (value != _turnsCount)
                    {
                        _turnsCount = value;
                        OnPropertyChanged(nameof(TurnsCount));
                    }
                }
            }

            public double? RPM
            {
                get => _rpm;
                set
                {
                    if (value != _rpm)
                    {
                        _rpm = value;
                        OnPropertyChanged(nameof(RPM));
                    }
                }
            }

            public double? Temperature
            {
                get => _temperature;
                set
                {
                    if (value != _temperature)
                    {
                        _temperature = value;
                        OnPropertyChanged(nameof(Temperature));
                    }
                }
            }

        #endregion

        #region Methods

            private void OnStatusChanged(StatusModel status)
            {
                // A null status clears the temperature instead of keeping the old value.
                Temperature = status?.Temperature;
            }

            /// <summary>
            /// Sets the PR2 counter up for the waveform, clears the counts and starts counting.
            /// </summary>
            public void StartCount(uint cyclesPerRevolution, WaveformModel.WaveformCode waveformCode, WaveformModel.IndexPolarity indexPolarity)
            {
                // Any running loop ends first, so only one worker reads the counter while it is
                // set up again.
                StopCount();

                // The codes A0, Q0 and K0 count without an index. Every other code is set up with
                // one.
                bool hasIndex = waveformCode != WaveformModel.WaveformCode.A0 &&
                                waveformCode != WaveformModel.WaveformCode.Q0 &&
                                waveformCode != WaveformModel.WaveformCode.K0;
                PR2IO.SetupCounter(hasIndex, indexPolarity.ToPR2IOPolarity());
                PR2IO.ClearCounts();

                // The shown values are reset before the thread starts, so nothing stale remains
                // from an earlier run.
                PulseCount = 0;
                TurnsCount = 0;
                RPM = 0;

                // The flag is set before Start, or the loop could see false and exit at once.
                _isCounting = true;
                // A background thread does not keep the process alive if StopCount is never
                // called.
                _countThread = new Thread(() => CountWorker(cyclesPerRevolution)) { IsBackground = true };
                _countThread.Start();
            }

            /// <summary>
            /// Stops counting and waits for the counting loop to end.
            /// </summary>
            public void StopCount()
            {
                _isCounting = false;
                // Join blocks until the current sleep and read finish. If no thread exists, this
                // does nothing.
                _countThread?.Join();
                _countThread = null;
            }

            /// <summary>
            /// Reads the counts periodically and works the speed out from the change of the count.
            /// </summary>
            private void CountWorker(uint cyclesPerRevolution)
            {
                Stopwatch stopwatch = Stopwatch.StartNew();
                PR2IO.ReadCounts(out int count, out int turns);
                // Turns and count are combined into one absolute position. With 1000 cycles per
                // revolution, 3 turns and a count of 250, the position is 3250. The long cast
                // stops int overflow.
                long lastPosition = (long)turns * cyclesPerRevolution + count;
                double lastSeconds = 0;

                while (_isCounting)
                {
                    Thread.Sleep(CountInterval);
                    // A failed read keeps the last position and time, so the next good read
                    // measures over the longer span.
                    if (!PR2IO.ReadCounts(out count, out turns))
                        continue;

                    long position = (long)turns * cyclesPerRevolution + count;
                    double seconds = stopwatch.Elapsed.TotalSeconds;

                    PulseCount = count;
                    TurnsCount = turns;
                    // For example, with 1000 cycles, going from 3250 to 3450 in 0.1 s is 0.2
                    // revolutions per 0.1 s, which is 120 RPM. The result is negative when the
                    // position falls.
                    RPM = (position - lastPosition) / (double)cyclesPerRevolution / (seconds - lastSeconds) * 60;

                    lastPosition = position;
                    lastSeconds = seconds;
                    CountChanged?.Invoke();
                }
            }

            public override void Dispose()
            {
                // The loop is stopped before unsubscribing, so no worker is left writing to a
                // disposed model.
                StopCount();
                _status.StatusChanged -= OnStatusChanged;
            }

        #endregion
    }
}
