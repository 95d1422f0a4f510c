namespace CymeNex.DataEntry
{
    /// <summary>
    /// Names of the drop-down grid used to pick a referenced row.
    /// </summary>
    internal static class DropDownGridControl
    {
        /// <summary>
        /// Added to a reference field's control name when its value is shown as plain text, so
        /// that control is told apart from the drop-down grid of the same field.
        /// </summary>
        internal const string ColumnNameSuffix = "Text";
    }
}
