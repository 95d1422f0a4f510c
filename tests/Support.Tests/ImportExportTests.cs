/*
 * Exercises the import and export paths against tables built in memory. These cover CSV text
 * loaded into a DataTable, TableImporter mapping its columns onto fields to preview and add rows,
 * and the import help page. They also cover view exports to CSV and to an XML report, the database
 * and field documentation writers, and the SQL export script with its parser, command checks and
 * script builder. Several tests expect a path to end in a given exception, then check what was
 * already written or added before that point. Tests that need files share a TempFolder that is
 * disposed when the test ends.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using App.Catalog;
using CymeNex.Database;
using CymeNex.Database.FieldDefinitions;
using CymeNex.Design.View;
using Support;
using Xunit;
using static Support.Tests.TestSupport;
using View = CymeNex.Design.View.View;

namespace Support.Tests
{
    /// <summary>
    /// Gives the DataTable shape that TableImporter takes, read through CsvTableLoader.ReadTable
    /// inside InCulture.
    /// </summary>
    static class ImportExportData
    {
        internal static DataTable Load(string csv)
        {
            return InCulture(() => new CsvTableLoader().ReadTable(new StringReader(csv)));
        }
    }

    /// <summary>
    /// xUnit builds a new instance for each test, so each test gets its own TempFolder and disposes
    /// it when that test ends.
    /// </summary>
    public class CsvImportTests : IDisposable
    {
        readonly TempFolder temp = new TempFolder();

        public void Dispose() { temp.Dispose(); }

        [Fact]
        public void CsvFileLoadsIntoLetteredColumnsAfterTheRowNumber()
        {
            string path = temp.File("kits.csv");
            // The header row has two values and the data row has three. The last row has 26 commas
            // before 'z', so 'z' is the 27th value and lands in lettered column AA at index 27.
            File.WriteAllText(path, "Name,Scale\nSpitfire,1:72,extra\n" + new string(',', 26) + "z\n");
            DataTable table = InCulture(() => new CsvTableLoader().LoadFile(path));

            // Column 0 holds the row number under T(14708). The columns after it are lettered A,
            // B, C and so on, past Z to AA.
            Assert.Equal(new[] { T(14708), "A", "B", "C" }, table.Columns.Cast<DataColumn>().Take(4).Select(c => c.ColumnName));
            Assert.Equal("AA", table.Columns[27].ColumnName);
            // A row shorter than the widest row is padded with empty strings, as the header row's
            // third lettered column shows.
            Assert.Equal(new object[] { "1", "Name", "Scale", "" }, table.Rows[0].ItemArray.Take(4));
            Assert.Equal(new object[] { "2", "Spitfire", "1:72", "extra" }, table.Rows[1].ItemArray.Take(4));
            Assert.Equal("z", table.Rows[2][27]);
        }

        [Fact]
        public void ImportAddsTheRowsReportsAFieldThatFailsAndStopsOnTheFileCulture()
        {
            var db = new DatabaseContext(Guid.NewGuid());
            Table table = InMemory.NewTable(db, "Kits");
            Field name = InMemory.NewField(table, new FieldDefinition_Text(FieldDefinitionOptions.Mandatory), "Name");
            Field scale = InMemory.NewField(table, new FieldDefinition_Text(), "Scale");
            // The rows are a header, a full row, a row with a blank mandatory name, and a row with
            // both values blank.
            DataTable data = ImportExportData.Load("Name,Scale\nSpitfire,1:72\n,1:48\n,\n");
            // Start row "2" skips the header. The mapping list follows column order, so column A
            // goes to Name and column B to Scale.
            var importer = new TableImporter(data, new List<Guid> { name.Id, scale.Id }, "2", table);

            // The preview counts the two rows with input, reports the blank mandatory name at row 3,
            // column A, and adds nothing.
            Assert.Equal(2u, importer.Preview(out IReadOnlyList<string> messages, out string summary));
            Assert.Equal(T(28221), summary);
            string message = Assert.Single(messages);
            // The message is built from fixed texts placed around the row number 3, the column
            // letter A and the field name.
            Assert.StartsWith(T(27882) + "3" + T(27797) + "A" + T(27806) + "Name" + T(8596), message);
            Assert.Equal(0, table.TableRowCount);

            // The import adds both rows, the second without its name, and the field that records
            // the import time; writing that time stops on the file culture (string 3052).
            Assert.Throws<CultureNotFoundException>(() => importer.Import(out messages));
            // Both rows were added before the exception. Sorting the pairs makes the check
            // independent of insertion order, and the nameless row shows as "/1:48".
            Assert.Equal(new[] { "/1:48", "Spitfire/1:72" },
                table.TableRows.Select(r => r.Values[name.Id].StoredValueLatest + "/" + r.Values[scale.Id].StoredValueLatest).OrderBy(s => s));
            // The import-time field is already on the table even though the import ended in an
            // exception.
            Assert.True(table.HasFieldOfType<FieldDefinitionSystem_DateTime_ImportStarted>());
        }

        [Fact]
        public void ImporterRefusesBadMappingsAndStartRows()
        {
            var db = new DatabaseContext(Guid.NewGuid());
            Table table = InMemory.NewTable(db, "Kits");
            Field name = InMemory.NewField(table, new FieldDefinition_Text(), "Name");
            Field code = InMemory.NewField(table, new FieldDefinition_Text(FieldDefinitionOptions.Unique), "Code");
            DataTable data = ImportExportData.Load("a,b\nc,d\n");
            // Builds a two-column mapping with the given start row and returns what the
            // TableImporter constructor throws, or null when it accepts.
            Func<Guid, Guid, string, Exception> start = (first, second, startRow) =>
                Record.Exception(() => new TableImporter(data, new List<Guid> { first, second }, startRow, table));

            // With no column mapped, the constructor refuses with T(28910).
            Assert.Equal(T(28910), start(Guid.Empty, Guid.Empty, "1").Message);
            // Mapping both columns to one field gives a message that names that field.
            Assert.Equal(T(28598) + "Name" + T(28592), start(name.Id, name.Id, "1").Message);
            // A field created with the Unique option, here Code, is refused as a target with a
            // message naming it.
            Assert.Equal(T(28300) + "Code" + T(28324), start(code.Id, Guid.Empty, "1").Message);
            // An id that belongs to no field of the table fails with an exception of exactly
            // ApplicationException.
            Assert.IsType<ApplicationException>(start(Guid.NewGuid(), Guid.Empty, "1"));
            // Start rows are checked against the data: 0 and 3 each fail, and the message for 3
            // carries the data's row count 2. Text that is not a number has its own message.
            Assert.Equal(T(29137), start(name.Id, Guid.Empty, "0").Message);
            Assert.Equal(T(29158) + "2" + T(29099), start(name.Id, Guid.Empty, "3").Message);
            Assert.Equal(T(29096), start(name.Id, Guid.Empty, "first").Message);
            // A mapping list with fewer entries than the data's two columns is refused.
            Assert.Equal(T(28696), Record.Exception(() => new TableImporter(data, new List<Guid> { name.Id }, "1", table)).Message);
            // The quantity column id may stand beside a field mapping, and that pair is accepted.
            Assert.Null(start(name.Id, TableImporter.QuantityFieldId, "1"));
        }

        [Fact]
        public void QuantityColumnRepeatsARowAndReportsZeroOrText()
        {
            var db = new DatabaseContext(Guid.NewGuid());
            Table table = InMemory.NewTable(db, "Kits");
            Field name = InMemory.NewField(table, new FieldDefinition_Text(), "Name");
            // Spitfire's quantity 3 accounts for three of the four counted rows. The other two
            // rows, with 0 and with text as quantity, produce the two messages.
            DataTable data = ImportExportData.Load("Spitfire,3\nHurricane,0\nTempest,many\n");
            var importer = new TableImporter(data, new List<Guid> { name.Id, TableImporter.QuantityFieldId }, "1", table);

            Assert.Equal(4u, importer.Preview(out IReadOnlyList<string> messages, out string summary));
            Assert.Equal(2, messages.Count);
            Assert.Contains(T(27710), messages[0]);
            Assert.Contains(T(27845), messages[1]);
        }

        [Fact]
        public void ColumnIsMatchedToTheFieldNamedInItsHeaderRow()
        {
            var db = new DatabaseContext(Guid.NewGuid());
            Table table = InMemory.NewTable(db, "Kits");
            Field name = InMemory.NewField(table, new FieldDefinition_Text(), "Name");
            CymeNex.DatabaseTemplate.Base.DatabaseTemplate.ConfigureField(table, Guid.NewGuid());
            // The header " name " has padding and a different case, yet it is matched to the field
            // Name.
            DataTable data = ImportExportData.Load(" name ,Scale\n");

            // Column 1 is matched by its header in row "1". The returned items are the choices
            // offered for mapping that column.
            var items = TableImporter.FindMatchingFieldId(table, data, 1, "1", out Guid matched);
            Assert.Equal(name.Id, matched);
            // An empty entry for an unmapped column first, then the fields stored as text (not the
            // import-time field) and the quantity column.
            Assert.Equal(Guid.Empty, items[0].Id);
            Assert.Equal(new[] { name.Id, TableImporter.QuantityFieldId }.OrderBy(g => g), items.Skip(1).Select(i => i.Id).OrderBy(g => g));

            // Column 2's header, Scale, names no field in this table, so the matched id is
            // Guid.Empty.
            TableImporter.FindMatchingFieldId(table, data, 2, "1", out matched);
            Assert.Equal(Guid.Empty, matched);
        }

        [Fact]
        public void ImportHelpPageListsTheTableFieldsAndItsFileStopsOnTheGuidFormat()
        {
            var db = new DatabaseContext(Guid.NewGuid());
            Table table = InMemory.NewTable(db, "Kits");
            Field name = InMemory.NewField(table, new FieldDefinition_Text(), "Name");
            name.ApplyDescriptionUpdate(Guid.NewGuid(), DateTime.UtcNow, "Kit name");
            db.Store = new NoTableFilesStore(temp.File("db.txt"));

            var text = new StringWriter();
            using (var xmlWriter = System.Xml.XmlWriter.Create(text))
            {
                // The help page is written as XML through XmlRowWriter, then parsed so that its
                // title, heading and table rows can be checked.
                new ImportHelpWriter().WriteImportHelp(table, TableImporter.ImportProvider, new XmlRowWriter(xmlWriter));
            }
            XElement page = XElement.Parse(text.ToString());
            Assert.Equal(T(26803), page.Element("head").Element("title").Value);
            Assert.Equal(T(15798) + "Kits" + T(26962), page.Element("body").Element("h2").Value);
            // One group holds the table's field and the quantity column, one row each.
            Assert.Equal(new[] { T(19186) }, page.Descendants("h3").Select(h => h.Value));
            // The first cell of each row is a name: Name for the table field, and T(28012) for the
            // quantity column.
            Assert.Equal(new[] { "Name", T(28012) }, page.Descendants("tr").Select(r => r.Element("td").Value));

            // The help file is named with the table id in the hidden GUID format (string 8457).
            Assert.Throws<FormatException>(() => new TableExporter().Export(table));
        }
    }

    public class ViewExportTests
    {
        /// <summary>
        /// Builds a Kits table with two text rows and a view that shows Scale before Name. The
        /// second name holds angle brackets, which come back as plain text once the report is
        /// parsed.
        /// </summary>
        static View KitsView(out Field name, out Field scale)
        {
            var db = new DatabaseContext(Guid.NewGuid());
            Table table = InMemory.NewTable(db, "Kits");
            name = InMemory.NewField(table, new FieldDefinition_Text(), "Name");
            scale = InMemory.NewField(table, new FieldDefinition_Text(), "Scale");
            InMemory.NewRow(table, (name, "Spitfire"), (scale, "1:72"));
            InMemory.NewRow(table, (name, "Tempest <V>"), (scale, "1:48"));
            var view = new View(table);
            view.AddColumn(new ViewColumn(scale, true));
            view.AddColumn(new ViewColumn(name, true));
            return view;
        }

        [Fact]
        public void CsvExportIsRefusedForADatabaseWithoutLicence()
        {
            View view = KitsView(out _, out _);
            var writer = new StringWriter();
            // The database has no licence, so WriteCsv throws before anything reaches the writer.
            var refused = Assert.Throws<ReportDisabledException>(() => new ViewCsvExporter(view).WriteCsv(writer, new SortOptions(false)));
            Assert.Equal(T(19099), refused.Message);
            Assert.Equal("", writer.ToString());
        }

        [Fact]
        public void HtmlReportIsRefusedWithoutLicenceAndItsPreviewWritesTheRows()
        {
            View view = KitsView(out Field name, out Field scale);
            var options = new SortOptions(false);
            Assert.Throws<ReportDisabledException>(() => new XmlReportWriter().WriteReport(new StringWriter(), view, options));

            // The preview's path builds the report without the licence check.
            var text = new StringWriter();
            var reportWriter = new XmlReportWriter(new DateTime(2026, 1, 2));
            // WriteReportTo returns the number of rows written, here both rows of the table.
            Assert.Equal(2, reportWriter.WriteReportTo(text, view, options, false));
            XElement report = XElement.Parse(text.ToString());
            XNamespace ns = T(1559);
            Assert.Equal(T(1644), report.Name.LocalName);
            // Column titles, then one element per row with a cell per column.
            string[] cells = report.Descendants(ns + T(18097)).Select(c => c.Value).ToArray();
            // Cells follow the view's column order, Scale then Name. The rows come out in a
            // different order from the one they were added in.
            Assert.Equal(new[] { "Scale", "Name", "1:48", "Tempest <V>", "1:72", "Spitfire" }, cells);
        }

        [Fact]
        public void ReportGroupsRowsUnderTheValueOfTheFirstColumn()
        {
            View view = KitsView(out Field name, out Field scale);
            // With GroupByFirstViewField set, each distinct Scale value heads a group.
            view.GroupByFirstViewField = true;
            var text = new StringWriter();
            new XmlReportWriter().WriteReportTo(text, view, new SortOptions(false), false);
            XElement report = XElement.Parse(text.ToString());
            XNamespace ns = T(1559);

            // Group header cells are told apart from ordinary cells by attribute T(18083), whose
            // value is "1" on each of them here.
            var spans = report.Descendants(ns + T(37)).Where(c => c.Attribute(T(18083)) != null).ToArray();
            Assert.Equal(new[] { "1:48", "1:72" }, spans.Select(c => c.Element(ns + T(18074)).Value));
            Assert.All(spans, c => Assert.Equal("1", c.Attribute(T(18083)).Value));
            // One text element carries T(18389) followed by the title of the grouped column.
            Assert.Contains(report.Descendants(ns + T(18074)), n => n.Value == T(18389) + "Scale");
        }

        [Fact]
        public void ReportTotalOfANumberColumnStopsOnTheStorageCulture()
        {
            View view = KitsView(out Field name, out Field scale);
            // An integer column is added and both rows get the stored value "3", so the report has
            // a number column to total.
            Field count = InMemory.NewField(view.ParentTable, new FieldDefinition_Integer(), "Count");
            view.AddColumn(new ViewColumn(count, true));
            foreach (Row row in view.ParentTable.TableRows) { row.ApplyValueUpdate(count, Guid.NewGuid(), DateTime.UtcNow, "3"); }
            // Summing is done in stored form, whose culture is string 3052.
            Assert.Throws<CultureNotFoundException>(() => new XmlReportWriter().WriteReportTo(new StringWriter(), view, new SortOptions(false), false));
        }
    }

    public class DocumentationTests : IDisposable
    {
        readonly TempFolder temp = new TempFolder();

        public void Dispose() { temp.Dispose(); }

        [Fact]
        public void DatabaseDocumentationIsWrittenToTheStoreAndStopsOnTheFirstTable()
        {
            var empty = new DatabaseContext(Guid.NewGuid());
            var models = new DatabaseContext(Guid.NewGuid());
            InMemory.NewTable(models, "Kits");
            // Each database gets a fresh file in the temp folder. Both stores are disposed in
            // finally, even when an assertion fails.
            empty.Store = new FileStore(temp.File("Empty.txt"), FileStore.Mode.CreateNew);
            models.Store = new FileStore(temp.File("Models.txt"), FileStore.Mode.CreateNew);
            try
            {
                // For a database with no tables, the documentation goes to the store's own output
                // file. It has its opening and closing lines and a line built around "Empty".
                string path = empty.TableManager.PathToDocumentationFile();
                Assert.Equal(((FileStore)empty.Store).OutputFilePath, path);
                string[] lines = File.ReadAllLines(path);
                Assert.Equal(T(82588), lines[0]);
                Assert.Contains(T(114011) + "Empty" + T(114037), lines);
                Assert.Equal(T(112838), lines.Last());

                // A table's entry reads the table's settings, whose file is named in the file
                // culture (string 3052); the lines before it are on file.
                Assert.Throws<CultureNotFoundException>(() => models.TableManager.PathToDocumentationFile());
                // Lines written before the exception stay in the file, and the last of them is
                // T(114062).
                Assert.Equal(T(114062), File.ReadAllLines(((FileStore)models.Store).OutputFilePath).Last());
            }
            finally
            {
                empty.Store.Dispose();
                models.Store.Dispose();
            }
        }

        [Fact]
        public void FieldEntryShowsItsAttributesAndEncodedText()
        {
            var db = new DatabaseContext(Guid.NewGuid());
            Table table = InMemory.NewTable(db, "Kits");
            // The name and description carry '<', '>' and '&', which appear encoded in the entry.
            Field name = InMemory.NewField(table, new FieldDefinition_Text(FieldDefinitionOptions.Mandatory), "Name <main>");
            name.ApplyDescriptionUpdate(Guid.NewGuid(), DateTime.UtcNow, "Kit & maker");
            var writer = new StringWriter();
            new FieldDocumenter().WriteFieldDocumentation(name, writer);
            // The output is split on the platform newline with empty parts dropped, giving four
            // lines: an opening line, the name line, the description line and a closing line.
            Assert.Equal(new[] { T(83720), T(83947) + "Name &lt;main&gt;" + T(83875) + T(83757) + T(83883), T(83029) + "Kit &amp; maker" + T(83883), T(83014) },
                writer.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries));

            // A table is named in the documentation by its id in the hidden GUID format (string 8457).
            Assert.Throws<FormatException>(() => new TableDocumenter(table).DisplayName);
        }
    }

    public class SqlExportTests
    {
        [Fact]
        public void ScriptStopsOnTheHiddenCommandName()
        {
            var db = new DatabaseContext(Guid.NewGuid());
            var shown = new List<string>();
            string script = "EXPORT_TO_SQL " + Guid.NewGuid() + " server catalog Kits";
            // The callback collects every message shown and returns false each time.
            var stop = Assert.Throws<ApplicationException>(() => new ExportRunner().Export(db, script, m => { shown.Add(m); return false; }));
            // The name is matched upper-cased against string 32475, whose token starts with a
            // lower-case letter: no command name can match.
            Assert.Equal(T(32461) + "EXPORT_TO_SQL", stop.Message);
            // The first six messages frame the script between two T(3297) lines, then give a blank
            // line and the error text after T(32393).
            Assert.Equal(new[] { T(32298), T(3297), script, T(3297), "", T(32393) + stop.Message }, shown.Take(6));
        }

        [Fact]
        public void ScriptLinesSplitIntoQuotedAndPlainWords()
        {
            // Leading blank lines and spaces are skipped. A quote ends a word, so c"d" splits into
            // c and d, and "" gives an empty argument.
            CommandBatch batch = new Support.ScriptParser().Parse("\n  NAME \"a b\" c\"d\"  \"\"\n");
            ParsedCommand command = Assert.Single(batch.Commands);
            Assert.Equal("NAME", command.Name);
            Assert.Equal(new[] { "a b", "c", "d", "" }, command.Arguments);

            // The unclosed quote on the second line is wrapped: the outer message is T(32427) and
            // the inner one is T(32059).
            var unterminated = Assert.Throws<ApplicationException>(() => new Support.ScriptParser().Parse("A\nB \"c"));
            Assert.Equal(T(32427), unterminated.Message);
            Assert.Equal(T(32059), unterminated.InnerException.Message);
        }

        [Fact]
        public void CommandChecksItsValuesAndFindsItsView()
        {
            var db = new DatabaseContext(Guid.NewGuid());
            // Parses a line, passes it to the command constructor and returns the message of what
            // the constructor throws. Every case below throws.
            Func<string, string> check = line =>
                Record.Exception(() => new ExportToSqlCommand(db, new Support.CommandLineParser().ParseLine(line))).Message;
            string name = T(32475), view = Guid.NewGuid().ToString();

            // The literal name EXPORT_TO_SQL gives T(32582). The hidden name, whether as is or
            // upper-cased, gets past that check and then fails on the missing fifth word with
            // T(32639).
            Assert.Equal(T(32582), check("EXPORT_TO_SQL " + view + " s d t"));
            Assert.Equal(T(32639), check(name + " " + view + " s d"));
            Assert.Equal(T(32639), check(name.ToUpper() + " " + view + " s d"));
            // Each later word is checked in turn: a view id that is not a GUID, and an empty
            // third, fourth or fifth word, each have their own message.
            Assert.Equal(T(32720), check(name + " view s d t"));
            Assert.Equal(T(32748), check(name + " " + view + " \"\" d t"));
            Assert.Equal(T(32684), check(name + " " + view + " s \"\" t"));
            Assert.Equal(T(31851), check(name + " " + view + " s d \"\""));
            // With every word present, the random view id matches no view in the new database, and
            // the constructor throws T(31966).
            Assert.Equal(T(31966), check(name + " " + view + " s d t"));
        }

        [Fact]
        public void CreateTableScriptIsBuiltFromTheHiddenSqlParts()
        {
            var db = new DatabaseContext(Guid.NewGuid());
            Table table = InMemory.NewTable(db, "Kits");
            Field name = InMemory.NewField(table, new FieldDefinition_Text(), "Name");
            InMemory.NewRow(table, (name, "Spitfire"));
            var view = new View(table);
            view.AddColumn(new ViewColumn(name, true));

            // CREATE TABLE is built from ResourceStrings 38040, 38113, 37919 and 37931, which no
            // server can run, so no row is exported.
            var script = new TableScriptBuilder("Kits", view);
            // The column part for the text field is [Name] NVARCHAR(MAX), the same SQL type that
            // GetSqlType gives for text.
            Assert.Equal(ResourceStrings.Get(38040) + "Kits" + ResourceStrings.Get(38113) + "Kits" + ResourceStrings.Get(37919) + "Kits" + ResourceStrings.Get(37931) + "[Name] NVARCHAR(MAX) ); ",
                script.CreateTableScript());
        }

        [Fact]
        public void ScriptBuilderChecksNamesAndConvertsValuesByFieldType()
        {
            var db = new DatabaseContext(Guid.NewGuid());
            Table table = InMemory.NewTable(db, "Kits");
            Field name = InMemory.NewField(table, new FieldDefinition_Text(), "Scale [1:72]");
            var view = new View(table);

            // A view without columns is refused with a message naming the view.
            Assert.Equal("EntityType " + view.Name + " has no fields.", Assert.Throws<ApplicationException>(() => new TableScriptBuilder("Kits", view)).Message);
            view.AddColumn(new ViewColumn(name, true));
            // A table name with a hyphen is refused with T(38190) followed by that name.
            Assert.Equal(ResourceStrings.Get(38190) + "Kits-1", Assert.Throws<ApplicationException>(() => new TableScriptBuilder("Kits-1", view)).Message);
            // Brackets and the colon are dropped from the column name, giving [Scale 172]. The
            // value is written as the numbered parameter @p0.
            Assert.Equal("INSERT INTO [Kits] ( [Scale 172]) VALUES ( " + ResourceStrings.Get(38805) + "@p0 ); ", new TableScriptBuilder("Kits", view).CreateInsertScript());

            var converter = new ValueConverter();
            // Check box values become 1 or 0, with an empty stored value giving 0. Text made only
            // of blanks becomes DBNull, and other text passes through unchanged.
            Assert.Equal(1, converter.ConvertValue(new FieldDefinition_CheckBox(), FieldDefinition_CheckBox.StoredValueFromBool(true)));
            Assert.Equal(0, converter.ConvertValue(new FieldDefinition_CheckBox(), ""));
            Assert.Equal(DBNull.Value, converter.ConvertValue(new FieldDefinition_Text(), "  "));
            Assert.Equal("1:72", converter.ConvertValue(new FieldDefinition_Text(), "1:72"));
            Assert.Equal("NVARCHAR(MAX)", converter.GetSqlType(new FieldDefinition_Text()));
            Assert.Equal("UNIQUEIDENTIFIER", converter.GetSqlType(new FieldDefinitionCalculated_RowId()));
        }

        [Fact]
        public void CallbackWriterHandsOnItsTextOnceWhenClosedInsideUsing()
        {
            var received = new List<string>();
            // Close is called inside using, so Dispose runs after it, yet the callback receives
            // the text only once.
            using (var writer = new CallbackStringWriter(received.Add))
            {
                writer.Write("view");
                writer.Close();
            }
            Assert.Equal(new[] { "view" }, received);
        }
    }
}
