/*
 * Configures a success dialog from a SuccessType and reports the user's choice through
 * CloseRequested. The constructor fills the title, message, button texts, second-button width and
 * first-button visibility. The two commands raise CloseRequested: the exit command passes true and
 * the continue command passes false. Every bound property uses the same setter pattern, raising
 * PropertyChanged only when the new value differs from the stored one.
 */
using PAS_901.Services;
using PAS_901.Utilities;
using System;

namespace PAS_901.ViewModels
{
    public class SuccessViewModel : BaseViewModel, IDialogRequestClose
    {
        /// <summary>
        /// Selects which text and button layout the constructor applies.
        /// </summary>
        public enum SuccessType
        {
            Programming,
            GenerateReport,
            ProgrammingUVW
        }

        private string _title;
        private string _message1;
        private string _message2;
        private string _button1Text;
        private string _button2Text;
        /// <summary>
        /// Set to 150 for the two-button programming layout and to 75 for the one-button layouts.
        /// </summary>
        private int _button2Width;
        private bool _button1IsVisible;
        /// <summary>
        /// Message2 and its visibility are never set by the constructor, so they stay null and
        /// false unless assigned later.
        /// </summary>
        private bool _message2IsVisible;

        public event EventHandler<DialogCloseRequestedEventArgs> CloseRequested;

        public string Title
        {
            get => _title;
            set
            {
                if (value != _title)
                {
                    _title = value;
                    OnPropertyChanged(nameof(Title));
                }
            }
        }

        public string Message1
        {
            get => _message1;
            set
            {
                if (value != _message1)
                {
                    _message1 = value;
                    OnPropertyChanged(nameof(Message1));
                }
            }
        }

        public string Message2
        {
            get => _message2;
            set
            {
                if (value != _message2)
                {
                    _message2 = value;
                    OnPropertyChanged(nameof(Message2));
                }
            }
        }

        public string Button1Text
        {
            get => _button1Text;
            set
            {
                if (value != _button1Text)
                {
                    _button1Text = value;
                    OnPropertyChanged(nameof(Button1Text));
                }
            }
        }

        public string Button2Text
        {
            get => _button2Text;
            set
            {
                if (value != _button2Text)
                {
                    _button2Text = value;
                    OnPropertyChanged(nameof(Button2Text));
                }
            }
        }

        public int Button2Width
        {
            get => _button2Width;
            set
            {
                if (value != _button2Width)
                {
                    _button2Width = value;
                    OnPropertyChanged(nameof(Button2Width));
                }
            }
        }

        public bool Button1IsVisible
        {
            get => _button1IsVisible;
            set
            {
                // Because of this comparison, assigning false in the constructor matches the
                // default and raises no notification.
                if (value != _button1IsVisible)
                {
                    _button1IsVisible = value;
                    OnPropertyChanged(nameof(Button1IsVisible));
                }
            }
        }

        public bool Message2IsVisible
        {
            get => _message2IsVisible;
            set
            {
                if (value != _message2IsVisible)
                {
                    _message2IsVisible = value;
                    OnPropertyChanged(nameof(Message2IsVisible));
                }
            }
        }

        /// <summary>
        /// Each read of the command property builds a new RelayCommand instance.
        /// </summary>
        public RelayCommand ExitProgrammingModeCommand => new RelayCommand(execute => ExitProgramming());

        public RelayCommand ContinueProgrammingCommand => new RelayCommand(execute => ContinueProgramming());

        public SuccessViewModel(SuccessType type)
        {
            // An undefined enum value matches no case and leaves every property at its default.
            switch (type)
            {
                // Only this layout shows two buttons, offering to leave or stay in programming
                // mode.
                case SuccessType.Programming:
                    Title = "Programming Successful!";
                    Message1 = "How would you like to proceed?";
                    Button1Text = "Exit Programming Mode";
                    Button2Text = "Continue Programming";
                    Button2Width = 150;
                    Button1IsVisible = true;
                    break;
                // The report and commutation layouts differ only in title and message. Both hide
                // the first button and show a narrow Ok.
                case SuccessType.GenerateReport:
                    Title = "Report Generated!";
                    Message1 = "Your report has been generated.";
                    // Uses an empty string rather than null, so the change from the null default
                    // is notified.
                    Button1Text = string.Empty;
                    Button2Text = "Ok";
                    Button2Width = 75;
                    Button1IsVisible = false;
                    break;
                case SuccessType.ProgrammingUVW:
                    Title = "Programming Successful!";
                    Message1 = "Commutation settings updated.";
                    Button1Text = string.Empty;
                    Button2Text = "Ok";
                    Button2Width = 75;
                    Button1IsVisible = false;
                    break;
            }
        }

        private void ExitProgramming()
        {
            // Passes true to the close request, which distinguishes exiting from continuing.
            CloseRequested?.Invoke(this, new DialogCloseRequestedEventArgs(true));
        }

        private void ContinueProgramming()
        {
            // Passes false. With no subscriber the call does nothing.
            CloseRequested?.Invoke(this, new DialogCloseRequestedEventArgs(false));
        }
    }
}
