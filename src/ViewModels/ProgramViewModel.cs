/*
 * Shows the connected device's current configuration next to a set of proposed new settings, and
 * writes those settings to the device through the PR2IO programmer. Proposed settings arrive
 * through UpdateNewSettings. It checks them with ValidateConfiguration, publishes them to the
 * configuration and waveform stores, and builds the option buttons through SetWaveformImages. The
 * selection commands then edit the waveform model held in WaveformStore. ProgramDevice and the
 * factory-restore path stop the status-update thread and wait on its reset event before touching
 * the device. They then write and re-read the device, push the result into the stores, redraw with
 * RestoreScreen, and end in a success or error dialog that decides whether status updates resume.
 */
using System;
using System.Collections.Generic;
using System.Windows;

using MIDEVIO;
using PAS_901.Models;
using PAS_901.Utilities;
using PAS_901.Stores;
using static PAS_901.Models.WaveformModel;
using PAS_901.Services;

namespace PAS_901.ViewModels
{
    /// <summary>
    /// Inherits BaseViewModel, which supplies OnPropertyChanged and the overridable Dispose that
    /// this class overrides at the end to stop status updates and unsubscribe from the stores.
    /// </summary>
    public class ProgramViewModel : BaseViewModel
    {
        #region Variables and Properties

        /// <summary>
        /// Holds the PR2IO programmer object used for every device write, count clear, factory
        /// restore and programmer reopen in this class.
        /// </summary>
        private readonly PR2DeviceStore _pr2Device;

        /// <summary>
        /// Source of the connected device; its Configuration is replaced with the re-read USER
        /// configuration after each successful programming or factory restore.
        /// </summary>
        private readonly DeviceStore _device;

        private readonly ConfigurationStore _configuration;

        /// <summary>
        /// Holds the waveform model that the polarity, width, option and direction controls edit,
        /// and that ProgramDevice reads direction, polarity and gating from.
        /// </summary>
        private readonly WaveformStore _waveform;

        private readonly CalibrationStore _calibration;

        private readonly ConfirmationViewModel _confirmation;

        private readonly SuccessViewModel _success;

        private readonly ProgramErrorViewModel _programErrorViewModel;

        private readonly WaveformViewModel _waveformViewModel;

        private readonly WindowService _windowService;

        private readonly PR2ReaderService _pr2ReaderService;

        /// <summary>
        /// Owns the background status thread; every device write path calls StopThread and then
        /// waits on its reset event before talking to the programmer.
        /// </summary>
        private readonly StatusUpdateService _statusUpdateService;

        /// <summary>
        /// Option list from the most recent SetWaveformImages call with a non-null model;
        /// SelectOption indexes it so that button n uses entry n-1, and it can become null when
        /// DetermineWaveformOptionImages returns null.
        /// </summary>
        private List<WaveformViewModel.WaveformImageStruct> _waveforms;

        #region Font size properties

        double _controlFontSize;
        /// <summary>
        /// Setting the base size derives all five scaled sizes at once; a base of 40 gives 14, 20,
        /// 28, 48 and 60. The base value itself raises no PropertyChanged, so bindings only hear
        /// about the derived sizes, each only when its value actually changes.
        /// </summary>
        public double ControlFontSize
        {
            get 
            {
                return _controlFontSize; 
            }

            set
            {
                _controlFontSize = value;
                FontSize_Smallest = _controlFontSize * 0.35;
                FontSize_Smaller = _controlFontSize * 0.5;
                FontSize_Small = _controlFontSize * 0.7;
                FontSize_Large = _controlFontSize * 1.2;
                FontSize_Larger = _controlFontSize * 1.5;
            }
        }

        double _fontSize_Small;
        /// <summary>
        /// All five scaled font sizes use the same compare-then-notify setter and are written only
        /// by ControlFontSize in this class, so assigning an unchanged base size raises nothing.
        /// </summary>
        public double FontSize_Small
        {
            get 
            { 
                return _fontSize_Small;  
            }

            set
            {
                if (value != _fontSize_Small)
                {
                    _fontSize_Small = value;
                    OnPropertyChanged(nameof(FontSize_Small));
                }
            }
        }

        double _fontSize_Smaller;
        public double FontSize_Smaller
        {
            get
            {
                return _fontSize_Smaller;
            }

            set
            {
                if (value != _fontSize_Smaller)
                {                  
                    _fontSize_Smaller = value;
                    OnPropertyChanged(nameof(FontSize_Smaller));
                }
            }
        }

        double _fontSize_Smallest;
        public double FontSize_Smallest
        {
            get
            {
                return _fontSize_Smallest;
            }

            set
            {
                if (value != _fontSize_Smallest)
                {                  
                    _fontSize_Smallest = value;
                    OnPropertyChanged(nameof(FontSize_Smallest));
                }
            }
        }

        double _fontSize_Large;
        public double FontSize_Large
        {
            get
            {
                return _fontSize_Large;
            }

            set
            {
                if (value != _fontSize_Large)
                {                  
                    _fontSize_Large = value;
                    OnPropertyChanged(nameof(FontSize_Large));
                }
            }
        }

        double _fontSize_Larger;
        public double FontSize_Larger
        {
            get
            {
                return _fontSize_Larger;
            }

            set
            {
                if (value != _fontSize_Larger)
                {                  
                    _fontSize_Larger = value;
                    OnPropertyChanged(nameof(FontSize_Larger));
                }
            }
        }

        #endregion

        #region Control Privs

        /// <summary>
        /// Tied to the canExecute delegates of the restore and program commands, and read by
        /// Dispose to decide whether the status thread is stopped; this class only reads it, so its
        /// value is set from outside.
        /// </summary>
        private bool _isActiveView;
        public bool IsActiveView
        {
            get
            {
                return _isActiveView;
            }

            set
            {
                if (value != _isActiveView)
                {
                    _isActiveView = value;
                    OnPropertyChanged(nameof(IsActiveView));
                }
            }
        }

        private bool _isProgrammingSuccessful;
        public bool IsProgrammingSuccessful
        {
            get
            {
                return _isProgrammingSuccessful;
            }

            set
            {
                if (value != _isProgrammingSuccessful)
                {
                    _isProgrammingSuccessful = value;
                    OnPropertyChanged(nameof(IsProgrammingSuccessful));
                }
            }
        }

        private bool _quadratureSelectionComboBoxIsEnabled;
        public bool QuadratureSelectionComboBoxIsEnabled
        {
            get
            {
                return _quadratureSelectionComboBoxIsEnabled;
            }

            set
            {
                if (value != _quadratureSelectionComboBoxIsEnabled)
                {
                    _quadratureSelectionComboBoxIsEnabled = value;
                    OnPropertyChanged(nameof(QuadratureSelectionComboBoxIsEnabled));
                }
            }
        }

        private bool _quadratureDirectionComboBoxIsEnabled;
        /// <summary>
        /// Enabled together with every other selection control in SetWaveformImages for a non-null
        /// model. It is turned off again only when the option list has a single A0 entry. A single
        /// K0 or Q0 entry keeps it on while disabling the rest.
        /// </summary>
        public bool QuadratureDirectionComboBoxIsEnabled
        {
            get
            {
                return _quadratureDirectionComboBoxIsEnabled;
            }

            set
            {
                if (value != _quadratureDirectionComboBoxIsEnabled)
                {
                    _quadratureDirectionComboBoxIsEnabled = value;
                    OnPropertyChanged(nameof(QuadratureDirectionComboBoxIsEnabled));
                }
            }
        }

        private bool _indexHighButtonIsEnabled;
        /// <summary>
        /// The index and option enabled flags are all switched on together in SetWaveformImages for
        /// a non-null model. They are then switched off only by the single-entry A0, K0 or Q0
        /// branches there. A null model leaves them as they were.
        /// </summary>
        public bool IndexHighButtonIsEnabled
        {
            get
            {
                return _indexHighButtonIsEnabled;
            }

            set
            {
                if (value != _indexHighButtonIsEnabled)
                {
                    _indexHighButtonIsEnabled = value;
                    OnPropertyChanged(nameof(IndexHighButtonIsEnabled));
                }
            }
        }

        private bool _indexLowButtonIsEnabled;
        public bool IndexLowButtonIsEnabled
        {
            get
            {
                return _indexLowButtonIsEnabled;
            }

            set
            {
                if (value != _indexLowButtonIsEnabled)
                {
                    _indexLowButtonIsEnabled = value;
                    OnPropertyChanged(nameof(IndexLowButtonIsEnabled));
                }
            }
        }

        private bool _index90ButtonIsEnabled;
        public bool Index90ButtonIsEnabled
        {
            get
            {
                return _index90ButtonIsEnabled;
            }

            set
            {
                if (value != _index90ButtonIsEnabled)
                {
                    _index90ButtonIsEnabled = value;
                    OnPropertyChanged(nameof(Index90ButtonIsEnabled));
                }
            }
        }

        private bool _index180ButtonIsEnabled;
        public bool Index180ButtonIsEnabled
        {
            get
            {
                return _index180ButtonIsEnabled;
            }

            set
            {
                if (value != _index180ButtonIsEnabled)
                {
                    _index180ButtonIsEnabled = value;
                    OnPropertyChanged(nameof(Index180ButtonIsEnabled));
                }
            }
        }

        private bool _index360ButtonIsEnabled;
        public bool Index360ButtonIsEnabled
        {
            get
            {
                return _index360ButtonIsEnabled;
            }

            set
            {
                if (value != _index360ButtonIsEnabled)
                {
                    _index360ButtonIsEnabled = value;
                    OnPropertyChanged(nameof(Index360ButtonIsEnabled));
                }
            }
        }

        private bool _waveformOption1ButtonIsEnabled;
        public bool WaveformOption1ButtonIsEnabled
        {
            get
            {
                return _waveformOption1ButtonIsEnabled;
            }

            set
            {
                if (value != _waveformOption1ButtonIsEnabled)
                {
                    _waveformOption1ButtonIsEnabled = value;
                    OnPropertyChanged(nameof(WaveformOption1ButtonIsEnabled));
                }
            }
        }

