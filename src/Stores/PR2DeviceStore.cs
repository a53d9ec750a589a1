using MIDEVIO;
using PAS_901.Models;
using System;

namespace PAS_901.Stores
{
    public class PR2DeviceStore
    {
        private MIDEVIO.PR2IO _pR2IO;

        /// <summary>
        /// Store for connection state of the client
        /// May be redundant depending if other means of communicating with PR2IO.dll
        /// </summary>
        private bool _isConnected;

        /// <summary>
        /// Store for the connected PR2 device
        /// </summary>
        private PR2DeviceModel _connectedPR2;

        public bool IsConnected
        {
            // May be redundant depending if other means of communicating with PR2IO.dll
            get => _isConnected;
            set
            {
                if (value != _isConnected)
                {
                    _isConnected = value;
                    // Handlers get the new state and run synchronously on the setter's thread.
                    ConnectionChanged?.Invoke(_isConnected);
                }
            }
        }

        /// <summary>
        /// Unlike the other properties, replacing the PR2IO instance raises no event, so listeners
        /// are not told about it.
        /// </summary>
        public PR2IO PR2IO
        {
            get => _pR2IO;
            set
            {
                if(value != _pR2IO)
                {
                    _pR2IO = value;
                }
            }
        }

        public PR2DeviceModel ConnectedPR2
        {
            get => _connectedPR2;
            set
            {
                if (value != _connectedPR2)
                {
                    _connectedPR2 = value;
                    PR2DeviceChanged?.Invoke(value);
                }
            }
        }

        public event Action<PR2DeviceModel> PR2DeviceChanged;
        public event Action<bool> ConnectionChanged;

        /// <summary>
        /// IsConnected starts false and ConnectedPR2 starts null. No events are raised for these
        /// initial values.
        /// </summary>
        public PR2DeviceStore(PR2IO pR2IO)
        {
            this.PR2IO = pR2IO;
        }
    }
}
