namespace CymeNex.Download
{
    /// <summary>
    /// Addresses the program opens in the browser.
    /// </summary>
    internal static class FixedUrls
    {
        internal static string PrivacyPolicy { get { return "https://privacypolicy.example/"; } }
    }
}
