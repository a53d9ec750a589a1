/*
 * Describes a waveform selection as four enum choices: quadrature direction, index polarity, index
 * width and a waveform code.
 */
namespace PAS_901.Models
{
    public class WaveformModel
    {
        #region Enumerators
        public enum QuadDirection
        {
            /// <summary>
            /// None is pinned to 0, so a new model's SelectedQuadDirection starts as None.
            /// </summary>
            None= 0,
            ALeadsB,
            BLeadsA
        }

        public enum IndexPolarity
        {
            HighGoing,
            LowGoing,
            /// <summary>
            /// None comes last here, so default(IndexPolarity) is HighGoing, not None.
            /// </summary>
            None
        }

        public enum IndexWidth
        {
            None,
            NinetyDegrees,
            OneHundredEightyDegrees,
            ThreeHundredSixtyDegrees
        }

        public enum WaveformCode
        {
            /// <summary>
            /// None is first and therefore 0. Invalid is last, so adding codes before it shifts its
            /// numeric value.
            /// </summary>
            None,
            A0,
            A1,
            A2,
            A3, 
            A4, 
            A5, 
            A6, 
            A7, 
            A8, 
            B1, 
            B2, 
            B3, 
            B4, 
            B5, 
            B6, 
            B7, 
            B8, 
            C1, 
            C2, 
            C3, 
            C4, 
            K0, 
            Q0, 
            W1, 
            W2, 
            W3, 
            W4, 
            W5, 
            W6, 
            W7, 
            W8, 
            X1, 
            X2, 
            X3, 
            X4, 
            X5, 
            X6, 
            X7, 
            X8, 
            Y1, 
            Y2, 
            Y3, 
            Y4, 
            Z1, 
            Z2, 
            Z3, 
            Z4, 
            Z5, 
            Z6, 
            Z7, 
            Z8,
            Invalid
        }
        #endregion

        /// <summary>
        /// None of these properties is initialized, so each holds its enum's zero value. That is
        /// None for every property except SelectedIndexPolarity, which starts as HighGoing.
        /// </summary>
        public QuadDirection SelectedQuadDirection { get; set; }
        public IndexPolarity SelectedIndexPolarity { get; set; }
        public IndexWidth SelectedIndexWidth { get; set; }
        public WaveformCode SelectedWaveformCode { get; set; }
    }
}
