using PAS_901.Utilities;
using PAS_901.Services;
using PAS_901.Stores;

namespace PAS_901.ViewModels
{
    /// <summary>
    /// This class is associated with the Calculate CPR, RPM, and Frequency controls.
    /// </summary>
    public class CprRpmFreqCalculatorViewModel : BaseViewModel
    {
        #region Member Variables

        /// <summary>
        /// Null marks a blank field. Calculate solves for the first null value, taking them in the
        /// order CPR, RPM, frequency, using Frequency = CPR * RPM / (1000 * 60).
        /// </summary>
        private double? _cyclesPerRevolution;
        private double? _revolutionsPerMinute;
        private double? _frequency;
        private bool _canReset;
        private bool _canCalculate;

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the Cycles Per Revolution value.
        /// </summary>
        public double? CyclesPerRevolution
        {
            get
            {
                if (!_cyclesPerRevolution.HasValue)
                {
                    return null;
                }
                return _cyclesPerRevolution;
            }
            set
            {
                // Assigning null always leaves the field null. The zeroed field differs from null,
                // so null is then stored and PropertyChanged is raised even when it was already
                // null.
                if (!value.HasValue)
                {
                    _cyclesPerRevolution = 0;
                }
                if (_cyclesPerRevolution != value)
                {
                    _cyclesPerRevolution = value;
                    OnPropertyChanged(nameof(CyclesPerRevolution));
                }
            }
        }

        /// <summary>
        /// Gets or sets the RevolutionsPerMinute value.
        /// </summary>
        public double? RevolutionsPerMinute
        {
            get
            {
                if (!_revolutionsPerMinute.HasValue)
                {
                    return null;
                }
                return _revolutionsPerMinute;
            }
            set
            {
                if (!value.HasValue)
                {
                    _revolutionsPerMinute = 0;
                }
                if (_revolutionsPerMinute != value)
                {
                    _revolutionsPerMinute = value;
                    OnPropertyChanged(nameof(RevolutionsPerMinute));
                }
            }
        }

        /// <summary>
        /// Gets or sets the Frequency value.
        /// </summary>
        public double? Frequency
        {
            get
            {
                if (!_frequency.HasValue)
                {
                    return null;
                }
                return _frequency;
            }
            set
            {
                if (!value.HasValue)
                {
                    _frequency = 0;
                }
                if (_frequency != value)
                {
                    _frequency = value;
                    OnPropertyChanged(nameof(Frequency));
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
        /// Revolutions Per Minute and Frequency values.
        /// </summary>
        public RelayCommand ResetCprRpmFreqCommand
        {
            get
            {
                // No canExecute is given, so reset is not gated by CanReset or CanCalculate.
                return new RelayCommand((execute) =>
                {
                    ResetCprRpmFreq();
                });
            }
        }

        /// <summary>
        /// Gets the RelayCommand that triggers the function which performs the calculation
        /// of the calculate Cycles Per Revolution, Revolutions Per Minute or Frequency. 
        /// </summary>
        public RelayCommand CalculateCprRpmFreqCommand
        {
            get
            {
                return new RelayCommand((execute) =>
                {
                    // Takes no arguments, because the method reads the stored values itself.
                    CalculateCprRpmFreq();
                }, (canExecute) => CanCalculate);
            }
        }
        #endregion

        #region Constructor

        /// <summary>
        /// CprRpmFreqCalculatorViewModel constructor.
        /// </summary>
        public CprRpmFreqCalculatorViewModel()
        {
            CanCalculate = true;
            CanReset = true;
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Resets the Cycles Per Revolution, Revolutions Per Minute and Frequency values.
        /// </summary>
        private void ResetCprRpmFreq()
        {
            CyclesPerRevolution = null;
            RevolutionsPerMinute = null;
            Frequency = null;
            CanCalculate = true;
        }

        /// <summary>
        /// Performs the calculation of the Cycles Per Revolution, Revolutions Per Minute or Frequency
        /// based on which parameter is left blank.
        /// </summary>
        public void CalculateCprRpmFreq()
        {
            // Blanks are tested on the backing fields, but the values are computed from the
            // properties, which return the same values. A second null input makes the result null.
            if (_cyclesPerRevolution == null)
            {
                // Example: frequency 10 and RPM 600 give 10 * 60000 / 600 = 1000.
                CyclesPerRevolution = (Frequency * 1000 * 60)/ RevolutionsPerMinute;
            }
            else if (_revolutionsPerMinute == null)
            {
                // Example: 10 * 60000 / 1000 = 600. A zero CPR gives infinity or NaN rather than
                // an exception.
                RevolutionsPerMinute = (Frequency * 1000 * 60) / CyclesPerRevolution;
            }
            else if (_frequency == null)
            {
                // Example: 1000 * 600 / 60000 = 10. The divisor is a nonzero constant, so only a
                // null input gives a null result.
                Frequency = (CyclesPerRevolution * RevolutionsPerMinute) / (1000 * 60);
            }
            // Set even when nothing was solved. The Calculate command's canExecute reports false
            // until reset.
            CanCalculate = false;
        }
            #endregion
        }
}
