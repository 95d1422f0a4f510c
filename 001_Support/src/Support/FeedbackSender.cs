/*
 * Sends user feedback as one form post carrying the address, subject, message, details,
 * application version and operating system description.
 */
using System.Diagnostics.CodeAnalysis;

namespace Support
{
    /// <summary>
    /// Posts user feedback to the feedback service.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal class FeedbackSender
    {
        public void SendFeedback(string address, string subject, string message, string details) {
            // An empty or all-whitespace address stops the send with ReportDisabledException
            // before any request is made.
            if (address.Trim() == "")
                throw new ReportDisabledException(StringTable.GetString(3469));

            FormPoster poster = new FormPoster();
            poster.AddField(StringTable.GetString(3500), StringTable.GetString(3500));
            poster.AddField(StringTable.GetString(2655), StringTable.GetString(2631));
            poster.AddField(StringTable.GetString(3394), address);
            poster.AddField(StringTable.GetString(2671), StringTable.GetString(3200));
            poster.AddField(StringTable.GetString(2583), AppContext.Instance.VersionString);
            poster.AddField(StringTable.GetString(2591), subject);
            poster.AddField(StringTable.GetString(2566), message);
            poster.AddField(StringTable.GetString(2574), details);
            poster.AddField(StringTable.GetString(2568), AppContext.Instance.SystemInfo.OperatingSystemDescription);
            // Fields are sent in the order they were added, and an exception from a failed request
            // reaches the caller.
            poster.Post(StringTable.GetString(2616));
        }
    }
}
