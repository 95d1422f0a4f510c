/*
 * Tests the CSV importer, the licence key and activation slots, the XML exporter and the migration
 * helpers, each test class building its own inputs. The CSV tests parse text and check that each
 * row starts with its record number and that data columns are lettered. The licence tests feed
 * keys that are malformed, decode to no product or are unknown, and expect refusals that carry the
 * key. The migration tests drive the kit importer, the id map, the column mappings and the
 * protected matching helpers of ImporterBase through a probe subclass. Classes in the "Application
 * folders" collection share one xUnit collection, so xUnit never runs them in parallel with each
 * other.
 */
using System;
using System.Data;
using System.Globalization;
using System.IO;
using App.Contracts;
using CymeNex.Database.FieldDefinitions;
using CymeNex.Database;
using CymeNex.DatabaseTemplate.Base;
using CymeNex.DatabaseTemplate;
using System.Collections.Generic;
using Xunit;
using static Support.Tests.TestSupport;

namespace Support.Tests
{
    public class ContractsCsvImportTests
    {
        /// <summary>
        /// Every CSV test except the file test parses through this one wrapper, so only the input
        /// text differs between them.
        /// </summary>
        static DataTable Read(string text)
        {
            return InCulture(() => new CsvImporter().ReadTable(new StringReader(text)));
        }

        [Fact]
        public void CsvFileLoadsIntoNumberedRowsUnderLetteredColumns()
        {
            // GetTempFileName creates an empty file. The finally block deletes it even when an
            // assertion fails.
            var path = Path.GetTempFileName();
            try
            {
                File.WriteAllText(path, "a,b,c\r\nd\r\n");
                // LoadCsv takes a path, while ReadTable takes a TextReader. Both give the same
                // table shape.
                DataTable t = InCulture(() => new CsvImporter().LoadCsv(path));

                // Column 0 holds the record number and has its own name. Data columns are lettered
                // from A, so three values give four columns.
                Assert.Equal(new[] { T(14708), "A", "B", "C" }, new[] { t.Columns[0].ColumnName, t.Columns[1].ColumnName, t.Columns[2].ColumnName, t.Columns[3].ColumnName });
                // Record numbers are stored as text counting from "1", so a two-record file gives
                // "1" and "2".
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
            // The input is three quoted values, a newline, then "next". The newline inside the
            // third quoted value does not end the record, so only two rows result.
            var t = Read("\"x,y\",\"say \"\"hi\"\"\",\"two\nlines\"\nnext");
            Assert.Equal(2, t.Rows.Count);
            Assert.Equal(new object[] { "1", "x,y", "say \"hi\"", "two\nlines" }, t.Rows[0].ItemArray);
            // Index 1 is the first data column, because index 0 is the record number.
            Assert.Equal("next", t.Rows[1][1]);
        }

        [Fact]
        public void TabsBecomeSpacesAndValuesAreTrimmed()
        {
            // The tab in the unquoted " a\tb " becomes a space, and both values lose their outer
            // spaces, even inside quotes: " a\tb " gives "a b" and " c " gives "c".
            var t = Read(" a\tb ,\" c \"");
            Assert.Equal(new object[] { "1", "a b", "c" }, t.Rows[0].ItemArray);
        }

        [Fact]
        public void ColumnsPast26AreNamedInBijectiveBase26()
        {
            // 27 commas separate 28 empty values, giving 29 columns with the number column. Column
            // index 26 is therefore the 26th data column.
            var t = Read(new string(',', 27));
            Assert.Equal("Z", t.Columns[26].ColumnName);
            // Bijective base 26 has no zero digit, so after Z (26) comes AA (1×26+1 = 27) and then
            // AB (28).
            Assert.Equal("AA", t.Columns[27].ColumnName);
            Assert.Equal("AB", t.Columns[28].ColumnName);
        }

        [Fact]
        public void EmptySourceGivesEmptyTable()
        {
            // Empty text gives no columns at all, not even the number column.
            var t = Read("");
            Assert.Equal(0, t.Rows.Count);
            Assert.Equal(0, t.Columns.Count);
        }
    }

