/*
 * Drives the device calibration screen. Choosing a mode sets its RPM text and starts a polling
 * loop. The loop waits until the speed reported by the analyze view model exceeds the mode's
 * minimum, then asks the device for the analog, digital and eccentricity calibration times. A run
 * calls the blocking device routines on background tasks, with timeouts of twice each computed
 * time, while a separate loop animates the progress bar and a 100 ms timer tracks elapsed time. An
 * abort cancels a shared token and waits until the run reports its abort or the elapsed time
 * passes the timeout, then releases the device and either resumes polling or closes the window.
 */
using MIDEVIO;
using static MIDEVIO.PR2IO;
using PAS_901.Models;
using PAS_901.Services;
using PAS_901.Stores;
using PAS_901.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;

namespace PAS_901.ViewModels
{
    /// <summary>
    /// Holds the calibration screen state; IsReady, IsRunning and IsAborted together tell the view
    /// which phase is active: waiting for speed, ready, running or aborting.
    /// </summary>
    public class CalibrationViewModel : BaseViewModel
    {
        private readonly DeviceStore _device;
        private readonly CalibrationStore _calibration;
        private readonly PR2DeviceStore _pr2Device;
        private readonly StatusStore _status;
        private readonly AnalyzeViewModel _analyzeViewModel;
        private readonly PR2ReaderService _pr2ReaderService;
        private readonly WindowService _windowService;
        public List<string> CalibrationOptions { get; private set; }
        private readonly string _runAllDirections;
        private readonly string _analogDirections;
        private readonly string _digitalDirections;
        private readonly string _eccentricityDirections;
        private int _analogCalibrationTime;
        private int _digitalCalibrationTime;
        private int _eccCalibrationTime;
        /// <summary>
        /// Timeout of the current run: the sum of the doubled calibration times for Run All, or one
        /// doubled time otherwise; WaitWhileAborting compares it with _timeElapsed as milliseconds.
        /// </summary>
        private uint _timeout;
        /// <summary>
        /// Milliseconds since _startTime, written by the timer callback on a thread-pool thread and
        /// read by WaitWhileAborting.
        /// </summary>
        private uint _timeElapsed;
        private double _progressValue;
        private string _calibrationSelection;
        private string _progressText;
        private string _generalInstructions;
        private string _rpmInstructions;
        private string _statusString;
        private bool _isReady;
        private bool _isRunning;
        private bool _isAborted;
        private bool _isAnalyzeMode;
        /// <summary>
        /// Set by ShowCalibrationResults once an aborted run has returned, so WaitWhileAborting can
        /// end before the timeout; cleared at the end of that wait.
        /// </summary>
        private bool _isWaitCanceled;
        /// <summary>
        /// Generation number of readiness checks; each CheckReadiness keeps its own value and stops
        /// once a newer check or Dispose has incremented it.
        /// </summary>
        private int _readinessCheck;
        private CancellationTokenSource _cancellationTokenSource;
        private Progress<int> _progress;
        private System.Timers.Timer _timer;
        private DateTime _startTime;
        public ObservableCollection<string> StatusList { get; private set; }
        public double ProgressValue
        {
            get { return _progressValue; }
            set
            {
                if (value != _progressValue)
                {
                    _progressValue = value;
                    OnPropertyChanged(nameof(ProgressValue));
                }
            }
        }
        /// <summary>
        /// Changing the selection resets the bar, swaps the RPM text and starts a fresh readiness
        /// check, which replaces any check still looping.
        /// </summary>
        public string CalibrationSelection
        {
            get { return _calibrationSelection; }
            set
            {
                _calibrationSelection = value;
                OnPropertyChanged(nameof(CalibrationSelection));
                ProgressValue = 0;
                DetermineInstructions(CalibrationSelection);
                AwaitReady(CalibrationSelection);
            }
        }
        public string ProgressText
        {
            get { return _progressText; }
            set
            {
                if (value != _progressText)
                {
                    _progressText = value;
                    OnPropertyChanged(nameof(ProgressText));
                }
            }
        }
        public string GeneralInstructions
        {
            get { return _generalInstructions; }
            set
            {
                _generalInstructions = value;
                OnPropertyChanged(nameof(GeneralInstructions));
            }
        }
        public string RpmInstructions
        {
            get { return _rpmInstructions; }
            set
            {
                if (value != _rpmInstructions)
                {
                    _rpmInstructions = value;
                    OnPropertyChanged(nameof(RpmInstructions));
                }
            }
        }
        public string StatusString
        {
            get { return _statusString; }
            set
            {
                if (value != _statusString)
                {
                    _statusString = value;
                    OnPropertyChanged(nameof(StatusString));
                }
            }
        }
        public bool IsReady
        {
            get { return _isReady; }
            set
            {
                if (value != _isReady)
                {
                    _isReady = value;
                    OnPropertyChanged(nameof(IsReady));
                }
            }
        }
        public bool IsRunning
        {
            get { return _isRunning; }
            set
            {
                if (value != _isRunning)
                {
                    _isRunning = value;
                    OnPropertyChanged(nameof(IsRunning));
                }
            }
        }
        public bool IsAborted
        {
            get { return _isAborted; }
            set
            {
                if (value != _isAborted)
                {
                    _isAborted = value;
                    OnPropertyChanged(nameof(IsAborted));
                }
            }
        }
        public RelayCommand RunCalibrationCommand
        {
            // Each get builds a new command that runs whichever mode is selected at execution
            // time.
            get { return new RelayCommand(execute => RunCalibration(CalibrationSelection), null); }
        }
        public RelayCommand AbortRequestCommand
        {
            get { return new RelayCommand(execute => AbortCalibration(CalibrationSelection), null); }
        }
        /// <summary>
        /// Raised from RestoreMode during Dispose when the view was not opened in analyze mode.
        /// </summary>
        public event Action ModeChanged;
        /// <summary>
        /// Raised only when an abort runs with isClosing, just before the window is closed.
        /// </summary>
        public event EventHandler AbortComplete;
        public CalibrationViewModel(DeviceStore device, CalibrationStore calibration, PR2DeviceStore pr2Device, StatusStore status, AnalyzeViewModel analyzeViewModel, PR2ReaderService pr2ReaderService, WindowService windowService, bool isAnalyzeInitialMode)
        {
            _device = device;
            _calibration = calibration;
            _pr2Device = pr2Device;
            _status = status;
            _analyzeViewModel = analyzeViewModel;
            _pr2ReaderService = pr2ReaderService;
            _windowService = windowService;
            _isAnalyzeMode = isAnalyzeInitialMode;
            // These strings must match the cases in DetermineInstructions exactly and, once
            // lowercased, the cases in AwaitReady and RunCalibration.
            CalibrationOptions = new List<string>() { "Run All", "Analog", "Digital", "Eccentricity" };
            _generalInstructions = "Ensure a stable system capable of running at constant velocity\nand running without errors before performing autocalibration.";
            _runAllDirections = "Rotate at constant speed of 90 RPM minimum";
            _analogDirections = "Rotate at constant speed of 75 RPM mimimum";
            _digitalDirections = "Rotate at constant speed of 90 RPM minimum";
            _eccentricityDirections = "Rotate at constant speed of 30 RPM minimum";
            // Goes through the property setter rather than the field, so construction already sets
            // the RPM text and begins polling for readiness with "Run All".
            CalibrationSelection = CalibrationOptions.FirstOrDefault();
            IsReady = false;
            StatusList = new ObservableCollection<string>();
        }
        /// <summary>
        /// A mode with no matching case leaves the previous RPM text in place.
        /// </summary>
        private void DetermineInstructions(string mode)
        {
            switch (mode)
            {
                case "Run All":
                    RpmInstructions = _runAllDirections;
                    break;
                case "Analog":
                    RpmInstructions = _analogDirections;
                    break;
                case "Digital":
                    RpmInstructions = _digitalDirections;
                    break;
                case "Eccentricity":
                    RpmInstructions = _eccentricityDirections;
                    break;
            }
        }
        /// <summary>
        /// Resets all phase flags, then picks the speed that must be exceeded. For "Analog" that is
        /// 75, so the check keeps waiting at exactly 75 RPM and passes at 76; an unrecognised mode
        /// falls back to 100.
        /// </summary>
        private void AwaitReady(string mode)
        {
            IsReady = false;
            IsRunning = false;
            IsAborted = false;
            int minimumRPM = 100;
            switch (mode.ToLower())
            {
                case "run all":
                    minimumRPM = 90;
                    break;
                case "analog":
                    minimumRPM = 75;
                    break;
                case "digital":
                    minimumRPM = 90;
                    break;
                case "eccentricity":
                    minimumRPM = 30;
                    break;
            }

            CheckReadiness(minimumRPM);
        }

