using PAS_901.Utilities;

namespace PAS_901.ViewModels
{
    /// <summary>
    /// This class is associated with the Calculate CPR, Circumference, and PPU control.
    /// </summary>
    public class CprCirPpuCalculatorViewModel : BaseViewModel
    {
        #region Member Variables

        /// <summary>
        /// Null marks a blank field. Calculate solves for the first null value, taking them in the
        /// order CPR, wheel circumference, pulses per unit.
        /// </summary>
        private double? _cyclesPerRevolution3;
        private double? _wheelCircumference2;
        private double? _pulsesPerUnit;
        private bool _canReset;
        private bool _canCalculate;

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the Cycles Per Revolution value.
        /// </summary>
        public double? CyclesPerRevolution3
        {
            get
            {
                if (!_cyclesPerRevolution3.HasValue)
                {
                    return null;
                }
                return _cyclesPerRevolution3;
            }
            set
            {
                // Assigning null always leaves the field null. The field is first zeroed, zero
                // differs from null, so the next check stores null and raises PropertyChanged even
                // if the field was already null.
                if (!value.HasValue)
                {
                    _cyclesPerRevolution3 = 0;
                }
                if (_cyclesPerRevolution3 != value)
                {
                    _cyclesPerRevolution3 = value;
                    OnPropertyChanged(nameof(CyclesPerRevolution3));
                }
            }
        }

        /// <summary>
        /// Gets or sets the WheelCircumference value.
        /// </summary>
        public double? WheelCircumference2
        {
            get
            {
                if (!_wheelCircumference2.HasValue)
                {
                    return null;
                }
                return _wheelCircumference2;
            }
            set
            {
                if (!value.HasValue)
                {
                    _wheelCircumference2 = 0;
                }
                if (_wheelCircumference2 != value)
                {
                    _wheelCircumference2 = value;
                    OnPropertyChanged(nameof(WheelCircumference2));
                }
            }
        }

        /// <summary>
        /// Gets or sets the PulsesPerUnit value.
        /// </summary>
        public double? PulsesPerUnit
        {
            get
            {
                if (!_pulsesPerUnit.HasValue)
                {
                    return null;
                }
                return _pulsesPerUnit;
            }
            set
            {
                if (!value.HasValue)
                {
                    _pulsesPerUnit = 0;
                }
                if (_pulsesPerUnit != value)
                {
                    _pulsesPerUnit = value;
                    OnPropertyChanged(nameof(PulsesPerUnit));
                }
            }
        }

        /// <summary>
        /// Gets or sets the ability to use the Reset button as a check for validation.
        /// </summary>
        public bool CanReset
        {
            get { return _canReset; }
            set
            {
                if (value != _canReset)
                {
                    _canReset = value;
                    OnPropertyChanged(nameof(CanReset));
                }
            }
        }

        /// <summary>
        /// Gets or sets the ability to use the Calculate button as a check for validation.
        /// </summary>
        public bool CanCalculate
        {
            get { return _canCalculate; }
            set
            {
                if (value != _canCalculate)
                {
                    _canCalculate = value;
                    OnPropertyChanged(nameof(CanCalculate));
                }
            }
        }

        #endregion

        #region Relay Commands

        /// <summary>
        /// Gets the RelayCommand that triggers the function which resets the Cycles Per Revolution,  
        /// Wheel Circumference and Pulses per Unit values.
        /// </summary>
        public RelayCommand ResetCprCircPpuCommand
        {
            get
            {
                // A new command is built on each get. No canExecute is given, so reset is not
                // gated by CanReset or CanCalculate.
                return new RelayCommand((execute) =>
                {
                    ResetCprCircPpu();
                });
            }
        }

        /// <summary>
        /// Gets the RelayCommand that triggers the function which performs the calculation
        /// of the calculate Cycles Per Revolution,  Wheel Circumference or Pulses per Unit. 
        /// </summary>
        public RelayCommand CalculateCprCircPpuCommand
        {
            get
            {
                return new RelayCommand((execute) =>
                {
                    // Passes the current property values, so whichever one is null becomes the
                    // value solved for.
                    CalculateCprCircPpu(CyclesPerRevolution3, WheelCircumference2, PulsesPerUnit);
                }, (canExecute) => CanCalculate);
            }
        }
        #endregion

        #region Constructor

        /// <summary>
        /// CprCirPpuCalculatorViewModel constructor.
        /// </summary>
        public CprCirPpuCalculatorViewModel()
        {
            CanCalculate = true;
            CanReset = true;
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Resets the Cycles Per Revolution, Wheel Circumference and Pulses per Unit values.
        /// </summary>
        private void ResetCprCircPpu()
        {
            CyclesPerRevolution3 = null;
            WheelCircumference2 = null;
            PulsesPerUnit = null;
            // Re-enables Calculate after a calculation turned it off. CanReset is left as it is.
            CanCalculate = true;
        }

        /// <summary>
        /// Performs the calculation of the Cycles Per Revolution, Wheel Circumference or Pulses per Unit
        /// based on which parameter is left blank.
        /// </summary>
        public void CalculateCprCircPpu(double? cpr = null, double? wheelCircumference = null, double? pulsesPerUnit = null)
        {
            // Only the first null argument is solved. If another input is also null, the lifted
            // arithmetic gives null. If none is null, no value changes. Calling with no arguments
            // sets CyclesPerRevolution3 to null.
            if (cpr == null)
            {
                // Example: circumference 200 and 5 pulses per unit give 1000 cycles per
                // revolution.
                CyclesPerRevolution3 = wheelCircumference * pulsesPerUnit;
            }
            else if (wheelCircumference == null)
            {
                // Example: 1000 / 5 = 200. These are doubles, so a zero divisor gives infinity or
                // NaN rather than an exception.
                WheelCircumference2 = cpr / pulsesPerUnit ;
            }
            else if (pulsesPerUnit == null)
            {
                // Example: 1000 / 200 = 5.
                PulsesPerUnit = cpr / wheelCircumference;
            }
            // Runs even when nothing was solved. The Calculate command's canExecute then reports
            // false until reset.
            CanCalculate = false;
        }
            #endregion
        }
}
