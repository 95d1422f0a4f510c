using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Threading;
using App.Contracts;
using CymeNex.Database.FieldDefinitions;
using CymeNex.Database;
using CymeNex.DatabaseTemplate.Base;
using CymeNex.DatabaseTemplate;
using System.Collections.Generic;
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


    public class ContractsLicenceTests
    {
        const string UnknownKey = "000000000000000000000000";

        [Fact]
        public void UnknownKeyIsRefusedBeforeAnythingIsSaved()
        {
            LicenseValidator.ResetInstance();
            var before = ApplicationOptions.Instance.DefaultDatabasePath;
            string message;
            var ex = Assert.Throws<ReportDisabledException>(() => LicenseValidator.Instance.SaveKeys(new[] { UnknownKey }, out message));
            Assert.Equal(StringTable.GetString(29206) + UnknownKey, ex.Message);
            Assert.Equal(before, ApplicationOptions.Instance.DefaultDatabasePath);
            Assert.False(LicenseValidator.Instance.CanEdit);
        }

        [Fact]
        public void BlankSlotsAreValidatedAsNoKeyBeforeSaving()
        {
            LicenseValidator.ResetInstance();
            var slots = new ActivationSlots();
            Assert.True(slots.Slots.Count >= 2);
            foreach (var slot in slots.Slots)
            {
                slot.Text = "  ";
            }
            string message = null;
            // No key leaves the product unlicensed; saving the options then stops on the hidden
            // file culture (id 3052).
            Assert.Throws<CultureNotFoundException>(() => slots.CombineSlots(out message));
            Assert.Equal(Resources.MSG_NODL_ADV, message);
            Assert.False(LicenseValidator.Instance.CanEdit);
        }

        [Fact]
        public void SlotWithAnUnknownKeyIsRefusedAfterTrimming()
        {
            LicenseValidator.ResetInstance();
            var slots = new ActivationSlots();
            slots.Slots[0].Text = " " + UnknownKey + " ";
            slots.Slots[1].Clear();
            string message;
            var ex = Assert.Throws<ReportDisabledException>(() => slots.CombineSlots(out message));
            Assert.Equal(StringTable.GetString(29206) + UnknownKey, ex.Message);
        }
    }

    public class ContractsXmlExportTests
    {
        [Fact]
        public void TableIsExportedToAFileNamedAfterItsIdInTheTempFolder()
        {
            MemorySession memory;
            var db = new DatabaseContext(Guid.NewGuid(), MemorySession.Create(out memory));
            Table table = db.GetOrAddTable(Guid.NewGuid());
            table.ApplyNameUpdate(Guid.NewGuid(), DateTime.UtcNow, "Kits");
            Field field = table.GetOrAddField(Guid.NewGuid());
            field.ApplyFieldDefinitionUpdate(Guid.NewGuid(), DateTime.UtcNow, new FieldDefinition_Text());
            field.ApplyNameUpdate(Guid.NewGuid(), DateTime.UtcNow, "Name");

            var exporter = new XmlExporter();
            exporter.Export(table);

            var sep = Path.DirectorySeparatorChar;
            Assert.EndsWith(sep + "temp" + sep + StringTable.GetString(29569) + table.Id.ToString("D") + StringTable.GetString(29621), exporter.ExportPath);
            Assert.Contains("Name", File.ReadAllText(exporter.ExportPath));
            File.Delete(exporter.ExportPath);
        }
    }

    public class MigrationStepTests
    {
        [Fact]
        public void NewDatabaseFolderAndFileAreDerivedFromParentAndName()
        {
            var importer = new KitImporter("old", "parent", "Kits");
            var folder = "parent" + Path.DirectorySeparatorChar + "Kits" + Path.DirectorySeparatorChar;
            Assert.Equal(folder, importer.ConnectionName);
            Assert.Equal(folder + "Kits" + StringTable.GetString(84731), importer.ConnectionDescription);
        }

        [Fact]
        public void ImportStopsAtTheOldDatabaseAndRunsOnlyOnce()
        {
            var parent = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            var importer = new KitImporter(Path.Combine(parent, "old"), parent, "Kits");
            // OleDb needs Windows (and its connection string is hidden: 0x89ba, 0x8988), so the
            // old database is never opened and no new database is made.
            Assert.Throws<PlatformNotSupportedException>(() => importer.Import((step, message, sub) => false));
            Assert.False(Directory.Exists(importer.ConnectionName));
            var again = Assert.Throws<ApplicationException>(() => importer.Import((step, message, sub) => false));
            Assert.Equal(StringTable.GetString(0x89dd), again.Message);
        }

        [Fact]
        public void OldFieldNumbersMapToTheKitTableFields()
        {
            var map = new IdGuidMap();
            Assert.Equal(DatabaseTemplate_ScaleModel.FieldId_KitsAndAccessories_LegacyRecNo, map.TryGetGuid(3));
            Assert.Equal(DatabaseTemplate_Collection_Base.FieldId_CollectionItems_Status, map.TryGetGuid(2));
            Assert.Equal(DatabaseTemplate_ScaleModel.FieldId_KitsAndAccessories_ImportStarted, map.TryGetGuid(0x25));
            Assert.Null(map.TryGetGuid(16));
            Assert.Null(map.TryGetGuid(39));
        }

        [Fact]
        public void UserFieldNumberIsAddedButAFixedOneIsRefused()
        {
            var map = new IdGuidMap();
            var id = Guid.NewGuid();
            map.Register(40, id);
            Assert.Equal(id, map.TryGetGuid(40));
            Assert.Throws<ArgumentException>(() => map.Register(3, id));
        }

        [Fact]
        public void UserFieldTypeFollowsTheOldColumnType()
        {
            Assert.IsType<FieldDefinition_Text>(ColumnMapping.CreateFormatter(typeof(string)));
            Assert.IsType<FieldDefinition_Integer>(ColumnMapping.CreateFormatter(typeof(int)));
            Assert.IsType<FieldDefinition_Currency>(ColumnMapping.CreateFormatter(typeof(decimal)));
            Assert.IsType<FieldDefinition_CheckBox>(ColumnMapping.CreateFormatter(typeof(bool)));
            Assert.IsType<FieldDefinition_Date>(ColumnMapping.CreateFormatter(typeof(DateTime)));
            var ex = Assert.Throws<ApplicationException>(() => ColumnMapping.CreateFormatter(typeof(short)));
            Assert.Equal(StringTable.GetString(0x9d1c) + typeof(short), ex.Message);
        }

        [Fact]
        public void UserFieldValuesAreStoredInTheFieldTypesForm()
        {
            Assert.Equal("", new ColumnMapping(1, "c", "n", typeof(int), Guid.NewGuid()).FormatValue(DBNull.Value));
            Assert.Equal("text", new ColumnMapping(1, "c", "n", typeof(string), Guid.NewGuid()).FormatValue("text"));
            Assert.Equal("1", new ColumnMapping(1, "c", "n", typeof(bool), Guid.NewGuid()).FormatValue(true));
            // Numbers and dates are written in the hidden storage culture (id 3052).
            Assert.Throws<CultureNotFoundException>(() => new ColumnMapping(1, "c", "n", typeof(int), Guid.NewGuid()).FormatValue(42));
            var ex = Assert.Throws<ApplicationException>(() => new ColumnMapping(1, "c", "n", typeof(double), Guid.NewGuid()).FormatValue(1.5));
            Assert.Equal(StringTable.GetString(0x9d1c) + typeof(double), ex.Message);
        }

        [Fact]
        public void KitQueryColumnsFollowTheLeadingText()
        {
            var list = new ColumnMappingList();
            Assert.Equal(StringTable.GetString(0x9dfd), list.ColumnNames);
            list.Add(new ColumnMapping(40, "Colour", "Colour", typeof(string), Guid.NewGuid()));
            list.Add(new ColumnMapping(41, "Size", "Size", typeof(int), Guid.NewGuid()));
            Assert.Equal(StringTable.GetString(0x9dfd) + StringTable.GetString(0x9d78) + "Colour" + StringTable.GetString(0x9d78) + "Size", list.ColumnNames);
        }
    }
}
