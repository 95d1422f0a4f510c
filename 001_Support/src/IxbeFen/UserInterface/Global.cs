// Resource class written for this build: the sources name it but do not hold it (README, "Resources written for this build").
namespace IxbeFen
{
    /// <summary>
    /// Texts shared by the program's views, each value read off its key's name.
    /// </summary>
    internal static class Global
    {
        internal static string NoRecordSelectedMessage { get { return "No record is selected."; } }
        internal static string InformationMessageBoxCaption { get { return "Information"; } }
        internal static string DataGridTopicId { get { return "data-grid"; } }
        internal static string DataGridView_NoViewSelectedMessage { get { return "No view selected"; } }
    }
}
