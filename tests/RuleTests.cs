/*
 * Checks the conversions between the waveform model's choices and the PR2IO direction, polarity
 * and gating values, and the mapping from status bits to warnings and errors. The first test goes
 * through every direction, polarity and index width, asks WaveformViewModel for its options, and
 * sends each offered code to gating and back. The remaining tests check signal masks without an
 * index, the option list for special codes, and one reader per status bit.
 */
using MIDEVIO;
using PAS_901.Models;
using PAS_901.Utilities;
using PAS_901.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;
using static PAS_901.Models.WaveformModel;

namespace PAS_901.Tests
{
    public class RuleTests
    {
        [Fact]
        public void EveryWaveformOptionProgramsToGatingThatReadsBackAsTheSameCode()
        {
            WaveformViewModel waveformViewModel = new WaveformViewModel();
            HashSet<string> codes = new HashSet<string>();

            foreach (QuadDirection direction in new[] { QuadDirection.ALeadsB, QuadDirection.BLeadsA })
            foreach (IndexPolarity polarity in new[] { IndexPolarity.HighGoing, IndexPolarity.LowGoing })
            foreach (IndexWidth width in new[] { IndexWidth.NinetyDegrees, IndexWidth.OneHundredEightyDegrees, IndexWidth.ThreeHundredSixtyDegrees })
            {
                WaveformModel waveform = new WaveformModel { SelectedQuadDirection = direction, SelectedIndexPolarity = polarity, SelectedIndexWidth = width, SelectedWaveformCode = WaveformCode.None };
                List<WaveformViewModel.WaveformImageStruct> options = waveformViewModel.DetermineWaveformOptionImages(waveform).ToList();
                // Widths of 90 and 180 degrees offer four codes and 360 degrees offers two.
                Assert.Equal(width == IndexWidth.ThreeHundredSixtyDegrees ? 2 : 4, options.Count);

                foreach (WaveformViewModel.WaveformImageStruct option in options)
                {
                    // Each option's text is the name of a WaveformCode member.
                    WaveformCode code = (WaveformCode)Enum.Parse(typeof(WaveformCode), option.WaveformText);
                    PR2IO.GATING gating = width.ToPR2IOGating(code);
                    Assert.Equal(width, gating.ToWaveformModelIndexWidth());
                    // Converting the selection back through PR2IO values with mask 0x07 must give
                    // the same code.
                    Assert.Equal(code, WaveformEnumConverter.ToWaveformCode(0x07, direction.ToPR2IODirection(), polarity.ToPR2IOPolarity(), gating));
                    codes.Add(option.WaveformText);
                }
            }

            // 2 directions × 2 polarities × (4 + 4 + 2) options gives 40, so no two combinations
            // offer the same code.
            Assert.Equal(40, codes.Count);
        }

        [Fact]
        public void WaveformsWithoutIndexFollowTheSignalMask()
        {
            Assert.Equal(WaveformCode.None, WaveformEnumConverter.ToWaveformCode(0x00, PR2IO.DIRECTION.NORMAL, PR2IO.POLARITY.ACTIVE_HIGH, PR2IO.GATING.AB10));
            Assert.Equal(WaveformCode.A0, WaveformEnumConverter.ToWaveformCode(0x0B, PR2IO.DIRECTION.REVERSED, PR2IO.POLARITY.ACTIVE_HIGH, PR2IO.GATING.AB10));
            Assert.Equal(WaveformCode.Q0, WaveformEnumConverter.ToWaveformCode(0x21, PR2IO.DIRECTION.NORMAL, PR2IO.POLARITY.ACTIVE_LOW, PR2IO.GATING.A));
            Assert.Equal(WaveformCode.K0, WaveformEnumConverter.ToWaveformCode(0x03, PR2IO.DIRECTION.REVERSED, PR2IO.POLARITY.ACTIVE_HIGH, PR2IO.GATING.B0));
            // B1 at 90 degrees maps to no gating.
            Assert.Equal(PR2IO.GATING.NONE, IndexWidth.NinetyDegrees.ToPR2IOGating(WaveformCode.B1));

            WaveformViewModel waveformViewModel = new WaveformViewModel();
            // An Invalid code gives null rather than an empty list of options.
            Assert.Null(waveformViewModel.DetermineWaveformOptionImages(new WaveformModel { SelectedWaveformCode = WaveformCode.Invalid }));
            Assert.Equal("A0", waveformViewModel.DetermineWaveformOptionImages(new WaveformModel { SelectedWaveformCode = WaveformCode.A0 }).Single().WaveformText);
            // A code without an index offers just itself, whatever the direction.
            Assert.Equal("K0", waveformViewModel.DetermineWaveformOptionImages(new WaveformModel { SelectedWaveformCode = WaveformCode.K0, SelectedQuadDirection = QuadDirection.BLeadsA }).Single().WaveformText);
        }

        [Fact]
        public void StatusBitsMapToTheirWarningsAndErrors()
        {
            Func<string, bool>[] readers =
            {
                PzStatusBitConverter.ToVdcLowWarning, PzStatusBitConverter.ToTempSensorWarning,
                PzStatusBitConverter.ToHighTempLimitWarning, PzStatusBitConverter.ToLowTempLimitWarning,
                PzStatusBitConverter.ToSignalError, PzStatusBitConverter.ToPositionError,
                PzStatusBitConverter.ToStartupError, PzStatusBitConverter.ToInternalMemoryError,
                PzStatusBitConverter.ToAnalogAdjustmentError, PzStatusBitConverter.ToDigitalAdjustmentError
            };

            // The bit string is 32 characters long with the most significant bit first.
            Assert.Equal("10000000000000000000000000000001", PzStatusBitConverter.ToBitString(0x80000001));
            for (int bit = 0; bit < readers.Length; bit++)
            {
                string bitString = PzStatusBitConverter.ToBitString(1u << bit);
                for (int reader = 0; reader < readers.Length; reader++)
                {
                    // Setting bit n alone makes only the nth reader report true, and that holds
                    // for each of the ten readers.
                    Assert.Equal(reader == bit, readers[reader](bitString));
                }
            }
        }
    }
}
