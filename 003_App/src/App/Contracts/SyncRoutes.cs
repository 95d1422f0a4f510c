/*
 * Holds the segment names of the sync web API as string constants, one per route. Being const,
 * each value is copied into the using code when it compiles, so a changed value takes effect only
 * after that code is rebuilt.
 */
namespace App.Contracts
{
    /// <summary>
    /// Class SyncRoutes.
    /// Holds the route names of the sync api.
    /// </summary>
    internal class SyncRoutes
    {
        /// <summary>
        /// Neither this base nor any route carries a slash, so joining them needs one added, e.g.
        /// "api/sync" + "/" + "getview" gives "api/sync/getview".
        /// </summary>
        public const string SyncApiBase = "api/sync";
        public const string SyncSessionRoute = "syncsession";
        public const string OpenSyncSessionRoute = "opensyncsession";
        public const string CloseSyncSessionRoute = "closesyncsession";
        public const string DownloadDatabaseRoute = "downloaddatabase";
        public const string PostDatabaseLineRoute = "postdatabaseline";
        public const string GetAttachmentNameRoute = "getattachmentname";
        public const string DoesAttachmentExistRoute = "doesattachmentexist";
        public const string DownloadAttachmentRoute = "downloadattachment";
        public const string UploadAttachmentRoute = "uploadattachment";
        /// <summary>
        /// Settings, forms and views each have a Does/Get/Set route set; views add an id-list
        /// route.
        /// </summary>
        public const string DoesDatabaseSettingsExistRoute = "doesdatabasesettingsexist";
        public const string GetDatabaseSettingsRoute = "getdatabasesettings";
        public const string SetDatabaseSettingsRoute = "setdatabasesettings";
        public const string DoesTableSettingsExistRoute = "doestablesettingsexist";
        public const string GetTableSettingsRoute = "gettablesettings";
        public const string SetTableSettingsRoute = "settablesettings";
        public const string DoesFormExistRoute = "doesformexist";
        public const string GetFormRoute = "getform";
        public const string SetFormRoute = "setform";
        public const string GetViewIdListRoute = "getviewidlist";
        public const string DoesViewExistRoute = "doesviewexist";
        public const string GetViewRoute = "getview";
        public const string SetViewRoute = "setview";
    }
}
