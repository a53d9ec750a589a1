/*
 * Shows the fields of an AboutModel as read-only strings for the About window.
 */
using PAS_901.Models;

namespace PAS_901.ViewModels
{
    /// <summary>
    /// Shows the program's assembly information in the About window.
    /// </summary>
    public class AboutViewModel : BaseViewModel
    {
        private readonly AboutModel _aboutModel;

        /// <summary>
        /// Each property reads through to the model on every get and never raises a change
        /// notification.
        /// </summary>
        public string Title => _aboutModel.Title;
        public string Description => _aboutModel.Description;
        public string Version => _aboutModel.Version;
        public string Company => _aboutModel.Company;
        public string Copyright => _aboutModel.Copyright;

        public AboutViewModel(AboutModel aboutModel)
        {
            _aboutModel = aboutModel;
        }
    }
}
