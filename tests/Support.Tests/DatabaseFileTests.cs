/*
 * Exercises the code that surrounds a database file: replay of command lines, the message log, the
 * settings and mobile-options files, the recent-databases list, the development folder switch, the
 * log writer, database creation, the file store and command-file reader, attachments, value edits
 * and the unlicensed row limit. The file tests run in the "Application folders" xUnit collection,
 * so they do not run in parallel with other tests in that collection. Each test gets its own
 * ApplicationFolders and TempFolder, which are disposed afterwards. Settings files are written
 * through AppContext.Instance.LogStorage before the singleton that reads them is first touched in
 * the test. Several tests assert the exception raised at the first formatting step, then check
 * what had already been kept or written.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using CymeNex.Database;
using CymeNex.Database.FieldDefinitions;
using CymeNex.Design.View;
using Support;
using Xunit;
using static Support.Tests.TestSupport;

namespace Support.Tests
{
    public class CommandLineTests
    {
        /// <summary>
        /// The subclass lets the test call ExecuteCommand; each Run replays one line against a new
        /// DatabaseContext with no store, passing null as the third argument.
        /// </summary>
        class Replayer : CommandApplier
        {
            public void Run(string line) { ExecuteCommand(line, new DatabaseContext(Guid.NewGuid()), null); }
        }

        [Fact]
        public void FlagsRoundTripAndOtherTextReadsAsFalse()
        {
            // FormatBool(true) gives T(2762), and ParseBool accepts only what FormatBool writes.
            Assert.Equal(T(2762), CommandFormat.FormatBool(true));
            Assert.True(CommandFormat.ParseBool(CommandFormat.FormatBool(true)));
            Assert.False(CommandFormat.ParseBool(CommandFormat.FormatBool(false)));
            // "1", which the check box stores for ticked, reads here as false.
            Assert.False(CommandFormat.ParseBool("1"));
        }

        [Theory]
        [InlineData("", 84468)]
        [InlineData("H|x", 84463)]
        [InlineData("nosuchcommand|x", 83541)]
        [InlineData("T84436", 83529)]
        public void ReplayRefusesMalformedLines(string line, int messageId)
        {
            // Attribute arguments must be constants, so the command words are put in at run time;
            // the replacement of "H" runs on every line, but only the second line holds a capital
            // H.
            line = line.Replace("H", T(43601)).Replace("T84436", T(84436));
            var e = Assert.Throws<ApplicationException>(() => new Replayer().Run(line));
            // Each malformed form is refused with its own message: an empty line, the header word
            // with a value, an unknown command, and a line that holds only T(84436).
            Assert.StartsWith(T(messageId), e.Message);
        }

        [Fact]
        public void FieldDefinitionPairsSkipBlankFieldsAndNeedOneSeparator()
        {
            var replayer = new Replayer();
            // The two blank entries give no pairs, and no exception is thrown, so "c", which has
            // no separator, is not parsed when 1 is passed.
            Assert.Empty(replayer.ParseFieldValues(new[] { "c", " ", "" }, 1));
            // A field with two separators is refused.
            var e = Assert.Throws<ApplicationException>(() => replayer.ParseFieldValues(new[] { "a=b=c" }, 0));
            Assert.Equal(T(83504), e.Message);
        }
    }

    public class MessageLogTests
    {
        [Fact]
        public void AnErrorLineSetsTheFlagUntilTheLogIsCleared()
        {
            var log = new MessageLog();
            // A plain line is followed by T(16094) and does not set the error flag.
            log.AppendLine("a");
            Assert.False(log.HasErrors);
            log.AppendError("b");
            Assert.True(log.HasErrors);
            // An error line gets T(16562) before its text and T(16094) after it, so the two lines
            // join as shown.
            Assert.Equal("a" + T(16094) + T(16562) + "b" + T(16094), log.LogText);
            // Clear empties the text and resets the error flag together.
            log.Clear();
            Assert.False(log.HasErrors);
            Assert.Equal("", log.LogText);
        }
    }

    [Collection("Application folders")]
    public class DatabaseFileTests : IDisposable
    {
        readonly ApplicationFolders folders = new ApplicationFolders();
        readonly TempFolder temp = new TempFolder();

        /// <summary>
        /// Disposed in reverse order of construction, so the temp folder goes before the
        /// application folders are reset.
        /// </summary>
        public void Dispose()
        {
            temp.Dispose();
            folders.Dispose();
        }

        /// <summary>
        /// Each child is an element name with alternating attribute name and value pairs; an
        /// odd-length pair array indexes past its end.
        /// </summary>
        static void WriteXml(StreamWriter stream, string root, params (string element, string[] attributes)[] children)
        {
            using (XmlWriter w = XmlWriter.Create(stream))
            {
                w.WriteStartElement(root);
                foreach (var child in children)
                {
                    // A child with a null element writes its attributes onto the root, so it must
                    // come first: XmlWriter allows attributes only directly after a start element.
                    if (child.element != null)
                        w.WriteStartElement(child.element);
                    for (int i = 0; i < child.attributes.Length; i += 2)
                        w.WriteAttributeString(child.attributes[i], child.attributes[i + 1]);
                    if (child.element != null)
                        w.WriteEndElement();
                }
                // With no children, the root is written self-closed, which
                // TheRecentListKeepsTenPathsNewestFirstAndIsReadBack relies on.
                w.WriteEndElement();
            }
        }

        [Fact]
        public void OptionsAreReadFromTheLocalSettingsFile()
        {
            string yes = T(2762), no = T(2760);
            // The file named by T(112846) must exist before ApplicationOptions.Instance is first
            // read below.
            using (var file = AppContext.Instance.LogStorage.CreateTextWriter(T(112846)))
                WriteXml(file, SettingsXmlWriter.RootElementName,
                    (null, new[] { SettingsXmlWriter.VersionAttributeName, "", SettingsXmlWriter.FlagAttributeName, yes }),
                    (SettingsXmlWriter.ColoursElementName, new[] { SettingsXmlWriter.WidthAttributeName, "13", SettingsXmlWriter.HeightAttributeName, "7", SettingsXmlWriter.ScaleAttributeName, "2" }),
                    (SettingsXmlWriter.GeneralElementName, new[] { SettingsXmlWriter.PathAttributeName, "1234", SettingsXmlWriter.EnabledAttributeName, no }),
                    (SettingsXmlWriter.SynchroniseElementName, new[] { SettingsXmlWriter.SynchroniseModeAttributeName, "1235", SettingsXmlWriter.SynchroniseViewsAttributeName, no }),
                    (SettingsXmlWriter.FormsElementName, new[] { SettingsXmlWriter.ShowHiddenAttributeName, no, SettingsXmlWriter.LabelAttributeName, "de" }));

            var options = ApplicationOptions.Instance;
            Assert.True(options.AutoSaveEnabled);
            // The pairing follows the code, not the names: the Colours width, height and scale of
            // 13, 7 and 2 read as FontSize, CellPadding and BorderWidth.
            Assert.Equal(new uint[] { 13, 7, 2 }, new[] { options.FontSize, options.CellPadding, options.BorderWidth });
            // The General path attribute "1234" reads as ListenPort, and the Synchronise mode
            // "1235" reads as RetryCount.
            Assert.Equal(1234, options.ListenPort);
            // 49051 is not in the file, so it comes from the options' own defaults.
            Assert.Equal(49051, options.SecondaryPort);
            Assert.False(options.ShowHiddenTables);
            Assert.Equal(1235, options.RetryCount);
            Assert.False(options.SynchroniseViews);
            Assert.True(options.SynchroniseForms);
            Assert.False(options.ShowTips);
            Assert.Equal("de", options.Language);
            // The size read from the file is among the offered font sizes.
            Assert.Contains(13u, options.FontSizeOptions);

            var mobileFile = AppContext.Instance.LogStorage.CreateTextWriter(T(112989));
            using (mobileFile)
                WriteXml(mobileFile, MobileOptionsWriter.RootElementName,
                    (null, new[] { MobileOptionsWriter.EnabledAttributeName, yes }),
                    (MobileOptionsWriter.SettingsElementName, new[] { MobileOptionsWriter.PortAttributeName, "50000", MobileOptionsWriter.SyncFormsAttributeName, no }));
            // The mobile options are read from their own file, named by T(112989).
            Assert.True(MobileOptions.Instance.Enabled);
            Assert.Equal(50000, MobileOptions.Instance.Port);
            Assert.False(MobileOptions.Instance.SynchroniseForms);
        }

        [Fact]
        public void SavingOptionsStopsOnTheHiddenNumberCulture()
        {
            // Only the shared options may be saved.
            Assert.Throws<ApplicationException>(() => ApplicationOptions.CreateUnshared().Save());
            // Numbers in the settings files are written in a culture whose name is hidden (id 3052).
            Assert.Throws<CultureNotFoundException>(() => ApplicationOptions.Instance.Save());
        }

        [Fact]
        public void AnUnknownElementInTheOptionsFileIsReported()
        {
            using (var file = AppContext.Instance.LogStorage.CreateTextWriter(T(112846)))
                WriteXml(file, SettingsXmlWriter.RootElementName, ("other", new string[0]));
            // Reading the singleton throws at once; the unknown element is named in the inner
            // message after T(86710).
            var e = Assert.Throws<ApplicationException>(() => ApplicationOptions.Instance);
            Assert.Equal(T(112895), e.Message);
            Assert.StartsWith(T(86710) + "other", e.InnerException.Message);
        }

        [Fact]
        public void TheRecentListKeepsTenPathsNewestFirstAndIsReadBack()
        {
            var recent = new RecentDatabases();
            // Eleven paths, 0 to 10, are promoted; the list keeps ten, so "/db/0" falls off.
            for (int i = 0; i <= 10; i++)
                recent.Promote("/db/" + i);
            // This matches "/db/3" without regard to case or surrounding space and moves it to the
            // front under the new spelling; had it counted as new, "/db/1" would have dropped
            // instead.
            recent.Promote(" /DB/3");
            // Removing "/db/10" leaves nine entries.
            recent.Remove("/db/10");

            var expected = new[] { " /DB/3", "/db/9", "/db/8", "/db/7", "/db/6", "/db/5", "/db/4", "/db/2", "/db/1" };
            Assert.Equal(expected, recent.Items.Select(r => r.FullPath));
            // A new instance reads the same nine back, so each change is saved as it is made.
            Assert.Equal(expected, new RecentDatabases().Items.Select(r => r.FullPath));
            // Name is the last path segment: "/db/9" gives "9".
            Assert.Equal("9", recent.Items[1].Name);

            // A self-closed list has no end tag; it is read as an empty list.
            using (var file = AppContext.Instance.LogStorage.CreateTextWriter(T(112926)))
                WriteXml(file, RecentDatabasesXmlWriter.RootElementName);
            // The read runs on a task with a timeout, so a reader that never finishes fails the
            // test instead of hanging the run.
            var read = System.Threading.Tasks.Task.Run(() => new RecentDatabases().Items.Count);
            Assert.True(read.Wait(TimeSpan.FromSeconds(10)), "a self-closed recent list is read past its end");
            Assert.Equal(0, read.Result);
        }

        [Fact]
        public void TheDevelopmentSwitchMovesTheDataFoldersOnce()
        {
            string basePath = AppContext.Instance.BasePath;
            TempFolderState.EnsureTempFolder();
            // The second call changes nothing: the suffix is added once, not twice.
            TempFolderState.EnsureTempFolder();
            Assert.True(TempFolderState.IsTempFolderCreated);
            Assert.Equal(basePath + "_DEV__TEMP", AppContext.Instance.BasePath);
            Assert.EndsWith(basePath + "_DEV__TEMP" + Path.DirectorySeparatorChar, TempFolderState.LogDirectory);
            Assert.EndsWith(basePath + "_DEV__TEMP" + Path.DirectorySeparatorChar, TempFolderState.DataDirectory);
        }

        [Fact]
        public void TheLogStopsOnTheHiddenGuidFormat()
        {
            // The log file is named with the GUID format (id 8457) before it is opened.
            Assert.Throws<FormatException>(() => LogWriter.Current);
            // The log directory is still empty, so the failure comes before any file is created.
            Assert.Empty(Directory.GetFiles(LogWriter.LogDirectory));
        }

        [Fact]
        public void ANewDatabaseIsCheckedBeforeItsFolderIsMade()
        {
            Assert.Throws<ReportDisabledException>(() => new DatabaseCreation(temp.FolderPath, " ").CreateEmptyDocument());
            // A blank name and a 51-character name are both refused before any path is worked out.
            Assert.Throws<ReportDisabledException>(() => new DatabaseCreation(temp.FolderPath, new string('a', 51)).CreateEmptyDocument());

            var creation = new DatabaseCreation(temp.FolderPath, "Cars");
            string folder = temp.File("Cars") + Path.DirectorySeparatorChar;
            Assert.Equal(folder, creation.DatabaseFolder);
            Assert.Equal(folder + "Cars" + T(84731), creation.DatabaseFilePath);
            // The folder must lie in a known document location; the path forms that count as one
            // are hidden (ids 83634, 10585), so no folder qualifies here.
            var e = Assert.Throws<ReportDisabledException>(() => creation.CreateEmptyDocument());
            Assert.Equal(T(84816) + folder, e.Message);
            // The refused creation leaves no folder behind.
            Assert.False(Directory.Exists(folder));
        }

        [Fact]
        public void TheDatabaseFileIsCreatedOnceAndReopenedForAppending()
        {
            string path = temp.File("db" + T(84731));
            using (var store = new FileStore(path, FileStore.Mode.CreateNew))
            {
                // The id of a new database is its first line; writing it stops on the culture (id 3052).
                Assert.Throws<CultureNotFoundException>(() => new DatabaseContext(Guid.NewGuid(), store));
            }
            // The file exists but stays empty, since the failure comes before anything is written.
            Assert.Equal(0, new FileInfo(path).Length);
            // CreateNew refuses a file that already exists, even an empty one.
            Assert.Throws<ReportDisabledException>(() => new FileStore(path, FileStore.Mode.CreateNew));

            File.WriteAllText(path, "first\n");
            using (var store = new FileStore(path, FileStore.Mode.Append))
                store.WriteLine("second");
            Assert.Equal(new[] { "first", "second" }, File.ReadAllLines(path));
        }

        [Fact]
        public void SettingsCommandsAndDocumentationLieBesideTheDatabaseFile()
        {
            string path = temp.File("db" + T(84731));
            using (var store = new FileStore(path, FileStore.Mode.CreateNew))
            {
                // Writes through each opener; HasSettings follows the output writer and HasLog
                // follows the log writer.
                using (var w = store.OpenOutputWriter()) w.Write("settings");
                using (var w = store.OpenDefaultWriter()) w.Write("locations");
                using (var w = store.OpenLogWriter()) w.Write("documentation");
                Assert.True(store.HasSettings);
                Assert.True(store.HasLog);
                // The input reader gives back what the output writer wrote, and the default reader
                // gives back what the default writer wrote.
                using (var r = store.OpenInputReader()) Assert.Equal("settings", r.ReadToEnd());
                using (var r = store.OpenDefaultReader()) Assert.Equal("locations", r.ReadToEnd());
                Assert.StartsWith(temp.FolderPath + Path.DirectorySeparatorChar + T(84531), store.OutputFilePath);
                // The log writer's text lands in OutputFilePath, a file beside the database that
                // begins with T(84531).
                Assert.Equal("documentation", File.ReadAllText(store.OutputFilePath));
            }
        }

        [Fact]
        public void ReopeningReadsTheHeaderFirst()
        {
            string path = temp.File("db" + T(84731));
            var reader = new CommandFileReader();
            var progress = new List<int>();
            // The callback records every progress value it is given and returns false each time.
            DelegateHolder.IntMatcher report = p => { progress.Add(p); return false; };

            File.WriteAllText(path, "");
            // An empty file has no header, so no id can be read.
            Assert.Equal(T(83995), Assert.Throws<ApplicationException>(() => reader.ReadDatabaseId(path)).Message);

            File.WriteAllText(path, T(84436) + "|x\n");
            // A first line that does not start with T(43601) gets the same refusal.
            Assert.Equal(T(83995), Assert.Throws<ApplicationException>(() => reader.OpenForAppend(path, null, report)).Message);

            // A right header stops on the hidden GUID format (id 8457); the file is not reopened.
            File.WriteAllText(path, T(43601) + "|" + Guid.NewGuid() + "\n");
            Assert.Throws<FormatException>(() => reader.OpenForAppend(path, LicenseManager.Instance, report));
            // Progress was reported twice, both times at 0, before the failure.
            Assert.Equal(new[] { 0, 0 }, progress);

            Guid id;
            // With a callback that is true above 0, the read stops with a ReportException carrying
            // T(84091).
            Assert.Equal(T(84091), Assert.Throws<ReportException>(() => reader.ReadCommandsWithId(path, p => p > 0, out id)).Message);

            // Another database's file is read only as UTF-8.
            var db = new DatabaseContext(Guid.NewGuid());
            // A source opened as Latin-1 is refused with T(84172) before its lines are applied,
            // while the read-only store goes on and fails on the same format step.
            Assert.Equal(T(84172), Assert.Throws<ApplicationException>(() => reader.ApplyCommandFile(db, new Latin1File(path), report)).Message);
            Assert.Throws<FormatException>(() => reader.ApplyCommandFile(db, new ReadOnlyFileStore(path), report));
        }

        /// <summary>
        /// A file source that opens its text as Latin-1 and has no attachment data.
        /// </summary>
        class Latin1File : IFileSource
        {
            readonly string path;
            public Latin1File(string path) { this.path = path; }
            public StreamReader OpenTextReader() { return new StreamReader(path, System.Text.Encoding.Latin1); }
            public IBinaryDataSource GetBinaryData(Guid tableId, Guid rowId) { return null; }
        }

        [Fact]
        public void AnAttachmentIsReadFromItsFileAndItsCopyStopsOnTheHiddenGuidFormat()
        {
            string source = temp.File("photo.jpg");
            // A path with no file behind it is refused when the attachment is constructed.
            Assert.Throws<ApplicationException>(() => new FileAttachment(source));
            File.WriteAllBytes(source, new byte[] { 1, 2, 3 });
            var attachment = new FileAttachment(source);
            Assert.Equal("photo.jpg", attachment.FileName);
            using (var r = attachment.OpenReader())
                Assert.Equal(new byte[] { 1, 2, 3 }, r.ReadBytes(10));

            var db = new DatabaseContext(Guid.NewGuid());
            Table table = db.GetOrAddTable(Guid.NewGuid());
            Row row = table.GetOrAddRow(Guid.NewGuid());
            // As when the database file is read: the attachment is known, its data stays in the file store.
            RowAttachment replayed = row.GetOrAddAttachment(Guid.NewGuid(), null);
            db.Store = new FileStore(temp.File("db" + T(84731)), FileStore.Mode.CreateNew);
            // The copy's folder is named after the formatted ids (id 8457).
            var e = Assert.Throws<ApplicationException>(() => row.AddAttachment(attachment));
            // The format failure reaches the caller wrapped in an ApplicationException.
            Assert.IsType<FormatException>(e.InnerException);
            // The failed add leaves the list as it was, holding only the replayed attachment.
            Assert.Equal(new[] { replayed }, row.GetAttachments(false));
            // Exporting the replayed attachment fails on the same format step.
            Assert.Throws<FormatException>(() => new AttachmentExporter(db).ExportAttachment(table.Id, row.Id, replayed.Id));
            db.Dispose();
        }

        [Fact]
        public void AnEditedValueIsKeptAndItsCommandStopsOnTheHiddenCulture()
        {
            var db = new DatabaseContext(Guid.NewGuid());
            Table table = InMemory.NewTable(db, "Parts");
            Field name = InMemory.NewField(table, new FieldDefinition_Text(), "Name");
            Row row = InMemory.NewRow(table);
            db.Store = new FileStore(temp.File("db" + T(84731)), FileStore.Mode.CreateNew);

            // The value is kept with its given time, then its command is written: that stops on
            // the culture (id 3052).
            var edited = new DateTime(2001, 2, 3, 4, 5, 6, DateTimeKind.Utc);
            Assert.Throws<CultureNotFoundException>(() => row.AddValueUpdate(name, edited, "Wheel"));
            // The value is already kept even though writing its command threw.
            Assert.Equal("Wheel", row.Values[name.Id].StoredValueLatest);
            // The same value again records and writes nothing.
            row.AddValueUpdate(name, DateTime.UtcNow, "Wheel");
            // Only one update exists and it keeps the given time, so an equal value is caught
            // before anything is recorded or written.
            Assert.Equal(edited, Assert.Single(row.Values[name.Id].Updates).Timestamp);
            db.Dispose();
        }

        [Fact]
        public void AnUnlicensedDatabaseRefusesThe31stRow()
        {
            // No licence key is stored, so the licence does not allow editing; a malformed key is
            // refused before anything is saved.
            Assert.False(LicenseManager.Instance.IsValid);
            Assert.False(((IEditPermission)LicenseManager.Instance).CanEdit);
            string message;
            Assert.Throws<ReportDisabledException>(() => LicenseManager.Instance.ActivateKeys(new[] { "1234" }, out message));
            // The refused activation leaves the default database path empty.
            Assert.Equal("", ApplicationOptions.Instance.DefaultDatabasePath);
            Assert.False(LicenseManager.Instance.IsValid);

            var db = new DatabaseContext(Guid.NewGuid());
            Table full = db.GetOrAddTable(Guid.NewGuid());
            Table below = db.GetOrAddTable(Guid.NewGuid());
            // One table gets 30 rows and the other 29; GetOrAddRow adds them before any store or
            // link is set.
            for (int i = 0; i < 30; i++)
                full.GetOrAddRow(Guid.NewGuid());
            for (int i = 0; i < 29; i++)
                below.GetOrAddRow(Guid.NewGuid());
            db.Store = new FileStore(temp.File("db" + T(84731)), FileStore.Mode.CreateNew);
            // Setting Link does not make the database linked, since the licence is not valid.
            db.Link = LicenseManager.Instance;

            Assert.False(db.IsLinked);
            // A 31st row is refused and the count stays at 30.
            Assert.Throws<ReportDisabledException>(() => full.AddRow());
            Assert.Equal(30, full.TableRows.Count());
            // The 30th row passes the licence check; writing its command stops on the culture (id 3052).
            Assert.Throws<CultureNotFoundException>(() => below.AddRow());
            // The 30th row is added before its command write fails, so both tables end at 30 rows.
            Assert.Equal(30, below.TableRows.Count());
            db.Dispose();
        }
    }
}
