// Stand-in for the vendor's PR2IO.dll (class MIDEVIO.PR2IO) and the PR2 programmer with a PAS-901
// encoder behind it. It is not the vendor's library: it is a plain simulation written from the
// program's own calls, so that the program builds, runs and can be tested without the hardware.
using System;
using System.Diagnostics;
using System.Threading;

namespace MIDEVIO
{
    public class PR2IO
    {
        #region Enumerators

        public enum CONFIG_TYPE { USER, FACTORY }
        public enum DIRECTION { NORMAL, REVERSED }
        public enum GATING { NONE, AB00, AB01, AB10, AB11, A0, A1, B0, B1, A, B }
        public enum POLARITY { ACTIVE_HIGH, ACTIVE_LOW }
        public enum PROTOCOL { Model36R }
        public enum POWER { OFF, NORMAL }
        public enum PULLUP { OFF, ON }
        public enum FACTORY_AREA { ALL }

        #endregion

        #region Simulated device state

        private class Configuration
        {
            public uint CyclesPerRevolution = 1024;
            public DIRECTION AbzDirection = DIRECTION.NORMAL;
            public GATING AbzGating = GATING.AB10;
            public POLARITY AbzPolarity = POLARITY.ACTIVE_HIGH;
            public int OffsetAbz;
            public uint Poles = 8;
            public DIRECTION UvwDirection = DIRECTION.NORMAL;
            public POLARITY UvwPolarity = POLARITY.ACTIVE_HIGH;
            public int OffsetUvw;

            public Configuration Copy() => (Configuration)MemberwiseClone();
        }

        private class Calibration
        {
            public double CosOffset, SinOffset, Gain = 1.0, Phase, DigitalPhase, DigitalScale = 1.0, EccAmplitude, EccPhase;
            public bool EccEnabled;

            public Calibration Copy() => (Calibration)MemberwiseClone();
        }

        private const int MinimumAnalogRpm = 75;
        private const int MinimumDigitalRpm = 90;
        private const int MinimumEccentricityRpm = 30;
        private const int CalibrationRevolutions = 2;
        private const int BytesPerFrame = 8;
        private const uint AnalogAdjustmentErrorBit = 1u << 8;
        private const uint DigitalAdjustmentErrorBit = 1u << 9;

        // Signal imperfections of the simulated encoder, which a calibration measures
        private readonly double _signalCosOffset = 0.012, _signalSinOffset = -0.008, _signalGain = 1.021, _signalPhase = 0.35;
        private readonly double _signalEccAmplitude = 0.04, _signalEccPhase = 12.5;

        private readonly object _lock = new object();
        private readonly Stopwatch _clock = Stopwatch.StartNew();
        private Configuration _factory = new Configuration();
        private Configuration _user = new Configuration();
        private Calibration _factoryCalibration = new Calibration();
        private Calibration _storedCalibration = new Calibration();
        private Calibration _measuredCalibration = new Calibration();
        private POWER _power = POWER.OFF;
        private double _revolutionsAtMark;
        private double _secondsAtMark;
        private double _shaftRpm = 120;
        private double _clearedPosition;
        private bool _counterIndexEnabled;

        #endregion

        #region Settable encoder properties

        public string OrderCode { get; set; } = "PAS-901-D-1-8174-DTX-YYY";
        public string SerialNumber { get; set; } = "901000123";
        public byte AbzSignals { get; set; } = 0x07;
        public byte UvwSignals { get; set; } = 0x07;
        public double Temperature { get; set; } = 25.0;

        /// <summary>
        /// The encoder's diagnostic word: bits 0-3 warnings, bits 4-9 errors.
        /// </summary>
        public uint DiagWord { get; set; }

        /// <summary>
        /// Speed of the simulated shaft, signed, in revolutions per minute.
        /// </summary>
        public double ShaftRpm
        {
            get => _shaftRpm;
            set
            {
                lock (_lock)
                {
                    _revolutionsAtMark = Revolutions;
                    _secondsAtMark = _clock.Elapsed.TotalSeconds;
                    _shaftRpm = value;
                }
            }
        }

        #endregion

        #region PR2 and programmer

        public bool IsOpen { get; private set; }
        public bool IsProgrammerOpen { get; private set; }
        public int ProgrammerTxByteCount { get; private set; }
        public int ProgrammerTxErrorCount { get; private set; }

        public bool Open()
        {
            IsOpen = true;
            return true;
        }

        public bool ProgrammerOpen(PROTOCOL protocol)
        {
            IsProgrammerOpen = IsOpen;
            return IsProgrammerOpen;
        }

        public bool ProgrammerClose()
        {
            IsProgrammerOpen = false;
            return IsOpen;
        }

        public bool GetLibraryVersion(out byte major, out byte minor)
        {
            major = 1;
            minor = 9;
            return IsOpen;
        }