        /// <summary>
        /// Runs as async void because setters and callbacks start it; its outcome appears only
        /// through ProgressText and IsReady.
        /// </summary>
        private async void CheckReadiness(int minRPM)
        {
            // Capturing the incremented counter marks this call as the newest check.
            int readinessCheck = ++_readinessCheck;
            int rpm = 0;
            // Each pass animates the text for about two seconds, so the speed and the generation
            // are tested only once every two seconds.
            do
            {
                ProgressText = "Wait";
                await Task.Delay(500);
                ProgressText = "Wait.";
                await Task.Delay(500);
                ProgressText = "Wait..";
                await Task.Delay(500);
                ProgressText = "Wait...";
                await Task.Delay(500);
            }
            while (readinessCheck == _readinessCheck && Math.Abs(_analyzeViewModel.RPM.Value) <= minRPM);
            // A newer check or Dispose has taken over, so this one leaves the text and flags
            // alone.
            if (readinessCheck != _readinessCheck)
            {
                return;
            }
            // The speed is sampled once, after the threshold is passed, and truncated to a whole
            // number for the device calculations.
            rpm = Math.Abs((int)_analyzeViewModel.RPM);
            int timeout;
            // The programmer must open for the time calculations. If it fails, the text shows
            // Error and IsReady stays false until the selection changes or a failed run or an
            // abort starts a new check.
            if (_pr2Device.PR2IO.ProgrammerOpen(PROTOCOL.Model36R))
            {
                bool analogReady = false;
                bool digitalReady = false;
                bool eccReady = false;
                // All three times are computed whatever mode is selected.
                if (_pr2Device.PR2IO.PZCalculateAnalogCalibrationTime(rpm, out timeout, out minRPM))
                {
                    _analogCalibrationTime = timeout;
                    analogReady = true;
                }
                if (_pr2Device.PR2IO.PZCalculateDigitalCalibrationTime(rpm, out timeout, out minRPM))
                {
                    _digitalCalibrationTime = timeout;
                    digitalReady = true;
                }
                if (_pr2Device.PR2IO.PZCalculateEccentricityCalibrationTime(rpm, out timeout, out minRPM))
                {
                    _eccCalibrationTime = timeout;
                    eccReady = true;
                }
                // Ready needs all three calculations to succeed, even when only one mode will run;
                // the non-short-circuit & evaluates every flag.
                IsReady = analogReady & digitalReady & eccReady;
                if (IsReady)
                {
                    ProgressText = "Ready!";
                }
                else
                {
                    ProgressText = "Error";
                }
            }
            else
            {
                ProgressText = "Error";
            }
        }
        /// <summary>
        /// Starts the selected calibration; the continuations after each await add status lines,
        /// set the flags and apply the final result.
        /// </summary>
        private async void RunCalibration(string calibrationSelection)
        {
            // Each run gets a new token source. AbortCalibration cancels it to abort, and
            // ShowCalibrationResults cancels it to stop the progress loop.
            _cancellationTokenSource = new CancellationTokenSource();
            var cancellationToken = _cancellationTokenSource.Token;
            // Fires every 100 ms to refresh _timeElapsed, which bounds how long an abort waits.
            _timer = new System.Timers.Timer(100);
            _timer.AutoReset = true;
            _timer.Elapsed += OnTimerElapsed;
            IsReady = false;
            IsRunning = true;
            bool isSuccessful = false;
            if (!_pr2Device.PR2IO.IsProgrammerOpen)
            {
                _pr2Device.PR2IO.ProgrammerOpen(PROTOCOL.Model36R);
            }

            ProgressText = "Running";
            switch (calibrationSelection.ToLower())
            {
                case "run all":
                    _startTime = DateTime.Now;
                    _timer.Start();
                    // Each step's timeout is twice its computed time, and _timeout is their sum.
                    // For times 3000, 4000 and 2000, the steps get 6000, 8000 and 4000, and
                    // _timeout is 18000.
                    uint analogTimeout = (uint)(_analogCalibrationTime * 2);
                    uint digitalTimeout = (uint)(_digitalCalibrationTime * 2);
                    uint eccTimeout = (uint)(_eccCalibrationTime * 2);
                    bool isAnalogSuccessful = false;
                    bool isDigitalSuccessful = false;
                    bool isEccSuccessful = false;
                    _timeout = analogTimeout + digitalTimeout + eccTimeout;
                    // Not awaited: the progress loop runs alongside the calibration until the
                    // token is cancelled.
                    UpdateProgress(cancellationToken, _timeout);
                    try
                    {
                        // The token only prevents a task that has not started; a device call
                        // already running is not interrupted, so an abort takes effect after the
                        // current call returns.
                        await Task.Run(() =>
                        {
                            isAnalogSuccessful = _pr2Device.PR2IO.PZCalibrateAnalog(analogTimeout);
                        }, cancellationToken);
                        // Turns an abort during the step into OperationCanceledException, which
                        // skips the remaining steps and their status lines.
                        cancellationToken.ThrowIfCancellationRequested();
                        SetStatusLog("Analog", isAnalogSuccessful, IsAborted);
                        await Task.Run(() =>
                        {
                            isDigitalSuccessful = _pr2Device.PR2IO.PZCalibrateDigital(digitalTimeout);
                        }, cancellationToken);
                        cancellationToken.ThrowIfCancellationRequested();
                        SetStatusLog("Digital", isDigitalSuccessful, IsAborted);
                        await Task.Run(() =>
                        {
                            isEccSuccessful = _pr2Device.PR2IO.PZCalibrateEccentricity(eccTimeout);
                        }, cancellationToken);
                        cancellationToken.ThrowIfCancellationRequested();
                        SetStatusLog("Eccentricity", isEccSuccessful, IsAborted);
                        // Run All succeeds only if all three steps did.
                        isSuccessful = isAnalogSuccessful & isDigitalSuccessful & isEccSuccessful;
                    }
                    catch (OperationCanceledException)
                    {
                        IsAborted = true;
                    }
                    // The summary line follows the per-step lines, or stands alone if the abort
                    // came during the first step.
                    SetStatusLog("Run All", isSuccessful, IsAborted);
                    break;
                case "analog":
                    _startTime = DateTime.Now;
                    _timer.Start();
                    _timeout = (uint)(_analogCalibrationTime * 2);
                    UpdateProgress(cancellationToken, _timeout);
                    try
                    {
                        await Task.Run(() =>
                        {
                            isSuccessful = _pr2Device.PR2IO.PZCalibrateAnalog(_timeout);

                        }, cancellationToken);
                        cancellationToken.ThrowIfCancellationRequested();
                    }
                    catch (OperationCanceledException)
                    {
                        IsAborted = true;
                    }
                    SetStatusLog("Analog", isSuccessful, IsAborted);
                    break;
                case "digital":
                    _startTime = DateTime.Now;
                    _timer.Start();
                    _timeout = (uint)(_digitalCalibrationTime * 2);
                    UpdateProgress(cancellationToken, _timeout);
                    try
                    {
                        await Task.Run(() =>
                        {
                            isSuccessful = _pr2Device.PR2IO.PZCalibrateDigital(_timeout);

                        }, cancellationToken);
                        cancellationToken.ThrowIfCancellationRequested();
                    }
                    catch (OperationCanceledException)
                    {
                        IsAborted = true;
                    }
                    SetStatusLog("Digital", isSuccessful, IsAborted);
                    break;
                case "eccentricity":
                    _startTime = DateTime.Now;
                    _timer.Start();
                    _timeout = (uint)(_eccCalibrationTime * 2);
                    UpdateProgress(cancellationToken, _timeout);
                    try
                    {
                        await Task.Run(() =>
                        {

                            isSuccessful = _pr2Device.PR2IO.PZCalibrateEccentricity(_timeout);

                        }, cancellationToken);
                        cancellationToken.ThrowIfCancellationRequested();
                    }
                    catch (OperationCanceledException)
                    {
                        IsAborted = true;
                    }
                    SetStatusLog("Eccentricity", isSuccessful, IsAborted);
                    break;
            }
            // The outcome picks one of three paths. Success stores the result and stops the timer.
            // Failure stops the timer, reconnects, reports diagnostics and waits for readiness
            // again. An abort leaves the timer running for AbortCalibration to stop after its
            // wait.
            IsRunning = false;
            // The calibration is stored before results are shown, so CurrentCalibration already
            // holds the new values when "Complete!" appears.
            if (isSuccessful && !IsAborted) StoreCalibration();
            ShowCalibrationResults(isSuccessful, IsAborted);
            if(isSuccessful && !IsAborted)
            {
                _timer.Stop();
                _timer.Elapsed -= OnTimerElapsed;
                _timer.Close();
            }
            if (!isSuccessful && !IsAborted)
            {
                _timer.Stop();
                _timer.Elapsed -= OnTimerElapsed;
                _timer.Close();
                // Each connection layer is reopened only if it is closed; a failure to reopen
                // shows a connection error dialog and the path continues.
                if (!_pr2Device.PR2IO.IsOpen && !_pr2Device.PR2IO.Open())
                {
                    _windowService.ShowDialog<ErrorViewModel>(new ErrorViewModel(ErrorViewModel.ErrorType.Connection));
                }
                if (!_pr2Device.PR2IO.IsProgrammerOpen && !_pr2Device.PR2IO.ProgrammerOpen(PROTOCOL.Model36R))
                {
                    _windowService.ShowDialog<ErrorViewModel>(new ErrorViewModel(ErrorViewModel.ErrorType.Connection));
                }
                // Shows any adjustment or communication error from the device status while the
                // programmer is still open.
                ReadDiagBits();
                _pr2Device.PR2IO.ProgrammerClose();
                // Counting restarts with the connected device's configuration, then a new
                // readiness check begins for the same selection.
                _analyzeViewModel.StartCount((uint)_device.ConnectedDevice.Configuration.CyclesPerRevolution,
                            _device.ConnectedDevice.Configuration.Waveform.SelectedWaveformCode,
                            _device.ConnectedDevice.Configuration.Waveform.SelectedIndexPolarity);
                AwaitReady(_calibrationSelection);
            }
        }
        /// <summary>
        /// Runs on a thread-pool thread. SignalTime minus _startTime gives the elapsed time; for
        /// example, a tick 2.5 s after the start stores 2500.
        /// </summary>
        private void OnTimerElapsed(object sender, ElapsedEventArgs e)
        {
            TimeSpan timeElapsed = e.SignalTime - _startTime;
            _timeElapsed = (uint)timeElapsed.TotalMilliseconds;
        }
        /// <summary>
        /// Animates ProgressValue during a run. With a timeout of 8500, each step sleeps 100 ms, so
        /// the bar climbs from 0 to 94 in about 9.5 s and starts over at 0 if the run is still
        /// going.
        /// </summary>
        private async void UpdateProgress(CancellationToken cancellationToken, uint timeout)
        {
            int sleepDelay = (int)timeout / 85;
            // The Progress<int> is built on the calling thread, so its reports are posted to that
            // thread's synchronization context before ProgressValue is set.
            _progress = new Progress<int>(value =>
            {
                ProgressValue = value;
            });
            await Task.Run(() =>
            {
                // The outer loop repeats the sweep until cancellation; the inner break stops a
                // sweep midway, after at most one more sleep.
                while (!cancellationToken.IsCancellationRequested)
                {
                    for (int i = 0; i < 95; i++)
                    {
                        ((IProgress<int>)_progress).Report(i);
                        Thread.Sleep(sleepDelay);
                        if (cancellationToken.IsCancellationRequested) break;
                    }
                }
            }, cancellationToken);
        }
        /// <summary>
        /// An abort outranks the result, so an aborted step logs, for example, "Digital Calibration
        /// Aborted" even if the device call reported success.
        /// </summary>
        private void SetStatusLog(string mode, bool isGood, bool isAborted)
        {
            string resultStr;
            if (isAborted)
            {
                resultStr = "Aborted";
            }
            else if (isGood)
            {
                resultStr = "Completed";
            }
            else
            {
                resultStr = "Failed";
            }
            string logString = mode + " Calibration " + resultStr;
            StatusList.Add(logString);
        }
        /// <summary>
        /// Uses the _progress that UpdateProgress built for this run. On abort it only resets the
        /// bar and releases WaitWhileAborting, because the token was already cancelled by
        /// AbortCalibration.
        /// </summary>
        private void ShowCalibrationResults(bool isSuccessful, bool isAborted)
        {
            if (isAborted)
            {
                ((IProgress<int>)_progress).Report(0);
                ProgressText = "Aborted";
                _isWaitCanceled = true;
                return;
            }
            if (isSuccessful)
            {
                // Cancelling stops the progress loop before 100 is reported, so the sweep does not
                // overwrite the full bar.
                _cancellationTokenSource?.Cancel();
                ProgressText = "Complete!";
                ((IProgress<int>)_progress).Report(100);
            }
            else
            {
                _cancellationTokenSource?.Cancel();
                ((IProgress<int>)_progress).Report(0);
                ProgressText = "Error!";
            }
        }
        /// <summary>
        /// Stores the calibration on the device first, then reads the values back;
        /// CurrentCalibration changes only if the read succeeds.
        /// </summary>
        private void StoreCalibration()
        {
            _pr2Device.PR2IO.PZStoreCalibration();
            if(_pr2Device.PR2IO.PZReadCalibration(out double cosOffset, out double sinOffset, out double gain, out double phase, out double digPhase, out double digScale, out double eccAmplitude, out double eccPhase, out bool eccEnabled))
            {
                _calibration.CurrentCalibration = new CalibrationModel()
                {
                    AnalogCosineOffset = cosOffset,
                    AnalogSineOffset = sinOffset,
                    AnalogGain = gain,
                    AnalogPhase = phase,
                    DigitalScale = digScale,
                    DigitalPhase = digPhase,
                    EccentricityAmplitude = eccAmplitude,
                    EccentricityPhase = eccPhase,
                    EccentricityEnabled = eccEnabled
                };
            }
        }
        /// <summary>
        /// Public so that closing the window can also abort. isClosing chooses between resuming
        /// readiness polling and raising AbortComplete followed by closing the window.
        /// </summary>
        public async void AbortCalibration(string mode, bool isClosing = false)
        {
            IsAborted = true;
            IsRunning = false;
            IsReady = false;
            // Cancelling makes the running step's continuation throw once its device call returns,
            // which in turn sets _isWaitCanceled.
            _cancellationTokenSource?.Cancel();
            // Waits until the run has wound down or its time budget has passed, so the timer and
            // the programmer are released only afterwards.
            await WaitWhileAborting();
            _timer.Stop();
            _timer.Elapsed -= OnTimerElapsed;
            _timer.Close();
            // Device power is switched off and the programmer closed before counting resumes.
            _pr2Device.PR2IO.SetPower(PR2IO.POWER.OFF);
            _pr2Device.PR2IO.ProgrammerClose();
            if (!isClosing)
            {
                _analyzeViewModel.StartCount((uint)_device.ConnectedDevice.Configuration.CyclesPerRevolution,
                        _device.ConnectedDevice.Configuration.Waveform.SelectedWaveformCode,
                        _device.ConnectedDevice.Configuration.Waveform.SelectedIndexPolarity);
                // Cleared before the new readiness check so the view leaves the aborting state.
                IsAborted = false;
                AwaitReady(mode);
            }
            else
            {
                AbortComplete?.Invoke(this, EventArgs.Empty);
                _windowService.CloseWindow();
            }
        }
        /// <summary>
        /// Animates "Aborting" in two-second cycles and tests the exit conditions only between
        /// cycles. If the run has already signalled, it skips straight to "Aborted". The flag is
        /// cleared after a short pause so the next abort waits again.
        /// </summary>
        private async Task WaitWhileAborting()
        {
            while (_timeElapsed <= _timeout && !_isWaitCanceled)
            {
                ProgressText = "Aborting";
                await Task.Delay(500);
                ProgressText = "Aborting.";
                await Task.Delay(500);
                ProgressText = "Aborting..";
                await Task.Delay(500);
                ProgressText = "Aborting...";
                await Task.Delay(500);
            }
            ProgressText = "Aborted";
            await Task.Delay(500);
            _isWaitCanceled = false;
        }
        /// <summary>
        /// Reads the device status into the shared store. If both adjustment errors are set, only
        /// the analog one is shown; a null status means the device could not be read and gives a
        /// communication error.
        /// </summary>
        private void ReadDiagBits()
        {
            _status.CurrentStatus = _pr2ReaderService.ReadStatus();
            ErrorViewModel errorViewModel = null;
            if (_status.CurrentStatus != null)
            {
                if (_status.CurrentStatus.HasAnalogAdjustmentError || _status.CurrentStatus.HasDigitalAdjustmentError)
                {
                    if (_status.CurrentStatus.HasAnalogAdjustmentError)
                    {
                        errorViewModel = new ErrorViewModel(ErrorViewModel.ErrorType.Calibration_Analog);
                    }
                    else if (_status.CurrentStatus.HasDigitalAdjustmentError)
                    {
                        errorViewModel = new ErrorViewModel(ErrorViewModel.ErrorType.Calibration_Digital);
                    }
                    _windowService.ShowDialog<ErrorViewModel>(errorViewModel);
                }
            }
            else
            {
                errorViewModel = new ErrorViewModel(ErrorViewModel.ErrorType.Communication);
                _windowService.ShowDialog<ErrorViewModel>(errorViewModel);
            }
        }
        /// <summary>
        /// Called from Dispose. Outside analyze mode it raises ModeChanged; in analyze mode it
        /// restarts counting only if the programmer closes successfully.
        /// </summary>
        private void RestoreMode(bool isAnalyzeMode)
        {
            if (!isAnalyzeMode)
            {
                ModeChanged?.Invoke();
            }
            else
            {
                if (_pr2Device.PR2IO.ProgrammerClose())
                {
                    _analyzeViewModel.StartCount((uint)_device.ConnectedDevice.Configuration.CyclesPerRevolution,
                        _device.ConnectedDevice.Configuration.Waveform.SelectedWaveformCode,
                        _device.ConnectedDevice.Configuration.Waveform.SelectedIndexPolarity);
                }
            }
        }

        /// <summary>
        /// Incrementing the generation makes any waiting readiness check quit at its next test,
        /// before the token source is disposed and the mode restored.
        /// </summary>
        public override void Dispose()
        {
            _readinessCheck++;
            _cancellationTokenSource?.Dispose();
            RestoreMode(_isAnalyzeMode);
        }
    }
}
