/*
 * Tests the storage of per-table settings, views and forms, row entry, relationships, table
 * renaming and deletion, database settings, the tab list and sync locations. The constructor backs
 * the database with an in-memory session and keeps that session. Tests write its Documents
 * dictionary to place saved documents, under keys such as "Item:", "Locked:" or "Linked:" plus the
 * table id, and read it to see what was stored. Several setters throw CultureNotFoundException
 * after they have already changed the in-memory value, so tests assert both the throw and the
 * value kept. The file-store test writes a real file in the temporary folder, closes it, reopens
 * it and reads the locations back.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using CymeNex.Database;
using CymeNex.Database.FieldDefinitions;
using CymeNex.Design.Form;
using CymeNex.Design.View;
using CymeNex.Sync;
using Support;
using Xunit;
using static Support.Tests.TestSupport;

namespace Support.Tests
{
    public class PerTableStorageTests : IDisposable
    {
        /// <summary>
        /// xUnit creates one instance per test and calls Dispose after it, so each test gets its
        /// own folder, and the folder is removed afterwards.
        /// </summary>
        private readonly TempFolder folder = new TempFolder();
        private MemorySession memory;
        private readonly DatabaseContext database;

        public PerTableStorageTests()
        {
            database = new DatabaseContext(Guid.NewGuid());
            // The out parameter hands back the session whose Documents the tests edit directly.
            database.Store = MemorySession.Create(out memory);
        }

        public void Dispose()
        {
            folder.Dispose();
        }

        private Table NewTable(string name)
        {
            Table table = database.CreateTable(name);
            // Every table starts with this one text field, which is why GetTableFields(false)[0]
            // is used as Title throughout.
            table.AddField(new FieldDefinition_Text(), "Title", "");
            return table;
        }

        // Table settings (ViewStore through ViewRepository)

        [Fact]
        public void TableSettingsAreKeptButSavingThemStopsAtTheHiddenCulture()
        {
            Table table = NewTable("Kits");
            // Every settings save writes the last-saved date first: its culture is id 3052.
            Assert.Throws<CultureNotFoundException>(() => table.AssociatedStorage.ArchivedFlag = true);
            // The flag setter threw, yet the settings document already exists under "Item:" and
            // the table's id.
            Assert.False(table.AssociatedStorage.IsActive);
            Assert.True(memory.Documents.ContainsKey("Item:" + table.Id));

            // The table properties are a copy until set back.
            IIdentifierProvider storage = table.AssociatedStorage.Storage;
            // GetSyncContext returns a copy. Changing it leaves the stored settings alone until
            // SetSyncContext is called, as the next read shows.
            ViewSettings properties = storage.GetSyncContext();
            properties.Layout = "Guide text";
            properties.ColumnCount = 7;
            Assert.Equal("", storage.GetSyncContext().Layout);
            // The setter throws after storing the values, so the later reads see the new layout
            // and column count.
            Assert.Throws<CultureNotFoundException>(() => storage.SetSyncContext(properties));
            Assert.Equal("Guide text", storage.GetSyncContext().Layout);
            Assert.Equal(7, storage.GetSyncContext().ColumnCount);

            // The default view of a view group is kept by group identifier.
            Guid viewId = Guid.NewGuid();
            Assert.Throws<CultureNotFoundException>(() => table.AssociatedStorage.SetIdByName(": ", viewId));
            // Group ": " now maps to viewId. An unknown or null group gives Guid.Empty rather than
            // throwing.
            Assert.Equal(viewId, table.AssociatedStorage.GetIdByName(": "));
            Assert.Equal(Guid.Empty, table.AssociatedStorage.GetIdByName("other"));
            Assert.Equal(Guid.Empty, table.AssociatedStorage.GetIdByName(null));
        }

        [Fact]
        public void ASavedTableSettingsDocumentIsReadOnFirstUse()
        {
            Table table = NewTable("Kits");
            // The document is placed before AssociatedStorage is first used, so it is read on
            // first access. Its attributes and its single alternate column id supply every value
            // asserted below.
            memory.Documents["Item:" + table.Id] = "<ViewData " + T(85570) + "=\"" + T(2762) + "\" " + T(85622) + "=\": \" "
                + T(85959) + "=\"Guide\" " + T(85795) + "=\"3\"><CombinedColumnsListIds><AlternateColumnId Id=\"Boxes\" />"
                + "</CombinedColumnsListIds></ViewData>";
            Assert.True(table.AssociatedStorage.IsActive);
            Assert.False(table.AssociatedStorage.ArchivedFlag);
            Assert.Equal(": ", table.AssociatedStorage.Group);
            ViewSettings properties = table.AssociatedStorage.Storage.GetSyncContext();
            Assert.Equal("Guide", properties.Layout);
            Assert.Equal(3, properties.ColumnCount);
            // The id of each AlternateColumnId element becomes an entry in FieldNames.
            Assert.Equal(new[] { "Boxes" }, properties.FieldNames);

            // A self-closed settings document keeps the settings of its attributes.
            Table other = NewTable("Decals");
            memory.Documents["Item:" + other.Id] = "<ViewData " + T(85959) + "=\"Guide\" />";
            // The read runs on a task with a 10-second wait. A reader that loops on a self-closed
            // element then fails the test instead of hanging it.
            var read = System.Threading.Tasks.Task.Run(() => other.AssociatedStorage.Storage.GetSyncContext().Layout);
            Assert.True(read.Wait(TimeSpan.FromSeconds(10)), "a self-closed settings document is read past its end");
            Assert.Equal("Guide", read.Result);
        }

        [Fact]
        public void ReferenceFieldsOfATableAreListedForTheAccessoryType()
        {
            Table parts = NewTable("Parts");
            Table kits = NewTable("Kits");
            Field title = parts.GetTableFields(false)[0];
            Field reference = kits.AddField(new FieldDefinition_Reference(parts, title, title), "Part", "");
            // Only the reference field is listed, not the Title text field.
            IReadOnlyList<IdentifierListItem> fields = kits.AssociatedStorage.Storage.GetIdentifiers(Guid.Empty);
            Assert.Single(fields);
            Assert.Equal(reference.Id, fields[0].Id);
        }

        // Views

        [Fact]
        public void SavingAViewIsRefusedForAnUnlicensedDatabase()
        {
            Table table = NewTable("Kits");
            View view = new View(table);
            // Because the save is refused, nothing is stored and ViewExists stays false.
            Assert.Throws<ReportDisabledException>(() => table.AssociatedStorage.SaveView(view));
            Assert.False(table.AssociatedStorage.ViewExists(view.Id));
        }

        // Forms

        [Fact]
        public void ATableWithoutASavedFormGetsABlankOne()
        {
            Table table = NewTable("Kits");
            Assert.False(table.AssociatedStorage.HasForm);
            // With no saved form, LoadForm builds one bound to the table with no fields and one
            // group.
            Form form = table.AssociatedStorage.LoadForm();
            Assert.Same(table, form.AssociatedTable);
            Assert.Empty(form.Fields);
            Assert.Single(form.Groups);
        }

        [Fact]
        public void SavingAFormStopsAtTheHiddenCulture()
        {
            Table table = NewTable("Kits");
            Form form = new Form(table);
            form.AddGroup("Details").AddField(table.GetTableFields(false)[0].Id);
            Assert.Throws<CultureNotFoundException>(() => table.AssociatedStorage.SaveForm(form));
        }

        [Fact]
        public void SavedFormsAndViewsAreNotReadPastTheHiddenGuidFormat()
        {
            Table table = NewTable("Kits");
            Guid viewId = Guid.NewGuid();
            // HasForm is true as soon as the "Locked:" document exists, before anything in it is
            // parsed. Views live under "Linked:", the table id and the view id.
            memory.Documents["Locked:" + table.Id] = "<Form _tableId=\"" + table.Id + "\"><Groups><Group Name=\"Details\" /></Groups></Form>";
            memory.Documents["Linked:" + table.Id + ":" + viewId] = "<" + ViewXmlWriter.ViewElementName + " />";
            Assert.True(table.AssociatedStorage.HasForm);
            // Every id in these documents is read with the format of id 8457.
            Assert.Throws<FormatException>(() => table.AssociatedStorage.LoadForm());
            // Loading a view fails in the same way as loading the form.
            Assert.Throws<FormatException>(() => table.AssociatedStorage.LoadView(viewId));
        }

        [Fact]
        public void FormLayoutRulesHoldForFieldsAndGroups()
        {
            Table table = NewTable("Kits");
            Guid titleId = table.GetTableFields(false)[0].Id;
            Form form = new Form(table);
            // An id that is not a field of the table gives null rather than an exception.
            Assert.Null(form.AddField(Guid.NewGuid()));
            Assert.NotNull(form.AddField(titleId));
            // A field already placed on the form cannot be added to a group as well.
            Assert.Throws<ApplicationException>(() => form.AddGroup("Details").AddField(titleId));

            // Once "Details" and these nine groups exist, the next AddGroup is refused.
            for (int i = 1; i < 10; i++) form.AddGroup("Group " + i);
            Assert.Throws<ReportDisabledException>(() => form.AddGroup("One too many"));
        }

        [Fact]
        public void AFormGroupNeedsANameOfAtMost32Characters()
        {
            Table table = NewTable("Kits");
            Form form = new Form(table);
            // AddGroup accepts a blank name. Only Validate rejects it, and it also rejects names
            // over 32 characters.
            FormGroup group = form.AddGroup(" ");
            Assert.Throws<ReportDisabledException>(() => form.Validate());
            group.Name = new string('n', 33);
            Assert.Throws<ReportDisabledException>(() => form.Validate());
            group.Name = new string('n', 32);
            form.Validate();
        }

        [Fact]
        public void ANewRecordTakesCopiedPresetAndDefaultValuesInThatOrder()
        {
            Table table = NewTable("Kits");
            Field title = table.GetTableFields(false)[0];
            Field notes = table.AddField(new FieldDefinition_Text(), "Notes", "");
            Field maker = table.AddField(new FieldDefinition_Text(), "Maker", "");
            Row source = table.AddRow();
            source.AddValueUpdate(title, DateTime.UtcNow, "Spitfire");
            source.AddValueUpdate(notes, DateTime.UtcNow, "Boxed");

            // Guid.Empty as the row id makes this a form for a new record.
            RowEntryForm form = new RowEntryForm(table, Guid.Empty);
            // Title is added with a last argument of true and Notes with false. The copy source
            // therefore fills Title, while Notes takes its default even though the source row
            // holds "Boxed".
            form.AddField(title.Id, 3, false, true);
            form.AddField(notes.Id, 3, false, false);
            form.AddField(maker.Id);
            form.FieldDefaultRules.Register(notes.Id, new DefaultValueSource("None"));
            form.PresetFieldId = maker.Id;
            form.PresetFieldValue = "Airfix";
            form.ActiveCopySource = new DuplicateCopySource(source.Id);

            // The three fields show the three sources in turn: copied "Spitfire", default "None"
            // and preset "Airfix".
            Assert.Equal("Spitfire", form.ResolveFieldValue(form.FindField(title.Id), 0));
            Assert.Equal("None", form.ResolveFieldValue(form.FindField(notes.Id), 0));
            Assert.Equal("Airfix", form.ResolveFieldValue(form.FindField(maker.Id), 0));
            // A duplicate copy source does not count as copying to an accessory.
            Assert.False(form.IsCopyingToAccessory);

            // An existing record shows its own values.
            RowEntryForm edit = new RowEntryForm(table, source.Id);
            edit.AddField(notes.Id);
            // The form has no defaults here, and the stored value is shown.
            Assert.Equal("Boxed", edit.ResolveFieldValue(edit.FindField(notes.Id), 0));
        }

        [Fact]
        public void AccessoryAndOtherTableSourcesCopyOnlyTheirFields()
        {
            Table kits = NewTable("Kits");
            Table wishes = NewTable("Wishes");
            Field kitTitle = kits.GetTableFields(false)[0];
            Field wishTitle = wishes.GetTableFields(false)[0];
            Row wish = wishes.AddRow();
            wish.AddValueUpdate(wishTitle, DateTime.UtcNow, "Lancaster");

            RowEntryForm form = new RowEntryForm(kits, Guid.Empty);
            // The field is created with a last argument of true, and the accessory source applies
            // to it.
            FormField field = form.CreateField(kitTitle.Id, 3, false, false, true);
            form.ActiveCopySource = new AccessoryCopySource(Guid.NewGuid());
            Assert.True(form.IsCopyingToAccessory);
            Assert.True(form.ActiveCopySource.IsApplicable(field));

            // A field of another table matches by name and type.
            TableFieldSource other = new TableFieldSource(wishes, wish.Id);
            Assert.True(other.IsApplicable(field));
            // Both tables have a text field named "Title", so the wish row's value is read into
            // the kits field.
            Assert.Equal("Lancaster", other.ReadValue(kits, field));
            // Without a row id, the other-table source does not apply.
            Assert.False(new TableFieldSource(wishes, Guid.Empty).IsApplicable(field));
        }

        [Fact]
        public void ATableWithoutAFormIsViewedThroughAllItsFields()
        {
            Table table = NewTable("Kits");
            table.AddField(new FieldDefinition_Text(), "Notes", "");
            View view = new ViewFactory().GetViewForTable(table);
            // The view has one column per field: Title and Notes.
            Assert.Equal(2, view.ViewColumns.Count);
        }

        [Fact]
        public void TablesReferringToATableAreFound()
        {
            Table parts = NewTable("Parts");
            Table kits = NewTable("Kits");
            Field title = parts.GetTableFields(false)[0];
            Field reference = kits.AddField(new FieldDefinition_Reference(parts, title, title), "Part", "");
            // The relationship is recorded on the referenced table, Parts, and not on the
            // referring table, Kits.
            RelationshipInfo relationship = Assert.Single(parts.Relationships);
            Assert.Same(reference, relationship.RelationField);
            Assert.Same(kits, relationship.SecondTable);
            Assert.Empty(kits.Relationships);
        }

        // Tables: rename, delete, undelete

        [Fact]
        public void ATableIsRenamedDeletedAndUndeleted()
        {
            Table table = NewTable("Kits");
            NewTable("Parts");
            table.AddNameUpdate("Models");
            Assert.Equal("Models", table.Name);
            // "parts" differs from the existing "Parts" only in case, and it is refused.
            Assert.Throws<ReportDisabledException>(() => table.AddNameUpdate("parts"));

            table.AddDeletedFlagUpdate(true);
            Assert.True(table.IsDeleted);
            // A deleted table moves from ListTables to ListDeletedTables. Clearing the flag lists
            // it again.
            Assert.DoesNotContain(database.ListTables(), item => item.Id == table.Id);
            Assert.Contains(database.ListDeletedTables(), item => item.Id == table.Id);

            table.AddDeletedFlagUpdate(false);
            Assert.Contains(database.ListTables(), item => item.Id == table.Id);
        }

        // Database settings

        [Fact]
        public void DatabaseSettingsAreReadBackButSavingStopsAtTheHiddenCulture()
        {
            // The "Input" document holds the database settings, so a second context on the same
            // store reads them from there.
            memory.Documents["Input"] = "<" + T(86867) + " " + T(86856) + "=\"About\" " + T(86908) + "=\"Guide\" />";
            DatabaseContext reopened = new DatabaseContext(Guid.NewGuid());
            reopened.Store = database.Store;
            Assert.Equal("About", reopened.Settings.Description);
            Assert.Equal("Guide", reopened.Settings.DatabaseGuide);

            Assert.Throws<CultureNotFoundException>(() => reopened.Settings.Description = "Changed");
            // The setter threw after changing the in-memory value, so the new description is kept.
            Assert.Equal("Changed", reopened.Settings.Description);
        }

        [Fact]
        public void TabListHoldsTheMainTablesOnly()
        {
            Table main = NewTable("Kits");
            Table other = NewTable("Parts");
            // Both setters throw after their change takes effect, as the tab list below shows.
            Assert.Throws<CultureNotFoundException>(() => main.AssociatedStorage.IsActive = true);
            Assert.Throws<CultureNotFoundException>(() => database.Settings.DefaultTabId = main.Id);

            IReadOnlyList<TabItem2> tabs = database.Settings.TabList;
            // The tab list starts with a Guid.Empty entry and then holds only active tables. Parts
            // was never activated, so it is absent.
            Assert.Equal(2, tabs.Count);
            Assert.Equal(Guid.Empty, tabs[0].Id);
            Assert.Equal(main.Id, tabs[1].Id);
            Assert.Equal("Kits", database.Settings.DefaultTabName);

            Assert.Throws<CultureNotFoundException>(() => database.Settings.DefaultTabId = other.Id);
            // Parts is not in the tab list, and the default tab name falls back to a fixed text.
            Assert.Equal(T(87068), database.Settings.DefaultTabName);
        }

        // Sync locations

        [Fact]
        public void SyncLocationNamesMustDifferIgnoringCaseAndSpaces()
        {
            SyncLocation laptop = new SyncLocation("Laptop", "/data/laptop", true, false, false, false);
            database.Options.AddLocation(laptop);
            // " laptop " equals "Laptop" once spaces are trimmed and case is ignored.
            Assert.Throws<ReportDisabledException>(() => database.Options.AddLocation(new SyncLocation(" laptop ", "/other", true, false, false, false)));

            // A replaced location may keep its own name.
            SyncLocation moved = new SyncLocation("LAPTOP", "/data/moved", true, false, false, false);
            // The replaced location is left out of the name check, so "LAPTOP" is accepted in its
            // place.
            database.Options.ReplaceLocation(laptop, moved);
            Assert.Equal("/data/moved", Assert.Single(database.Options.Locations).LocationFullPath);

            database.Options.RemoveLocation(moved);
            DatabaseContext reopened = new DatabaseContext(Guid.NewGuid());
            reopened.Store = database.Store;
            // A context opened on the same store sees no locations, so the removal was stored and
            // not only held in memory.
            Assert.Empty(reopened.Options.Locations);
        }

        // The database file store

        [Fact]
        public void OnTheDatabaseFileSyncLocationsAreSavedAndReadBack()
        {
            string path = folder.File("db.kit");
            DatabaseContext onFile = new DatabaseContext(Guid.NewGuid());
            // CreateNew makes the file. Disposing the context closes it, so Append can open it
            // again.
            onFile.Store = new FileStore(path, FileStore.Mode.CreateNew);
            onFile.Options.AddLocation(new SyncLocation("Laptop", "/data/laptop", true, false, true, false));
            onFile.Options.AddLocation(new SyncLocation("Backup", "/data/backup", false, true, false, true));
            onFile.Dispose();

            DatabaseContext reopened = new DatabaseContext(Guid.NewGuid());
            reopened.Store = new FileStore(path, FileStore.Mode.Append);
            IReadOnlyList<SyncLocation> locations = reopened.Options.Locations;
            Assert.Equal(2, locations.Count);
            // Backup comes back first although it was added second.
            Assert.Equal("Backup", locations[0].Name);
            Assert.Equal("/data/backup", locations[0].LocationFullPath);
            // The asserts fix the order of the four flags in the constructor: database settings,
            // table settings, forms and views. For example, Backup's (false, true, false, true)
            // reads back database settings false and table settings true.
            Assert.False(locations[0].SynchroniseDatabaseSettings);
            Assert.True(locations[0].SynchroniseTableSettings);
            Assert.True(locations[1].SynchroniseForms);
            Assert.False(locations[1].SynchroniseViews);
            reopened.Dispose();
        }
    }
}
