/*
 * Holds the latest status and raises StatusChanged synchronously on the setting thread, which is
 * the polling thread when StatusUpdateService writes it.
 */
using PAS_901.Models;
using System;

namespace PAS_901.Stores
{
    public class StatusStore
    {
        private StatusModel _currentStatus;

        public StatusModel CurrentStatus
        {
            get => _currentStatus;
            set
            {
                if(value != _currentStatus)
                {
                    _currentStatus = value;
                    StatusChanged?.Invoke(value);
                }
            }
        }

        public event Action<StatusModel> StatusChanged;
    }
}
