/*
 * Wraps the PR2IO instance held by PR2DeviceStore and turns its out-parameter calls into model
 * objects. Each Read method calls one or more PR2IO getters in sequence and returns null as soon
 * as any of them reports false. Otherwise it formats the raw bytes and enums into strings and
 * model enums. ReadPR2Device differs: it writes the library and host versions into the store's
 * ConnectedPR2 instead of returning a model. ReadConfiguration expects its mask strings in the hex
 * form that ReadDeviceInfo produces. PR2IO is fetched from the store on every access, so replacing
 * the store's instance redirects all later calls.
 */
using MIDEVIO;
using PAS_901.Models;
using PAS_901.Stores;
using PAS_901.Utilities;
using System;
using static MIDEVIO.PR2IO;

namespace PAS_901.Services
{
    /// <summary>
    /// Communicates with the connected PR2 device via PR2IO.dll API, 
    /// and returns requested data.
    /// </summary>
    public class PR2ReaderService
    {
        /// <summary>
        /// Holds the shared PR2IO instance and the connected PR2 model; every device call below
        /// goes through this store.
        /// </summary>
        private readonly PR2DeviceStore _pr2DeviceStore;
        private readonly WindowService _windowService;

        /// <summary>
        /// Convenience property returns the only instance of the PR2IO.dll made available in application class
        /// </summary>
        private MIDEVIO.PR2IO PR2IO => _pr2DeviceStore.PR2IO;

        public PR2ReaderService(PR2DeviceStore pr2DeviceStore, WindowService windowService)
        {
            this._pr2DeviceStore = pr2DeviceStore;
            this._windowService = windowService;
        }

        /// <summary>
        /// Formats the library and host versions as decimal major.minor without padding, so bytes 2
        /// and 5 give 2.5, and writes both into ConnectedPR2. When a model already exists it is
        /// updated in place, so the store's PR2DeviceChanged event fires only on the read that
        /// creates the model.
        /// </summary>
        public void ReadPR2Device()
        {
            byte major;
            byte minor;
            
            byte hostMajor;
            byte hostMinor;

            string libVersion = string.Empty;
            string fwVersion = string.Empty;

            PR2IO.GetLibraryVersion(out major, out minor);
            libVersion = string.Format("{0}.{1}", major, minor);

            PR2IO.GetHostVersion(out hostMajor, out hostMinor);
            fwVersion = string.Format("{0}.{1}", hostMajor, hostMinor);

            // Update the store
            if (_pr2DeviceStore.ConnectedPR2 == null)
                _pr2DeviceStore.ConnectedPR2 = new PR2DeviceModel();

            _pr2DeviceStore.ConnectedPR2.LibraryVersion = libVersion;
            _pr2DeviceStore.ConnectedPR2.FirmwareVersion = fwVersion;
        }

