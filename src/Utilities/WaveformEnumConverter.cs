/*
 * Translates between the PR2IO enums for quadrature direction, index polarity and index gating and
 * the WaveformModel enums, in both directions. When reading, each PR2IO value maps to its own
 * model enum. ToWaveformCode combines the ABZ signal mask with all three to pick one waveform
 * code. When writing back, direction and polarity map one to one, but ToPR2IOGating needs the
 * waveform code to tell apart the gating options that share an index width. Unmapped inputs fall
 * to None on the model side and to NORMAL, ACTIVE_HIGH or NONE on the PR2IO side.
 */
using MIDEVIO;

namespace PAS_901.Utilities
{
    public static class WaveformEnumConverter
    {
        /// <summary>
        /// NORMAL maps to ALeadsB and REVERSED to BLeadsA; any other value gives None.
        /// ToPR2IODirection turns None back into NORMAL rather than round-tripping it.
        /// </summary>
        public static Models.WaveformModel.QuadDirection ToWaveformModelQuadDirection(this PR2IO.DIRECTION direction)
        {
            switch (direction)
            {
                case PR2IO.DIRECTION.NORMAL:
                    return Models.WaveformModel.QuadDirection.ALeadsB;
                case PR2IO.DIRECTION.REVERSED:
                    return Models.WaveformModel.QuadDirection.BLeadsA;
                default:
                    return Models.WaveformModel.QuadDirection.None;
            }
        }

        /// <summary>
        /// ACTIVE_HIGH maps to HighGoing and ACTIVE_LOW to LowGoing; anything else gives None.
        /// </summary>
        public static Models.WaveformModel.IndexPolarity ToWaveformModelIndexPolarity(this PR2IO.POLARITY polarity)
        {
            switch(polarity)
            {
                case PR2IO.POLARITY.ACTIVE_HIGH:
                    return Models.WaveformModel.IndexPolarity.HighGoing;
                case PR2IO.POLARITY.ACTIVE_LOW:
                    return Models.WaveformModel.IndexPolarity.LowGoing;
                default:
                    return Models.WaveformModel.IndexPolarity.None;
            }
        }

        /// <summary>
        /// Groups the gating options by index width: the four AB options give 90 degrees, A0, A1,
        /// B0 and B1 give 180 degrees, and plain A and B give 360 degrees. The width alone loses
        /// which option in the group was set, which is why ToPR2IOGating also takes the waveform
        /// code.
        /// </summary>
        public static Models.WaveformModel.IndexWidth ToWaveformModelIndexWidth(this PR2IO.GATING gating)
        {
            switch(gating)
            {
                case PR2IO.GATING.AB10:
                case PR2IO.GATING.AB11:
                case PR2IO.GATING.AB01:
                case PR2IO.GATING.AB00:
                    return Models.WaveformModel.IndexWidth.NinetyDegrees;
                case PR2IO.GATING.A1:
                case PR2IO.GATING.A0:
                case PR2IO.GATING.B1:
                case PR2IO.GATING.B0:
                    return Models.WaveformModel.IndexWidth.OneHundredEightyDegrees;
                case PR2IO.GATING.A:
                case PR2IO.GATING.B:
                    return Models.WaveformModel.IndexWidth.ThreeHundredSixtyDegrees;
                case PR2IO.GATING.NONE:
                    return Models.WaveformModel.IndexWidth.None;
                default:
                    return Models.WaveformModel.IndexWidth.None;
            }
        }