        private bool _waveformOption2ButtonIsEnabled;
        public bool WaveformOption2ButtonIsEnabled
        {
            get
            {
                return _waveformOption2ButtonIsEnabled;
            }

            set
            {
                if (value != _waveformOption2ButtonIsEnabled)
                {
                    _waveformOption2ButtonIsEnabled = value;
                    OnPropertyChanged(nameof(WaveformOption2ButtonIsEnabled));
                }
            }
        }

        private bool _waveformOption3ButtonIsEnabled;
        public bool WaveformOption3ButtonIsEnabled
        {
            get
            {
                return _waveformOption3ButtonIsEnabled;
            }

            set
            {
                if (value != _waveformOption3ButtonIsEnabled)
                {
                    _waveformOption3ButtonIsEnabled = value;
                    OnPropertyChanged(nameof(WaveformOption3ButtonIsEnabled));
                }
            }
        }

        private bool _waveformOption4ButtonIsEnabled;
        public bool WaveformOption4ButtonIsEnabled
        {
            get
            {
                return _waveformOption4ButtonIsEnabled;
            }

            set
            {
                if (value != _waveformOption4ButtonIsEnabled)
                {
                    _waveformOption4ButtonIsEnabled = value;
                    OnPropertyChanged(nameof(WaveformOption4ButtonIsEnabled));
                }
            }
        }

        private bool _waveformOption1ButtonIsVisible;
        /// <summary>
        /// Only options 3 and 4 change visibility in this class: SetWaveformImages shows them
        /// before computing options and hides them for a two-entry list, while options 1 and 2
        /// visibility flags are not written here.
        /// </summary>
        public bool WaveformOption1ButtonIsVisible
        {
            get
            {
                return _waveformOption1ButtonIsVisible;
            }

            set
            {
                if (value != _waveformOption1ButtonIsVisible)
                {
                    _waveformOption1ButtonIsVisible = value;
                    OnPropertyChanged(nameof(WaveformOption1ButtonIsVisible));
                }
            }
        }

        private bool _waveformOption2ButtonIsVisible;
        public bool WaveformOption2ButtonIsVisible
        {
            get
            {
                return _waveformOption2ButtonIsVisible;
            }

            set
            {
                if (value != _waveformOption2ButtonIsVisible)
                {
                    _waveformOption2ButtonIsVisible = value;
                    OnPropertyChanged(nameof(WaveformOption2ButtonIsVisible));
                }
            }
        }

        private bool _waveformOption3ButtonIsVisible;
        public bool WaveformOption3ButtonIsVisible
        {
            get
            {
                return _waveformOption3ButtonIsVisible;
            }

            set
            {
                if (value != _waveformOption3ButtonIsVisible)
                {
                    _waveformOption3ButtonIsVisible = value;
                    OnPropertyChanged(nameof(WaveformOption3ButtonIsVisible));
                }
            }
        }

        private bool _waveformOption4ButtonIsVisible;
        public bool WaveformOption4ButtonIsVisible
        {
            get
            {
                return _waveformOption4ButtonIsVisible;
            }

            set
            {
                if (value != _waveformOption4ButtonIsVisible)
                {
                    _waveformOption4ButtonIsVisible = value;
                    OnPropertyChanged(nameof(WaveformOption4ButtonIsVisible));
                }
            }
        }

        private bool _indexHighButtonIsChecked;
        /// <summary>
        /// The checked flags reflect the model being edited. SetWaveformImages clears every one,
        /// and the Initialize helpers then set at most one per group. UpdateNewSettings and
        /// ProgramDevice read the four option flags back to learn which option is chosen.
        /// </summary>
        public bool IndexHighButtonIsChecked
        {
            get
            {
                return _indexHighButtonIsChecked;
            }

            set
            {
                if (value != _indexHighButtonIsChecked)
                {
                    _indexHighButtonIsChecked = value;
                    OnPropertyChanged(nameof(IndexHighButtonIsChecked));
                }
            }
        }

        private bool _indexLowButtonIsChecked;
        public bool IndexLowButtonIsChecked
        {
            get
            {
                return _indexLowButtonIsChecked;
            }

            set
            {
                if (value != _indexLowButtonIsChecked)
                {
                    _indexLowButtonIsChecked = value;
                    OnPropertyChanged(nameof(IndexLowButtonIsChecked));
                }
            }
        }

        private bool _index90ButtonIsChecked;
        public bool Index90ButtonIsChecked
        {
            get
            {
                return _index90ButtonIsChecked;
            }

            set
            {
                if (value != _index90ButtonIsChecked)
                {
                    _index90ButtonIsChecked = value;
                    OnPropertyChanged(nameof(Index90ButtonIsChecked));
                }
            }
        }

        private bool _index180ButtonIsChecked;
        public bool Index180ButtonIsChecked
        {
            get
            {
                return _index180ButtonIsChecked;
            }

            set
            {
                if (value != _index180ButtonIsChecked)
                {
                    _index180ButtonIsChecked = value;
                    OnPropertyChanged(nameof(Index180ButtonIsChecked));
                }
            }
        }

        private bool _index360ButtonIsChecked;
        public bool Index360ButtonIsChecked
        {
            get
            {
                return _index360ButtonIsChecked;
            }

            set
            {
                if (value != _index360ButtonIsChecked)
                {
                    _index360ButtonIsChecked = value;
                    OnPropertyChanged(nameof(Index360ButtonIsChecked));
                }
            }
        }

        private bool _waveformOption1ButtonIsChecked;
        public bool WaveformOption1ButtonIsChecked
        {
            get
            {
                return _waveformOption1ButtonIsChecked;
            }

            set
            {
                if (value != _waveformOption1ButtonIsChecked)
                {
                    _waveformOption1ButtonIsChecked = value;
                    OnPropertyChanged(nameof(WaveformOption1ButtonIsChecked));
                }
            }
        }

        private bool _waveformOption2ButtonIsChecked;
        public bool WaveformOption2ButtonIsChecked
        {
            get
            {
                return _waveformOption2ButtonIsChecked;
            }

            set
            {
                if (value != _waveformOption2ButtonIsChecked)
                {
                    _waveformOption2ButtonIsChecked = value;
                    OnPropertyChanged(nameof(WaveformOption2ButtonIsChecked));
                }
            }
        }

        private bool _waveformOption3ButtonIsChecked;
        public bool WaveformOption3ButtonIsChecked
        {
            get
            {
                return _waveformOption3ButtonIsChecked;
            }

            set
            {
                if (value != _waveformOption3ButtonIsChecked)
                {
                    _waveformOption3ButtonIsChecked = value;
                    OnPropertyChanged(nameof(WaveformOption3ButtonIsChecked));
                }
            }
        }

        private bool _waveformOption4ButtonIsChecked;
        public bool WaveformOption4ButtonIsChecked
        {
            get
            {
                return _waveformOption4ButtonIsChecked;
            }

            set
            {
                if (value != _waveformOption4ButtonIsChecked)
                {
                    _waveformOption4ButtonIsChecked = value;
                    OnPropertyChanged(nameof(WaveformOption4ButtonIsChecked));
                }
            }
        }

        private string _newSettingsCPR;
        public string NewSettingsCPR
        {
            get
            {
                return _newSettingsCPR;
            }
            set
            {
                // Null or empty input falls back to the device's current cycles-per-revolution as
                // text and returns without raising PropertyChanged. The "---" placeholder written
                // by UpdateNewSettings is non-empty and is stored as given. ProgramDevice treats
                // both null and "---" as "keep the device's current count".
                if (string.IsNullOrEmpty(value))
                {
                    _newSettingsCPR = CyclesPerRevolution.ToString();
                    return;
                }

                if (value != _newSettingsCPR)
                {
                    _newSettingsCPR = value;
                    OnPropertyChanged(nameof(NewSettingsCPR));
                }
            }
        }

        private string _newSettingsPolePair;
        public string NewSettingsPolePair
        {
            get
            {
                return _newSettingsPolePair;
            }
            set
            {
                // Same fallback as NewSettingsCPR: an empty value stores the device's current
                // pole-pair count as text without notifying, and ProgramDevice treats null or
                // "---" as keeping the current count.
                if (string.IsNullOrEmpty(value))
                {
                    _newSettingsPolePair = CommutationPolePairs.ToString();
                    return;
                }

                if (value != _newSettingsPolePair)
                {
                    _newSettingsPolePair = value;
                    OnPropertyChanged(nameof(NewSettingsPolePair));
                }
            }
        }

        private string _waveformCurrentSettingsImageText;
        /// <summary>
        /// Holds the plain enum name of the device's current code, set by
        /// SetWaveformCurrentSettingsImage. SetSelectedQuadDirection compares it with the names of
        /// Q0 and K0, so it must stay a bare WaveformCode name.
        /// </summary>
        public string WaveformCurrentSettingsImageText
        {
            get
            {
                return _waveformCurrentSettingsImageText;
            }

            set
            {
                if (value != _waveformCurrentSettingsImageText)
                {
                    _waveformCurrentSettingsImageText = value;
                    OnPropertyChanged(nameof(WaveformCurrentSettingsImageText));
                }
            }
        }

        private string _waveformNewSettingsImageText;
        /// <summary>
        /// SelectOption parses this text back into a WaveformCode with Enum.TryParse, so it holds
        /// an enum name; after a reset it is null, which fails to parse and leads SelectOption to
        /// store WaveformCode.None.
        /// </summary>
        public string WaveformNewSettingsImageText
        {
            get
            {
                return _waveformNewSettingsImageText;
            }
            set
            {
                if (value != _waveformNewSettingsImageText)
                {
                    _waveformNewSettingsImageText = value;
                    OnPropertyChanged(nameof(WaveformNewSettingsImageText));
                }
            }
        }

