/*
 * Names the URL path pieces of a sync web API: one base path and one segment per operation,
 * covering session open and close, database download and per-line upload, attachments, database
 * and table settings, forms and views. Only the base path contains a slash; every other constant
 * is a single lowercase segment.
 */
namespace App.Catalog;
internal class SyncRoutes
{
    public const string ApiSyncPath = "api/sync";
    public const string SyncSessionPath = "syncsession";
    public const string OpenSyncSessionPath = "opensyncsession";
    public const string CloseSyncSessionPath = "closesyncsession";
    public const string DownloadDatabasePath = "downloaddatabase";
    public const string PostDatabaseLinePath = "postdatabaseline";
    public const string GetAttachmentNamePath = "getattachmentname";
    public const string DoesAttachmentExistPath = "doesattachmentexist";
    public const string DownloadAttachmentPath = "downloadattachment";
    public const string UploadAttachmentPath = "uploadattachment";
    public const string DoesDatabaseSettingsExistPath = "doesdatabasesettingsexist";
    public const string GetDatabaseSettingsPath = "getdatabasesettings";
    public const string SetDatabaseSettingsPath = "setdatabasesettings";
    public const string DoesTableSettingsExistPath = "doestablesettingsexist";
    public const string GetTableSettingsPath = "gettablesettings";
    public const string SetTableSettingsPath = "settablesettings";
    public const string DoesFormExistPath = "doesformexist";
    public const string GetFormPath = "getform";
    public const string SetFormPath = "setform";
    public const string GetViewIdListPath = "getviewidlist";
    public const string DoesViewExistPath = "doesviewexist";
    public const string GetViewPath = "getview";
    public const string SetViewPath = "setview";
}
