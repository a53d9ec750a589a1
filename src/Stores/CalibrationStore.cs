/*
 * Holds the current calibration and raises CalibrationChanged with the new value whenever a
 * different object, including null, is assigned. Assigning the same object again raises nothing.
 */
using PAS_901.Models;
using System;

namespace PAS_901.Stores
{
    public class CalibrationStore
    {
        private CalibrationModel _currentCalibration;

        public CalibrationModel CurrentCalibration
        {
            get => _currentCalibration;
            set
            {
                if (value != _currentCalibration)
                {
                    _currentCalibration = value;
                    CalibrationChanged?.Invoke(value);
                }
            }
        }

        public event Action<CalibrationModel> CalibrationChanged;
    }
}
