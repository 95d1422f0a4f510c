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

        // The sync client's names (SyncServerConnection, ServiceClientBase); the messages are their
        // own names.
        // The sync controller's base path (KitBase2SyncService SyncController, api/sync).
        internal static string SYNCSERVER_API_URI => SyncRoutes.SyncApiBase;
        // The request header the server reads the session id from ("syncsession",
        // BaseController.RequestSyncSessionId).
        internal static string HTTP_HEADER_SYNC_SESSION_ID => SyncRoutes.SyncSessionRoute;
        internal static string HTTP_SCHEME => "http://";
        // Parameter rowid of doesattachmentexist, downloadattachment and uploadattachment.
        internal static string HTTP_VAR_DBID => "rowid";
        // Parameter rowattachmentid of doesattachmentexist, downloadattachment and uploadattachment.
        internal static string HTTP_VAR_COMMITID => "rowattachmentid";
        // Parameter tableid of the table settings, form and view actions.
        internal static string HTTP_VAR_TABLEID => "tableid";
        // Parameter viewid of doesviewexist, getview and setview.
        internal static string HTTP_VAR_ITEMID => "viewid";
        internal static string GUID_FORMAT => "N";
        internal static string ERR_INVALID_HTTP_PORT => nameof(ERR_INVALID_HTTP_PORT);
        internal static string ERR_INVALID_SYNC_HOST => nameof(ERR_INVALID_SYNC_HOST);
        internal static string ERR_SYNC_SESSION_ALREADY_OPEN => nameof(ERR_SYNC_SESSION_ALREADY_OPEN);
        internal static string ERR_SYNC_SESSION_NAK => nameof(ERR_SYNC_SESSION_NAK);
        internal static string ERR_CLOSING_SYNC_SESSION => nameof(ERR_CLOSING_SYNC_SESSION);
    }
}