        /// <summary>
        /// Checks run in a fixed order and the first match wins. A zero mask gives None, and masks
        /// 0x01 and 0x0B give A0. Next, direction picks a table in which masks 0x03 and 0x21 give
        /// Q0 or K0, and any other nonzero mask falls through to polarity and gating. For example,
        /// mask 0x07 with NORMAL, ACTIVE_HIGH and AB10 gives A5, and the same with REVERSED gives
        /// A4.
        /// </summary>
        public static Models.WaveformModel.WaveformCode ToWaveformCode(byte abzMask, PR2IO.DIRECTION direction, PR2IO.POLARITY polarity, PR2IO.GATING gating)
        {
            // ReadConfiguration also passes a zero mask when its AbzSignals string fails to parse,
            // so that case gives None whatever the other settings are.
            if(abzMask == 0)
            {
                return Models.WaveformModel.WaveformCode.None;
            }
            // A0 is the same regardless of quadrature direction
            if(abzMask == 0x01 || abzMask == 0x0B)
            {
                // The A0 masks are tested before direction, so they win even for a direction
                // outside NORMAL and REVERSED.
                return Models.WaveformModel.WaveformCode.A0;
            }        
            // In the NORMAL table every gating option maps to an odd-numbered code, and the
            // REVERSED table gives the same gating an even-numbered code. ToPR2IOGating relies on
            // this pairing to map both codes back to one gating.
            if(direction == PR2IO.DIRECTION.NORMAL)
            {
                // Q0 is the same regardless of any other selections
                if(abzMask == 0x03 || abzMask == 0x21)
                {
                    // Tested before polarity, so Q0 is returned even for a polarity that would
                    // otherwise give None.
                    return Models.WaveformModel.WaveformCode.Q0;
                }
                // active high polarity (highgoing)
                if(polarity == PR2IO.POLARITY.ACTIVE_HIGH)
                {
                    // Gating NONE, or any option not listed, gives None even when the mask is
                    // nonzero.
                    switch (gating)
                    {
                        case PR2IO.GATING.AB01:
                            return Models.WaveformModel.WaveformCode.A1;
                        case PR2IO.GATING.AB00:
                            return Models.WaveformModel.WaveformCode.A3;
                        case PR2IO.GATING.AB10:
                            return Models.WaveformModel.WaveformCode.A5;
                        case PR2IO.GATING.AB11:
                            return Models.WaveformModel.WaveformCode.A7;
                        case PR2IO.GATING.A0:
                            return Models.WaveformModel.WaveformCode.B1;
                        case PR2IO.GATING.B0:
                            return Models.WaveformModel.WaveformCode.B3;
                        case PR2IO.GATING.A1:
                            return Models.WaveformModel.WaveformCode.B5;
                        case PR2IO.GATING.B1:
                            return Models.WaveformModel.WaveformCode.B7;
                        case PR2IO.GATING.A:
                            return Models.WaveformModel.WaveformCode.C1;
                        case PR2IO.GATING.B:
                            return Models.WaveformModel.WaveformCode.C3;
                        default:
                            return Models.WaveformModel.WaveformCode.None;
                    }
                }
                // active low polarity (lowgoing)
                else if(polarity == PR2IO.POLARITY.ACTIVE_LOW)
                {
                    // Low-going codes follow the high-going layout with W, X and Y in place of A,
                    // B and C, so AB10 gives W5 instead of A5.
                    switch (gating)
                    {
                        case PR2IO.GATING.AB01:
                            return Models.WaveformModel.WaveformCode.W1;
                        case PR2IO.GATING.AB00:
                            return Models.WaveformModel.WaveformCode.W3;
                        case PR2IO.GATING.AB10:
                            return Models.WaveformModel.WaveformCode.W5;
                        case PR2IO.GATING.AB11:
                            return Models.WaveformModel.WaveformCode.W7;
                        case PR2IO.GATING.A0:
                            return Models.WaveformModel.WaveformCode.X1;
                        case PR2IO.GATING.B0:
                            return Models.WaveformModel.WaveformCode.X3;
                        case PR2IO.GATING.A1:
                            return Models.WaveformModel.WaveformCode.X5;
                        case PR2IO.GATING.B1:
                            return Models.WaveformModel.WaveformCode.X7;
                        case PR2IO.GATING.A:
                            return Models.WaveformModel.WaveformCode.Y1;
                        case PR2IO.GATING.B:
                            return Models.WaveformModel.WaveformCode.Y3;
                        default:
                            return Models.WaveformModel.WaveformCode.None;
                    }                    
                }
                else
                {
                    // A polarity other than the two handled values yields None.
                    return Models.WaveformModel.WaveformCode.None;
                }
            }
            else if(direction == PR2IO.DIRECTION.REVERSED)
            {
                // K0 is the same regardless of any other selections
                if (abzMask == 0x03 || abzMask == 0x21)
                {
                    // This check is only reached when the mask matched neither A0 pattern; 0x03
                    // and 0x21 then give K0, the REVERSED counterpart of Q0.
                    return Models.WaveformModel.WaveformCode.K0;
                }
                // active high polarity (highgoing)
                if(polarity == PR2IO.POLARITY.ACTIVE_HIGH)
                {
                    // Same letter layout as the NORMAL table but with even numbers: AB00, AB10 and
                    // AB11 take 2, 4 and 6, while AB01 takes 8 (A8, W8) to pair with its NORMAL
                    // code 1.
                    switch (gating)
                    {
                        case PR2IO.GATING.AB00:
                            return Models.WaveformModel.WaveformCode.A2;
                        case PR2IO.GATING.AB10:
                            return Models.WaveformModel.WaveformCode.A4;
                        case PR2IO.GATING.AB11:
                            return Models.WaveformModel.WaveformCode.A6;
                        case PR2IO.GATING.AB01:
                            return Models.WaveformModel.WaveformCode.A8;
                        case PR2IO.GATING.A0:
                            return Models.WaveformModel.WaveformCode.B2;
                        case PR2IO.GATING.B0:
                            return Models.WaveformModel.WaveformCode.B4;
                        case PR2IO.GATING.A1:
                            return Models.WaveformModel.WaveformCode.B6;
                        case PR2IO.GATING.B1:
                            return Models.WaveformModel.WaveformCode.B8;
                        case PR2IO.GATING.A:
                            return Models.WaveformModel.WaveformCode.C2;
                        case PR2IO.GATING.B:
                            return Models.WaveformModel.WaveformCode.C4;
                        default:
                            return Models.WaveformModel.WaveformCode.None;
                    }
                }
                else if (polarity == PR2IO.POLARITY.ACTIVE_LOW)
                {
                    switch (gating)
                    {
                        case PR2IO.GATING.AB00:
                            return Models.WaveformModel.WaveformCode.W2;
                        case PR2IO.GATING.AB10:
                            return Models.WaveformModel.WaveformCode.W4;
                        case PR2IO.GATING.AB11:
                            return Models.WaveformModel.WaveformCode.W6;
                        case PR2IO.GATING.AB01:
                            return Models.WaveformModel.WaveformCode.W8;
                        case PR2IO.GATING.A0:
                            return Models.WaveformModel.WaveformCode.X2;
                        case PR2IO.GATING.B0:
                            return Models.WaveformModel.WaveformCode.X4;
                        case PR2IO.GATING.A1:
                            return Models.WaveformModel.WaveformCode.X6;
                        case PR2IO.GATING.B1:
                            return Models.WaveformModel.WaveformCode.X8;
                        case PR2IO.GATING.A:
                            return Models.WaveformModel.WaveformCode.Y2;
                        case PR2IO.GATING.B:
                            return Models.WaveformModel.WaveformCode.Y4;
                        default:
                            return Models.WaveformModel.WaveformCode.None;
                    }
                }
                else
                {
                    return Models.WaveformModel.WaveformCode.None;
                }
            }
            else 
            {
                // A direction other than NORMAL or REVERSED gives None.
                return Models.WaveformModel.WaveformCode.None;
            }
        }