        private string _waveformOption1ImageText;
        /// <summary>
        /// The four option texts are compared with the selected code's name in
        /// InitializeWaveformOptionButtonIsChecked to decide which option button is checked.
        /// Options 3 and 4 hold null while hidden.
        /// </summary>
        public string WaveformOption1ImageText
        {
            get
            {
                return _waveformOption1ImageText;
            }
            set
            {
                if (value != _waveformOption1ImageText)
                {
                    _waveformOption1ImageText = value;
                    OnPropertyChanged(nameof(WaveformOption1ImageText));
                }
            }
        }

        private string _waveformOption2ImageText;
        public string WaveformOption2ImageText
        {
            get
            {
                return _waveformOption2ImageText;
            }
            set
            {
                if (value != _waveformOption2ImageText)
                {
                    _waveformOption2ImageText = value;
                    OnPropertyChanged(nameof(WaveformOption2ImageText));
                }
            }
        }

        private string _waveformOption3ImageText;
        public string WaveformOption3ImageText
        {
            get
            {
                return _waveformOption3ImageText;
            }
            set
            {
                if (value != _waveformOption3ImageText)
                {
                    _waveformOption3ImageText = value;
                    OnPropertyChanged(nameof(WaveformOption3ImageText));
                }
            }
        }

        private string _waveformOption4ImageText;
        public string WaveformOption4ImageText
        {
            get
            {
                return _waveformOption4ImageText;
            }
            set
            {
                if (value != _waveformOption4ImageText)
                {
                    _waveformOption4ImageText = value;
                    OnPropertyChanged(nameof(WaveformOption4ImageText));
                }
            }
        }

        private string _currentQuadratureDirection;
        /// <summary>
        /// Shows the device's programmed direction as produced by SetCurrentQuadratureDirection via
        /// RestoreScreen. It is null when there is no waveform or when SetWaveformImages meets a
        /// single A0 entry.
        /// </summary>
        public string CurrentQuadratureDirection
        {
            get
            {
                return _currentQuadratureDirection;
            }

            set
            {
                if (value != _currentQuadratureDirection)
                {
                    _currentQuadratureDirection = value;
                    OnPropertyChanged(nameof(CurrentQuadratureDirection));
                }
            }
        }

        private string _quadratureDirectionSelectionText;
        public string QuadratureDirectionSelectionText
        {
            get
            {
                return _quadratureDirectionSelectionText;
            }

            set
            {
                if (value != _quadratureDirectionSelectionText)
                {
                    _quadratureDirectionSelectionText = value;
                    OnPropertyChanged(nameof(QuadratureDirectionSelectionText));

                    // Only a changed value reaches this block, so re-assigning the same text does
                    // not re-apply the direction. With a selected waveform, the direction is
                    // written into that model first, and the option images are then rebuilt from
                    // the same model. The rebuild is skipped when the selected code is Q0 or K0.
                    if (_waveform.SelectedWaveform != null)
                    {
                        SetSelectedQuadDirection(_quadratureDirectionSelectionText);

                        if (_waveform.SelectedWaveform.SelectedWaveformCode != WaveformCode.Q0 && 
                            _waveform.SelectedWaveform.SelectedWaveformCode != WaveformCode.K0)
                        {
                            SetWaveformImages(_waveform.SelectedWaveform);
                        }
                    }
                }
            }
        }

        private string _connectButtonContent;
        public string ConnectButtonContent
        {
            get 
            {
                return _connectButtonContent; 
            }
            set
            {
                if (value != _connectButtonContent)
                {
                    _connectButtonContent = value;
                    OnPropertyChanged(nameof(ConnectButtonContent));
                }
            }
        }

        private Uri _waveformCurrentSettingsImageUri;
        /// <summary>
        /// Set by SetWaveformCurrentSettingsImage from the option entry whose text equals the
        /// device's code, and set to null when there is no waveform.
        /// </summary>
        public Uri WaveformCurrentSettingsImageUri
        {
            get
            {
                return _waveformCurrentSettingsImageUri;
            }
            set
            {
                if (value != _waveformCurrentSettingsImageUri)
                {
                    _waveformCurrentSettingsImageUri = value;
                    OnPropertyChanged(nameof(WaveformCurrentSettingsImageUri));
                }
            }
        }

        private Uri _waveformNewSettingsImageUri;
        public Uri WaveformNewSettingsImageUri
        {
            get
            {
                return _waveformNewSettingsImageUri;
            }
            set
            {
                if (value != _waveformNewSettingsImageUri)
                {
                    _waveformNewSettingsImageUri = value;
                    OnPropertyChanged(nameof(WaveformNewSettingsImageUri));
                }
            }
        }

        private Uri _indexWidth90ImageUri;
        /// <summary>
        /// UpdateIndexWidthSelections swaps the three width images between the low-going and
        /// high-going sets whenever the polarity is applied.
        /// </summary>
        public Uri IndexWidth90ImageUri
        {
            get
            {
                return _indexWidth90ImageUri;
            }
            set
            {
                if (value != _indexWidth90ImageUri)
                {
                    _indexWidth90ImageUri = value;
                    OnPropertyChanged(nameof(IndexWidth90ImageUri));
                }
            }
        }

        private Uri _indexWidth180ImageUri;
        public Uri IndexWidth180ImageUri
        {
            get
            {
                return _indexWidth180ImageUri;
            }
            set
            {
                if (value != _indexWidth180ImageUri)
                {
                    _indexWidth180ImageUri = value;
                    OnPropertyChanged(nameof(IndexWidth180ImageUri));
                }
            }
        }

        private Uri _indexWidth360ImageUri;
        public Uri IndexWidth360ImageUri
        {
            get
            {
                return _indexWidth360ImageUri;
            }
            set
            {
                if (value != _indexWidth360ImageUri)
                {
                    _indexWidth360ImageUri = value;
                    OnPropertyChanged(nameof(IndexWidth360ImageUri));
                }
            }
        }

        private Uri _waveformOption1ImageUri;
        public Uri WaveformOption1ImageUri
        {
            get
            {
                return _waveformOption1ImageUri;
            }
            set
            {
                if (value != _waveformOption1ImageUri)
                {
                    _waveformOption1ImageUri = value;
                    OnPropertyChanged(nameof(WaveformOption1ImageUri));
                }
            }
        }

        private Uri _waveformOption2ImageUri;
        public Uri WaveformOption2ImageUri
        {
            get
            {
                return _waveformOption2ImageUri;
            }
            set
            {
                if (value != _waveformOption2ImageUri)
                {
                    _waveformOption2ImageUri = value;
                    OnPropertyChanged(nameof(WaveformOption2ImageUri));
                }
            }
        }

        private Uri _waveformOption3ImageUri;
        public Uri WaveformOption3ImageUri
        {
            get
            {
                return _waveformOption3ImageUri;
            }
            set
            {
                if (value != _waveformOption3ImageUri)
                {
                    _waveformOption3ImageUri = value;
                    OnPropertyChanged(nameof(WaveformOption3ImageUri));
                }
            }
        }

        private Uri _waveformOption4ImageUri;
        public Uri WaveformOption4ImageUri
        {
            get
            {
                return _waveformOption4ImageUri;
            }
            set
            {
                if (value != _waveformOption4ImageUri)
                {
                    _waveformOption4ImageUri = value;
                    OnPropertyChanged(nameof(WaveformOption4ImageUri));
                }
            }
        }

        #endregion

        public DeviceModel ConnectedDevice
        {
            get
            {
                return _device.ConnectedDevice;
            }
        }

        /// <summary>
        /// Pass-through views of the connected device. The null-conditional chains make them null
        /// while no device or configuration is present. No store pushes changes here, so
        /// OnDeviceChanged and OnConfigurationChanged raise the change notifications for them.
        /// </summary>
        public ConfigurationModel DeviceConfiguration
        {
            get
            {
                return _device.ConnectedDevice?.Configuration;
            }
        }

        public uint? CyclesPerRevolution
        {
            get
            {
                return _device.ConnectedDevice?.Configuration?.CyclesPerRevolution;
            }
        }
        public uint? CommutationPolePairs
        {
            get
            {
                return _device.ConnectedDevice?.Configuration?.CommutationPolePairs;
            }
        }
        public int? OffsetABZ
        {
            get
            {
                return _device.ConnectedDevice?.Configuration?.OffsetABZ;
            }
        }
        public int? OffsetUVW
        {
            get
            {
                return _device.ConnectedDevice?.Configuration?.OffsetUVW;
            }
        }
        /// <summary>
        /// The ?? false means this nullable property never actually returns null, which is why
        /// callers use HasCommutation.Value without a check; with no device or configuration it
        /// reads false.
        /// </summary>
        public bool? HasCommutation
        {
            get
            {
                return _device.ConnectedDevice?.Configuration?.HasCommutation ?? false;
            }
        }
        /// <summary>
        /// Reads through ConnectedDevice and Configuration without null checks, so both must be
        /// present whenever this or IsCommutationPolarityInverted is read.
        /// </summary>
        public bool IsCommutationDirectionReversed
        {
            get
            {
                return _device.ConnectedDevice.Configuration.IsCommutationDirectionReversed;
            }
        }
        public bool IsCommutationPolarityInverted
        {
            get
            {
                return _device.ConnectedDevice.Configuration.IsCommutationPolarityInverted;
            }
        }

        /// <summary>
        /// Index 0 and index 1 are the canonical direction texts that SetSelectedQuadDirection,
        /// SetCurrentQuadratureDirection and UpdateNewSettings compare against or return.
        /// Reordering this list swaps which text maps to ALeadsB and which to BLeadsA everywhere.
        /// </summary>
        public List<string> QuadratureDirectionOptions { get; private set; }

        #endregion


        #region Commands and Events

        /// <summary>
        /// Raised only after the success dialog returns true; the status thread is not restarted
        /// here on that path.
        /// </summary>
        public event Action ModeChanged;

