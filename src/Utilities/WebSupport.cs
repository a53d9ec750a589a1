using System.Diagnostics;

namespace PAS_901.Utilities
{
    public static class WebSupport
    {
        /// <summary>
        /// Checks that the string is a well-formed, absolute URI with HTTP or HTTPS scheme.  This is far from perfect.
        /// </summary>
        /// <param name="uri">string to test as a URI</param>
        /// <returns>is it or isn't it</returns>
        private static bool IsValidUri(string uri)
        {
            // Check for well-formed absolute URI string (scheme://hostname:port/...)
            if (!System.Uri.IsWellFormedUriString(uri, System.UriKind.Absolute))
                return false;
            // Create a URI object and check it
            if (!System.Uri.TryCreate(uri, System.UriKind.Absolute, out System.Uri validatedUri))
                return false;
            return (validatedUri.Scheme == System.Uri.UriSchemeHttp || validatedUri.Scheme == System.Uri.UriSchemeHttps);
        }

        /// <summary>
        /// Opens the default application for the uri provided if it doesn't look suspicious
        /// </summary>
        /// <param name="uri">uri to open (http:// or https://)</param>
        /// <returns>Uri looks OK?</returns>
        public static bool OpenUri(string uri)
        {
            // A rejected string returns false without starting anything.
            if (!IsValidUri(uri))
                return false;
            // System will find the default application (browser) for the uri provided
            Process.Start(uri);
            // True means only that validation passed. It does not report whether any application
            // actually opened the URI.
            return true;
        }
    }
}
