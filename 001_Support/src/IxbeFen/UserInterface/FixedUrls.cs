// Resource class written for this build: the sources name it but do not hold it (README, "Resources written for this build").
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
