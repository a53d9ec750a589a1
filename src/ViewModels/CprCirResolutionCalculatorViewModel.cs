using PAS_901.Utilities;

namespace PAS_901.ViewModels
{
    /// <summary>
    /// This class is associated with the Calculate CPR, Resolution, and Wheel Circumference controls.
    /// </summary>
    public class CprCirResolutionCalculatorViewModel : BaseViewModel
    {
        #region Member Variables

        /// <summary>
        /// Null marks a blank field. Calculate solves for the first null value, taking them in the
        /// order CPR, linear resolution, wheel circumference.
        /// </summary>
        private double? _cyclesPerRevolution2;
        private double? _linearResolution;
        private double? _wheelCircumference1;
        private bool _canReset;
        private bool _canCalculate;

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the CyclesPerRevolution value.
        /// </summary>
        public double? CyclesPerRevolution2
        {
            get
            {
                if (!_cyclesPerRevolution2.HasValue)
                {
                    return null;
                }
                return _cyclesPerRevolution2;
            }
            set
            {
                // Assigning null always leaves the field null. Zeroing it first makes it differ
                // from null, so the next check stores null and raises PropertyChanged even if it
                // was already null.
                if (!value.HasValue)
                {
                    _cyclesPerRevolution2 = 0;
                }
                if (_cyclesPerRevolution2 != value)
                {
                    _cyclesPerRevolution2 = value;
                    OnPropertyChanged(nameof(CyclesPerRevolution2));
                }
            }
        }

        /// <summary>
        /// Gets or sets the LinearResolution value.
        /// </summary>
        public double? LinearResolution
        {
            get
            {
                if (!_linearResolution.HasValue)
                {
                    return null;
                }
                return _linearResolution;
            }
            set
            {
                if (!value.HasValue)
                {
                    _linearResolution = 0;
                }
                if (_linearResolution != value)
                {
                    _linearResolution = value;
                    OnPropertyChanged(nameof(LinearResolution));
                }
            }
        }

        /// <summary>
        /// Gets or sets the WheelCircumference value.
        /// </summary>
        public double? WheelCircumference1
        {
            get
            {
                if (!_wheelCircumference1.HasValue)
                {
                    return null;
                }
                return _wheelCircumference1;
            }
            set
            {
                if (!value.HasValue)
                {
                    _wheelCircumference1 = 0;
                }
                if (_wheelCircumference1 != value)
                {
                    _wheelCircumference1 = value;
                    OnPropertyChanged(nameof(WheelCircumference1));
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
        /// Linear Resolution and Wheel Circumference values.
        /// </summary>
        public RelayCommand ResetCprCircResCommand
        {
            get
            {
                // A new command is built on each get. No canExecute is given, so reset is gated by
                // neither CanReset nor CanCalculate.
                return new RelayCommand((execute) =>
                {
                    ResetCprCircRes();
                });
            }
        }

        /// <summary>
        /// Gets the RelayCommand that triggers the function which performs the calculation
        /// of the calculate Cycles Per Revolution, Linear Resolution or Wheel Circumference. 
        /// </summary>
        public RelayCommand CalculateCprCircResCommand
        {
            get
            {
                return new RelayCommand((execute) =>
                {
                    // Arguments follow the method's parameter order (cpr, linearResolution,
                    // wheelCircumference), so the null one is the value solved for.
                    CalculateCprCircRes(CyclesPerRevolution2, LinearResolution, WheelCircumference1);
                }, (canExecute) => CanCalculate);
            }
        }
        #endregion

        #region Constructor

        /// <summary>
        /// CprCirResolutionCalculatorViewModel constructor.
        /// </summary>
        public CprCirResolutionCalculatorViewModel()
        {
            CanReset = true;
            CanCalculate = true;
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Resets the Cycles Per Revolution, Linear Resolution and Wheel Circumference values.
        /// </summary>
        private void ResetCprCircRes()
        {
            CyclesPerRevolution2 = null;
            LinearResolution = null;
            WheelCircumference1 = null;
            // Re-enables Calculate after a calculation turned it off. CanReset is not touched.
            CanCalculate = true;
        }

        /// <summary>
        /// Performs the calculation of the Cycles Per Revolution, Linear Resolution or Wheel Circumference
        /// based on which parameter is left blank.
        /// </summary>
        public void CalculateCprCircRes(double? cpr = null, double? linearResolution = null, double? wheelCircumference = null)
        {
            // Only the first null argument is solved. A second null input makes the result null
            // through lifted arithmetic. With no nulls, no value changes. A call with no arguments
            // sets CyclesPerRevolution2 to null.
            if (cpr == null)
            {
                // Example: circumference 200 at resolution 0.2 gives 1000. A zero resolution gives
                // infinity or NaN rather than an exception.
                CyclesPerRevolution2 = wheelCircumference / linearResolution;
            }
            else if (linearResolution == null)
            {
                // Example: 200 / 1000 = 0.2.
                LinearResolution = wheelCircumference / cpr;
            }
            else if (wheelCircumference == null)
            {
                // Example: 1000 * 0.2 = 200.
                WheelCircumference1 = cpr * linearResolution;
            }
            // Set even when nothing was solved. The Calculate command's canExecute stays false
            // until reset.
            CanCalculate = false;
        }
            #endregion
        }
    }
