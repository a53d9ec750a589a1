using PAS_901.Utilities;
using PAS_901.Services;
using PAS_901.Stores;

namespace PAS_901.ViewModels
{
    /// <summary>
    /// This class is used for the control that calculates the Cycles Per Revolution, Revolutions Per Minute, and Frequency.
    /// </summary>
    public class EncoderCalculatorViewModel : BaseViewModel
    {
        #region Public Properties
        /// <summary>
        /// Gets the cycles per revolution view model.
        /// </summary>
        public CprRpmFreqCalculatorViewModel CprRpmFreqCalc { get; }
        /// <summary>
        /// Gets the cycles per revolution linear resolution wheel circumference view model.
        /// </summary>
        public CprCirResolutionCalculatorViewModel CprCirResolution { get; }

        /// <summary>
        /// Gets the cycles per revolution wheel circumference pulses per unit view model.
        /// </summary>
        public CprCirPpuCalculatorViewModel CprCirPpu { get; }

        /// <summary>
        /// EncoderCalculatorViewModel constructor.
        /// </summary>
        public EncoderCalculatorViewModel()
        {
            // Each calculator is a separate instance with its own fields. A value entered in one
            // is never seen by the others, and each one is reset and calculated on its own.
            CprRpmFreqCalc = new CprRpmFreqCalculatorViewModel();
            CprCirResolution = new CprCirResolutionCalculatorViewModel();
            CprCirPpu = new CprCirPpuCalculatorViewModel();
        }
        #endregion
    }
}
