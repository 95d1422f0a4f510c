using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Threading;
using App.Contracts;
using Xunit;

namespace Support.Tests
{
    public class ContractsCsvImportTests
    {
        static DataTable Read(string text)
        {
            var saved = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                return new CsvImporter().ReadTable(new StringReader(text));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = saved;
            }
        }

        [Fact]
        public void CsvFileLoadsIntoNumberedRowsUnderLetteredColumns()
        {
            var path = Path.GetTempFileName();
            try
            {
                File.WriteAllText(path, "a,b,c\r\nd\r\n");
                var saved = Thread.CurrentThread.CurrentCulture;
                Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
                DataTable t;
                try { t = new CsvImporter().LoadCsv(path); }
                finally { Thread.CurrentThread.CurrentCulture = saved; }

                Assert.Equal(new[] { StringTable.GetString(14708), "A", "B", "C" }, new[] { t.Columns[0].ColumnName, t.Columns[1].ColumnName, t.Columns[2].ColumnName, t.Columns[3].ColumnName });
                Assert.Equal(new object[] { "1", "a", "b", "c" }, t.Rows[0].ItemArray);
                // The short record is padded with empty text, not DBNull.
                Assert.Equal(new object[] { "2", "d", "", "" }, t.Rows[1].ItemArray);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void QuotedValueKeepsSeparatorsLineBreaksAndDoubledQuotes()
        {
            var t = Read("\"x,y\",\"say \"\"hi\"\"\",\"two\nlines\"\nnext");
            Assert.Equal(2, t.Rows.Count);
            Assert.Equal(new object[] { "1", "x,y", "say \"hi\"", "two\nlines" }, t.Rows[0].ItemArray);
            Assert.Equal("next", t.Rows[1][1]);
        }

        [Fact]
        public void TabsBecomeSpacesAndValuesAreTrimmed()
        {
            var t = Read(" a\tb ,\" c \"");
            Assert.Equal(new object[] { "1", "a b", "c" }, t.Rows[0].ItemArray);
        }

        [Fact]
        public void ColumnsPast26AreNamedInBijectiveBase26()
        {
            var t = Read(new string(',', 27));
            Assert.Equal("Z", t.Columns[26].ColumnName);
            Assert.Equal("AA", t.Columns[27].ColumnName);
            Assert.Equal("AB", t.Columns[28].ColumnName);
        }

        [Fact]
        public void EmptySourceGivesEmptyTable()
        {
            var t = Read("");
            Assert.Equal(0, t.Rows.Count);
            Assert.Equal(0, t.Columns.Count);
        }
    }

    public class ContractsLicenseKeyTests
    {
        [Theory]
        [InlineData("12345678901234567890123", 29451)]
        [InlineData("1234567890123456789012345", 29451)]
        [InlineData("12345678901234567890123G", 29658)]
        public void MalformedKeyIsRefusedWithTheKeyInTheMessage(string key, int messageId)
        {
            var ex = Assert.Throws<ReportDisabledException>(() => new LicenseKey().DecodeKey(key));
            Assert.Equal(StringTable.GetString(messageId) + key, ex.Message);
        }

        [Fact]
        public void KeyDecodingToNoProductCodeMatchesNone()
        {
            var key = new LicenseKey();
            // The two markers are taken out before the length is checked.
            key.DecodeKey(Resources.GUID_TAG_06B46DA5 + "000000000000000000000000" + Resources.GUID_TAG_B66238C8);
            Assert.False(key.MatchesPart("9D42BFA1"));
            Assert.False(key.MatchesPart("56BF1AA8"));
            Assert.False(key.MatchesPart("9B16A8FF"));
        }
    }
}