        /// <summary>
        /// Raised when reopening the programmer fails and the user confirms the communication error
        /// dialog.
        /// </summary>
        public event Action ForceDisconnect;

        /// <summary>
        /// Each command getter builds a new RelayCommand on every read. The polarity, width and
        /// option handlers dereference _waveform.SelectedWaveform, so they need a selected waveform
        /// in the store.
        /// </summary>
        public RelayCommand IndexPolarityHighCommand
        {
            get
            {
                return new RelayCommand((execute) =>
                {
                    IndexPolarityHighSelect();
                });
            }
        }

        public RelayCommand IndexPolarityLowCommand
        {
            get
            {
                return new RelayCommand((execute) =>
                {
                    IndexPolarityLowSelect();
                });
            }
        }

        public RelayCommand IndexWidth90Command
        {
            get
            {
                return new RelayCommand((execute) =>
                {
                    IndexWidth90Select();
                });
            }
        }

        public RelayCommand IndexWidth180Command
        {
            get
            {
                return new RelayCommand((execute) =>
                {
                    IndexWidth180Select();
                });
            }
        }

        public RelayCommand IndexWidth360Command
        {
            get
            {
                return new RelayCommand((execute) =>
                {
                    IndexWidth360Select();
                });
            }
        }

        public RelayCommand SelectOption1Command
        {
            get
            {
                return new RelayCommand((execute) =>
                {
                    SelectOption(1);
                });
            }
        }

        public RelayCommand SelectOption2Command
        {
            get
            {
                return new RelayCommand((execute) =>
                {
                    SelectOption(2);
                });
            }
        }

        public RelayCommand SelectOption3Command
        {
            get
            {
                return new RelayCommand((execute) =>
                {
                    SelectOption(3);
                });
            }
        }

        public RelayCommand SelectOption4Command
        {
            get
            {
                return new RelayCommand((execute) =>
                {
                    SelectOption(4);
                });
            }
        }

        /// <summary>
        /// Only the restore and program commands pass a canExecute delegate, and both are tied to
        /// IsActiveView.
        /// </summary>
        public RelayCommand RestoreFactoryConfigCommand
        {
            get
            {
                return new RelayCommand((execute) => ShowRestoreConfirmationWindow(),
                    (canExecute) => IsActiveView);
            }
        }

        public RelayCommand ProgramDeviceCommand
        {
            get
            {
                return new RelayCommand((execute) => ProgramDevice(),
                    (canExecute) => IsActiveView);
            }
        }

        #endregion


        #region Constructor  

        /// <summary>
        /// Creates the confirmation, success, program-error and waveform view models once; they are
        /// reused for every dialog and lookup. QuadratureDirectionOptions is filled before any
        /// setter that compares against it can run. The two store subscriptions made at the end are
        /// removed in Dispose.
        /// </summary>
        public ProgramViewModel(WindowService windowService, PR2ReaderService readerService, 
            StatusUpdateService statusService, PR2DeviceStore pr2Device, 
            DeviceStore device, ConfigurationStore configuration, WaveformStore waveform, CalibrationStore calibration)
        {
            _windowService = windowService;

            _pr2Device = pr2Device;

            _device = device;

            _configuration = configuration;

            _waveform = waveform;

            _calibration = calibration;

            // This one instance is refilled by GetFactoryConfiguration before every showing of the
            // restore confirmation dialog.
            _confirmation = new ConfirmationViewModel();

            _success = new SuccessViewModel(SuccessViewModel.SuccessType.Programming);

            _programErrorViewModel = new ProgramErrorViewModel();

            _pr2ReaderService = readerService;

            _statusUpdateService = statusService;

            _waveformViewModel = new WaveformViewModel();

            QuadratureDirectionOptions = new List<string> { "A Leads B", "B Leads A" };

            _waveforms = new List<WaveformViewModel.WaveformImageStruct>();

            _device.DeviceChanged += OnDeviceChanged;

            _configuration.ConfigurationChanged += OnConfigurationChanged;
        }

        private void OnDeviceChanged(DeviceModel obj)
        {
            // Only the device and its configuration are re-announced here; the individual
            // configuration values are re-announced in OnConfigurationChanged.
            OnPropertyChanged(nameof(ConnectedDevice));
            OnPropertyChanged(nameof(DeviceConfiguration));
        }

        private void OnConfigurationChanged(ConfigurationModel obj)
        {
            // With a configuration and a connected device, the always-present values are
            // re-announced, plus the commutation values only when commutation is enabled.
            // Otherwise every value is re-announced so that bindings re-read them all.
            // HasCommutation.Value cannot fail here because the property never returns null.
            if(obj != null && ConnectedDevice != null)
            {
                OnPropertyChanged(nameof(CyclesPerRevolution));
                OnPropertyChanged(nameof(HasCommutation));
                OnPropertyChanged(nameof(OffsetABZ));

                //Commutation information in GUI requires commutation enabled within SM5010
                if (HasCommutation.Value)
                {
                    OnPropertyChanged(nameof(CommutationPolePairs));
                    OnPropertyChanged(nameof(IsCommutationDirectionReversed));
                    OnPropertyChanged(nameof(IsCommutationPolarityInverted));
                    OnPropertyChanged(nameof(OffsetUVW));
                }
            }
            else
            { 
                OnPropertyChanged(nameof(CyclesPerRevolution));
                OnPropertyChanged(nameof(HasCommutation));
                OnPropertyChanged(nameof(CommutationPolePairs));
                OnPropertyChanged(nameof(OffsetABZ));
                OnPropertyChanged(nameof(OffsetUVW));
                OnPropertyChanged(nameof(IsCommutationDirectionReversed));
                OnPropertyChanged(nameof(IsCommutationPolarityInverted));
            }
        }

        /// <summary>
        /// Maps the combo-box text to a direction: options[0] gives ALeadsB and options[1] gives
        /// BLeadsA. Anything else, including "---" and null, leaves None. When the device's current
        /// code text is Q0 or K0, the new-settings preview is taken from Waveform41Struct or
        /// Waveform42Struct. For example, current text "Q0" with "B Leads A" shows Waveform42Struct
        /// and stores BLeadsA. The direction is stored only when a selected waveform exists.
        /// </summary>
        private void SetSelectedQuadDirection(string quadDirectionSelection)
        {
            var quadDirection = QuadDirection.None;

            if (quadDirectionSelection == QuadratureDirectionOptions[0])  //"A Leads B"
            {
                quadDirection = QuadDirection.ALeadsB;

                if (WaveformCurrentSettingsImageText == WaveformCode.Q0.ToString() || 
                    WaveformCurrentSettingsImageText == WaveformCode.K0.ToString())
                {
                    WaveformNewSettingsImageUri = _waveformViewModel.Waveform41Struct.WaveformUri;
                    WaveformNewSettingsImageText = _waveformViewModel.Waveform41Struct.WaveformText;
                }
            }
            else if (quadDirectionSelection == QuadratureDirectionOptions[1])   //"B Leads A"
            {
                quadDirection = QuadDirection.BLeadsA;

                if (WaveformCurrentSettingsImageText == WaveformCode.Q0.ToString() || 
                    WaveformCurrentSettingsImageText == WaveformCode.K0.ToString())
                {
                    WaveformNewSettingsImageUri = _waveformViewModel.Waveform42Struct.WaveformUri;
                    WaveformNewSettingsImageText = _waveformViewModel.Waveform42Struct.WaveformText;
                }
            }

            if (_waveform.SelectedWaveform != null)
            {
                _waveform.SelectedWaveform.SelectedQuadDirection = quadDirection;
            }
        }

        /// <summary>
        /// Converts a direction to its display text without changing any state; ALeadsB and BLeadsA
        /// give the two option texts, and every other value gives "---".
        /// </summary>
        public string SetCurrentQuadratureDirection(QuadDirection quadDirection)
        {
            string quadDirectionSelection = "---";

            if (quadDirection == QuadDirection.ALeadsB)
            {
                quadDirectionSelection = QuadratureDirectionOptions[0];
            }
            else if (quadDirection == QuadDirection.BLeadsA)
            {
                quadDirectionSelection = QuadratureDirectionOptions[1];
            }

            return quadDirectionSelection;
        }

