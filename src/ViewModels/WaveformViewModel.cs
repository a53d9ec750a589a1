/*
 * Works out which waveform images a user may choose from, given the waveform code, quadrature
 * direction, index polarity and index width held in a WaveformModel. The constructor pairs each of
 * 43 relative image paths with a short display code, matched by number, in WaveformImageStruct
 * fields. DetermineWaveformOptionImages then clears the one WaveformOptions list and refills it
 * with zero to four of those structs. It returns that same list instance, so a result a caller
 * still holds changes on the next call. A null model or an Invalid code returns null and leaves
 * the list as it was.
 */
using PAS_901.Models;
using System;
using System.Collections.Generic;

namespace PAS_901.ViewModels
{
    public class WaveformViewModel : BaseViewModel
    {
        #region Waveform Image Text
        /// <summary>
        /// Display codes paired with each image; the number in each constant name matches the image
        /// file number, so Waveform1.jpg goes with A1 and Waveform9.jpg with B1.
        /// </summary>
        private const string _waveform1ImageText = "A1";
        private const string _waveform2ImageText = "A2";
        private const string _waveform3ImageText = "A3";
        private const string _waveform4ImageText = "A4";
        private const string _waveform5ImageText = "A5";
        private const string _waveform6ImageText = "A6";
        private const string _waveform7ImageText = "A7";
        private const string _waveform8ImageText = "A8";
        /// <summary>
        /// B codes (9 to 16) form the high-going 180 degree set, as A codes (1 to 8) form the
        /// high-going 90 degree set.
        /// </summary>
        private const string _waveform9ImageText = "B1";
        private const string _waveform10ImageText = "B2";
        private const string _waveform11ImageText = "B3";
        private const string _waveform12ImageText = "B4";
        private const string _waveform13ImageText = "B5";
        private const string _waveform14ImageText = "B6";
        private const string _waveform15ImageText = "B7";
        private const string _waveform16ImageText = "B8";
        /// <summary>
        /// W and X codes (17 to 32) are the low-going 90 and 180 degree sets.
        /// </summary>
        private const string _waveform17ImageText = "W1";
        private const string _waveform18ImageText = "W2";
        private const string _waveform19ImageText = "W3";
        private const string _waveform20ImageText = "W4";
        private const string _waveform21ImageText = "W5";
        private const string _waveform22ImageText = "W6";
        private const string _waveform23ImageText = "W7";
        private const string _waveform24ImageText = "W8";
        private const string _waveform25ImageText = "X1";
        private const string _waveform26ImageText = "X2";
        private const string _waveform27ImageText = "X3";
        private const string _waveform28ImageText = "X4";
        private const string _waveform29ImageText = "X5";
        private const string _waveform30ImageText = "X6";
        private const string _waveform31ImageText = "X7";
        private const string _waveform32ImageText = "X8";
        /// <summary>
        /// C codes are the high-going 360 degree set: only four, two per direction.
        /// </summary>
        private const string _waveform33ImageText = "C1";
        private const string _waveform34ImageText = "C2";
        private const string _waveform35ImageText = "C3";
        private const string _waveform36ImageText = "C4";
        /// <summary>
        /// Y codes are the low-going 360 degree set, also two per direction.
        /// </summary>
        private const string _waveform37ImageText = "Y1";
        private const string _waveform38ImageText = "Y2";
        private const string _waveform39ImageText = "Y3";
        private const string _waveform40ImageText = "Y4";
        /// <summary>
        /// Each of the last three codes ends up alone in the options list rather than in a group.
        /// </summary>
        private const string _waveform41ImageText = "Q0";
        private const string _waveform42ImageText = "K0";
        private const string _waveform43ImageText = "A0";
        #endregion