        public bool GetHostVersion(out byte major, out byte minor)
        {
            major = 2;
            minor = 3;
            return IsOpen;
        }

        public bool GetPower(out POWER power)
        {
            power = _power;
            return IsOpen;
        }

        public bool SetPower(POWER power)
        {
            if (IsOpen)
                _power = power;
            return IsOpen;
        }

        public bool SetPullup(PULLUP pullup) => IsOpen;

        /// <summary>
        /// Counts one frame sent to the encoder; a frame sent while the programmer is closed is an error.
        /// </summary>
        private bool Send()
        {
            if (!IsProgrammerOpen)
            {
                ProgrammerTxErrorCount++;
                return false;
            }
            ProgrammerTxByteCount += BytesPerFrame;
            return true;
        }

        #endregion

        #region Encoder identity and configuration

        public bool GetOrderCode(out string orderCode)
        {
            orderCode = Send() ? OrderCode : string.Empty;
            return orderCode.Length > 0;
        }

        public bool GetSerialNumber(out string serialNumber)
        {
            serialNumber = Send() ? SerialNumber : string.Empty;
            return serialNumber.Length > 0;
        }

        public bool GetVersion(out byte major, out byte minor, out byte release)
        {
            major = 1;
            minor = 9;
            release = 0;
            return Send();
        }

        public bool GetManufactureInfo(out byte month, out byte year, out ushort day, out byte abzSignals, out byte uvwSignals)
        {
            month = 6;
            year = 24;
            day = 17;
            abzSignals = AbzSignals;
            uvwSignals = UvwSignals;
            return Send();
        }

        private Configuration Select(CONFIG_TYPE configType) => configType == CONFIG_TYPE.FACTORY ? _factory : _user;

        public bool GetConfigABZ(CONFIG_TYPE configType, out uint cyclesPerRevolution, out DIRECTION direction, out GATING gating, out POLARITY polarity, out int offset)
        {
            Configuration config = Select(configType);
            cyclesPerRevolution = config.CyclesPerRevolution;
            direction = config.AbzDirection;
            gating = config.AbzGating;
            polarity = config.AbzPolarity;
            offset = config.OffsetAbz;
            return Send();
        }

        public bool SetConfigABZ(CONFIG_TYPE configType, uint cyclesPerRevolution, DIRECTION direction, GATING gating, POLARITY polarity, int offset)
        {
            if (!Send() || cyclesPerRevolution == 0)
                return false;
            lock (_lock)
            {
                Configuration config = Select(configType);
                config.CyclesPerRevolution = cyclesPerRevolution;
                config.AbzDirection = direction;
                config.AbzGating = gating;
                config.AbzPolarity = polarity;
                config.OffsetAbz = offset;
            }
            return true;
        }

        public bool GetConfigUVW(CONFIG_TYPE configType, out uint poles, out DIRECTION direction, out POLARITY polarity, out int offset)
        {
            Configuration config = Select(configType);
            poles = config.Poles;
            direction = config.UvwDirection;
            polarity = config.UvwPolarity;
            offset = config.OffsetUvw;
            return Send() && UvwSignals != 0;
        }

        public bool SetConfigUVW(CONFIG_TYPE configType, byte poles, DIRECTION direction, POLARITY polarity, int offset)
        {
            if (!Send() || UvwSignals == 0)
                return false;
            Configuration config = Select(configType);
            config.Poles = poles;
            config.UvwDirection = direction;
            config.UvwPolarity = polarity;
            config.OffsetUvw = offset;
            return true;
        }

        public bool FactoryRestore(FACTORY_AREA area)
        {
            if (!Send())
                return false;
            lock (_lock)
            {
                _user = _factory.Copy();
                _storedCalibration = _factoryCalibration.Copy();
            }
            return true;
        }

        /// <summary>
        /// Makes the current shaft position the index of the USER configuration.
        /// </summary>
        public bool TeachIndex()
        {
            if (!Send())
                return false;
            lock (_lock)
            {
                _user.OffsetAbz = (int)Modulo(Sign * Revolutions * _user.CyclesPerRevolution, _user.CyclesPerRevolution);
            }
            return true;
        }

        #endregion

        #region Status and calibration

        public bool PZReadStatus(out uint errors, out uint warnings, out uint errorOpt, out double temperature)
        {
            errorOpt = DiagWord;
            warnings = DiagWord & 0x00F;
            errors = DiagWord & 0x3F0;
            temperature = Temperature;
            return Send();
        }

        public bool PZClearStatus()
        {
            if (!Send())
                return false;
            DiagWord = 0;
            return true;
        }

        public bool PZReadCalibration(out double cosOffset, out double sinOffset, out double gain, out double phase, out double digitalPhase, out double digitalScale, out double eccAmplitude, out double eccPhase, out bool eccEnabled)
        {
            Calibration cal = _storedCalibration;
            cosOffset = cal.CosOffset;
            sinOffset = cal.SinOffset;
            gain = cal.Gain;
            phase = cal.Phase;
            digitalPhase = cal.DigitalPhase;
            digitalScale = cal.DigitalScale;
            eccAmplitude = cal.EccAmplitude;
            eccPhase = cal.EccPhase;
            eccEnabled = cal.EccEnabled;
            return Send();
        }