        /// <summary>
        /// Reads the order code, serial number, version and manufacture info in that order. The
        /// first getter that returns false ends the read with null, so a partly filled DeviceModel
        /// is never returned.
        /// </summary>
        public DeviceModel ReadDeviceInfo()
        {
            byte  _fwVersionMajor = 0;
            byte  _fwVersionMinor = 0;
            byte  _fwVersionRelease = 0;
            byte  _fmManufBuildMonth = 0;
            byte  _fmManufBuildYear = 0;
            byte  _fmAbzSignals = 0;
            byte  _fmUvwSignals = 0;
            ushort _fmManufBuildDay = 0;

            string _fmModelOrderCode = string.Empty;
            string _fmModelSerialNumber = string.Empty;
            string _fmModelFwVersion = string.Empty;
            string _fmModelManufDate = string.Empty;
            string _fmModelAbzSignals = string.Empty;
            string _fmModelUvwSignals = string.Empty;
            string _fmModelNumber = string.Empty;

            DeviceModel device = null;

            bool orderCodeResult = PR2IO.GetOrderCode(out _fmModelOrderCode);

            if (!orderCodeResult)
                return null;

            // Parse Model Number out of the order code, i.e. PAS-901-D-1-8174-DTX-YYY -> PAS
            _fmModelNumber = ParseModelNumber(_fmModelOrderCode);

            bool serialNumberResult = PR2IO.GetSerialNumber(out _fmModelSerialNumber);

            if (!serialNumberResult)
                return null;

            bool versionResult = PR2IO.GetVersion(out _fwVersionMajor, out _fwVersionMinor, out _fwVersionRelease);

            if (!versionResult)
                return null;

            // Firmware is formatted as major.minor, so 1 and 4 give 1.4.
            _fmModelFwVersion = string.Format("{0}.{1}", _fwVersionMajor, _fwVersionMinor);

            bool manufactureInfoResult = PR2IO.GetManufactureInfo(
                out _fmManufBuildMonth, out _fmManufBuildYear, out _fmManufBuildDay, out _fmAbzSignals, out _fmUvwSignals);

            if (!manufactureInfoResult)
                return null;

            // The string keeps the order month/year/day with no padding; the day comes from a
            // ushort, while month and year are bytes.
            _fmModelManufDate = string.Format("{0}/{1}/{2}", _fmManufBuildMonth, _fmManufBuildYear, _fmManufBuildDay);
            // Masks become two-digit uppercase hex, so 11 gives 0B; ReadConfiguration parses this
            // form back with HexNumber.
            _fmModelAbzSignals = string.Format("{0:X02}", _fmAbzSignals);
            _fmModelUvwSignals = string.Format("{0:X02}", _fmUvwSignals);

            if (orderCodeResult == true && serialNumberResult == true && versionResult == true && manufactureInfoResult == true)
            {
                device = new DeviceModel()
                {
                    OrderCode = _fmModelOrderCode,
                    ModelNumber = _fmModelNumber,
                    SerialNumber = _fmModelSerialNumber,
                    FirmwareVersion = _fmModelFwVersion,
                    ManufactureDate = _fmModelManufDate,
                    AbzSignals = _fmModelAbzSignals,
                    UvwSignals = _fmModelUvwSignals
                };
            }

            return device;
        }