        #region Waveform Images (URI paths)
        /// <summary>
        /// Paths are only wrapped in relative Uri objects here; a wrong path is not detected until
        /// something loads the image.
        /// </summary>
        private readonly Uri _waveform1Uri = new Uri("/Images/Waveform1.jpg", UriKind.Relative);
        private readonly Uri _waveform2Uri = new Uri("/Images/Waveform2.jpg", UriKind.Relative);
        private readonly Uri _waveform3Uri = new Uri("/Images/Waveform3.jpg", UriKind.Relative);
        private readonly Uri _waveform4Uri = new Uri("/Images/Waveform4.jpg", UriKind.Relative);
        private readonly Uri _waveform5Uri = new Uri("/Images/Waveform5.jpg", UriKind.Relative);
        private readonly Uri _waveform6Uri = new Uri("/Images/Waveform6.jpg", UriKind.Relative);
        private readonly Uri _waveform7Uri = new Uri("/Images/Waveform7.jpg", UriKind.Relative);
        private readonly Uri _waveform8Uri = new Uri("/Images/Waveform8.jpg", UriKind.Relative);
        /// <summary>
        /// The numbering follows the code groups: 9 to 16 back the B codes, 17 to 24 the W codes,
        /// 25 to 32 the X codes, 33 to 36 the C codes and 37 to 40 the Y codes.
        /// </summary>
        private readonly Uri _waveform9Uri = new Uri("/Images/Waveform9.jpg", UriKind.Relative);
        private readonly Uri _waveform10Uri = new Uri("/Images/Waveform10.jpg", UriKind.Relative);
        private readonly Uri _waveform11Uri = new Uri("/Images/Waveform11.jpg", UriKind.Relative);
        private readonly Uri _waveform12Uri = new Uri("/Images/Waveform12.jpg", UriKind.Relative);
        private readonly Uri _waveform13Uri = new Uri("/Images/Waveform13.jpg", UriKind.Relative);
        private readonly Uri _waveform14Uri = new Uri("/Images/Waveform14.jpg", UriKind.Relative);
        private readonly Uri _waveform15Uri = new Uri("/Images/Waveform15.jpg", UriKind.Relative);
        private readonly Uri _waveform16Uri = new Uri("/Images/Waveform16.jpg", UriKind.Relative);
        private readonly Uri _waveform17Uri = new Uri("/Images/Waveform17.jpg", UriKind.Relative);
        private readonly Uri _waveform18Uri = new Uri("/Images/Waveform18.jpg", UriKind.Relative);
        private readonly Uri _waveform19Uri = new Uri("/Images/Waveform19.jpg", UriKind.Relative);
        private readonly Uri _waveform20Uri = new Uri("/Images/Waveform20.jpg", UriKind.Relative);
        private readonly Uri _waveform21Uri = new Uri("/Images/Waveform21.jpg", UriKind.Relative);
        private readonly Uri _waveform22Uri = new Uri("/Images/Waveform22.jpg", UriKind.Relative);
        private readonly Uri _waveform23Uri = new Uri("/Images/Waveform23.jpg", UriKind.Relative);
        private readonly Uri _waveform24Uri = new Uri("/Images/Waveform24.jpg", UriKind.Relative);
        private readonly Uri _waveform25Uri = new Uri("/Images/Waveform25.jpg", UriKind.Relative);
        private readonly Uri _waveform26Uri = new Uri("/Images/Waveform26.jpg", UriKind.Relative);
        private readonly Uri _waveform27Uri = new Uri("/Images/Waveform27.jpg", UriKind.Relative);
        private readonly Uri _waveform28Uri = new Uri("/Images/Waveform28.jpg", UriKind.Relative);
        private readonly Uri _waveform29Uri = new Uri("/Images/Waveform29.jpg", UriKind.Relative);
        private readonly Uri _waveform30Uri = new Uri("/Images/Waveform30.jpg", UriKind.Relative);
        private readonly Uri _waveform31Uri = new Uri("/Images/Waveform31.jpg", UriKind.Relative);
        private readonly Uri _waveform32Uri = new Uri("/Images/Waveform32.jpg", UriKind.Relative);
        private readonly Uri _waveform33Uri = new Uri("/Images/Waveform33.jpg", UriKind.Relative);
        private readonly Uri _waveform34Uri = new Uri("/Images/Waveform34.jpg", UriKind.Relative);
        private readonly Uri _waveform35Uri = new Uri("/Images/Waveform35.jpg", UriKind.Relative);
        private readonly Uri _waveform36Uri = new Uri("/Images/Waveform36.jpg", UriKind.Relative);
        private readonly Uri _waveform37Uri = new Uri("/Images/Waveform37.jpg", UriKind.Relative);
        private readonly Uri _waveform38Uri = new Uri("/Images/Waveform38.jpg", UriKind.Relative);
        private readonly Uri _waveform39Uri = new Uri("/Images/Waveform39.jpg", UriKind.Relative);
        private readonly Uri _waveform40Uri = new Uri("/Images/Waveform40.jpg", UriKind.Relative);
        private readonly Uri _waveform41Uri = new Uri("/Images/Waveform41.jpg", UriKind.Relative);
        private readonly Uri _waveform42Uri = new Uri("/Images/Waveform42.jpg", UriKind.Relative);
        /// <summary>
        /// Paths 41 to 43 back Q0, K0 and A0; A0 is picked by its code alone, unlike A1 to A8,
        /// which are chosen by polarity and width.
        /// </summary>
        private readonly Uri _waveform43Uri = new Uri("/Images/Waveform43.jpg", UriKind.Relative);
        #endregion
        #region Index Images
        /// <summary>
        /// Public fields, unlike the private waveform paths, so other code reads them directly;
        /// they are fixed once the instance is built.
        /// </summary>
        public readonly Uri IndexHigh90Uri = new Uri("/Images/IndexHigh90.jpg", UriKind.Relative);
        public readonly Uri IndexHigh180Uri = new Uri("/Images/IndexHigh180.jpg", UriKind.Relative);
        public readonly Uri IndexHigh360Uri = new Uri("/Images/IndexHigh360.jpg", UriKind.Relative);
        public readonly Uri IndexLow90Uri = new Uri("/Images/IndexLow90.jpg", UriKind.Relative);
        public readonly Uri IndexLow180Uri = new Uri("/Images/IndexLow180.jpg", UriKind.Relative);
        public readonly Uri IndexLow360Uri = new Uri("/Images/IndexLow360.jpg", UriKind.Relative);
        #endregion
        #region Waveform Image Structures
        /// <summary>
        /// Waveform Image Structure
        /// This struct contains a URI path to make up a Image source variable and text to display the Waveform Number, for example 'A1'
        /// </summary>
        public readonly struct WaveformImageStruct
        {
            /// <summary>
            /// Get-only properties of a readonly struct can be set only in its constructor, so a
            /// struct value never changes after it is created.
            /// </summary>
            public Uri WaveformUri { get; }
            public string WaveformText { get; }

            /// <summary>
            /// No null checks: either argument is stored as given, null included.
            /// </summary>
            public WaveformImageStruct(Uri waveformUri, string waveformText)
            {
                WaveformUri = waveformUri;
                WaveformText = waveformText;
            }
        }
        /// <summary>
        /// Public mutable fields that hold struct values; each is the default struct, with null Uri
        /// and text, until the constructor runs. Add copies the value into the list, so reassigning
        /// a field later leaves entries already in WaveformOptions unchanged.
        /// </summary>
        public WaveformImageStruct Waveform1Struct;
        public WaveformImageStruct Waveform2Struct;
        public WaveformImageStruct Waveform3Struct;
        public WaveformImageStruct Waveform4Struct;
        public WaveformImageStruct Waveform5Struct;
        public WaveformImageStruct Waveform6Struct;
        public WaveformImageStruct Waveform7Struct;
        public WaveformImageStruct Waveform8Struct;
        public WaveformImageStruct Waveform9Struct;
        public WaveformImageStruct Waveform10Struct;
        public WaveformImageStruct Waveform11Struct;
        public WaveformImageStruct Waveform12Struct;
        public WaveformImageStruct Waveform13Struct;
        public WaveformImageStruct Waveform14Struct;
        public WaveformImageStruct Waveform15Struct;
        public WaveformImageStruct Waveform16Struct;
        public WaveformImageStruct Waveform17Struct;
        public WaveformImageStruct Waveform18Struct;
        public WaveformImageStruct Waveform19Struct;
        public WaveformImageStruct Waveform20Struct;
        public WaveformImageStruct Waveform21Struct;
        public WaveformImageStruct Waveform22Struct;
        public WaveformImageStruct Waveform23Struct;
        public WaveformImageStruct Waveform24Struct;
        public WaveformImageStruct Waveform25Struct;
        public WaveformImageStruct Waveform26Struct;
        public WaveformImageStruct Waveform27Struct;
        public WaveformImageStruct Waveform28Struct;
        public WaveformImageStruct Waveform29Struct;
        public WaveformImageStruct Waveform30Struct;
        public WaveformImageStruct Waveform31Struct;
        public WaveformImageStruct Waveform32Struct;
        public WaveformImageStruct Waveform33Struct;
        public WaveformImageStruct Waveform34Struct;
        public WaveformImageStruct Waveform35Struct;
        public WaveformImageStruct Waveform36Struct;
        public WaveformImageStruct Waveform37Struct;
        public WaveformImageStruct Waveform38Struct;
        public WaveformImageStruct Waveform39Struct;
        public WaveformImageStruct Waveform40Struct;
        public WaveformImageStruct Waveform41Struct;
        public WaveformImageStruct Waveform42Struct;
        public WaveformImageStruct Waveform43Struct;
        /// <summary>
        /// Created once in the constructor and never replaced, only cleared and refilled. It is a
        /// plain List&lt;T&gt; and no PropertyChanged is raised for it, so a refill notifies no
        /// one; the method's return value is this same instance.
        /// </summary>
        public List<WaveformImageStruct> WaveformOptions { get; private set; }
        #endregion

