namespace PAS_901.Models
{
    using PAS_901.Utilities;
    using System.Windows;

    /// <summary>
    /// Holds the web page addresses offered from the main window and opens them in the default
    /// browser.
    /// </summary>
    public class MainModel
    {
        /// <summary>
        /// Gets the Documentation Uri
        /// </summary>
        public string DocumentationUri { get; private set; }

        /// <summary>
        /// Gets the Support Uri
        /// </summary>
        public string SupportUri { get; private set; }

        /// <summary>
        /// Gets the Registration Uri
        /// </summary>
        public string RegistrationUri { get; private set; }

        /// <summary>
        /// The addresses are fixed here; the private setters mean nothing outside this class can
        /// change them.
        /// </summary>
        public MainModel()
        {
            DocumentationUri = "https://www.device-vendor.example/pr2-programmer";

            SupportUri = "https://www.device-vendor.example/sales-technical-service";

            RegistrationUri = "https://www.device-vendor.example/product-registration";
        }

        /// <summary>
        /// Shows the documentation Uri web page in the default browser.
        /// </summary>
        public void ShowDocumentationWebPage()
        {
            // OpenUri reports failure by returning false rather than throwing, so the user is told
            // by a message box.
            if (!WebSupport.OpenUri(DocumentationUri))
                MessageBox.Show("Page cannot be displayed");
        }

        /// <summary>
        /// Shows the support Uri web page in the default browser.
        /// </summary>
        public void ShowSupportWebPage()
        {
            if (!WebSupport.OpenUri(SupportUri))
                MessageBox.Show("Page cannot be displayed");
        }

        /// <summary>
        /// Shows the registration Uri web page in the default browser.
        /// </summary>
        public void ShowRegistrationWebPage()
        {
            if (!WebSupport.OpenUri(RegistrationUri))
                MessageBox.Show("Page cannot be displayed");
        }
    }
}
