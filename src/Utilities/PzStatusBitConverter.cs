/*
 * Turns the encoder's 32-bit diagnostic word into a fixed-width binary string and reads named
 * flags from it. Each flag is one bit, counted from the least significant end.
 */
using System;

namespace PAS_901.Utilities
{
    /// <summary>
    /// Reads the warning and error bits of the encoder's diagnostic word.
    /// </summary>
    public static class PzStatusBitConverter
    {
        /// <summary>
        /// Sets the width of the padded string, and the indexing in IsBitSet depends on it.
        /// </summary>
        private const int BitCount = 32;

        /// <summary>
        /// Gives the diagnostic word as 32 binary digits, most significant bit first.
        /// </summary>
        public static string ToBitString(uint value)
        {
            // For example, 5 gives 29 zeros followed by "101", so every result is exactly 32
            // characters.
            return Convert.ToString(value, 2).PadLeft(BitCount, '0');
        }

        public static bool ToVdcLowWarning(string bitString) => IsBitSet(bitString, 0);
        public static bool ToTempSensorWarning(string bitString) => IsBitSet(bitString, 1);
        public static bool ToHighTempLimitWarning(string bitString) => IsBitSet(bitString, 2);
        public static bool ToLowTempLimitWarning(string bitString) => IsBitSet(bitString, 3);
        public static bool ToSignalError(string bitString) => IsBitSet(bitString, 4);
        public static bool ToPositionError(string bitString) => IsBitSet(bitString, 5);
        public static bool ToStartupError(string bitString) => IsBitSet(bitString, 6);
        public static bool ToInternalMemoryError(string bitString) => IsBitSet(bitString, 7);
        public static bool ToAnalogAdjustmentError(string bitString) => IsBitSet(bitString, 8);
        public static bool ToDigitalAdjustmentError(string bitString) => IsBitSet(bitString, 9);

        private static bool IsBitSet(string bitString, int bit)
        {
            // Bit 0 is the last character, at index 31. With the value 5, bits 0 and 2 are set, so
            // the Vdc low and high temperature limit warnings are true. A string shorter than 32
            // characters makes the index go out of range.
            return bitString[BitCount - 1 - bit] == '1';
        }
    }
}
