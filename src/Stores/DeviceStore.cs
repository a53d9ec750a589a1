/*
 * Holds the connected device model and raises DeviceChanged with the new value only when a
 * different object, or null, replaces the current one.
 */
using PAS_901.Models;
using System;

namespace PAS_901.Stores
{
    public class DeviceStore
    {
        private DeviceModel _connectedDevice;

        public DeviceModel ConnectedDevice
        {
            get => _connectedDevice;
            set
            {
                if (value != _connectedDevice)
                {
                    _connectedDevice = value;
                    DeviceChanged?.Invoke(value);
                }
            }
        }

        public event Action<DeviceModel> DeviceChanged;
    }
}
