using System.Globalization;

namespace Support
{
    /// <summary>
    /// Text pieces and the user-interface culture shared by the names that tables, fields and
    /// relationships show.
    /// </summary>
    internal static class LanguageUtilities
    {
        static CultureInfo cultureUICurrent;

        /// <summary>
        /// Put between a table's name and its id when two tables share the name; the caller closes
        /// the bracket.
        /// </summary>
        internal const string AppendForNameMakingUnique = " (";

        /// <summary>
        /// Put between a table's name and a field's name; the caller closes the bracket.
        /// </summary>
        internal const string DoubleSpaceSeparator = " (";

        /// <summary>
        /// The user-interface culture, read once.
        /// </summary>
        internal static CultureInfo CultureUICurrentCached
        {
            get
            {
                if (cultureUICurrent == null) { cultureUICurrent = CultureInfo.CurrentUICulture; }
                return cultureUICurrent;
            }
        }
    }
}