    public class ContractsLicenseKeyTests
    {
        /// <summary>
        /// The first key has 23 characters. The second has 24 characters but ends in a letter. Each
        /// case is refused with its own message.
        /// </summary>
        [Theory]
        [InlineData("12345678901234567890123", 29451)]
        [InlineData("12345678901234567890123G", 29658)]
        public void MalformedKeyIsRefusedWithTheKeyInTheMessage(string key, int messageId)
        {
            var ex = Assert.Throws<ReportDisabledException>(() => new LicenseKey().DecodeKey(key));
            // The message is the text for the id followed directly by the key, with no separator.
            Assert.Equal(T(messageId) + key, ex.Message);
        }

        [Fact]
        public void KeyDecodingToNoProductCodeMatchesNone()
        {
            var key = new LicenseKey();
            // Twenty-four zero digits are well formed, so DecodeKey does not throw. The decoded
            // key then matches none of the three part codes.
            key.DecodeKey("000000000000000000000000");
            Assert.False(key.MatchesPart("9D42BFA1"));
            Assert.False(key.MatchesPart("56BF1AA8"));
            Assert.False(key.MatchesPart("9B16A8FF"));
        }
    }


    [Collection("Application folders")]
    public class ContractsLicenceTests : ApplicationFolders
    {
        /// <summary>
        /// The decoder accepts this key, but activation does not recognise it.
        /// </summary>
        const string UnknownKey = "000000000000000000000000";

        [Fact]
        public void BlankSlotsAreValidatedAsNoKeyBeforeSaving()
        {
            var slots = new ActivationSlots();
            foreach (var slot in slots.Slots)
            {
                // Text of only spaces counts as blank once trimmed.
                slot.Text = "  ";
            }
            // The assertion after the throw shows that CombineSlots assigns the message before it
            // throws.
            string message = null;
            // No key leaves the product unlicensed; saving the options then stops on the hidden
            // file culture (id 3052).
            Assert.Throws<CultureNotFoundException>(() => slots.CombineSlots(out message));
            Assert.Equal(Resources.MSG_NODL_ADV, message);
            // LicenseValidator.Instance is a process-wide singleton, so this check reads the state
            // CombineSlots left behind.
            Assert.False(LicenseValidator.Instance.IsValid);
        }

        [Fact]
        public void SlotWithAnUnknownKeyIsRefusedAfterTrimmingBeforeAnythingIsSaved()
        {
            // The path is kept so the test can show that the refusal happens before any option is
            // written.
            var before = ApplicationOptions.Instance.DefaultDatabasePath;
            var slots = new ActivationSlots();
            // The spaces are padding. The expected message contains the key without them, which
            // proves the slot text is trimmed.
            slots.Slots[0].Text = " " + UnknownKey + " ";
            // Clearing the second slot leaves this one key as the only input.
            slots.Slots[1].Clear();
            string message;
            var ex = Assert.Throws<ReportDisabledException>(() => slots.CombineSlots(out message));
            Assert.Equal(T(29206) + UnknownKey, ex.Message);
            Assert.Equal(before, ApplicationOptions.Instance.DefaultDatabasePath);
            Assert.False(LicenseValidator.Instance.IsValid);
        }
    }

    [Collection("Application folders")]
    public class ContractsXmlExportTests : ApplicationFolders
    {
        [Fact]
        public void TableIsExportedToAFileNamedAfterItsIdInTheTempFolder()
        {
            // The in-memory session lets the export run without a database file.
            var db = new DatabaseContext(Guid.NewGuid(), MemorySession.Create());
            Table table = InMemory.NewTable(db, "Kits");
            InMemory.NewField(table, new FieldDefinition_Text(), "Name");

            var exporter = new XmlExporter();
            exporter.Export(table);

            var sep = Path.DirectorySeparatorChar;
            // The file lands in a folder named "temp" and is named from table.Id in "D" format
            // (hyphenated hex digits) between two fixed texts.
            Assert.EndsWith(sep + "temp" + sep + T(29569) + table.Id.ToString("D") + T(29621), exporter.ExportPath);
            // The field name appearing in the written XML shows that the table's fields are
            // exported.
            Assert.Contains("Name", File.ReadAllText(exporter.ExportPath));
        }
    }

