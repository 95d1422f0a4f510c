/*
 * Exercises the in-memory data model: tables, fields and rows with their value histories, the
 * field-definition registry, the per-type conversion and comparison rules, reference and
 * calculated fields, and views with filters and sorting. Each test class holds a DatabaseContext
 * made with a fresh id and no store. Tables, fields and rows are built through the InMemory
 * helpers, and values are read back through Values[field.Id] as StoredValueLatest or
 * DisplayValueLatest. Several expectations are built from T(n) strings rather than literal text.
 * Some assertions pin the exception that the code raises at the point where it formats or checks a
 * value.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using CymeNex.Database;
using CymeNex.Database.FieldDefinitions;
using CymeNex.Database.FieldDefinitions.Calculated;
using CymeNex.Design.View;
using Support;
using Xunit;
using static Support.Tests.TestSupport;

namespace Support.Tests
{
    /// <summary>
    /// xUnit makes a new instance for each test, so each test starts with its own empty db and
    /// tables from one test never meet another's.
    /// </summary>
    public class TableAndFieldTests
    {
        /// <summary>
        /// No store is given, so only paths that do not write commands can run;
        /// ChangesNeedAnOpenStore relies on that.
        /// </summary>
        readonly DatabaseContext db = new DatabaseContext(Guid.NewGuid());

        [Fact]
        public void TableHoldsFieldsAndRowsWithTheirLatestValues()
        {
            Table table = InMemory.NewTable(db, "Parts");
            Field name = InMemory.NewField(table, new FieldDefinition_Text(), "Name");
            Field notes = InMemory.NewField(table, new FieldDefinition_Memo(), "Notes");
            // NewRow takes (field, value) pairs, so this row starts with a value for both fields.
            Row row = InMemory.NewRow(table, (name, "Wheel"), (notes, "line one"));
            // The update is dated a second after the value set at creation, so the row's Name
            // history holds two entries and the newer text is the latest.
            row.ApplyValueUpdate(name, Guid.NewGuid(), DateTime.UtcNow.AddSeconds(1), "Big wheel");

            Assert.Equal("Parts", table.Name);
            // Names are sorted before comparing, so the test does not depend on the order in which
            // the table returns its fields.
            Assert.Equal(new[] { "Name", "Notes" }, table.GetTableFields(false).Select(f => f.Name).OrderBy(n => n));
            Assert.Equal("Big wheel", table.GetTableRow(row.Id).Values[name.Id].DisplayValueLatest);
            Assert.Equal(2, row.Values[name.Id].Updates.Count());
            // The field is added after the row exists, yet indexing the row's values by its id
            // still gives a Value, whose display is empty.
            Assert.Equal("", row.Values[InMemory.NewField(table, new FieldDefinition_Text(), "Empty").Id].DisplayValueLatest);
        }

        [Fact]
        public void TheGridsBindingPathReadsARowsFieldValue()
        {
            Table table = InMemory.NewTable(db, "Kits");
            Field name = InMemory.NewField(table, new FieldDefinition_Text(), "Name");
            Row row = InMemory.NewRow(table, (name, "Spitfire"));

            // FilteredDataGrid binds "[<field id>].DisplayValueLatest": the row's indexer, its
            // argument converted from the id's text as a binding converts it.
            PropertyInfo indexer = typeof(Row).GetProperties().Single(p => p.GetIndexParameters().Length == 1);
            // The indexer's parameter type is found by reflection rather than assumed, so the
            // check holds whatever key type the row is indexed by, and the id text goes through
            // that type's converter.
            object id = TypeDescriptor.GetConverter(indexer.GetIndexParameters()[0].ParameterType).ConvertFromInvariantString(name.Id.ToString());
            Assert.Equal("Spitfire", ((Value)indexer.GetValue(row, new[] { id })).DisplayValueLatest);
        }

        [Fact]
        public void TwoTablesWithOneNameAreToldApartByTheirIds()
        {
            Table first = InMemory.NewTable(db, "Shelf");
            // GetOrAddTable gives a table with no name; the name arrives as a separate update, as
            // it would when replayed.
            Table second = db.GetOrAddTable(Guid.NewGuid());
            second.ApplyNameUpdate(Guid.NewGuid(), DateTime.UtcNow, "Shelf");
            // Once a second table takes the same name, the first table's Name carries its id in
            // parentheses, so the two names stay distinct.
            Assert.Equal("Shelf (" + first.Id + ")", first.Name);
        }

        [Fact]
        public void RegistryBuildsEveryFieldTypeItLists()
        {
            var registry = FieldDefinitionRegistry.Instance;
            // The registry lists 31 field types; each must build a default definition whose type
            // id is the listed id, so a list entry without a matching constructor fails here.
            Assert.Equal(31, registry.ListItems.Count);
            foreach (IdentifierListItem item in registry.ListItems)
            {
                Assert.Equal(item.Id, registry.CreateDefault(item.Id).FieldDefinitionTypeId);
            }
            // An id the registry does not list is refused with an exception rather than a null
            // definition.
            Assert.Throws<ApplicationException>(() => registry.CreateDefault(Guid.NewGuid()));

            // A table takes a field of every stored type; a blank value shows blank in each.
            Table table = InMemory.NewTable(db, "All types");
            Row row = InMemory.NewRow(table);
            foreach (IdentifierListItem item in registry.ListItems)
            {
                // Calculated definitions are skipped; only stored types can take a written value.
                if (!(registry.CreateDefault(item.Id) is FieldDefinitionStored stored)) { continue; }
                Field field = InMemory.NewField(table, stored, item.Id.ToString());
                // An empty string is applied to each new field, so each stored type is checked on
                // blank input.
                row.ApplyValueUpdate(field, Guid.NewGuid(), DateTime.UtcNow, "");
                Assert.Equal("", row.Values[field.Id].DisplayValueLatest);
            }
            // 31 listed types less the skipped calculated ones leaves 13 stored fields on the
            // table, which started with none.
            Assert.Equal(13, table.GetTableFields(false).Count);
        }

        [Fact]
        public void FieldDefinitionIsReadBackFromItsParameters()
        {
            var registry = FieldDefinitionRegistry.Instance;
            // The options are flags, so both are carried by one definition.
            var text = new FieldDefinition_Text(FieldDefinitionOptions.Mandatory | FieldDefinitionOptions.Unique);
            // CreateInternal rebuilds a definition from its type id and parameter pairs, the form
            // in which a definition is read back.
            FieldDefinition copy = registry.CreateInternal(db, text.FieldDefinitionTypeId, text.ParameterIdPairs);
            Assert.True(copy.IsSameDefinition(text));
            // A plain text definition does not match, so the options travel in the parameter pairs
            // and take part in the comparison.
            Assert.False(copy.IsSameDefinition(new FieldDefinition_Text()));
        }

        [Fact]
        public void UniqueFieldRefusesAValueAnotherRowHolds()
        {
            Table table = InMemory.NewTable(db, "Codes");
            Field code = InMemory.NewField(table, new FieldDefinition_Text(FieldDefinitionOptions.Unique), "Code");
            Row first = InMemory.NewRow(table, (code, "A1"));
            Row second = InMemory.NewRow(table);
            var definition = (FieldDefinitionStored)code.FieldDefinition;

            // " a1 " is refused against the "A1" held by the first row, so the uniqueness check
            // ignores case and surrounding spaces.
            Assert.False(definition.ValidateValue(code, second, " a1 ", out string report));
            Assert.Contains("unique", report);
            // The row that already holds "A1" passes with that same value: a row is not counted
            // against itself.
            Assert.True(definition.Validate(code, first, "A1"));
        }

        [Fact]
        public void ChangesNeedAnOpenStore()
        {
            // A database is started on a command file, whose writer stops on string 3052 (see the
            // database file tests); with no store, new tables and rows are refused.
            Assert.Throws<ApplicationException>(() => db.CreateTable("Parts"));
            // InMemory.NewTable works without a store, but AddRow on the table it returns is
            // refused just as CreateTable is.
            Assert.Throws<ApplicationException>(() => InMemory.NewTable(db, "Parts").AddRow());
        }
    }

    /// <summary>
    /// The definitions are built directly, without a table or database, so these rules depend only
    /// on the definition and its options.
    /// </summary>
    public class FieldTypeRuleTests
    {
        [Fact]
        public void TextRejectsBlankWhenMandatoryAndOverlongValues()
        {
            var text = new FieldDefinition_Text(FieldDefinitionOptions.Mandatory);
            // Under Mandatory, a single space counts as blank and is refused with a non-empty
            // message.
            Assert.False(text.TryConvertToStorageSafely(" ", out _, out string blank));
            Assert.NotEqual("", blank);
            // 251 characters are refused; together with the 250-character cut below, this pins the
            // text limit at 250.
            Assert.False(text.TryConvertToStorageSafely(new string('x', 251), out _, out string tooLong));
            Assert.StartsWith("Maximum length exceeded", tooLong);
            // A non-string input such as the integer 5 is refused with the shared internal error
            // message, not a conversion message.
            Assert.False(text.TryConvertToStorageSafely(5, out _, out string notText));
            Assert.Equal(FieldDefinition.InternalErrorMessage, notText);

            // Import cuts long text and still reports it.
            Assert.False(text.TryParseValue(new string('y', 260) + "<br>", out string cut, out _, true));
            Assert.Equal(250, cut.Length);
        }

        [Fact]
        public void TextOrdersWithoutRegardToCase()
        {
            var text = new FieldDefinition_Text();
            // The comparison ignores case, so "abc" and "ABC" are equal.
            Assert.Equal(0, text.CompareSafely("abc", "ABC"));
            // An ordinal comparison would put "Banana" first, since 'B' (66) sorts before 'a'
            // (97); ignoring case, "apple" comes first.
            Assert.True(text.CompareSafely("apple", "Banana") < 0);
        }

        [Fact]
        public void NumbersAndDatesThatDoNotParseAreRefused()
        {
            Assert.False(new FieldDefinition_Integer().TryConvertToStorageSafely("12a", out _, out string integerError));
            Assert.NotEqual("", integerError);
            Assert.False(new FieldDefinition_Float().TryParseValue("1.2.3", out _, out _, true));
            // Mandatory currency refuses an empty string, just as mandatory text refuses blank.
            Assert.False(new FieldDefinition_Currency(FieldDefinitionOptions.Mandatory).TryConvertToStorageSafely("", out _, out _));
            Assert.False(new FieldDefinition_Date(FieldDefinitionOptions.Mandatory).TryConvertToStorageSafely("not a date", out _, out string dateError));
            Assert.Equal("Must be a valid date or year", dateError);
            // Month 31 and hour 99 cannot parse, so the value is refused.
            Assert.False(new FieldDefinition_DateTime().TryConvertToStorageSafely("31/31/31 99:99", out _, out _));
            // Whitespace on a non-mandatory integer succeeds as empty without reaching the step
            // that throws at 252, so blank input returns before the storage culture is looked up.
            Assert.True(new FieldDefinition_Integer().TryConvertToStorageSafely("  ", out string blank, out _));
            Assert.Equal("", blank);
        }

        [Fact]
        public void StoringAParsedNumberStopsOnTheStorageCulture()
        {
            // The storage culture's name is string 3052 of the string table, which is not held.
            Assert.Throws<CultureNotFoundException>(() => new FieldDefinition_Integer().TryConvertToStorageSafely("12", out _, out _));
        }

        [Fact]
        public void CheckBoxStoresOneForTicked()
        {
            var box = new FieldDefinition_CheckBox();
            // A ticked box is stored as "1" and a cleared one as empty; "1" then formats as "Yes".
            Assert.True(box.TryConvertToStorageSafely(true, out string ticked, out _));
            Assert.Equal("1", ticked);
            Assert.True(box.TryConvertToStorageSafely(false, out string clear, out _));
            Assert.Equal("", clear);
            Assert.Equal("Yes", box.FormatDefault("1"));
        }
    }

    public class ReferenceAndCalculatedTests
    {
        readonly DatabaseContext db = new DatabaseContext(Guid.NewGuid());

        [Fact]
        public void ReferenceShowsTheReferencedRowAndRefusesAMissingOne()
        {
            Table makers = InMemory.NewTable(db, "Makers");
            Field makerName = InMemory.NewField(makers, new FieldDefinition_Text(), "Name");
            Row maker = InMemory.NewRow(makers, (makerName, "Tamiya"));
            Table kits = InMemory.NewTable(db, "Kits");
            Field makerRef = InMemory.NewField(kits, new FieldDefinition_Reference(makers, makerName, null), "Maker");

            // The row is given the referenced row's id in "N" form (32 hex digits, no hyphens)
            // directly as its value.
            Row kit = InMemory.NewRow(kits, (makerRef, maker.Id.ToString("N")));
            // The display shows the referenced row's Name field, not the stored id.
            Assert.Equal("Tamiya", kit.Values[makerRef.Id].DisplayValueLatest);

            // A typed id that names a row is written in storage form with the culture named by
            // string 3052, which is not held.
            var reference = (FieldDefinitionStored)makerRef.FieldDefinition;
            // The default ToString gives the hyphenated form, which goes through conversion to
            // storage form, and that step throws.
            Assert.Throws<CultureNotFoundException>(() => reference.TryConvertToStorageSafely(maker.Id.ToString(), out _, out _));

            // A well-formed id that no row in the referenced table has is refused with a message,
            // without reaching the culture step.
            Assert.False(reference.TryConvertToStorageSafely(Guid.NewGuid().ToString(), out _, out string missing));
            Assert.StartsWith("Row not found in reference table", missing);
            // A reference with no table or fields is refused when it is constructed.
            Assert.Throws<ReportDisabledException>(() => new FieldDefinition_Reference(null, null, null));
        }

        [Fact]
        public void CalculatedFieldsWorkFromTheirSources()
        {
            Table makers = InMemory.NewTable(db, "Brands");
            Field brandName = InMemory.NewField(makers, new FieldDefinition_Text(), "Name");
            Row brand = InMemory.NewRow(makers, (brandName, "Revell"));
            Table kits = InMemory.NewTable(db, "Models");
            Field title = InMemory.NewField(kits, new FieldDefinition_Text(), "Title");
            Field built = InMemory.NewField(kits, new FieldDefinition_CheckBox(), "Built");
            Field brandRef = InMemory.NewField(kits, new FieldDefinition_Reference(makers, brandName, null), "Brand");
            // The two indicators both watch Title and give opposite results on the same row.
            Field blank = InMemory.NewField(kits, new CalculatedBlankIndicator(title), "No title");
            Field notBlank = InMemory.NewField(kits, new CalculatedNotBlankIndicator(title), "Has title");
            Field rowId = InMemory.NewField(kits, new FieldDefinitionCalculated_RowId(), "Id");
            // The copy follows the Brand reference to the referenced row and shows its Name.
            Field brandCopy = InMemory.NewField(kits, new CalculatedReferenceField(brandRef, brandName), "Brand name");
            Field pattern = InMemory.NewField(kits, new FieldDefinition_Text(), "Pattern");
            Field template = InMemory.NewField(kits, new CalculatedTemplateField(pattern), "Label");
            // Placed on the parent table, the sum reaches the child rows through Brand and adds
            // their integer Parts field, which is itself created inline.
            Field count = InMemory.NewField(makers, new FieldDefinitionCalculated_SumChildren(brandRef, InMemory.NewField(kits, new FieldDefinition_Integer(), "Parts")), "Parts");
            // Title is text, so this sum is built from a field it cannot add, and its value
            // becomes a message.
            Field wrongSum = InMemory.NewField(makers, new FieldDefinitionCalculated_SumChildren(brandRef, title), "Wrong");

            // "{TITLE}" matches the field named Title without regard to case, and "{Built}" gives
            // the check box's stored "1", giving "Kit: Spitfire (1)".
            Row titled = InMemory.NewRow(kits, (title, "Spitfire"), (built, "1"), (brandRef, brand.Id.ToString("N")), (pattern, "Kit: {TITLE} ({Built})"));
            // A row with no values, on which the blank indicator fires.
            Row untitled = InMemory.NewRow(kits);

            // The indicators write string 2762 for "ticked", which the check box shows only when
            // it is its own "1"; the string is not held, so the tick is not shown.
            Assert.Equal(T(2762), titled.Values[notBlank.Id].StoredValueLatest);
            Assert.Equal("", titled.Values[blank.Id].StoredValueLatest);
            Assert.Equal(T(2762), untitled.Values[blank.Id].StoredValueLatest);
            Assert.Equal("", untitled.Values[notBlank.Id].DisplayValueLatest);
            // Case is ignored because the hex digits may be written in either case.
            Assert.Equal(titled.Id.ToString(), titled.Values[rowId.Id].DisplayValueLatest, ignoreCase: true);
            Assert.Equal("Revell", titled.Values[brandCopy.Id].DisplayValueLatest);
            Assert.Equal("Kit: Spitfire (1)", titled.Values[template.Id].DisplayValueLatest);
            // A pattern naming its own field stops at the depth limit instead of overflowing.
            Assert.Equal("*CIRCULAR REFERENCE", InMemory.NewRow(kits, (pattern, "Kit {Label}")).Values[template.Id].StoredValueLatest);
            // Sums take only additive child fields; the children's blank parts sum to blank.
            Assert.Equal(T(61950) + "Title" + T(61853), brand.Values[wrongSum.Id].StoredValueLatest);
            Assert.Equal("", brand.Values[count.Id].StoredValueLatest);
        }
    }

    public class CalculatedNumberAndFlagTests
    {
        readonly DatabaseContext db = new DatabaseContext(Guid.NewGuid());

        /// <summary>
        /// A flag append shows the referenced row's text with the flag field's name added only when
        /// that flag is ticked.
        /// </summary>
        [Fact]
        public void FlagAppendAddsTheFlagNameToTheReferencedText()
        {
            Table makers = InMemory.NewTable(db, "Makers");
            Field makerName = InMemory.NewField(makers, new FieldDefinition_Text(), "Name");
            Row maker = InMemory.NewRow(makers, (makerName, "Airfix"));
            Table kits = InMemory.NewTable(db, "Kits");
            Field makerRef = InMemory.NewField(kits, new FieldDefinition_Reference(makers, makerName, null), "Maker");
            Field built = InMemory.NewField(kits, new FieldDefinition_CheckBox(), "Built");
            Field note = InMemory.NewField(kits, new FieldDefinition_Text(), "Note");
            Field label = InMemory.NewField(kits, new CalculatedReferenceFlagAppend(makerRef, built), "Label");
            Field wrongFlag = InMemory.NewField(kits, new CalculatedReferenceFlagAppend(makerRef, note), "Wrong");
            // The condition here is the text field Note, so the choice can only give its message.
            Field choice = InMemory.NewField(kits, new CalculatedConditionalReference(note, makerRef, maker.Id, null), "Choice");

            Row done = InMemory.NewRow(kits, (makerRef, maker.Id.ToString("N")), (built, "1"));
            Row open = InMemory.NewRow(kits, (makerRef, maker.Id.ToString("N")));

            // The ticked row gets the maker's name, then T(33631), the flag field's name and
            // T(13872).
            Assert.Equal("Airfix" + T(33631) + "Built" + T(13872), done.Values[label.Id].StoredValueLatest);
            // The unticked row gets the referenced name alone, with nothing appended.
            Assert.Equal("Airfix", open.Values[label.Id].StoredValueLatest);
            // A flag or condition field that is not a yes/no field gives a message as the value.
            Assert.Equal(T(33433) + "Note" + T(33464), done.Values[wrongFlag.Id].StoredValueLatest);
            Assert.Equal(T(33175) + "Note" + T(33161), done.Values[choice.Id].StoredValueLatest);
        }

        [Fact]
        public void NumberCalculationsCheckTheirSourcesThenStopOnTheStorageCulture()
        {
            Table parts = InMemory.NewTable(db, "Parts");
            Field a = InMemory.NewField(parts, new FieldDefinition_Float(), "A");
            Field b = InMemory.NewField(parts, new FieldDefinition_Float(), "B");
            Field name = InMemory.NewField(parts, new FieldDefinition_Text(), "Name");
            Field sum = InMemory.NewField(parts, new FieldDefinitionCalculated_FloatAdd(a, b), "Sum");
            // Name is text, so this sum mixes a number with a non-number source.
            Field wrong = InMemory.NewField(parts, new FieldDefinitionCalculated_FloatAdd(a, name), "Wrong");
            Field made = InMemory.NewField(parts, new FieldDefinition_Date(), "Made");
            Field year = InMemory.NewField(parts, new YearOfDateCalculated(made), "Year");
            Field later = InMemory.NewField(parts, new CalculatedDateAddHours(made, a), "Later");
            // The currency sum's second source is the text field Name, so it yields the same kind
            // of message as the float sum.
            Field total = InMemory.NewField(parts, new FieldDefinitionCalculated_CurrencyAdd(InMemory.NewField(parts, new FieldDefinition_Currency(), "Price"), name), "Total");
            // Only A, B and Name are set; Made and Price stay empty in this row.
            Row row = InMemory.NewRow(parts, (a, "1.5"), (b, "2"), (name, "x"));

            // A source of the wrong kind gives a message as the value.
            Assert.StartsWith(T(60455), row.Values[wrong.Id].StoredValueLatest);
            Assert.Equal(T(35207) + "Made" + T(35259), row.Values[later.Id].StoredValueLatest);
            Assert.StartsWith(T(60455), row.Values[total.Id].StoredValueLatest);
            // The year of an empty date is empty rather than a message.
            Assert.Equal("", row.Values[year.Id].StoredValueLatest);
            // Stored numbers are read with the culture named by string 3052, which is not held.
            Assert.Throws<CultureNotFoundException>(() => row.Values[sum.Id].StoredValueLatest);
        }
    }

    public class ViewTests
    {
        readonly DatabaseContext db = new DatabaseContext(Guid.NewGuid());

        [Fact]
        public void ViewFiltersAndSortsTheRowsOfItsTable()
        {
            Table table = InMemory.NewTable(db, "Paints");
            Field colour = InMemory.NewField(table, new FieldDefinition_Text(), "Colour");
            Field finish = InMemory.NewField(table, new FieldDefinition_Text(), "Finish");
            InMemory.NewRow(table, (colour, "red"), (finish, "matt"));
            InMemory.NewRow(table, (colour, "Blue"), (finish, "gloss"));
            InMemory.NewRow(table, (colour, "green"), (finish, "matt"));
            Row gone = InMemory.NewRow(table, (colour, "amber"), (finish, "matt"));
            // The amber row is marked deleted after creation; the sort option decides whether it
            // appears.
            gone.ApplyDeletedFlagUpdate(Guid.NewGuid(), DateTime.UtcNow, true);

            var view = new View(table);
            var byColour = new ViewColumn(colour, false);
            var byFinish = new ViewColumn(finish, true);
            view.AddColumn(byColour);
            view.AddColumn(byFinish);
            // The expected red, green, Blue matches Colour in descending order without regard to
            // case; the deleted amber row is left out.
            Assert.Equal(new[] { "red", "green", "Blue" }, view.GetViewRows(new SortOptions(false)).Select(r => r.Values[colour.Id].DisplayValueLatest));

            // The filter sits on the Finish column and keeps only "matt", dropping the gloss row.
            byFinish.AddFilterValue("matt");
            Assert.Equal(new[] { "red", "green" }, view.GetViewRows(new SortOptions(false)).Select(r => r.Values[colour.Id].DisplayValueLatest));
            // SortOptions(true) gives only the deleted row, still filtered to matt, so the flag
            // selects deleted rows instead of adding them to live ones.
            Assert.Equal(new[] { "amber" }, view.GetViewRows(new SortOptions(true)).Select(r => r.Values[colour.Id].DisplayValueLatest));
        }

        [Fact]
        public void SimilarRowsFilterKeepsRowsLikeTheTargetMostAlikeFirst()
        {
            Table table = InMemory.NewTable(db, "Decals");
            Field name = InMemory.NewField(table, new FieldDefinition_Text(), "Name");
            Field sheet = InMemory.NewField(table, new FieldDefinition_Text(), "Sheet");
            Row target = InMemory.NewRow(table, (name, "Blue Car"), (sheet, "A-12"));
            Row near = InMemory.NewRow(table, (name, "bluecar"), (sheet, "x1"));
            Row part = InMemory.NewRow(table, (name, "car"), (sheet, "b7"));
            Row other = InMemory.NewRow(table, (name, "tank"), (sheet, "c9"));

            var similar = new SimilarityRowFilter(target, 1, 4, 6, 4);
            // "tank" and "c9" share nothing with the target, so that row is excluded.
            Assert.True(similar.ExcludesRow(other));
            // "car" is part of the target's name, and that is enough to keep the row.
            Assert.False(similar.ExcludesRow(part));

            var view = new View(table);
            view.AddColumn(new ViewColumn(name, true));
            // The excluded row is absent and the target comes first among the kept rows.
            Assert.Equal(new[] { target, near, part }, view.GetViewRows(new SortOptions(false, similar)));
        }

        [Fact]
        public void UnlicensedDatabaseRefusesToValidateAView()
        {
            Table table = InMemory.NewTable(db, "Boxes");
            var view = new View(table);
            view.AddColumn(new ViewColumn(InMemory.NewField(table, new FieldDefinition_Text(), "Label"), true));
            // A view with a column is refused at validation, since no licence is stored.
            Assert.Throws<ReportDisabledException>(() => view.Validate());
        }
    }
}
