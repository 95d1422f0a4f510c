/*
 * Checks database templates from three sources: web templates served by a local HttpListener,
 * template files written to a temp folder, and the built-in templates applied to empty databases.
 * `MemoryDocuments` makes `CreateDocument` build each database on a `MemorySession`, so a settings
 * line can be read back from its input document. `LocalTextServer` records every requested path in
 * order, which lets the tests check which fetches a template makes and when. Several tests check
 * how far a built-in template gets before a string-table value stops it, and what it has built by
 * then.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using CymeNex.Database;
using CymeNex.DatabaseTemplate;
using CymeNex.DatabaseTemplate.Base;
using CymeNex.DatabaseTemplate.File;
using CymeNex.DatabaseTemplate.Web;
using CymeNex.Design.View;
using Support;
using Xunit;
using static Support.Tests.TestSupport;

namespace Support.Tests
{
    public class TemplateTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own folder, and Dispose
        /// deletes it.
        /// </summary>
        readonly TempFolder temp = new TempFolder();

        public void Dispose() { temp.Dispose(); }

        /// <summary>
        /// Creates databases the way the program does (DocumentFactory.CreateDocument), on a session
        /// held in memory.
        /// </summary>
        class MemoryDocuments : DocumentFactory
        {
            /// <summary>
            /// With this override `CreateDocument` stores the new database in memory rather than in
            /// a file.
            /// </summary>
            internal override ISyncSession CreateProvider() { return MemorySession.Create(); }
        }

        /// <summary>
        /// Serves one text for every path on 127.0.0.1 until disposed.
        /// </summary>
        sealed class LocalTextServer : IDisposable
        {
            readonly HttpListener listener = new HttpListener();
            /// <summary>
            /// Filled from the serving thread under a lock, in the order the requests arrive.
            /// </summary>
            public readonly List<string> Paths = new List<string>();
            public string Root { get; private set; }

            public LocalTextServer(Func<string, string> answer)
            {
                // The prefix ends in a slash, as HttpListener requires, and that slash also starts
                // each template URL built from Root.
                Root = "http://127.0.0.1:" + FreeTcpPort() + "/";
                listener.Prefixes.Add(Root);
                listener.Start();
                // A background thread does not keep the test process alive.
                new Thread(() =>
                {
                    try
                    {
                        while (true)
                        {
                            // This blocks until a request comes; once Dispose closes the listener
                            // it throws, and the empty catch ends the loop.
                            HttpListenerContext context = listener.GetContext();
                            lock (Paths) Paths.Add(context.Request.RawUrl);
                            // The answer is chosen by the raw URL, which includes any suffix added
                            // to the path.
                            byte[] body = Encoding.UTF8.GetBytes(answer(context.Request.RawUrl));
                            context.Response.OutputStream.Write(body, 0, body.Length);
                            context.Response.Close();
                        }
                    }
                    catch (Exception) { }
                }) { IsBackground = true }.Start();
            }

            /// <summary>
            /// Closing the listener stops it answering and also ends the serving thread.
            /// </summary>
            public void Dispose() { listener.Close(); }
        }

        /// <summary>
        /// Tab-separated key and value lines give version 2.3 and a description; the tests add
        /// further lines after it.
        /// </summary>
        const string Header = "template_major_version\t2\ntemplate_minor_version\t3\ntemplate_description\tCollection of stamps\n";

        [Fact]
        public void TheDownloadedListComesFirstAndEachTemplateIsReadOnFirstUse()
        {
            // The list names one template; every other path is answered with the header alone.
            using (var server = new LocalTextServer(path => path == "/list" ? "http://127.0.0.1/t/Stamp_Album (v2).kit2t" : Header))
            {
                // The Options window's custom address, with the default online templates off.
                ApplicationOptions options = ApplicationOptions.CreateUnshared();
                options.ShowTips = false;
                options.Language = server.Root + "list";
                IReadOnlyList<DatabaseTemplate> templates;
                // The downloaded templates come before the built-in ones in the list.
                Assert.True(new TemplateLoader().TryLoad(options, out templates));

                var web = Assert.IsType<DatabaseTemplateWeb>(templates[0]);
                Assert.IsType<DatabaseTemplate_CollectionOther>(templates[1]);
                // The name is the file name without its extension and with underscores as spaces:
                // "Stamp_Album (v2).kit2t" gives "Stamp Album (v2)", and the default file name
                // drops the bracketed part, giving "Stamp Album".
                Assert.Equal("Stamp Album (v2)", web.Name);
                Assert.Equal("Stamp Album", web.DefaultNewDatabaseFilename);
                // Only the list has been fetched so far.
                Assert.Single(server.Paths);
            }
        }

        [Fact]
        public void AWebTemplateReadsItsHeaderFirstAndTheWholeTemplateForANewDatabase()
        {
            // The string-table suffix marks a request for the header alone.
            string suffix = T(1596);
            // Header requests get the header; the whole template adds a settings line.
            using (var server = new LocalTextServer(path => path.EndsWith(suffix) ? Header : Header + "template_database_settings\t<settings/>\n"))
            {
                var web = new DatabaseTemplateWeb(server.Root + "stamps.kit2t");
                // The description comes from the header fetch, the first of the two paths checked
                // below.
                Assert.Equal("Collection of stamps", web.Description);

                // The arguments after the template are the parent (none here) and the application
                // version 2.5, which is compatible with template version 2.3.
                new MemoryDocuments().CreateDocument(web, null, 2, 5);
                // The header is fetched with the header suffix appended, the whole template
                // without it; the compatibility check reuses the header already read.
                Assert.Equal(new[] { "/stamps.kit2t" + suffix, "/stamps.kit2t" }, server.Paths);
            }
        }

        [Theory]
        [InlineData(1, 9, false)]
        [InlineData(3, 0, false)]
        [InlineData(2, 2, false)]
        [InlineData(2, 3, true)]
        public void ATemplateNeedsTheSameMajorVersionAndAtLeastItsMinor(int major, int minor, bool compatible)
        {
            string message;
            // The last two arguments are the template's version, 2.3.
            var template = new DatabaseTemplateFile("stamps.kit2t", "", 2, 3);
            // Traced: 1.9 and 3.0 fail on the major version, 2.2 is below minor 3, and only 2.3
            // passes; the message is empty exactly when the template is compatible.
            Assert.Equal(compatible, template.IsCompatibleWithApplicationVersion(major, minor, out message));
            Assert.Equal(compatible, message == "");
        }

        [Fact]
        public void AnIncompatibleTemplateIsRefusedBeforeItIsRead()
        {
            string path = temp.File("Stamps (old).kit2t");
            // Replaying the body line would throw, so getting the user-facing refusal instead
            // shows that the version 3.0 against 2.3 is checked before any command is read.
            File.WriteAllText(path, Header + "not a command\n");
            DatabaseTemplateFile template = new FileTemplateReader(path).ReadTemplateFile();
            Assert.Throws<ReportDisabledException>(() => new MemoryDocuments().CreateDocument(template, null, 3, 0));
        }

        [Fact]
        public void ATemplateFileIsReadIntoANewDatabase()
        {
            string path = temp.File("Stamps (2024).kit2t");
            // The value of template_database_settings becomes the new database's settings
            // document.
            File.WriteAllText(path, Header + "template_database_settings\t<settings/>\n");

            DatabaseTemplateFile template = new FileTemplateReader(path).ReadTemplateFile();
            Assert.Equal("Stamps (2024)", template.Name);
            // The bracketed part of the name is dropped: "Stamps (2024)" gives "Stamps".
            Assert.Equal("Stamps", template.DefaultNewDatabaseFilename);
            Assert.Equal("Collection of stamps", template.Description);

            DatabaseContext database = new MemoryDocuments().CreateDocument(template, null, 2, 3);
            using (TextReader reader = database.Store.OpenInputReader())
            {
                Assert.Equal("<settings/>", reader.ReadToEnd());
            }
        }

        [Fact]
        public void ATemplateFileLineOfAnotherKindIsReplayedAsACommand()
        {
            string path = temp.File("Stamps.kit2t");
            // A key the reader does not know as a template key is kept as a command line and
            // replayed when the database is built.
            File.WriteAllText(path, Header + "template_unknown\tx\n");
            DatabaseTemplateFile template = new FileTemplateReader(path).ReadTemplateFile();
            var error = Assert.Throws<ApplicationException>(() => new MemoryDocuments().CreateDocument(template, null, 2, 3));
            // The message is string 83541 followed by the whole line that failed.
            Assert.Equal(T(83541) + "template_unknown\tx", error.Message);
        }

        [Fact]
        public void AVersionThatIsNotANumberStopsTheRead()
        {
            string path = temp.File("Stamps.kit2t");
            File.WriteAllText(path, "template_major_version\ttwo\n");
            // A version that is not a number stops the read itself, and the message ends with the
            // text that failed to convert.
            var error = Assert.Throws<InvalidCastException>(() => new FileTemplateReader(path).ReadTemplateFile());
            Assert.EndsWith("two", error.Message);
        }

        [Fact]
        public void TheSampleTemplateBuildsItsFirstTableBeforeItsFirstView()
        {
            DatabaseContext database = new MemoryDocuments().CreateEmptyDocument();
            // The view is written as XML with the hidden GUID format (id 8457).
            Assert.Throws<FormatException>(() => new SampleDatabaseTemplate().ApplyTo(database, 2, 3));

            // The table's id and name are string-table values; it was fully built before the view
            // stopped the apply.
            Table table = database.GetTable(new Guid(T(78141)));
            Assert.Equal(T(78296), table.Name);
            Assert.Equal(5, table.AllFields.Count());
            Assert.Equal(6, table.TableRows.Count());
            Field name = table.GetTableField(new Guid(T(78273)));
            Field derived = table.GetTableField(new Guid(T(78316)));
            foreach (Row row in table.TableRows)
            {
                // In each of the six rows, the derived field holds the name field's value followed
                // by string 77370.
                Assert.Equal(row.Values[name.Id].StoredValueLatest + T(77370), row.Values[derived.Id].StoredValueLatest);
            }
        }

        [Fact]
        public void ACollectionTemplateStopsOnItsFirstDatabaseSetting()
        {
            // Database settings are saved as XML in the hidden file culture (id 3052), and the
            // built-in templates set one before they add any table.
            DatabaseContext database = new MemoryDocuments().CreateEmptyDocument();
            DatabaseTemplate template = new DatabaseTemplate_ScaleModel();
            Assert.Throws<CultureNotFoundException>(() => template.ApplyTo(database, 2, 3));
            // The exception comes before any table is added, so the database stays empty.
            Assert.Empty(database.ListTables());
        }

        [Fact]
        public void TheCollectionTemplatesViewKeysAreTheIdentifiersOfTheirViewGroups()
        {
            // The traders' default view group is the ungrouped one, keyed by the separator alone.
            Table traders = InMemory.NewTable(new DatabaseContext(Guid.NewGuid()), "Traders");
            // A view of a table with no grouping uses the ungrouped view group.
            Assert.Equal(KitBase.Resources.DatabaseTemplateString_ViewKey_Separator, new View(traders).ViewGroup.Identifier);

            // A status view's key: the status field id in the key's GUID format, the separator and
            // the status row's stored value (GetStatusViewKey).
            Field status = traders.GetOrAddField(DatabaseTemplate_Collection_Base.FieldId_CollectionItems_Status);
            // For example, status field id "…", then the separator, then "row" gives the key for
            // the status value "row".
            string key = status.Id.ToString(KitBase.Resources.DatabaseTemplateString_ViewKey_GuidFormat) + KitBase.Resources.DatabaseTemplateString_ViewKey_Separator + "row";
            Assert.Equal(key, new ViewGroupListItem(status, "row").Identifier);
        }

        [Fact]
        public void TheStressTemplateBuildsItsTablesBeforeItsRandomDates()
        {
            DatabaseContext database = new MemoryDocuments().CreateEmptyDocument();
            // Random dates are stored in the hidden file culture (id 3052).
            Assert.Throws<CultureNotFoundException>(() => new DatabaseTemplate_StressTest(100).ApplyTo(database, 2, 3));

            // The three tables stand even though the run stopped at the random dates.
            Assert.Equal(3, database.ListTables().Count);
            Table root = database.ListTables().Select(item => database.GetTable(item.Id)).Single(table => table.Name == T(78296));
            Assert.Equal(6, root.TableRows.Count());
            Table main = database.ListTables().Select(item => database.GetTable(item.Id)).Single(table => table.Name == T(66037));
            Assert.Equal(9, main.AllFields.Count());
        }

        [Fact]
        public void WritingATemplateFileStopsOnItsFirstLine()
        {
            // The version number is written in the hidden file culture (id 3052).
            string path = temp.File("Stamps.kit2t");
            DatabaseContext database = new MemoryDocuments().CreateEmptyDocument();
            Assert.Throws<CultureNotFoundException>(() => new DatabaseTemplateWriter(database).WriteTemplateFile(path, 2, 3));
            // The file is created before the first line fails, so it exists but has no text.
            Assert.Equal("", File.ReadAllText(path));
        }
    }

    /// <summary>
    /// The template list, which reads the application's process-wide state.
    /// </summary>
    [Collection("Application folders")]
    public class TemplateListTests : ApplicationFolders
    {
        [Fact]
        public void TheBuiltInTemplatesAreListedModelTemplatesFirst()
        {
            // As the program starts: the data folders are not moved to the temporary-data folder.
            AppContext.instance = null;
            // A new registry reads the reset state, as a fresh start would.
            IReadOnlyList<DatabaseTemplate> templates = new DatabaseTemplateRegistry().Templates;
            Assert.IsType<DatabaseTemplate_ScaleModel>(templates[0]);
            Assert.IsType<DatabaseTemplate_DieCast>(templates[1]);
            Assert.IsType<DatabaseTemplate_CollectionOther>(templates[2]);
            Assert.IsType<ImageOrientationTemplate>(templates[3]);
            // The sample and the six stress-test templates are offered only in the temporary-data
            // mode.
            Assert.Equal(4, templates.Count);
        }
    }
}