        /// <summary>
        /// QuadDirection None and any unknown value become NORMAL, so a model without a direction
        /// is written as A leading B.
        /// </summary>
        public static PR2IO.DIRECTION ToPR2IODirection(this Models.WaveformModel.QuadDirection direction)
        {
            switch(direction)
            {
                case Models.WaveformModel.QuadDirection.ALeadsB:
                    return PR2IO.DIRECTION.NORMAL;
                case Models.WaveformModel.QuadDirection.BLeadsA:
                    return PR2IO.DIRECTION.REVERSED;
                default:
                    return PR2IO.DIRECTION.NORMAL;
            }
        }

        /// <summary>
        /// None and unknown values default to ACTIVE_HIGH.
        /// </summary>
        public static PR2IO.POLARITY ToPR2IOPolarity(this Models.WaveformModel.IndexPolarity polarity)
        {
            switch (polarity)
            {
                case Models.WaveformModel.IndexPolarity.HighGoing:
                    return PR2IO.POLARITY.ACTIVE_HIGH;
                case Models.WaveformModel.IndexPolarity.LowGoing:
                    return PR2IO.POLARITY.ACTIVE_LOW;
                default:
                    return PR2IO.POLARITY.ACTIVE_HIGH;
            }
        }

        /// <summary>
        /// Rebuilds the gating option from the index width plus the waveform code. The width picks
        /// a group, and the code picks the option within it, with its odd and even variants
        /// standing for the NORMAL and REVERSED forms of the same gating. For example,
        /// (NinetyDegrees, A5) and (NinetyDegrees, A4) both give AB10, which inverts
        /// ToWaveformCode. A code from another group, such as (NinetyDegrees, B1), and A0, Q0, K0
        /// and None all give NONE.
        /// </summary>
        public static PR2IO.GATING ToPR2IOGating(this Models.WaveformModel.IndexWidth indexWidth, Models.WaveformModel.WaveformCode waveformCode)
        {
            switch (indexWidth)
            {
                case Models.WaveformModel.IndexWidth.NinetyDegrees:
                    // AB01 is the one option whose pair is 1 and 8 rather than two adjacent
                    // numbers, matching ToWaveformCode.
                    if(waveformCode == Models.WaveformModel.WaveformCode.A1 || waveformCode == Models.WaveformModel.WaveformCode.A8 ||
                       waveformCode == Models.WaveformModel.WaveformCode.W1 || waveformCode == Models.WaveformModel.WaveformCode.W8)
                    {
                        return PR2IO.GATING.AB01;
                    }
                    else if (waveformCode == Models.WaveformModel.WaveformCode.A2 || waveformCode == Models.WaveformModel.WaveformCode.A3 ||
                             waveformCode == Models.WaveformModel.WaveformCode.W2 || waveformCode == Models.WaveformModel.WaveformCode.W3)
                    {
                        return PR2IO.GATING.AB00;
                    }
                    else if (waveformCode == Models.WaveformModel.WaveformCode.A4 || waveformCode == Models.WaveformModel.WaveformCode.A5 ||
                             waveformCode == Models.WaveformModel.WaveformCode.W4 || waveformCode == Models.WaveformModel.WaveformCode.W5)
                    {
                        return PR2IO.GATING.AB10;
                    }
                    else if (waveformCode == Models.WaveformModel.WaveformCode.A6 || waveformCode == Models.WaveformModel.WaveformCode.A7 ||
                             waveformCode == Models.WaveformModel.WaveformCode.W6 || waveformCode == Models.WaveformModel.WaveformCode.W7)
                    {
                        return PR2IO.GATING.AB11;
                    }
                    else
                    {
                        return PR2IO.GATING.NONE;
                    }
                // For B and X codes, 1 or 2 gives A0, 3 or 4 gives B0, 5 or 6 gives A1, and 7 or 8
                // gives B1.
                case Models.WaveformModel.IndexWidth.OneHundredEightyDegrees:
                    if (waveformCode == Models.WaveformModel.WaveformCode.B1 || waveformCode == Models.WaveformModel.WaveformCode.B2 ||
                        waveformCode == Models.WaveformModel.WaveformCode.X1 || waveformCode == Models.WaveformModel.WaveformCode.X2)
                    {
                        return PR2IO.GATING.A0;
                    }
                    else if (waveformCode == Models.WaveformModel.WaveformCode.B3 || waveformCode == Models.WaveformModel.WaveformCode.B4 ||
                             waveformCode == Models.WaveformModel.WaveformCode.X3 || waveformCode == Models.WaveformModel.WaveformCode.X4)
                    {
                        return PR2IO.GATING.B0;
                    }
                    else if (waveformCode == Models.WaveformModel.WaveformCode.B5 || waveformCode == Models.WaveformModel.WaveformCode.B6 ||
                             waveformCode == Models.WaveformModel.WaveformCode.X5 || waveformCode == Models.WaveformModel.WaveformCode.X6)
                    {
                        return PR2IO.GATING.A1;
                    }
                    else if (waveformCode == Models.WaveformModel.WaveformCode.B7 || waveformCode == Models.WaveformModel.WaveformCode.B8 ||
                             waveformCode == Models.WaveformModel.WaveformCode.X7 || waveformCode == Models.WaveformModel.WaveformCode.X8)
                    {
                        return PR2IO.GATING.B1;
                    }
                    else
                    {
                        return PR2IO.GATING.NONE;
                    }
                // For C and Y codes, 1 or 2 gives A and 3 or 4 gives B.
                case Models.WaveformModel.IndexWidth.ThreeHundredSixtyDegrees:
                    if (waveformCode == Models.WaveformModel.WaveformCode.C1 || waveformCode == Models.WaveformModel.WaveformCode.C2 ||
                        waveformCode == Models.WaveformModel.WaveformCode.Y1 || waveformCode == Models.WaveformModel.WaveformCode.Y2)
                    {
                        return PR2IO.GATING.A;
                    }
                    else if (waveformCode == Models.WaveformModel.WaveformCode.C3 || waveformCode == Models.WaveformModel.WaveformCode.C4 ||
                             waveformCode == Models.WaveformModel.WaveformCode.Y3 || waveformCode == Models.WaveformModel.WaveformCode.Y4)
                    {
                        return PR2IO.GATING.B;
                    }
                    else
                    {
                        return PR2IO.GATING.NONE;
                    }
                // IndexWidth None or an unknown width gives NONE whatever the code.
                default:
                    return PR2IO.GATING.NONE;

            }
        }
    }
}
