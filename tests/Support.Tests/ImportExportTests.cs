using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Threading;
using Support;
using Xunit;

namespace Support.Tests
{
    public class CsvImportTests
    {
        static T InCulture<T>(Func<T> f)
        {
            var old = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            try { return f(); } finally { Thread.CurrentThread.CurrentCulture = old; }
        }

        [Fact]
        public void CsvFileLoadsIntoLetteredColumnsAfterTheRowNumber()
        {
            string path = Path.Combine(Path.GetTempPath(), "h7-import-" + Guid.NewGuid().ToString("N") + ".csv");
            File.WriteAllText(path, "Name,Scale\nSpitfire,1:72,extra\n");
            try
            {
                DataTable table = InCulture(() => new CsvTableLoader().LoadFile(path));
                Assert.Equal(new[] { StringTable.GetString(14708), "A", "B", "C" },
                    new[] { table.Columns[0].ColumnName, table.Columns[1].ColumnName, table.Columns[2].ColumnName, table.Columns[3].ColumnName });
                Assert.Equal(new object[] { "1", "Name", "Scale", "" }, table.Rows[0].ItemArray);
                Assert.Equal(new object[] { "2", "Spitfire", "1:72", "extra" }, table.Rows[1].ItemArray);
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