        #region Constructor
        /// <summary>
        /// Constants and field initializers are already in place when the constructor body runs, so
        /// the URIs and texts read here are set.
        /// </summary>
        public WaveformViewModel()
        {
            // Must exist before DetermineWaveformOptionImages clears it; it starts empty.
            WaveformOptions = new List<WaveformImageStruct>();

            // Each struct pairs URI n with text n, and keeping those numbers equal is what ties a
            // file to its code, for example Waveform33.jpg with C1.
            Waveform1Struct = new WaveformImageStruct(_waveform1Uri, _waveform1ImageText);
            Waveform2Struct = new WaveformImageStruct(_waveform2Uri, _waveform2ImageText);
            Waveform3Struct = new WaveformImageStruct(_waveform3Uri, _waveform3ImageText);
            Waveform4Struct = new WaveformImageStruct(_waveform4Uri, _waveform4ImageText);
            Waveform5Struct = new WaveformImageStruct(_waveform5Uri, _waveform5ImageText);
            Waveform6Struct = new WaveformImageStruct(_waveform6Uri, _waveform6ImageText);
            Waveform7Struct = new WaveformImageStruct(_waveform7Uri, _waveform7ImageText);
            Waveform8Struct = new WaveformImageStruct(_waveform8Uri, _waveform8ImageText);
            Waveform9Struct = new WaveformImageStruct(_waveform9Uri, _waveform9ImageText);
            Waveform10Struct = new WaveformImageStruct(_waveform10Uri, _waveform10ImageText);
            Waveform11Struct = new WaveformImageStruct(_waveform11Uri, _waveform11ImageText);
            Waveform12Struct = new WaveformImageStruct(_waveform12Uri, _waveform12ImageText);
            Waveform13Struct = new WaveformImageStruct(_waveform13Uri, _waveform13ImageText);
            Waveform14Struct = new WaveformImageStruct(_waveform14Uri, _waveform14ImageText);
            Waveform15Struct = new WaveformImageStruct(_waveform15Uri, _waveform15ImageText);
            Waveform16Struct = new WaveformImageStruct(_waveform16Uri, _waveform16ImageText);
            // Structs 17 to 32 pair the low-going paths with the W and X codes; each selection
            // branch adds structs from a single group only.
            Waveform17Struct = new WaveformImageStruct(_waveform17Uri, _waveform17ImageText);
            Waveform18Struct = new WaveformImageStruct(_waveform18Uri, _waveform18ImageText);
            Waveform19Struct = new WaveformImageStruct(_waveform19Uri, _waveform19ImageText);
            Waveform20Struct = new WaveformImageStruct(_waveform20Uri, _waveform20ImageText);
            Waveform21Struct = new WaveformImageStruct(_waveform21Uri, _waveform21ImageText);
            Waveform22Struct = new WaveformImageStruct(_waveform22Uri, _waveform22ImageText);
            Waveform23Struct = new WaveformImageStruct(_waveform23Uri, _waveform23ImageText);
            Waveform24Struct = new WaveformImageStruct(_waveform24Uri, _waveform24ImageText);
            Waveform25Struct = new WaveformImageStruct(_waveform25Uri, _waveform25ImageText);
            Waveform26Struct = new WaveformImageStruct(_waveform26Uri, _waveform26ImageText);
            Waveform27Struct = new WaveformImageStruct(_waveform27Uri, _waveform27ImageText);
            Waveform28Struct = new WaveformImageStruct(_waveform28Uri, _waveform28ImageText);
            Waveform29Struct = new WaveformImageStruct(_waveform29Uri, _waveform29ImageText);
            Waveform30Struct = new WaveformImageStruct(_waveform30Uri, _waveform30ImageText);
            Waveform31Struct = new WaveformImageStruct(_waveform31Uri, _waveform31ImageText);
            Waveform32Struct = new WaveformImageStruct(_waveform32Uri, _waveform32ImageText);
            Waveform33Struct = new WaveformImageStruct(_waveform33Uri, _waveform33ImageText);
            Waveform34Struct = new WaveformImageStruct(_waveform34Uri, _waveform34ImageText);
            Waveform35Struct = new WaveformImageStruct(_waveform35Uri, _waveform35ImageText);
            Waveform36Struct = new WaveformImageStruct(_waveform36Uri, _waveform36ImageText);
            Waveform37Struct = new WaveformImageStruct(_waveform37Uri, _waveform37ImageText);
            Waveform38Struct = new WaveformImageStruct(_waveform38Uri, _waveform38ImageText);
            Waveform39Struct = new WaveformImageStruct(_waveform39Uri, _waveform39ImageText);
            Waveform40Struct = new WaveformImageStruct(_waveform40Uri, _waveform40ImageText);
            // Structs 41 to 43 are the single-image cases for Q0, K0 and A0.
            Waveform41Struct = new WaveformImageStruct(_waveform41Uri, _waveform41ImageText);
            Waveform42Struct = new WaveformImageStruct(_waveform42Uri, _waveform42ImageText);
            Waveform43Struct = new WaveformImageStruct(_waveform43Uri, _waveform43ImageText);
        }
        #endregion

