/*
 * Holds library, firmware, manufacturer, product, serial and USB ID strings as text, plus transmit
 * byte and error counts, with no logic.
 */
namespace PAS_901.Models
{
    public class PR2DeviceModel
    {
        public string LibraryVersion { get; set; }
        public string FirmwareVersion { get; set; }
        public string DeviceManufacturer { get; set; }
        public string Product { get; set; }
        public string DeviceSerial { get; set; }
        public string UsbVid { get; set; }
        public string UsbPid { get; set; }
        public int TxByteCount { get; set; }
        public int TxErrorCount { get; set; }
    }
}
