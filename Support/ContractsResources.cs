// Stand-in for App.Contracts' string resources (Resources.<NAME>), whose text these sources do not hold.
// Each name is the hidden string that the twin class in 001 reads from the string table at the same
// place (KeyBlock for LicenseKey, LicenseManager for LicenseValidator), so both give one token.
using Support;

namespace App.Contracts
{
    internal static class Resources
    {
        internal static string GUID_TAG_06B46DA5 => StringTable.GetString(10917);
        internal static string GUID_TAG_B66238C8 => StringTable.GetString(3297);
        internal static string ERR_GUID_TOTAL_LENGTH => StringTable.GetString(29451);
        internal static string ERR_GUID_PARSE_FAIL => StringTable.GetString(29658);
        internal static string MSG_NODL_ADV => StringTable.GetString(30001);
        internal static string MSG_DL_ADV => StringTable.GetString(30180);
        internal static string ERR_DL_UNKNOWN_TAG_1 => StringTable.GetString(29206);
        internal static string ERR_DL_CONFLICT_1 => StringTable.GetString(29221);
        internal static string ERR_DL_NO_V1_TAG => StringTable.GetString(29350);
    }
}