        public bool PZCalculateAnalogCalibrationTime(int rpm, out int timeout, out int minRpm) => CalculateCalibrationTime(rpm, MinimumAnalogRpm, out timeout, out minRpm);

        public bool PZCalculateDigitalCalibrationTime(int rpm, out int timeout, out int minRpm) => CalculateCalibrationTime(rpm, MinimumDigitalRpm, out timeout, out minRpm);

        public bool PZCalculateEccentricityCalibrationTime(int rpm, out int timeout, out int minRpm) => CalculateCalibrationTime(rpm, MinimumEccentricityRpm, out timeout, out minRpm);

        /// <summary>
        /// Gives the time in milliseconds that a calibration takes at the given speed.
        /// </summary>
        private bool CalculateCalibrationTime(int rpm, int minimumRpm, out int timeout, out int minRpm)
        {
            minRpm = minimumRpm;
            timeout = rpm == 0 ? 0 : CalibrationRevolutions * 60000 / Math.Abs(rpm);
            return Send() && rpm != 0;
        }

        public bool PZCalibrateAnalog(uint timeout)
        {
            return RunCalibration(timeout, MinimumAnalogRpm, AnalogAdjustmentErrorBit, cal =>
            {
                cal.CosOffset = -_signalCosOffset;
                cal.SinOffset = -_signalSinOffset;
                cal.Gain = 1.0 / _signalGain;
                cal.Phase = -_signalPhase;
            });
        }

        public bool PZCalibrateDigital(uint timeout)
        {
            return RunCalibration(timeout, MinimumDigitalRpm, DigitalAdjustmentErrorBit, cal =>
            {
                cal.DigitalPhase = -_signalPhase / 2;
                cal.DigitalScale = 1.0 / _signalGain;
            });
        }

        public bool PZCalibrateEccentricity(uint timeout)
        {
            return RunCalibration(timeout, MinimumEccentricityRpm, 0, cal =>
            {
                cal.EccAmplitude = _signalEccAmplitude;
                cal.EccPhase = _signalEccPhase;
                cal.EccEnabled = true;
            });
        }

        /// <summary>
        /// Turns the shaft for the calibration's revolutions and measures the signal, or fails and
        /// sets the adjustment error bit when the shaft is too slow or the time runs out.
        /// </summary>
        private bool RunCalibration(uint timeout, int minimumRpm, uint errorBit, Action<Calibration> measure)
        {
            if (!Send())
                return false;
            double rpm = Math.Abs(ShaftRpm);
            int duration = rpm < minimumRpm ? int.MaxValue : (int)(CalibrationRevolutions * 60000 / rpm);
            if (duration > timeout)
            {
                DiagWord |= errorBit;
                return false;
            }
            Thread.Sleep(duration);
            lock (_lock)
            {
                measure(_measuredCalibration);
            }
            return true;
        }

        public bool PZStoreCalibration()
        {
            if (!Send())
                return false;
            lock (_lock)
            {
                _storedCalibration = _measuredCalibration.Copy();
            }
            return true;
        }

        #endregion

        #region Counter

        /// <summary>
        /// Sets the PR2 counter up: with the index the count restarts at every index and the turns are counted.
        /// </summary>
        public bool SetupCounter(bool indexEnabled, POLARITY indexPolarity)
        {
            _counterIndexEnabled = indexEnabled;
            return IsOpen;
        }

        public bool ClearCounts()
        {
            _clearedPosition = Position;
            return IsOpen;
        }

        public bool ReadCounts(out int count, out int turns)
        {
            lock (_lock)
            {
                double position = Position;
                uint cpr = _user.CyclesPerRevolution;
                if (_counterIndexEnabled)
                {
                    count = (int)Modulo(position, cpr);
                    turns = (int)(Math.Floor(position / cpr) - Math.Floor(_clearedPosition / cpr));
                }
                else
                {
                    count = (int)Math.Floor(position - _clearedPosition);
                    turns = 0;
                }
            }
            return IsOpen;
        }

        private double Revolutions => _revolutionsAtMark + _shaftRpm / 60.0 * (_clock.Elapsed.TotalSeconds - _secondsAtMark);

        private int Sign => _user.AbzDirection == DIRECTION.REVERSED ? -1 : 1;

        /// <summary>
        /// Counts from the index of the USER configuration.
        /// </summary>
        private double Position => Sign * Revolutions * _user.CyclesPerRevolution - _user.OffsetAbz;

        private static double Modulo(double value, double divisor) => value - divisor * Math.Floor(value / divisor);

        #endregion
    }
}
