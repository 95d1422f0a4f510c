// Resource class written for this build: the sources name it but do not hold it (README, "Resources written for this build").
namespace IxbeFen.UserInterface
{
    /// <summary>
    /// The program's user-interface texts, one per key, each value read off its key's name.
    /// </summary>
    internal static class Strings
    {
        /// <summary>
        /// Folder and title pieces are joined with other text as they stand. Watch the spaces: the
        /// suffix begins with one, and Version ends with one, so a number put after it stays
        /// separate.
        /// </summary>
        internal static string KitBase2MobileFolder { get { return "KitBase2Mobile"; } }
        internal static string MobileKitbaseTitleSuffix { get { return " Mobile"; } }
        internal static string Version { get { return "Version "; } }
        /// <summary>
        /// This value ends with a space and a hyphen, so the text that follows forms the rest of
        /// the shortcut's name.
        /// </summary>
        internal static string SuffixForShortcutOnDesktop { get { return "KitBase 2 - "; } }
        /// <summary>
        /// A single backslash, the Windows path separator.
        /// </summary>
        internal static string PathFolderSeparator { get { return "\\"; } }
        /// <summary>
        /// ".lnk" is the Windows shell shortcut extension.
        /// </summary>
        internal static string ShortcutExtension { get { return ".lnk"; } }
        /// <summary>
        /// One double quote, used to wrap a path that may contain spaces.
        /// </summary>
        internal static string PathQuoteEncapsulation { get { return "\""; } }
        /// <summary>
        /// The two message parts wrap the shortcut's name in single quotes: part one opens the
        /// quote and part two closes it.
        /// </summary>
        internal static string MessageShortcutCreated1 { get { return "The shortcut '"; } }
        internal static string MessageShortcutCreated2 { get { return "' was created on the desktop."; } }
        internal static string MessageSoftware { get { return "KitBase 2"; } }
        /// <summary>
        /// Explorer's "/select," argument opens the folder with the named file highlighted. The
        /// path goes directly after the comma.
        /// </summary>
        internal static string CommandExploreInWindowExplorer { get { return "explorer.exe"; } }
        internal static string ArgumentDatabaseFileSelectedInWindowExplorer { get { return "/select,"; } }
        internal static string MessageCreateTemplateFromDatabase { get { return "Create template from database"; } }
        /// <summary>
        /// Starts with the file-dialog filter separator, followed by a wildcard.
        /// </summary>
        internal static string MultiFileTypingAppliesToTemplateNamesIncludingPath { get { return "|*"; } }
        internal static string MessageDatabaseTemplateSuccessfullyCreatedFromDatabase { get { return "The database template was successfully created from the database."; } }
        /// <summary>
        /// Both sync path pieces begin with a backslash, and the relative folder also ends with
        /// one, so they can be appended to a folder path without adding separators.
        /// </summary>
        internal static string KitBase2SyncBinExe { get { return "\\BriteVan.exe"; } }
        internal static string KitBase2SyncRelativeToBin { get { return "\\BriteVan\\bin\\"; } }
        /// <summary>
        /// A closing quote and then a space. It ends a quoted executable path before the arguments
        /// that follow.
        /// </summary>
        internal static string ExternalKitBase2SyncExeArgumentActionSpecifiedPrefix { get { return "\" "; } }
        internal static string ExternalKitBase2SyncExeArgumentActionSpecifiedSeperator { get { return " "; } }
        /// <summary>
        /// "runas" is the Windows shell verb that starts a process with elevation.
        /// </summary>
        internal static string ExternalKitBase2SyncExeVerbRunAs { get { return "runas"; } }
        internal static string MessageExceptionRunningKitBase2Sync { get { return "KitBase 2 Sync could not be started."; } }
        internal static string DefaultTab { get { return "Default tab: "; } }
        internal static string ImportFormTitle { get { return "Import into "; } }
        internal static string DialogImportOpenSourceFileTitle { get { return "Open source file"; } }
        /// <summary>
        /// File-dialog filter syntax: description and pattern alternate, separated by "|". This
        /// gives three entries.
        /// </summary>
        internal static string DialogCommonFileTypes { get { return "CSV files (*.csv)|*.csv|Text files (*.txt)|*.txt|All files (*.*)|*.*"; } }
        internal static string ImporterValidateComplete { get { return "Validation complete. Errors: "; } }
        /// <summary>
        /// Two CRLF line breaks, which put a blank line between the error count and the summary.
        /// </summary>
        internal static string ImporterValidateCompleteSummaryPreamble { get { return "\r\n\r\n"; } }
        internal static string ImporterValidateCompleteTitle { get { return "Validation complete"; } }
        internal static string ImporterValidateOneOrMoreNonOptionalMappings { get { return "One or more non-optional fields are not mapped. Continue?"; } }
        internal static string ImporterValidateOneOrMoreNonOptionalMappingsTitle { get { return "Non-optional mappings"; } }
        /// <summary>
        /// Begins with a space so that it can follow a record count directly.
        /// </summary>
        internal static string ImporterImportedDataComplete { get { return " records imported."; } }
        internal static string ImporterImportedDataCompleteTitle { get { return "Import complete"; } }
        internal static string MailingListStatusPosting { get { return "Posting..."; } }
        internal static string MailingListStatusPosted { get { return "Posted."; } }
        internal static string MailingListSubmitted { get { return "Submitted."; } }
        internal static string DialogExportCustomViewToHtmlTitle { get { return "Export view to HTML"; } }
        /// <summary>
        /// One description and pattern pair, so the dialog offers only .html.
        /// </summary>
        internal static string DialogCommonFileTypesHtml { get { return "HTML files (*.html)|*.html"; } }
        internal static string DialogExportCustomViewComplete { get { return "The view was exported."; } }
        internal static string DialogExportCustomViewCompleteTitle { get { return "Export view"; } }
    }
}