    public class MigrationStepTests
    {
        [Fact]
        public void ImportStopsAtTheOldDatabaseAndRunsOnlyOnce()
        {
            using (var temp = new TempFolder())
            {
                // The importer takes the old database path, the target folder and the table name.
                var importer = new KitImporter(temp.File("old"), temp.FolderPath, "Kits");
                // OleDb needs Windows (and its connection string is hidden: 0x89ba, 0x8988), so the
                // old database is never opened and no new database is made.
                Assert.Throws<PlatformNotSupportedException>(() => importer.Import((step, message, sub) => false));
                // ConnectionName is the folder of the new database, and it must not exist after
                // the failed open.
                Assert.False(Directory.Exists(importer.ConnectionName));
                // The second call fails with a different exception. The importer remembers its
                // first attempt, so one instance never runs twice, even after a failure.
                var again = Assert.Throws<ApplicationException>(() => importer.Import((step, message, sub) => false));
                Assert.Equal(T(0x89dd), again.Message);
            }
        }

        [Fact]
        public void UserFieldNumberIsAddedButAFixedOneIsRefused()
        {
            var map = new IdGuidMap();
            // Old field number 3 is fixed to a template field id, and 39 has no entry.
            Assert.Equal(DatabaseTemplate_ScaleModel.FieldId_KitsAndAccessories_LegacyRecNo, map.TryGetGuid(3));
            Assert.Null(map.TryGetGuid(39));
            var id = Guid.NewGuid();
            // Numbers without a fixed entry can be registered. Registering a fixed number such as
            // 3 throws instead of overwriting it.
            map.Register(40, id);
            Assert.Equal(id, map.TryGetGuid(40));
            Assert.Throws<ArgumentException>(() => map.Register(3, id));
        }

        [Fact]
        public void UserFieldTypeFollowsTheOldColumnType()
        {
            // Only these five CLR types have a field type. Any other type, such as short, is
            // refused.
            Assert.IsType<FieldDefinition_Text>(ColumnMapping.CreateFormatter(typeof(string)));
            Assert.IsType<FieldDefinition_Integer>(ColumnMapping.CreateFormatter(typeof(int)));
            Assert.IsType<FieldDefinition_Currency>(ColumnMapping.CreateFormatter(typeof(decimal)));
            Assert.IsType<FieldDefinition_CheckBox>(ColumnMapping.CreateFormatter(typeof(bool)));
            Assert.IsType<FieldDefinition_Date>(ColumnMapping.CreateFormatter(typeof(DateTime)));
            var ex = Assert.Throws<ApplicationException>(() => ColumnMapping.CreateFormatter(typeof(short)));
            // The message is a text followed by the type's ToString, here "System.Int16".
            Assert.Equal(T(0x9d1c) + typeof(short), ex.Message);
        }

        [Fact]
        public void UserFieldValuesAreStoredInTheFieldTypesForm()
        {
            // DBNull becomes empty text whatever the column type.
            Assert.Equal("", new ColumnMapping(1, "c", "n", typeof(int), Guid.NewGuid()).FormatValue(DBNull.Value));
            Assert.Equal("text", new ColumnMapping(1, "c", "n", typeof(string), Guid.NewGuid()).FormatValue("text"));
            // A true flag is stored as "1". MigrationMatchingTests uses the same form, with "1"
            // for set and "" for clear.
            Assert.Equal("1", new ColumnMapping(1, "c", "n", typeof(bool), Guid.NewGuid()).FormatValue(true));
            // Formatting a value of an unmapped type fails with the same message as
            // CreateFormatter gives for that type.
            var ex = Assert.Throws<ApplicationException>(() => new ColumnMapping(1, "c", "n", typeof(double), Guid.NewGuid()).FormatValue(1.5));
            Assert.Equal(T(0x9d1c) + typeof(double), ex.Message);
        }