        /// <summary>
        /// Reads the ABZ settings for configType and, only when the UVW mask is nonzero, the UVW
        /// settings, then builds a ConfigurationModel with a nested WaveformModel. abzSignal and
        /// uvwSignal are hex strings such as 0B. A null, empty or unparsable string leaves its mask
        /// at 0, which skips commutation for UVW and gives waveform code None for ABZ.
        /// </summary>
        public ConfigurationModel ReadConfiguration(PR2IO.CONFIG_TYPE configType, string abzSignal, string uvwSignal)
        {
            uint _configAbzPeriod = 0;
            uint _configPoles = 0;

            PR2IO.DIRECTION _cfgAbzDirection = DIRECTION.NORMAL;
            PR2IO.DIRECTION _cfgUvwDirection = DIRECTION.NORMAL;
            PR2IO.GATING _cfgAbzGating = GATING.AB10;
            PR2IO.POLARITY _cfgAbzPolarity = POLARITY.ACTIVE_HIGH;
            PR2IO.POLARITY _cfgUvwPolarity = POLARITY.ACTIVE_HIGH;

            int _configOffsetAbz = 0;
            int _configOffsetUvw = 0;

            byte _fmModelAbzSignals = 0;
            byte _fmModelUvwSignals = 0;

            bool isCommutationDirectionReversed = false;
            bool isCommutationPolarityInverted = false;

            if (byte.TryParse(abzSignal, System.Globalization.NumberStyles.HexNumber, null, out byte fmModelAbzsignal))
                _fmModelAbzSignals = fmModelAbzsignal;

            if (byte.TryParse(uvwSignal, System.Globalization.NumberStyles.HexNumber, null, out byte fmModelUvwsignal))
                _fmModelUvwSignals = fmModelUvwsignal;

            ConfigurationModel config = null;

            // A failed ABZ read returns null, so no configuration is ever returned without
            // quadrature settings.
            bool abzResult = PR2IO.GetConfigABZ(
                configType, out _configAbzPeriod, out _cfgAbzDirection, out _cfgAbzGating, out _cfgAbzPolarity, out _configOffsetAbz);

            if (abzResult == false)
                return null;

            bool hasCommutation = false;
            // A zero UVW mask is treated as no commutation: poles and the UVW offset stay 0 and
            // both commutation flags stay false.
            if (_fmModelUvwSignals != 0)
            {
                hasCommutation = true;

                // Only this branch reads UVW, so a zero mask never triggers a UVW read or its
                // failure.
                bool uvwResult = PR2IO.GetConfigUVW(configType, out _configPoles, out _cfgUvwDirection, out _cfgUvwPolarity, out _configOffsetUvw);

                if (uvwResult == false)
                    return null;

                if (_cfgUvwDirection == DIRECTION.REVERSED)
                    isCommutationDirectionReversed = true;

                if (_cfgUvwPolarity == POLARITY.ACTIVE_LOW)
                    isCommutationPolarityInverted = true;
            }

            // The pole count is halved with integer division for CommutationPolePairs, so 8 gives
            // 4 and 7 gives 3. The waveform fields come from the WaveformEnumConverter extensions
            // applied to the raw ABZ values.
            config = new ConfigurationModel()
            {
                CyclesPerRevolution = _configAbzPeriod,
                CommutationPolePairs = _configPoles/2,
                OffsetABZ = _configOffsetAbz,
                OffsetUVW = _configOffsetUvw,
                HasCommutation = hasCommutation,
                IsCommutationDirectionReversed = isCommutationDirectionReversed,
                IsCommutationPolarityInverted = isCommutationPolarityInverted,
                Waveform = new WaveformModel()
                {
                    SelectedQuadDirection = _cfgAbzDirection.ToWaveformModelQuadDirection(),
                    SelectedIndexPolarity = _cfgAbzPolarity.ToWaveformModelIndexPolarity(),
                    SelectedIndexWidth = _cfgAbzGating.ToWaveformModelIndexWidth(),
                    SelectedWaveformCode = Utilities.WaveformEnumConverter.ToWaveformCode(_fmModelAbzSignals, _cfgAbzDirection, _cfgAbzPolarity, _cfgAbzGating)
                }
            };

            return config;
        }

