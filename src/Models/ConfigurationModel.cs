/*
 * Holds a named device configuration.
 */
namespace PAS_901.Models
{
    public class ConfigurationModel
    {
        public string Name { get; set; }
        /// <summary>
        /// Nullable, so an unset count or offset stays null rather than reading as zero. The
        /// offsets are signed and the counts unsigned.
        /// </summary>
        public uint? CyclesPerRevolution { get; set; }
        public uint? CommutationPolePairs { get; set; }
        public int? OffsetABZ { get; set; }
        public int? OffsetUVW { get; set; }
        public bool HasCommutation { get; set; }
        public bool IsCommutationDirectionReversed { get; set; }
        public bool IsCommutationPolarityInverted { get; set; }

        /// <summary>
        /// Null until assigned.
        /// </summary>
        public WaveformModel Waveform { get; set; }


}
}