        [Fact]
        public void KitQueryColumnsFollowTheLeadingText()
        {
            var list = new ColumnMappingList();
            // An empty list yields only the leading text. Each added mapping appends a separator
            // text and its column name, in the order added.
            Assert.Equal(T(0x9dfd), list.ColumnNames);
            list.Add(new ColumnMapping(40, "Colour", "Colour", typeof(string), Guid.NewGuid()));
            list.Add(new ColumnMapping(41, "Size", "Size", typeof(int), Guid.NewGuid()));
            Assert.Equal(T(0x9dfd) + T(0x9d78) + "Colour" + T(0x9d78) + "Size", list.ColumnNames);
        }
    }

    public class MigrationMatchingTests
    {
        /// <summary>
        /// The probe exposes the protected helpers of ImporterBase to the tests. GetGuidString is
        /// called without a wrapper.
        /// </summary>
        class ImporterProbe : ImporterBase
        {
            internal Row Find(Table table, Guid fieldId, string text) { return FindRow(table, fieldId, text); }
            internal void Verify(object oldValue, Row row, Guid fieldId, string header) { VerifyStoredValue(oldValue, row, fieldId, header); }
            internal void Map(int oldId, Guid newId) { AddMapping(oldId, newId); }
        }

        readonly Table table;
        readonly Field description;
        readonly Field flag;
        readonly Row gift;
        readonly Row bought;

        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets a fresh table and two
        /// rows.
        /// </summary>
        public MigrationMatchingTests()
        {
            table = InMemory.NewTable(new DatabaseContext(Guid.NewGuid()), "Acquired");
            description = InMemory.NewField(table, new FieldDefinition_Text(), "Description");
            flag = InMemory.NewField(table, new FieldDefinition_CheckBox(), "Cash");
            // The gift row's flag is "" (clear) and the bought row's is "1" (set).
            gift = InMemory.NewRow(table, (description, "Gift"), (flag, ""));
            bought = InMemory.NewRow(table, (description, "Bought"), (flag, "1"));
        }

        [Fact]
        public void OldRowIsMatchedToTheExistingRecordByItsText()
        {
            var probe = new ImporterProbe();
            Assert.Same(bought, probe.Find(table, description.Id, "Bought"));
            var ex = Assert.Throws<ApplicationException>(() => probe.Find(table, description.Id, "Swap"));
            // The message ends with the searched text in quotes, followed by the table name.
            Assert.EndsWith("\"Swap\" for Items of Acquired", ex.Message);
        }

        [Fact]
        public void OldFlagMustEqualTheRecordsFlag()
        {
            var probe = new ImporterProbe();
            // An old flag of true matches "1", and false matches "".
            probe.Verify(true, bought, flag.Id, "row 2");
            probe.Verify(false, gift, flag.Id, "row 1");
            var ex = Assert.Throws<ApplicationException>(() => probe.Verify(false, bought, flag.Id, "row 2"));
            // The message is the header, then " is ", then the field name.
            Assert.Equal("row 2 is Cash", ex.Message);
            // DBNull cannot be cast to bool, so a null old flag throws instead of matching "".
            Assert.Throws<InvalidCastException>(() => probe.Verify(DBNull.Value, bought, flag.Id, "row 2"));
        }

        [Fact]
        public void EachOldIdMapsToOneNewRecord()
        {
            var probe = new ImporterProbe();
            probe.Map(7, bought.Id);
            // An old id may be mapped only once. A second mapping throws even when the new id
            // differs.
            Assert.Throws<ArgumentException>(() => probe.Map(7, gift.Id));
            // Asking for an old id that was never mapped throws rather than returning a default.
            Assert.Throws<KeyNotFoundException>(() => probe.GetGuidString(8));
            // The reference value is written in the hidden storage culture (id 3052).
            Assert.Throws<CultureNotFoundException>(() => probe.GetGuidString(7));
        }
    }
}