        /// <summary>
        /// Reads the error, warning and diagnostic words plus the temperature in one call and
        /// returns null on failure. HasError and HasWarning only test whether their word is
        /// nonzero. The detailed flags come from bits of the diagnostic word.
        /// </summary>
        public StatusModel ReadStatus()
        {
            uint warnings = 0;
            uint errors = 0;
            uint error_opt = 0;
            double temp = 0;

            bool hasWarning = false;
            bool hasError = false;
            bool hasVdcWarning = false;
            bool hasTempSensorWarning = false;
            bool hasHighTempLimitWarning = false;
            bool hasLowTempLimitWarning = false;
            bool hasSignalError = false;
            bool hasPositionError = false;
            bool hasStartupError = false;
            bool hasInternalMemoryError = false;
            bool hasAnalogAdjustmentError = false;
            bool hasDigitalAdjustmentError = false;

            string diagValue = string.Empty;
            string diagBitString = string.Empty;

            StatusModel status = null;

            // The temperature is passed into the model exactly as returned, with no scaling.
            bool statusResult = PR2IO.PZReadStatus(out errors, out warnings, out error_opt, out temp);

            if (statusResult == false)
                return null;

            // Always eight uppercase hex digits after 0x, so 0x1F becomes 0x0000001F.
            diagValue = string.Format("0x{0:X08}", error_opt);
            // The bit string is built once, and each PzStatusBitConverter test below reads it
            // rather than the raw number.
            diagBitString = PzStatusBitConverter.ToBitString(error_opt);

            if (errors != 0)
            {
                hasError = true;
            }

            if (warnings != 0)
            {
                hasWarning = true;
            }

            // A zero diagnostic word skips every bit test, leaving all detailed flags false.
            if (error_opt != 0)
            {
                if (PzStatusBitConverter.ToVdcLowWarning(diagBitString))
                    hasVdcWarning = true;

                if (PzStatusBitConverter.ToTempSensorWarning(diagBitString))
                    hasTempSensorWarning = true;

                if (PzStatusBitConverter.ToHighTempLimitWarning(diagBitString))
                    hasHighTempLimitWarning = true;

                if (PzStatusBitConverter.ToLowTempLimitWarning(diagBitString))
                    hasLowTempLimitWarning = true;

                if (PzStatusBitConverter.ToSignalError(diagBitString))
                    hasSignalError = true;

                if (PzStatusBitConverter.ToPositionError(diagBitString))
                    hasPositionError = true;

                if (PzStatusBitConverter.ToStartupError(diagBitString))
                    hasStartupError = true;

                if (PzStatusBitConverter.ToInternalMemoryError(diagBitString))
                    hasInternalMemoryError = true;

                if (PzStatusBitConverter.ToAnalogAdjustmentError(diagBitString))
                    hasAnalogAdjustmentError = true;

                if (PzStatusBitConverter.ToDigitalAdjustmentError(diagBitString))
                    hasDigitalAdjustmentError = true;
            }

            status = new StatusModel()
            {
                Temperature = temp,
                HasWarning = hasWarning,
                HasError = hasError,
                HasVdcWarning = hasVdcWarning,
                HasTempSensorWarning = hasTempSensorWarning,
                HasHighTempLimitWarning = hasHighTempLimitWarning,
                HasLowTempLimitWarning = hasLowTempLimitWarning,
                HasSignalError = hasSignalError,
                HasPositionError = hasPositionError,
                HasStartupError = hasStartupError,
                HasInternalMemoryError = hasInternalMemoryError,
                HasAnalogAdjustmentError = hasAnalogAdjustmentError,
                HasDigitalAdjustmentError = hasDigitalAdjustmentError,
                DiagValue = diagValue
            };

            return status;
        }

        /// <summary>
        /// Reads all calibration values in one call and copies them unchanged into a
        /// CalibrationModel, or returns null on failure.
        /// </summary>
        public CalibrationModel ReadCalibrationInfo()
        {
            double cosOffset = 0;
            double sinOffset = 0;
            double gain = 0;
            double phase = 0;
            double dScale = 0;
            double dPhase = 0;
            double eccAmp = 0;
            double eccPhase = 0;
            bool isEccEnabled = false;

            CalibrationModel cal = null;

            bool calResult = PR2IO.PZReadCalibration(out cosOffset, out sinOffset, out gain, out phase, out dPhase, out dScale, out eccAmp, out eccPhase, out isEccEnabled);

            if (calResult == false)
                return null;

            cal = new CalibrationModel()
            {
                AnalogCosineOffset = cosOffset,
                AnalogSineOffset = sinOffset,
                AnalogGain = gain,
                AnalogPhase = phase,
                DigitalScale = dScale,
                DigitalPhase = dPhase,
                EccentricityAmplitude = eccAmp,
                EccentricityPhase = eccPhase,
                EccentricityEnabled = isEccEnabled
            };

            return cal;
        }

        /// <summary>
        /// Returns the model number from a given order code, the part before the first '-' (i.e. PAS-901-C-1-8174-DTX-YYY -> PAS)
        /// </summary>
        /// <param name="orderCode"></param>
        /// <returns></returns>
        private string ParseModelNumber(string orderCode)
        {
            string modelNumber = string.Empty;

            // Null or empty input gives an empty string. Otherwise the text before the first '-'
            // is taken, so a code with no '-' or one that starts with '-' also gives an empty
            // string.
            if (string.IsNullOrEmpty(orderCode) == false)
            {
                int separatorIndex = orderCode.IndexOf('-');

                modelNumber = separatorIndex >= 0 ? orderCode.Substring(0, separatorIndex) : string.Empty;
            }

            return modelNumber;
        }
    }
}
