/*
 * URL path constants for a sync-server API that looks up a database's id and name.
 */
namespace App.Catalog;
internal class SyncServerRoutes
{
    public const string SyncServerPath = "api/syncserver";
    public const string GetDatabaseIdPath = "getdatabaseid";
    public const string GetDatabaseNamePath = "getdatabasename";
}