        /// <summary>
        /// A null model clears the current image and text. Otherwise the method looks up the option
        /// list for the model and copies the entry whose text equals the selected code's name. The
        /// loop keeps scanning, so with duplicate texts the last match wins. A null list or no
        /// match leaves the previous image and text in place.
        /// </summary>
        public void SetWaveformCurrentSettingsImage(WaveformModel waveform)
        {
            if (waveform == null)
            {
                WaveformCurrentSettingsImageUri = null;
                WaveformCurrentSettingsImageText = null;
                return;
            }

            List<WaveformViewModel.WaveformImageStruct> waveforms = _waveformViewModel.DetermineWaveformOptionImages(waveform);

            if (waveforms != null)
            {
                foreach (WaveformViewModel.WaveformImageStruct waveformImageOption in waveforms)
                {
                    if (waveform.SelectedWaveformCode.ToString() == waveformImageOption.WaveformText)
                    {
                        WaveformCurrentSettingsImageUri = waveformImageOption.WaveformUri;
                        WaveformCurrentSettingsImageText = waveformImageOption.WaveformText;
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the option buttons from a waveform model. A null model restores the four
        /// default images and clears every check, without touching enabled or visible flags.
        /// Otherwise every control is enabled and unchecked, options 3 and 4 are shown, and the
        /// list from DetermineWaveformOptionImages decides the layout. Four entries fill all
        /// buttons, two fill buttons 1 and 2 and hide the rest, and one entry falls back to the
        /// defaults and may disable controls.
        /// </summary>
        public void SetWaveformImages(WaveformModel waveform)
        {
            //If no waveform is selected, go to default images and return
            if (waveform == null)
            {
                WaveformOption1ImageUri = _waveformViewModel.Waveform1Struct.WaveformUri;
                WaveformOption2ImageUri = _waveformViewModel.Waveform3Struct.WaveformUri;
                WaveformOption3ImageUri = _waveformViewModel.Waveform5Struct.WaveformUri;
                WaveformOption4ImageUri = _waveformViewModel.Waveform7Struct.WaveformUri;

                WaveformOption1ImageText = _waveformViewModel.Waveform1Struct.WaveformText;
                WaveformOption2ImageText = _waveformViewModel.Waveform3Struct.WaveformText;
                WaveformOption3ImageText = _waveformViewModel.Waveform5Struct.WaveformText;
                WaveformOption4ImageText = _waveformViewModel.Waveform7Struct.WaveformText;

                IndexHighButtonIsChecked = false;
                IndexLowButtonIsChecked = false;
                    
                Index90ButtonIsChecked = false;
                Index180ButtonIsChecked = false;
                Index360ButtonIsChecked = false;

                WaveformOption1ButtonIsChecked = false;
                WaveformOption2ButtonIsChecked = false;
                WaveformOption3ButtonIsChecked = false;
                WaveformOption4ButtonIsChecked = false;

                return;
            }
            else
            {
                QuadratureDirectionComboBoxIsEnabled = true;
                IndexHighButtonIsEnabled = true;
                IndexLowButtonIsEnabled = true;

                Index90ButtonIsEnabled = true;
                Index180ButtonIsEnabled = true;
                Index360ButtonIsEnabled = true;

                WaveformOption1ButtonIsEnabled = true;
                WaveformOption2ButtonIsEnabled = true;
                WaveformOption3ButtonIsEnabled = true;
                WaveformOption4ButtonIsEnabled = true;

                IndexHighButtonIsChecked = false;
                IndexLowButtonIsChecked = false;

                Index90ButtonIsChecked = false;
                Index180ButtonIsChecked = false;
                Index360ButtonIsChecked = false;

                WaveformOption1ButtonIsChecked = false;
                WaveformOption2ButtonIsChecked = false;
                WaveformOption3ButtonIsChecked = false;
                WaveformOption4ButtonIsChecked = false;

                // The width images follow the model's polarity before any early return below, so
                // they stay in step even when no option list is found.
                UpdateIndexWidthSelections(waveform.SelectedIndexPolarity);

                WaveformOption3ButtonIsVisible = true;
                WaveformOption4ButtonIsVisible = true;

                // Kept in the field rather than a local because SelectOption later indexes this
                // same list by button number.
                _waveforms = _waveformViewModel.DetermineWaveformOptionImages(waveform);

                //If no waveforms are selected, return
                if (_waveforms == null)
                {
                    // Returning here skips the Initialize helpers, so every control stays enabled
                    // but unchecked.
                    return;
                }

                //If 4 waveform options are available, make button 3 and button 4 visible
                if (_waveforms.Count == 4)
                {
                    // Button n shows entry n-1, the same mapping SelectOption uses when a button
                    // is pressed.
                    WaveformOption1ImageUri = _waveforms[0].WaveformUri;
                    WaveformOption2ImageUri = _waveforms[1].WaveformUri;
                    WaveformOption3ImageUri = _waveforms[2].WaveformUri;
                    WaveformOption4ImageUri = _waveforms[3].WaveformUri;

                    WaveformOption1ImageText = _waveforms[0].WaveformText;
                    WaveformOption2ImageText = _waveforms[1].WaveformText;
                    WaveformOption3ImageText = _waveforms[2].WaveformText;
                    WaveformOption4ImageText = _waveforms[3].WaveformText;
                }
                //If 2 waveform options are available, make button 3 and button 4 invisible
                else if (_waveforms.Count == 2)
                {
                    WaveformOption3ButtonIsVisible = false;
                    WaveformOption4ButtonIsVisible = false;

                    WaveformOption1ImageUri = _waveforms[0].WaveformUri;
                    WaveformOption2ImageUri = _waveforms[1].WaveformUri;
                    WaveformOption3ImageUri = null; 
                    WaveformOption4ImageUri = null;

                    WaveformOption1ImageText = _waveforms[0].WaveformText;
                    WaveformOption2ImageText = _waveforms[1].WaveformText;
                    WaveformOption3ImageText = null;
                    WaveformOption4ImageText = null;
                }
                else if (_waveforms.Count == 1)                        // Default waveforms assumed here
                {
                    // The single entry is not put on a button. The buttons get the four default
                    // images, and the entry's code only decides which controls stay enabled. Codes
                    // other than A0, K0 and Q0 leave every control enabled.
                    WaveformOption1ImageUri = _waveformViewModel.Waveform1Struct.WaveformUri;
                    WaveformOption2ImageUri = _waveformViewModel.Waveform3Struct.WaveformUri;
                    WaveformOption3ImageUri = _waveformViewModel.Waveform5Struct.WaveformUri;
                    WaveformOption4ImageUri = _waveformViewModel.Waveform7Struct.WaveformUri;

                    WaveformOption1ImageText = _waveformViewModel.Waveform1Struct.WaveformText;
                    WaveformOption2ImageText = _waveformViewModel.Waveform3Struct.WaveformText;
                    WaveformOption3ImageText = _waveformViewModel.Waveform5Struct.WaveformText;
                    WaveformOption4ImageText = _waveformViewModel.Waveform7Struct.WaveformText;

                    // A0 disables every control, including the direction combo box, and blanks the
                    // current direction text; K0 and Q0 below keep only the combo box usable.
                    if (_waveforms[0].WaveformText == WaveformCode.A0.ToString())
                    {
                        CurrentQuadratureDirection = null;

                        QuadratureDirectionComboBoxIsEnabled = false;
                        IndexHighButtonIsEnabled = false;
                        IndexLowButtonIsEnabled = false;

                        Index90ButtonIsEnabled = false;
                        Index180ButtonIsEnabled = false;
                        Index360ButtonIsEnabled = false;

                        WaveformOption1ButtonIsEnabled = false;
                        WaveformOption2ButtonIsEnabled = false;
                        WaveformOption3ButtonIsEnabled = false;
                        WaveformOption4ButtonIsEnabled = false;
                    }
                    else if (_waveforms[0].WaveformText == WaveformCode.K0.ToString() || 
                             _waveforms[0].WaveformText == WaveformCode.Q0.ToString())
                    {
                        QuadratureDirectionComboBoxIsEnabled = true;
                        IndexHighButtonIsEnabled = false;
                        IndexLowButtonIsEnabled = false;

                        Index90ButtonIsEnabled = false;
                        Index180ButtonIsEnabled = false;
                        Index360ButtonIsEnabled = false;

                        WaveformOption1ButtonIsEnabled = false;
                        WaveformOption2ButtonIsEnabled = false;
                        WaveformOption3ButtonIsEnabled = false;
                        WaveformOption4ButtonIsEnabled = false;
                    }
                }

                // These run for every non-null list, whatever its count. Each returns at once when
                // the connected device's own code is A0, Q0 or K0, which leaves all the checks
                // cleared above. They read the device's configuration, not the model passed in, to
                // make that choice.
                InitializeIndexPolarityIsChecked(waveform.SelectedIndexPolarity);
                InitializeIndexWidthIsChecked(waveform.SelectedIndexWidth);
                InitializeWaveformOptionButtonIsChecked(waveform);
            }
        }

        /// <summary>
        /// Checks at most one polarity button. Because the early return looks at the device's code
        /// rather than the argument, a device on A0, Q0 or K0 shows no polarity checked even while
        /// another code is being edited.
        /// </summary>
        private void InitializeIndexPolarityIsChecked(IndexPolarity indexPolarity)
        {
            if (ConnectedDevice.Configuration.Waveform.SelectedWaveformCode == WaveformCode.A0 ||
                ConnectedDevice.Configuration.Waveform.SelectedWaveformCode == WaveformCode.Q0 ||
                ConnectedDevice.Configuration.Waveform.SelectedWaveformCode == WaveformCode.K0)
            {
                //Nothing is checked
                return;
            }

            if (indexPolarity == IndexPolarity.HighGoing)
            {                
                IndexLowButtonIsChecked = false;
                IndexHighButtonIsChecked = true;
            }
            else if (indexPolarity == IndexPolarity.LowGoing)
            {                
                IndexLowButtonIsChecked = true;
                IndexHighButtonIsChecked = false;
            }
            else
            {
                IndexLowButtonIsChecked = false;
                IndexHighButtonIsChecked = false;
            }
        }

        private void InitializeIndexWidthIsChecked(IndexWidth indexWidth)
        {
            if (ConnectedDevice.Configuration.Waveform.SelectedWaveformCode == WaveformCode.A0 ||
                ConnectedDevice.Configuration.Waveform.SelectedWaveformCode == WaveformCode.Q0 ||
                ConnectedDevice.Configuration.Waveform.SelectedWaveformCode == WaveformCode.K0)
            {
                //Nothing is checked
                return;
            }

            // Exactly one width button ends up checked for 90, 180 or 360 degrees, and none for
            // any other width value.
            if (indexWidth == IndexWidth.NinetyDegrees)
            {
                Index90ButtonIsChecked = true;
                Index180ButtonIsChecked = false;
                Index360ButtonIsChecked = false;
            }
            else if (indexWidth == IndexWidth.OneHundredEightyDegrees)
            {
                Index90ButtonIsChecked = false;
                Index180ButtonIsChecked = true;
                Index360ButtonIsChecked = false;
            }
            else if (indexWidth == IndexWidth.ThreeHundredSixtyDegrees)
            {
                Index90ButtonIsChecked = false;
                Index180ButtonIsChecked = false;
                Index360ButtonIsChecked = true;
            }
            else
            {
                Index90ButtonIsChecked = false;
                Index180ButtonIsChecked = false;
                Index360ButtonIsChecked = false;
            }
        }

        private void InitializeWaveformOptionButtonIsChecked(WaveformModel waveform)
        {
            if (ConnectedDevice.Configuration.Waveform.SelectedWaveformCode == WaveformCode.A0 ||
                ConnectedDevice.Configuration.Waveform.SelectedWaveformCode == WaveformCode.Q0 ||
                ConnectedDevice.Configuration.Waveform.SelectedWaveformCode == WaveformCode.K0)
            {
                //Nothing is checked
                return;
            }

            // Matches the code's name against the four option texts in order, so the first button
            // with the same text wins; when options 3 and 4 are hidden their texts are null and
            // can never match.
            if (waveform.SelectedWaveformCode.ToString() == WaveformOption1ImageText)
            {
                WaveformOption1ButtonIsChecked = true;
                WaveformOption2ButtonIsChecked = false;
                WaveformOption3ButtonIsChecked = false;
                WaveformOption4ButtonIsChecked = false;
            }
            else if (waveform.SelectedWaveformCode.ToString() == WaveformOption2ImageText)
            {
                WaveformOption1ButtonIsChecked = false;
                WaveformOption2ButtonIsChecked = true;
                WaveformOption3ButtonIsChecked = false;
                WaveformOption4ButtonIsChecked = false;
            }
            else if (waveform.SelectedWaveformCode.ToString() == WaveformOption3ImageText)
            {
                WaveformOption1ButtonIsChecked = false;
                WaveformOption2ButtonIsChecked = false;
                WaveformOption3ButtonIsChecked = true;
                WaveformOption4ButtonIsChecked = false;
            }
            else if (waveform.SelectedWaveformCode.ToString() == WaveformOption4ImageText)
            {
                WaveformOption1ButtonIsChecked = false;
                WaveformOption2ButtonIsChecked = false;
                WaveformOption3ButtonIsChecked = false;
                WaveformOption4ButtonIsChecked = true;
            }
            else
            {
                WaveformOption1ButtonIsChecked = false;
                WaveformOption2ButtonIsChecked = false;
                WaveformOption3ButtonIsChecked = false;
                WaveformOption4ButtonIsChecked = false;
            }
        }

        private void UpdateIndexWidthSelections(IndexPolarity indexPolarity)
        {
            // Only LowGoing selects the low image set; HighGoing and any other polarity value get
            // the high set.
            if (indexPolarity == IndexPolarity.LowGoing)
            {
                IndexWidth90ImageUri = _waveformViewModel.IndexLow90Uri;
                IndexWidth180ImageUri = _waveformViewModel.IndexLow180Uri;
                IndexWidth360ImageUri = _waveformViewModel.IndexLow360Uri;
            }
            else
            {
                IndexWidth90ImageUri = _waveformViewModel.IndexHigh90Uri;
                IndexWidth180ImageUri = _waveformViewModel.IndexHigh180Uri;
                IndexWidth360ImageUri = _waveformViewModel.IndexHigh360Uri;
            }
        }

        #region Index Polarity Selection Handler

        private void IndexPolarityHighSelect()
        {
            // Edits the model held in WaveformStore, not the device's configuration, then
            // refreshes the width images and rebuilds the options so that the checks reflect the
            // edit. SetWaveformImages also calls UpdateIndexWidthSelections, so the width images
            // are set twice with the same result.
            _waveform.SelectedWaveform.SelectedIndexPolarity = IndexPolarity.HighGoing;
            UpdateIndexWidthSelections(_waveform.SelectedWaveform.SelectedIndexPolarity);
            SetWaveformImages(_waveform.SelectedWaveform);
        }

        private void IndexPolarityLowSelect()
        {
            _waveform.SelectedWaveform.SelectedIndexPolarity = IndexPolarity.LowGoing;
            UpdateIndexWidthSelections(_waveform.SelectedWaveform.SelectedIndexPolarity);
            SetWaveformImages(_waveform.SelectedWaveform);
        }

        #endregion

        #region Index Width Selection Handler

        private void IndexWidth90Select()
        {
            // Width changes go through the same store model. The rebuild re-derives the checks, so
            // the new width only shows as checked when the device's own code is not A0, Q0 or K0.
            _waveform.SelectedWaveform.SelectedIndexWidth = IndexWidth.NinetyDegrees;           
            SetWaveformImages(_waveform.SelectedWaveform);
        }

        private void IndexWidth180Select()
        {
            _waveform.SelectedWaveform.SelectedIndexWidth = IndexWidth.OneHundredEightyDegrees;
            SetWaveformImages(_waveform.SelectedWaveform);
        }

        private void IndexWidth360Select()
        {
            _waveform.SelectedWaveform.SelectedIndexWidth = IndexWidth.ThreeHundredSixtyDegrees;
            SetWaveformImages(_waveform.SelectedWaveform);
        }

        #endregion

        #region Waveform Option Selections Handler

        /// <summary>
        /// Maps a button number to entry n-1 of the list from the last SetWaveformImages call and
        /// copies that entry's image and text to the new-settings preview. A number with no entry
        /// leaves the preview unchanged, such as 3 on a two-entry list or the 0 from
        /// UpdateNewSettings when nothing is checked. The preview text is then parsed into the
        /// stored code, and null or a non-enum name stores WaveformCode.None.
        /// </summary>
        private void SelectOption(int selectedOption)
        {
            //If 4 waveform options are available, select the option based on number of button that was selected
            if (_waveforms.Count == 4)
            {
                if (selectedOption == 1)
                {
                    WaveformNewSettingsImageUri = _waveforms[0].WaveformUri;
                    WaveformNewSettingsImageText = _waveforms[0].WaveformText;
                }
                else if (selectedOption == 2)
                {
                    WaveformNewSettingsImageUri = _waveforms[1].WaveformUri;
                    WaveformNewSettingsImageText = _waveforms[1].WaveformText;
                }
                else if (selectedOption == 3)
                {
                    WaveformNewSettingsImageUri = _waveforms[2].WaveformUri;
                    WaveformNewSettingsImageText = _waveforms[2].WaveformText;
                }
                else if (selectedOption == 4)
                {
                    WaveformNewSettingsImageUri = _waveforms[3].WaveformUri;
                    WaveformNewSettingsImageText = _waveforms[3].WaveformText;
                }
            }
            //If 2 waveform options are available, select the option based on number of button that was selected
            else if (_waveforms.Count == 2)
            {
                if (selectedOption == 1)
                {
                    WaveformNewSettingsImageUri = _waveforms[0].WaveformUri;
                    WaveformNewSettingsImageText = _waveforms[0].WaveformText;
                }
                else if (selectedOption == 2)
                {
                    WaveformNewSettingsImageUri = _waveforms[1].WaveformUri;
                    WaveformNewSettingsImageText = _waveforms[1].WaveformText;
                }
            }
            
            if(Enum.TryParse(WaveformNewSettingsImageText, out WaveformCode waveformCode))
            {
                _waveform.SelectedWaveform.SelectedWaveformCode = waveformCode;
            }
            else
            {
                _waveform.SelectedWaveform.SelectedWaveformCode = WaveformCode.None;
            }
        }

        #endregion

        #region Restore Configurations       

        private void ShowRestoreConfirmationWindow()
        {
            // Status updates are paused before the device is read. WaitOne with no timeout blocks
            // until the status service sets its event and then returns true. The factory values
            // are loaded into the dialog before it opens. A confirmed dialog hands over to
            // RestoreFactoryConfiguration, which decides about restarting the thread; a declined
            // one restarts it here.
            _statusUpdateService.StopThread();

            if (_statusUpdateService.StatusUpdateManualResetEvent.WaitOne())
            {
                GetFactoryConfiguration();

                if (_windowService.ShowDialog<ConfirmationViewModel>(_confirmation).Value)
                {
                    RestoreFactoryConfiguration();
                }
                else
                {
                    _statusUpdateService.StartThread();
                }
            }
        }

        //Used to show new setting configurations before the user selects "Yes" in confirmation window
        private void GetFactoryConfiguration()
        {
            // Reads the FACTORY configuration area with the device's ABZ and UVW signal sets and
            // turns it into display strings for the confirmation dialog; no store is changed. A
            // null read clears every dialog field to null.
            ConfigurationModel factoryConfiguration = _pr2ReaderService.ReadConfiguration(MIDEVIO.PR2IO.CONFIG_TYPE.FACTORY,
                _device.ConnectedDevice.AbzSignals, _device.ConnectedDevice.UvwSignals);

            if (factoryConfiguration != null)
            {
                // CyclesPerRevolution is nullable, and .Value throws InvalidOperationException if
                // the factory record carries no value.
                _confirmation.FactoryCPR = factoryConfiguration.CyclesPerRevolution.Value;

                if (factoryConfiguration.HasCommutation == false)
                {
                    _confirmation.FactoryCommPolePairs = "N/A";
                }
                else
                {
                    _confirmation.FactoryCommPolePairs = factoryConfiguration.CommutationPolePairs.ToString();
                }

                // An A0 factory code shows "N/A" for the direction whatever direction is stored.
                // Otherwise only ALeadsB and BLeadsA get text, and any other value also shows
                // "N/A".
                if (factoryConfiguration.Waveform.SelectedWaveformCode == WaveformCode.A0)
                {
                    _confirmation.FactoryQuadDirection = "N/A";
                }
                else if (factoryConfiguration.Waveform.SelectedQuadDirection == QuadDirection.ALeadsB)
                {
                    _confirmation.FactoryQuadDirection = "A Leads B";
                }
                else if (factoryConfiguration.Waveform.SelectedQuadDirection == QuadDirection.BLeadsA)
                {
                    _confirmation.FactoryQuadDirection = "B Leads A";
                }
                else
                {
                    _confirmation.FactoryQuadDirection = "N/A";
                }

                _confirmation.FactoryWaveformCode = factoryConfiguration.Waveform.SelectedWaveformCode.ToString();
            }
            else
            {
                _confirmation.FactoryCPR = null;
                _confirmation.FactoryCommPolePairs = null;
                _confirmation.FactoryQuadDirection = null;
                _confirmation.FactoryWaveformCode = null;
            }
        }

        //Used to make updates to settings per users selection in confirmation windows
        private void RestoreFactoryConfiguration()
        {
            // The new-settings side is reset to placeholders first, so the page shows them
            // whatever the outcome of the restore.
            UpdateNewSettings(null);

            // The restore covers every factory area, and only when it succeeds are the USER
            // configuration and the calibration read back and published.
            if (_pr2Device.PR2IO.FactoryRestore(MIDEVIO.PR2IO.FACTORY_AREA.ALL))
            {
                ConfigurationModel configuration = _pr2ReaderService.ReadConfiguration(MIDEVIO.PR2IO.CONFIG_TYPE.USER,
                    _device.ConnectedDevice.AbzSignals, _device.ConnectedDevice.UvwSignals);

                CalibrationModel calibration = _pr2ReaderService.ReadCalibrationInfo();

                if (configuration != null)
                {
                    _device.ConnectedDevice.Configuration = configuration;
                    UpdateConfiguration(_device.ConnectedDevice.Configuration);

                    UpdateWaveform(_device.ConnectedDevice.Configuration.Waveform);

                    // A missing calibration shows the error dialog but does not stop the rest. The
                    // screen is still redrawn, the counts cleared and the status thread restarted.
                    if (calibration != null)
                    {
                        _device.ConnectedDevice.Calibration = calibration;
                        UpdateCalibration(_device.ConnectedDevice.Calibration);
                    }
                    else
                    {
                        ShowProgramErrorWindow();
                    }

                    // RestoreScreen runs after the device's configuration has been replaced, so
                    // the Initialize helpers, which read the device's code, see the freshly read
                    // values.
                    RestoreScreen(_device.ConnectedDevice.Configuration.Waveform);
                    _pr2Device.PR2IO.ClearCounts();
                    _statusUpdateService.StartThread();
                }
                else
                {
                    // Every failure path ends at ShowProgramErrorWindow, which restarts the status
                    // thread only if the programmer can be reopened.
                    ShowProgramErrorWindow();
                }
            }
            else
            {
                ShowProgramErrorWindow();
            }
        }

        #endregion

        #region Program Device

        /// <summary>
        /// Writes the new settings to the device's USER area and shows the re-read result. The
        /// steps run in a fixed order: check that an option is chosen, pause the status thread, and
        /// work out the values. Then it waits for the status event, writes ABZ, writes UVW when
        /// commutation is on, reads back, updates the stores and screen, and shows success or
        /// error.
        /// </summary>
        private void ProgramDevice()
        {
            //Checking if any waveform buttons are checked, if one isn't checked, show an error window
            WaveformCode selectedWaveformCode = _device.ConnectedDevice.Configuration.Waveform.SelectedWaveformCode;
            // The option check applies only when the device's current code is not A0, Q0 or K0,
            // since in those states the Initialize helpers leave every option unchecked. It runs
            // before StopThread, so a rejection here leaves status updates running.
            if (selectedWaveformCode != WaveformCode.A0 && selectedWaveformCode != WaveformCode.Q0 &&
                selectedWaveformCode != WaveformCode.K0 && !WaveformOption1ButtonIsChecked && !WaveformOption2ButtonIsChecked &&
                !WaveformOption3ButtonIsChecked && !WaveformOption4ButtonIsChecked)
            {
                ErrorViewModel error = new ErrorViewModel(ErrorViewModel.ErrorType.Program);
                if (_windowService.ShowDialog<ErrorViewModel>(error).Value)
                {
                    error = null;
                }
                return;
            }

            _statusUpdateService.StopThread();

            // Pole pairs 1 and phase initialization 2 are the values held while commutation is
            // off. Phase initialization is only sent through SetConfigUVW, which is called only
            // with commutation on.
            uint cyclesPerRevolution;
            uint commPolePairs = 1;
            byte phaseInitialization = 2;

            
            // Offsets always come from the device's current configuration, never from the new
            // settings; .Value throws InvalidOperationException if either is missing.
            int offsetABZ = (_device.ConnectedDevice?.Configuration?.OffsetABZ).Value;
            int offsetUVW = (_device.ConnectedDevice?.Configuration?.OffsetUVW).Value;

            // Null and "---" both mean keep the device's current count. Any other text must parse
            // as a uint, or uint.Parse throws. For example "2048" programs 2048, while "---"
            // re-sends the current value.
            if (NewSettingsCPR == null || NewSettingsCPR == "---")
            {
                cyclesPerRevolution = (_device.ConnectedDevice?.Configuration?.CyclesPerRevolution).Value;
            }
            else
            {
                cyclesPerRevolution = uint.Parse(NewSettingsCPR);
            }

            if (HasCommutation.Value)
            {
                if (NewSettingsPolePair == null || NewSettingsPolePair == "---")
                {
                    commPolePairs = (_device.ConnectedDevice?.Configuration?.CommutationPolePairs).Value;
                }
                else
                {
                    commPolePairs = uint.Parse(NewSettingsPolePair);
                }

                // Phase initialization is twice the pole-pair count; for example 4 pole pairs
                // gives 8, and a kept count of 1 gives 2.
                phaseInitialization = (byte)(commPolePairs * 2);
            }
            
            // Direction, polarity and gating come from the model being edited in WaveformStore,
            // while the option check above used the device's current code. Gating depends on both
            // the selected width and the selected code.
            MIDEVIO.PR2IO.DIRECTION direction = WaveformEnumConverter.ToPR2IODirection(_waveform.SelectedWaveform.SelectedQuadDirection);
            MIDEVIO.PR2IO.POLARITY polarity = WaveformEnumConverter.ToPR2IOPolarity(_waveform.SelectedWaveform.SelectedIndexPolarity);
            MIDEVIO.PR2IO.GATING gating = WaveformEnumConverter.ToPR2IOGating(_waveform.SelectedWaveform.SelectedIndexWidth, 
                _waveform.SelectedWaveform.SelectedWaveformCode);

            // WaitOne blocks until the status service sets its event before any write. The
            // programmer must also be open, otherwise nothing is written and the error dialog is
            // shown.
            if (_statusUpdateService.StatusUpdateManualResetEvent.WaitOne() && _pr2Device.PR2IO.IsProgrammerOpen)
            {
                if (_pr2Device.PR2IO.SetConfigABZ(MIDEVIO.PR2IO.CONFIG_TYPE.USER, cyclesPerRevolution, direction, gating, polarity, offsetABZ))
                {
                    // Counts are cleared only when a new CPR was entered, so a write that keeps
                    // the current CPR leaves the count in place.
                    if (NewSettingsCPR != null && NewSettingsCPR != "---")
                    {
                        _pr2Device.PR2IO.ClearCounts();
                    }
                    // Starts true so that a device without commutation counts as fully programmed
                    // after the ABZ write alone.
                    bool isCommutationProgrammed = true;
                    if (HasCommutation.Value)
                    {
                        // Commutation direction and polarity come from the device's current
                        // configuration flags, not from the new settings. This write therefore
                        // re-sends them together with the phase initialization derived from the
                        // pole pairs.
                        MIDEVIO.PR2IO.DIRECTION commDirection = MIDEVIO.PR2IO.DIRECTION.NORMAL;
                        MIDEVIO.PR2IO.POLARITY commPolarity = MIDEVIO.PR2IO.POLARITY.ACTIVE_HIGH;

                        if (IsCommutationDirectionReversed == true)
                        {
                            commDirection = MIDEVIO.PR2IO.DIRECTION.REVERSED;
                        }
                        if (IsCommutationPolarityInverted == true)
                        {
                            commPolarity = MIDEVIO.PR2IO.POLARITY.ACTIVE_LOW;
                        }

                        isCommutationProgrammed = _pr2Device.PR2IO.SetConfigUVW(MIDEVIO.PR2IO.CONFIG_TYPE.USER, phaseInitialization, commDirection, commPolarity, offsetUVW);
                    }
                    
                    // The USER area is re-read even when the UVW write failed, so the screen shows
                    // what the device now holds. The success dialog follows only when both writes
                    // succeeded.
                    ConfigurationModel configuration = _pr2ReaderService.ReadConfiguration(MIDEVIO.PR2IO.CONFIG_TYPE.USER,
                        _device.ConnectedDevice.AbzSignals, _device.ConnectedDevice.UvwSignals);

                    if (configuration != null)
                    {
                        _device.ConnectedDevice.Configuration = configuration;
                        UpdateConfiguration(_device.ConnectedDevice.Configuration);

                        UpdateWaveform(_device.ConnectedDevice.Configuration.Waveform);

                        RestoreScreen(_device.ConnectedDevice.Configuration.Waveform);
                        if (isCommutationProgrammed)
                        {
                            ShowSuccessWindow();
                        }
                        else
                        {
                            ShowProgramErrorWindow();
                        }
                    }
                    else
                    {
                        ShowProgramErrorWindow();
                    }
                }
                else
                {
                    ShowProgramErrorWindow();
                }
            }
            else
            {
                ShowProgramErrorWindow();
            }
        }

        private void ShowSuccessWindow()
        {
            // A true answer raises ModeChanged and leaves the status thread stopped. Any other
            // answer restarts the thread so that the page resumes status updates.
            if (_windowService.ShowDialog<SuccessViewModel>(_success).Value)
            {
                ModeChanged?.Invoke();
            }
            else  
            {
                _statusUpdateService.StartThread();   
            }                
        }

        private void ShowProgramErrorWindow()
        {
            // Only a true answer tries to reopen the programmer; any other answer leaves the
            // status thread stopped.
            if (_windowService.ShowDialog<ProgramErrorViewModel>(_programErrorViewModel).Value)
            {
                AttemptReOpenProgrammer();            
            }
        }

        private void AttemptReOpenProgrammer()
        {
            // Reopens the programmer with the Model36R protocol. Success restarts status updates.
            // Failure shows a communication error, and confirming that dialog raises
            // ForceDisconnect.
            if (_pr2Device.PR2IO.ProgrammerOpen(MIDEVIO.PR2IO.PROTOCOL.Model36R))
            {               
                _statusUpdateService.StartThread();
            }
            else
            {
                ErrorViewModel error = new ErrorViewModel(ErrorViewModel.ErrorType.Communication);
                if (_windowService.ShowDialog<ErrorViewModel>(error).Value)
                {
                    error = null;
                    ForceDisconnect?.Invoke();
                }                
            }
        }
        #endregion

        #region Update Models

        private void UpdateConfiguration(ConfigurationModel configuration)
        {
            // Builds a new ConfigurationModel from the listed fields and assigns it to
            // ConfigurationStore, so the store receives a different object from the device model's
            // own configuration.
            _configuration.CurrentConfiguration = new ConfigurationModel
            {   
                CyclesPerRevolution = configuration.CyclesPerRevolution,
                HasCommutation = configuration.HasCommutation,
                CommutationPolePairs = configuration.CommutationPolePairs,
                OffsetABZ = configuration.OffsetABZ,
                OffsetUVW = configuration.OffsetUVW,
                IsCommutationDirectionReversed = configuration.IsCommutationDirectionReversed,
                IsCommutationPolarityInverted = configuration.IsCommutationPolarityInverted,
                Waveform = configuration.Waveform
            };           
        }

        private void UpdateWaveform(WaveformModel waveform)
        {
            // Replaces the store's selected waveform with a new model holding the four selection
            // fields. From then on the command handlers edit this new model, and the device's
            // configuration keeps the read values until ProgramDevice writes and re-reads them.
            _waveform.SelectedWaveform = new WaveformModel
            {
                SelectedQuadDirection = waveform.SelectedQuadDirection,
                SelectedIndexPolarity = waveform.SelectedIndexPolarity,
                SelectedIndexWidth = waveform.SelectedIndexWidth,
                SelectedWaveformCode = waveform.SelectedWaveformCode
            };
        }

        private void UpdateCalibration(CalibrationModel calibration)
        {
            // Publishes a new CalibrationModel carrying the nine calibration values to
            // CalibrationStore; only RestoreFactoryConfiguration calls it in this class.
            _calibration.CurrentCalibration = new CalibrationModel
            {
                AnalogCosineOffset = calibration.AnalogCosineOffset,
                AnalogSineOffset = calibration.AnalogSineOffset,
                AnalogGain = calibration.AnalogGain,
                AnalogPhase = calibration.AnalogPhase,
                DigitalScale = calibration.DigitalScale,
                DigitalPhase = calibration.DigitalPhase,
                EccentricityAmplitude = calibration.EccentricityAmplitude,
                EccentricityPhase = calibration.EccentricityPhase,
                EccentricityEnabled = calibration.EccentricityEnabled,
            };
        }
        #endregion

        #region Option Blocks

        /// <summary>
        /// Returns true when the incoming configuration must be rejected. The local
        /// newSettingsWaveform holds the device's current code, and currentSettingsWaveform holds
        /// the incoming one. Both codes must fall in the same group: A0 only with A0, Q0 and K0
        /// with each other, and any other code with any code outside those three. For example a
        /// device on Q0 accepts K0 but rejects A0.
        /// </summary>
        private bool ValidateConfiguration(ConfigurationModel configuration)
        {
            WaveformCode newSettingsWaveform = _device.ConnectedDevice.Configuration.Waveform.SelectedWaveformCode;
            WaveformCode currentSettingsWaveform = configuration.Waveform.SelectedWaveformCode;


            bool isA0WaveformChange = (newSettingsWaveform == WaveformCode.A0) &&
                (currentSettingsWaveform != WaveformCode.A0);
            bool isQ0WaveformChange = (newSettingsWaveform == WaveformCode.Q0) &&
                (currentSettingsWaveform != WaveformCode.Q0 && currentSettingsWaveform != WaveformCode.K0);
            bool isK0WaveformChange = (newSettingsWaveform == WaveformCode.K0) &&
                (currentSettingsWaveform != WaveformCode.Q0 && currentSettingsWaveform != WaveformCode.K0);

            bool isToQuadOrSineWaveformChange = false;

            if (newSettingsWaveform != WaveformCode.A0 && newSettingsWaveform != WaveformCode.Q0 &&
                newSettingsWaveform != WaveformCode.K0)
            {
                if (currentSettingsWaveform == WaveformCode.A0 || 
                    currentSettingsWaveform == WaveformCode.Q0 ||
                    currentSettingsWaveform == WaveformCode.K0 )
                {
                    isToQuadOrSineWaveformChange = true;
                }
            }


            bool isCommPolePairsInvalid;
            // HasCommutation reads the connected device, not the incoming configuration. With
            // commutation on, an incoming pole-pair count of 0 is rejected, and with it off any
            // non-zero count is rejected.
            if ((HasCommutation == true && configuration.CommutationPolePairs == 0) ||
                HasCommutation == false && configuration.CommutationPolePairs != 0)
            {
                isCommPolePairsInvalid = true;
            }
            else
            {
                isCommPolePairsInvalid = false;
            }

            return isA0WaveformChange || isQ0WaveformChange || isK0WaveformChange || isToQuadOrSineWaveformChange || isCommPolePairsInvalid;
        }

        /// <summary>
        /// Entry point for proposed settings. Null resets the new-settings side to placeholders.
        /// Otherwise the configuration is validated, published, and spread over the new-settings
        /// fields and option buttons. A rejected configuration shows a Configuration error and
        /// returns before anything is published, so the previous new settings remain.
        /// </summary>
        public void UpdateNewSettings(ConfigurationModel configuration)
        {
            WaveformCode pr2Waveform = _device.ConnectedDevice.Configuration.Waveform.SelectedWaveformCode;
            
            //Setting everything to "---", holds initialized and restored configurations
            if (configuration == null)
            {
                NewSettingsCPR = "---";
                NewSettingsPolePair = "---";
                // When this text changes, its setter writes QuadDirection.None into the store's
                // selected waveform if one exists. SetWaveformImages(null) below then restores the
                // default option images and clears the checks.
                QuadratureDirectionSelectionText = "---";

                WaveformNewSettingsImageUri = null;
                WaveformNewSettingsImageText = null;

                SetWaveformImages(null);
                return;
            }

            if (ValidateConfiguration(configuration))
            {

                ErrorViewModel error = new ErrorViewModel(ErrorViewModel.ErrorType.Configuration);
                if (_windowService.ShowDialog<ErrorViewModel>(error).Value)
                {
                    error = null;
                }

                return;
            }

            // The validated configuration is published to ConfigurationStore before the display
            // fields are filled.
            UpdateConfiguration(configuration);

            NewSettingsCPR = configuration.CyclesPerRevolution.ToString();

            // Without commutation on the device the pole-pair text is left as it was.
            if (HasCommutation.Value)
            {
                NewSettingsPolePair = configuration.CommutationPolePairs.ToString();
            }

            // With A0 on the device, the direction and waveform are left untouched, so the store
            // keeps its previous selected waveform.
            if (pr2Waveform != WaveformCode.A0)
            {
                // This assignment runs before UpdateWaveform, so its setter applies the direction
                // to the store's previous model. The model created next copies the incoming
                // direction anyway.
                if (configuration.Waveform.SelectedQuadDirection == QuadDirection.ALeadsB)
                {
                    QuadratureDirectionSelectionText = QuadratureDirectionOptions[0];
                }
                else if (configuration.Waveform.SelectedQuadDirection == QuadDirection.BLeadsA)
                {
                    QuadratureDirectionSelectionText = QuadratureDirectionOptions[1];
                }
                else
                {
                    QuadratureDirectionSelectionText = null;
                }

                UpdateWaveform(configuration.Waveform);

                if (pr2Waveform != WaveformCode.Q0 && pr2Waveform != WaveformCode.K0)
                {
                    // The buttons are built from the incoming waveform, and their checks follow
                    // from its code. SelectOption then copies the checked option into the preview
                    // and the store; with nothing checked it receives 0 and leaves the preview
                    // unchanged.
                    SetWaveformImages(configuration.Waveform);

                    int selectedOption = 0;

                    if (WaveformOption1ButtonIsChecked)
                    {
                        selectedOption = 1;
                    }
                    else if (WaveformOption2ButtonIsChecked)
                    {
                        selectedOption = 2;
                    }
                    else if (WaveformOption3ButtonIsChecked)
                    {
                        selectedOption = 3;
                    }
                    else if (WaveformOption4ButtonIsChecked)
                    {
                        selectedOption = 4;
                    }

                    SelectOption(selectedOption);
                }
            }
        }

        /// <summary>
        /// Redraws the current-settings side from a waveform model: direction text, current image
        /// and option buttons. A null model blanks the direction, clears the current image and,
        /// through SetWaveformImages, restores the default option images.
        /// </summary>
        public void RestoreScreen(WaveformModel waveform)
        {
            if (waveform == null)
            {
                CurrentQuadratureDirection = null;
            }
            else 
            {
                CurrentQuadratureDirection = SetCurrentQuadratureDirection(waveform.SelectedQuadDirection);
            }

            SetWaveformCurrentSettingsImage(waveform);
            SetWaveformImages(waveform);
        }
#endregion

        //Don't refresh loop until leaving the page, or if Programming is occurring
        public override void Dispose()
        {
            // Only an active view stops the status thread, waits for its event and disposes that
            // event. The store subscriptions are removed in every case, so the stores no longer
            // call back into this instance.
            if (IsActiveView == true)
            {
                _statusUpdateService.StopThread();
                if (_statusUpdateService.StatusUpdateManualResetEvent.WaitOne())
                {
                    _statusUpdateService.StatusUpdateManualResetEvent.Dispose();
                }
            }
           
            _device.DeviceChanged -= OnDeviceChanged;

            _configuration.ConfigurationChanged -= OnConfigurationChanged;
        }     
    }
}
#endregion
