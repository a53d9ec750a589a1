/*
 * Groups a device's identity strings with its configuration, status and calibration. StatusModel
 * is a flat set of warning and error flags plus a temperature and a diagnostic string.
 */
namespace PAS_901.Models
{
    public class DeviceModel
    {
        public string OrderCode { get; set; }
        public string ModelNumber { get; set; }
        public string SerialNumber { get; set; }
        public string FirmwareVersion { get; set; }
        /// <summary>
        /// Dates, versions and signal descriptions are kept as unparsed strings.
        /// </summary>
        public string ManufactureDate { get; set; }
        public string AbzSignals { get; set; }
        public string UvwSignals { get; set; }
        /// <summary>
        /// The three nested models have no initializer, so each is null until the caller assigns
        /// it.
        /// </summary>
        public ConfigurationModel Configuration { get; set; }
        public StatusModel Status { get; set; }
        public CalibrationModel Calibration { get; set; }
    }

    public class StatusModel
    {
        public double Temperature { get; set; }
        public bool HasWarning { get; set; }
        public bool HasError { get; set; }
        public bool HasVdcWarning { get; set; }
        public bool HasTempSensorWarning { get; set; }
        public bool HasHighTempLimitWarning { get; set; }
        public bool HasLowTempLimitWarning { get; set; }
        public bool HasSignalError { get; set; }
        public bool HasPositionError { get; set; }
        public bool HasStartupError { get; set; }
        public bool HasInternalMemoryError { get; set; }
        public bool HasAnalogAdjustmentError { get; set; }
        public bool HasDigitalAdjustmentError { get; set; }
        public string DiagValue { get; set; }
    }
}
