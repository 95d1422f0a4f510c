/*
 * Checks a user-entered hyperlink and opens it through the shell, so the system's default handler
 * for the address opens it.
 */
using System;
using System.Diagnostics;
using System.Linq;

namespace IxbeFen.Utility
{
    public class HyperlinkUtility
    {
        public static void OpenHyperlinkInBrowser(string url)
        {
            url = url.Trim();
            if (url == "")
            {
                throw new Support.ReportDisabledException("You did not enter a hyperlink address.");
            }
            // Rejects any text with a space, and any text whose second character is a colon, so a
            // drive path such as C:\docs is refused instead of being opened as a file.
            if (url.Contains(" ") || (url.Length >= 2 && url.Substring(1,1) == ":"))
            {
                throw new Support.ReportDisabledException("To be sure the link opens correctly, please open the hyperlink in a web browser.");
            }
            try
            {
				if (!url.ToLower().StartsWith("http") && !url.ToLower().StartsWith("mailto"))
				{
						url = "http://" + url;
				}

                Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                // A launch failure is rethrown with the final address and the original error, so
                // the caller sees the address that was actually tried.
                throw new ApplicationException("Cannot open hyperlink \n" + url + "\n" + ex.Message, ex);
            }
        }

    }
}
