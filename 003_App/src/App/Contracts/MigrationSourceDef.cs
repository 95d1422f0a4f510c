using Support;

namespace App.Contracts
{
    /// <summary>
    /// The old database's acquisition type table, which TableImporter reads. Its id column has the
    /// name of the kit table's column that refers to it, as for every lookup the kit pass reads.
    /// The table, description and flag names are not held by these sources (no string id names
    /// them), so they are left empty and the query built on them cannot run.
    /// </summary>
    static class MigrationSourceDef
    {
        internal static class TableBooksInMigrationReport
        {
            internal static readonly string TableName = "";
            internal static readonly Column FieldId = new Column(StringTable.dhy(0x8159));
            internal static readonly Column FieldReportDescription = new Column("");
            internal static readonly Column FieldBookInReport = new Column("");
        }

        internal class Column
        {
            internal Column(string name)
            {
                Name = name;
            }

            internal string Name { get; }
        }
    }
}
