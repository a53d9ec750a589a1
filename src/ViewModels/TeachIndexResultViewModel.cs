/*
 * Backs the dialog shown after a teach-index attempt. The constructor's flag picks one of two
 * fixed sets of title, two text lines and image URI, all set through bindable properties that
 * raise PropertyChanged only on change. The OK command raises CloseRequested with true, and the
 * dialog carries nothing else back to its subscriber.
 */
using PAS_901.Services;
using PAS_901.Utilities;
using System;

namespace PAS_901.ViewModels
{
    public class TeachIndexResultViewModel : BaseViewModel, IDialogRequestClose
    {
        #region Property Initialization

        private string _title;
        public string Title
        {
            get
            {
                return _title;
            }

            set
            {
                if (value != _title)
                {
                    _title = value;
                    OnPropertyChanged(nameof(Title));
                }
            }
        }

        private string _textLine1;
        public string TextLine1
        {
            get
            {
                return _textLine1;
            }

            set
            {
                if (value != _textLine1)
                {
                    _textLine1 = value;
                    OnPropertyChanged(nameof(TextLine1));
                }
            }
        }

        private string _textLine2;
        public string TextLine2
        {
            get
            {
                return _textLine2;
            }

            set
            {
                if (value != _textLine2)
                {
                    _textLine2 = value;
                    OnPropertyChanged(nameof(TextLine2));
                }
            }
        }

        /// <summary>
        /// Uri overloads != to compare the addresses rather than references, so assigning an equal
        /// Uri raises no PropertyChanged.
        /// </summary>
        private Uri _resultImageUri;
        public Uri ResultImageUri
        {
            get
            {
                return _resultImageUri;
            }

            set
            {
                if (value != _resultImageUri)
                {
                    _resultImageUri = value;
                    OnPropertyChanged(nameof(ResultImageUri));
                }
            }
        }

        #endregion //Property Initialization

        /// <summary>
        /// Field initializers run before the constructor body, so both URIs already exist when the
        /// constructor picks one; they are relative paths left for whatever displays ResultImageUri
        /// to resolve.
        /// </summary>
        private readonly Uri _successImageUri = new Uri("/Images/GreenCheckmark.png", UriKind.Relative);
        private readonly Uri _errorImageUri = new Uri("/Images/ErrorIconEnabled.png", UriKind.Relative);

        public RelayCommand OkButtonCommand
        {
            get
            {
                return new RelayCommand(execute =>
                {
                    OkButtonPress();
                }, null);
            }
        }

        /// <summary>
        /// For example, false gives Title "Error!", the two retry lines and the error image, while
        /// true gives "Success!" and the checkmark image.
        /// </summary>
        public TeachIndexResultViewModel(bool isSuccessful)
        {
            if (isSuccessful == true)
            {
                Title = "Success!";
                TextLine1 = "Teach Index is successful.";
                TextLine2 = "Press OK to continue.";
                ResultImageUri = _successImageUri;
            }
            else
            {
                Title = "Error!";
                TextLine1 = "Teach Index was not successful.";
                TextLine2 = "Press OK and try again.";
                ResultImageUri = _errorImageUri;
            }
        }

        public event EventHandler<DialogCloseRequestedEventArgs> CloseRequested;

        private void OkButtonPress()
        {
            // OK reports true whatever the outcome, so the dialog result carries no success
            // information; the outcome lives only in the flag passed to the constructor.
            CloseRequested?.Invoke(this, new DialogCloseRequestedEventArgs(true));
        }
    }
}
