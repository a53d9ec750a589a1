/*
 * A plain settable holder with no logic for analog offsets, gain and phase, digital scale and
 * phase, and eccentricity amplitude, phase and an on/off flag.
 */
namespace PAS_901.Models
{
    public class CalibrationModel
    {
        public double AnalogCosineOffset { get; set; }
        public double AnalogSineOffset { get; set; }
        public double AnalogGain { get; set; }
        public double AnalogPhase { get; set; }
        public double DigitalScale { get; set; }
        public double DigitalPhase { get; set; }
        public double EccentricityAmplitude { get; set; }
        public double EccentricityPhase { get; set; }
        public bool EccentricityEnabled { get; set; }
    }
}
