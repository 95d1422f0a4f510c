// Resource class written for this build: the sources name it but do not hold it (README, "Resources written for this build").
namespace IxbeFen.UserControls
{
    /// <summary>
    /// Texts and binding paths of the filter drop-down, each value read off its key's name.
    /// </summary>
    internal static class LanguageStrings
    {
        internal static string Controls_FilterDropDown_ToolTip { get { return "Filter"; } }
        internal static string Controls_DataGridViewFiltered_ExceptionParentNotSet { get { return "The filter drop-down has no parent grid."; } }
        internal static string Prefilters_Prefiltoptions_DisplayMemberPath { get { return "Name"; } }
        internal static string Prefilters_Prefiltoptions_ValuePath { get { return "Id"; } }
        internal static string Misc_Description_Field { get { return "DisplayValue"; } }
        internal static string Misc_Selected_Field { get { return "SelectedFlag"; } }
        internal static string Misc_am_nocolumn { get { return "(no column)"; } }
    }
}
