/*
 * A reusable button control whose text, image, command, brushes and paddings are exposed as
 * dependency properties, so markup can bind or style them. Each CLR property only forwards to
 * GetValue or SetValue on its registered property, and the constructor loads the markup.
 */
namespace PAS_901.CustomControls
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;

    /// <summary>
    /// Interaction logic for ConfigProgramButton.xaml
    /// </summary>
    public partial class ConfigProgramButton : UserControl
    {
        /// <summary>
        /// Parsed once per type from the hex colour string and used as the default of both
        /// ForegroundColor and BackgroundColor, so every instance starts out sharing this one brush
        /// object until a value is set.
        /// </summary>
        private static readonly SolidColorBrush s_defaultColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFFFF"));

        #region DependencyProperties

        /// <summary>
        /// Defaults to an empty string rather than null, so reading ButtonText before any set
        /// returns "".
        /// </summary>
        public static readonly DependencyProperty ButtonTextProperty =
                                                    DependencyProperty.Register("ButtonText", typeof(string), typeof(ConfigProgramButton),
                                                        new PropertyMetadata(""));

        /// <summary>
        /// No metadata is given, so the default is null.
        /// </summary>
        public static readonly DependencyProperty ImageSourceProperty =
                                                    DependencyProperty.Register("ImageSource", typeof(System.Uri), typeof(ConfigProgramButton));

        /// <summary>
        /// Defaults to null, so ButtonCommand has no command until one is assigned.
        /// </summary>
        public static readonly DependencyProperty ButtonCommandProperty =
                                                    DependencyProperty.Register("ButtonCommand", typeof(ICommand), typeof(ConfigProgramButton),
                                                        new PropertyMetadata(null));

        public static readonly DependencyProperty ForegroundColorProperty =
                                                    DependencyProperty.Register("ForegroundColor", typeof(Brush), typeof(ConfigProgramButton),
                                                        new PropertyMetadata(s_defaultColor));

        public static readonly DependencyProperty BackgroundColorProperty =
                                                    DependencyProperty.Register("BackgroundColor", typeof(Brush), typeof(ConfigProgramButton),
                                                        new PropertyMetadata(s_defaultColor));

        /// <summary>
        /// Registered without metadata, so the default is a zero Thickness on all four sides, the
        /// default value of the struct.
        /// </summary>
        public static readonly DependencyProperty ImagePaddingProperty =
                                                    DependencyProperty.Register("ImagePadding", typeof(Thickness), typeof(ConfigProgramButton));

        /// <summary>
        /// Like ImagePadding, this defaults to a zero Thickness.
        /// </summary>
        public static readonly DependencyProperty LabelPaddingProperty =
                                                    DependencyProperty.Register("LabelPadding", typeof(Thickness), typeof(ConfigProgramButton));

        #endregion

        #region Properties

        /// <summary>
        /// Each wrapper only calls GetValue or SetValue. WPF bindings and styles set the value
        /// through the dependency property directly, so any logic added to a setter would not run
        /// for them.
        /// </summary>
        public string ButtonText
        {
            get { return (string)GetValue(ButtonTextProperty); }
            set { SetValue(ButtonTextProperty, value); }
        }

        public System.Uri ImageSource
        {
            get { return (System.Uri)GetValue(ImageSourceProperty); }
            set { SetValue(ImageSourceProperty, value); }
        }

        public ICommand ButtonCommand
        {
            get { return (ICommand)GetValue(ButtonCommandProperty); }
            set { SetValue(ButtonCommandProperty, value); }
        }

        public Brush ForegroundColor
        {
            get { return (Brush)GetValue(ForegroundColorProperty); }
            set { SetValue(ForegroundColorProperty, value); }
        }

        public Brush BackgroundColor
        {
            get { return (Brush)GetValue(BackgroundColorProperty); }
            set { SetValue(BackgroundColorProperty, value); }
        }

        public Thickness ImagePadding
        {
            get { return (Thickness)GetValue(ImagePaddingProperty); }
            set { SetValue(ImagePaddingProperty, value); }
        }

        public Thickness LabelPadding
        {
            get { return (Thickness)GetValue(LabelPaddingProperty); }
            set { SetValue(LabelPaddingProperty, value); }
        }

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigProgramButton"/> class.
        /// </summary>
        public ConfigProgramButton()
        {
            // Loads the companion markup and builds the visual tree. The dependency property
            // defaults already exist from the static registrations before this runs.
            InitializeComponent();
        }
    }
}