        #region Conditionals for Waveform Image Options
        /// <summary>
        /// Determines Waveform image options
        /// </summary>
        public List<WaveformImageStruct> DetermineWaveformOptionImages(WaveformModel waveform)
        {
            //If the waveform form hasn't been set yet, return without setting images
            if (waveform == null || waveform.SelectedWaveformCode == WaveformModel.WaveformCode.Invalid)
            {
                // Returns null rather than an empty list, so a caller has to tell this apart from
                // an empty result; the list keeps whatever the previous call left in it.
                return null;
            }

            //Clear the WaveformOptions List
            WaveformOptions.Clear();


            // A0 is checked before direction, so it yields only Waveform43 (A0), whatever the
            // direction, polarity or width.
            if (waveform.SelectedWaveformCode == WaveformModel.WaveformCode.A0)
            {
                WaveformOptions.Add(Waveform43Struct);
            }
            else
            {
                // Direction picks odd versus even structs: in every group ALeadsB gets the
                // odd-numbered ones and BLeadsA the even ones that follow, for example 1, 3, 5, 7
                // versus 2, 4, 6, 8.
                if (waveform.SelectedQuadDirection == WaveformModel.QuadDirection.ALeadsB)
                {
                    // Q0 is tested only under ALeadsB; under BLeadsA a Q0 code falls through to
                    // the polarity and width checks like any other code.
                    if (waveform.SelectedWaveformCode == WaveformModel.WaveformCode.Q0)
                    {
                        WaveformOptions.Add(Waveform41Struct);
                    }
                    else if (waveform.SelectedIndexPolarity == WaveformModel.IndexPolarity.HighGoing)
                    {
                        // No default case, so a width other than the three listed adds nothing and
                        // the list comes back empty. Worked case: ALeadsB, HighGoing,
                        // NinetyDegrees gives Waveform1, 3, 5 and 7, shown as A1, A3, A5 and A7.
                        switch (waveform.SelectedIndexWidth)
                        {
                            case (WaveformModel.IndexWidth.NinetyDegrees):
                                WaveformOptions.Add(Waveform1Struct);
                                WaveformOptions.Add(Waveform3Struct);
                                WaveformOptions.Add(Waveform5Struct);
                                WaveformOptions.Add(Waveform7Struct);
                                break;
                            // 180 degrees uses the B group: Waveform9, 11, 13 and 15, shown as B1,
                            // B3, B5 and B7.
                            case (WaveformModel.IndexWidth.OneHundredEightyDegrees):
                                WaveformOptions.Add(Waveform9Struct);
                                WaveformOptions.Add(Waveform11Struct);
                                WaveformOptions.Add(Waveform13Struct);
                                WaveformOptions.Add(Waveform15Struct);
                                break;
                            // 360 degrees has only two images per direction, C1 and C3 here, so
                            // the list holds two entries.
                            case (WaveformModel.IndexWidth.ThreeHundredSixtyDegrees):
                                WaveformOptions.Add(Waveform33Struct);
                                WaveformOptions.Add(Waveform35Struct);
                                break;
                        }
                    }
                    else if (waveform.SelectedIndexPolarity == WaveformModel.IndexPolarity.LowGoing)
                    {
                        // Low-going index uses the W, X and Y groups, numbered from 17 up, in
                        // place of the high-going A, B and C groups. If polarity is neither
                        // HighGoing nor LowGoing, neither switch runs and the list stays empty.
                        switch (waveform.SelectedIndexWidth)
                        {
                            case (WaveformModel.IndexWidth.NinetyDegrees):
                                WaveformOptions.Add(Waveform17Struct);
                                WaveformOptions.Add(Waveform19Struct);
                                WaveformOptions.Add(Waveform21Struct);
                                WaveformOptions.Add(Waveform23Struct);
                                break;
                            // Low-going 180 degrees: X1, X3, X5 and X7.
                            case (WaveformModel.IndexWidth.OneHundredEightyDegrees):
                                WaveformOptions.Add(Waveform25Struct);
                                WaveformOptions.Add(Waveform27Struct);
                                WaveformOptions.Add(Waveform29Struct);
                                WaveformOptions.Add(Waveform31Struct);
                                break;
                            // Y1 and Y3 here; Y2 and Y4 are the BLeadsA counterparts.
                            case (WaveformModel.IndexWidth.ThreeHundredSixtyDegrees):
                                WaveformOptions.Add(Waveform37Struct);
                                WaveformOptions.Add(Waveform39Struct);
                                break;
                        }
                    }
                }
                else if (waveform.SelectedQuadDirection == WaveformModel.QuadDirection.BLeadsA)
                {
                    // K0 mirrors Q0: it is tested only under BLeadsA and gives Waveform42 alone;
                    // under ALeadsB a K0 code goes on to the polarity checks.
                    if (waveform.SelectedWaveformCode == WaveformModel.WaveformCode.K0)
                    {
                        WaveformOptions.Add(Waveform42Struct);
                    }
                    else if (waveform.SelectedIndexPolarity == WaveformModel.IndexPolarity.HighGoing)
                    {
                        // Same layout as the ALeadsB high-going switch, moved to the even struct
                        // of each pair, with no default case either.
                        switch (waveform.SelectedIndexWidth)
                        {
                            // Worked case: BLeadsA, HighGoing, NinetyDegrees gives Waveform2, 4, 6
                            // and 8, shown as A2, A4, A6 and A8.
                            case (WaveformModel.IndexWidth.NinetyDegrees):
                                WaveformOptions.Add(Waveform2Struct);
                                WaveformOptions.Add(Waveform4Struct);
                                WaveformOptions.Add(Waveform6Struct);
                                WaveformOptions.Add(Waveform8Struct);
                                break;
                            // Even-numbered 180 degree set for BLeadsA: B2, B4, B6 and B8.
                            case (WaveformModel.IndexWidth.OneHundredEightyDegrees):
                                WaveformOptions.Add(Waveform10Struct);
                                WaveformOptions.Add(Waveform12Struct);
                                WaveformOptions.Add(Waveform14Struct);
                                WaveformOptions.Add(Waveform16Struct);
                                break;
                            // Only C2 and C4, so two entries.
                            case (WaveformModel.IndexWidth.ThreeHundredSixtyDegrees):
                                WaveformOptions.Add(Waveform34Struct);
                                WaveformOptions.Add(Waveform36Struct);
                                break;
                        }
                    }
                    else if (waveform.SelectedIndexPolarity == WaveformModel.IndexPolarity.LowGoing)
                    {
                        // Even-numbered low-going set: W2 to W8 for 90 degrees, X2 to X8 for 180,
                        // and Y2 and Y4 for 360.
                        switch (waveform.SelectedIndexWidth)
                        {
                            case (WaveformModel.IndexWidth.NinetyDegrees):
                                WaveformOptions.Add(Waveform18Struct);
                                WaveformOptions.Add(Waveform20Struct);
                                WaveformOptions.Add(Waveform22Struct);
                                WaveformOptions.Add(Waveform24Struct);
                                break;
                            case (WaveformModel.IndexWidth.OneHundredEightyDegrees):
                                WaveformOptions.Add(Waveform26Struct);
                                WaveformOptions.Add(Waveform28Struct);
                                WaveformOptions.Add(Waveform30Struct);
                                WaveformOptions.Add(Waveform32Struct);
                                break;
                            // Y2 and Y4, the last two of the forty grouped images.
                            case (WaveformModel.IndexWidth.ThreeHundredSixtyDegrees):
                                WaveformOptions.Add(Waveform38Struct);
                                WaveformOptions.Add(Waveform40Struct);
                                break;
                        }
                    }
                }
            }

            // Reached for every non-null, valid code. That includes the empty case, where
            // direction, polarity or width matched no branch; a direction other than ALeadsB or
            // BLeadsA also ends here with an empty list.
            return WaveformOptions;
        }
        #endregion
    }
}
