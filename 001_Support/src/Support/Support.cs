/*
 * Builds and describes database structures around templates. ReferenceIndex reads one reference
 * field across a table and builds a reverse lookup from each referenced row to the live rows that
 * point at it. TestTableBuilder creates a fresh database with one table and offers helpers to add
 * fields and rows, set values and flag rows as deleted, with each change stamped with a new id and
 * the current UTC time. ImageOrientationTemplate and DatabaseTemplateRegistry supply template
 * objects, and the registry builds its list once on first read. DatabaseTemplate_CollectionOther
 * fills a database in a fixed order: settings, a categories table, check-box and linked tables,
 * the collection items table, and then a references table whose lookups and calculated fields
 * depend on the tables built before it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Support;

namespace Support
{
    /// <summary>
    /// Reverse index over a single reference field, taken as a snapshot when it is constructed;
    /// rows added, changed or deleted later are not reflected until a new index is built.
    /// </summary>
    class ReferenceIndex
    {
        /// <summary>
        /// Maps a referenced row id to the ids of the non-deleted rows whose latest value points to
        /// it, in the order TableRows enumerated them. A key exists only once at least one row
        /// points to it, so no list in the map is empty.
        /// </summary>
        private Dictionary<Guid, List<Guid>> rowIdsByReferencedRowId;
        /// <summary>
        /// One shared empty list, returned for every id that has no entry, so callers always get a
        /// list and never null.
        /// </summary>
        private IReadOnlyList<Guid> noRowIds = new List<Guid>();
        public ReferenceIndex(CymeNex.Database.Field field)
        {
            CymeNex.Database.FieldDefinitions.FieldDefinition_Reference referenceDefinition = (field.FieldDefinition as CymeNex.Database.FieldDefinitions.FieldDefinition_Reference);
            // The `as` cast yields null for any definition that is not a reference definition, so
            // construction fails here before any row is read.
            if (referenceDefinition == null) throw new ApplicationException(StringTable.GetString(60648));
            rowIdsByReferencedRowId = new Dictionary<Guid, List<Guid>>();
            foreach (var row in field.ParentTable.TableRows)
            {
                // Only the latest stored value is used, so the index follows the current state of
                // each row and ignores earlier values.
                var storedValue = row.Values[field.Id].StoredValueLatest;
                bool flag;
                // The out flag is discarded; only whether an id came back matters.
                Guid? referencedRowId = referenceDefinition.StoredValueToReferencedTableRowId(storedValue, out flag);
                // Example: rows A and B point to X, C has no usable reference and D is deleted but
                // points to X; the map ends up as X → [A, B], and C and D do not appear at all.
                if (referencedRowId.HasValue && (!row.IsDeleted))
                {
                    // The first row pointing at a given id creates its list; every later row with
                    // the same target is appended to that list.
                    if (!rowIdsByReferencedRowId.ContainsKey(referencedRowId.Value))
                    {
                        rowIdsByReferencedRowId.Add(referencedRowId.Value, new List<Guid>());
                    }
                    rowIdsByReferencedRowId[referencedRowId.Value].Add(row.Id);
                }
            }
        }
        /// <summary>
        /// Returns the list held in the map itself rather than a copy. Continuing the example, X
        /// gives [A, B], while any id with no live referencing row, such as C's own id, gives the
        /// shared empty list.
        /// </summary>
        public IReadOnlyList<Guid> GetReferencingRowIds(Guid referencedRowId)
        {
            List<Guid> rowIds;
            if (rowIdsByReferencedRowId.TryGetValue(referencedRowId, out rowIds))
            {
                return rowIds;
            }
            return noRowIds;
        }
    }
    /// <summary>
    /// Helper that builds a small table step by step; each instance owns its own database, so
    /// tables built by separate instances share nothing.
    /// </summary>
    class TestTableBuilder
    {
        private DatabaseContext database;
        private CymeNex.Database.Table table;
        public TestTableBuilder()
        {
            // Both the database and its single table get random ids, so two builders never produce
            // the same ids.
            database = new DatabaseContext(Guid.NewGuid());
            table = database.GetOrAddTable(Guid.NewGuid());
        }
        public CymeNex.Database.Table Table
        {
            get
            {
                return table;
            }
        }
        /// <summary>
        /// Applies the text definition before the name; each update gets a fresh update id and a
        /// UTC timestamp taken at the moment of the call.
        /// </summary>
        public CymeNex.Database.Field AddTextField(string name)
        {
            var field = table.GetOrAddField(Guid.NewGuid());
            field.ApplyFieldDefinitionUpdate(Guid.NewGuid(), DateTime.UtcNow, new CymeNex.Database.FieldDefinitions.FieldDefinition_Text());
            field.ApplyNameUpdate(Guid.NewGuid(), DateTime.UtcNow, name);
            return field;
        }
        /// <summary>
        /// Same steps as AddTextField; only the definition differs, here the non-additive integer
        /// type.
        /// </summary>
        public CymeNex.Database.Field AddIntegerField(string name)
        {
            var field = table.GetOrAddField(Guid.NewGuid());
            field.ApplyFieldDefinitionUpdate(Guid.NewGuid(), DateTime.UtcNow, new CymeNex.Database.FieldDefinitions.FieldDefinition_IntegerNonAdditive());
            field.ApplyNameUpdate(Guid.NewGuid(), DateTime.UtcNow, name);
            return field;
        }
        public CymeNex.Database.Row AddRow()
        {
            return table.GetOrAddRow(Guid.NewGuid());
        }
        /// <summary>
        /// The value is always passed as a string, for integer fields too; any conversion to the
        /// field's type happens inside the row update.
        /// </summary>
        public void SetFieldValue(CymeNex.Database.Row row, CymeNex.Database.Field field, string value)
        {
            row.ApplyValueUpdate(field, Guid.NewGuid(), DateTime.UtcNow, value);
        }
        /// <summary>
        /// Sets the deleted flag through an update instead of removing the row, so the row stays in
        /// the table's rows with the flag set.
        /// </summary>
        public void DeleteRow(CymeNex.Database.Row row)
        {
            row.ApplyDeletedFlagUpdate(Guid.NewGuid(), DateTime.UtcNow, true);
        }
    }
    /// <summary>
    /// Template whose only effect on a database is to turn on image orientation handling.
    /// </summary>
    class ImageOrientationTemplate : CymeNex.DatabaseTemplate.Base.DatabaseTemplate
    {
        public override string Name
        {
            get
            {
                return StringTable.GetString(60585);
            }
        }
        public override string Description
        {
            get
            {
                return StringTable.GetString(60749);
            }
        }
        public override string DefaultNewDatabaseFilename
        {
            // Empty string: this template offers no default file name.
            get { return ""; }
        }
        /// <summary>
        /// Both integer arguments are ignored; no tables, fields or other settings are touched.
        /// </summary>
        internal override void ApplyTo(DatabaseContext database, int firstArgument, int secondArgument)
        {
            database.Settings.HandleImageOrientation = true;
        }
    }
    /// <summary>
    /// Holds the list of available templates and builds it on first use.
    /// </summary>
    class DatabaseTemplateRegistry
    {
        private List<CymeNex.DatabaseTemplate.Base.DatabaseTemplate> templates;
        public DatabaseTemplateRegistry() { }
        public IReadOnlyList<CymeNex.DatabaseTemplate.Base.DatabaseTemplate> Templates
        {
            get
            {
                // The list is built only on the first read of Templates; every later read returns
                // the same list instance.
                if (templates == null)
                {
                    templates = new List<CymeNex.DatabaseTemplate.Base.DatabaseTemplate>();
                    templates.Add(new CymeNex.DatabaseTemplate.DatabaseTemplate_ScaleModel());
                    templates.Add(new CymeNex.DatabaseTemplate.DatabaseTemplate_DieCast());
                    // The two fixed templates are added before AddDefaults receives the list, so
                    // they sit at its start.
                    TemplateRegistry.AddDefaults(templates);
                }
                return templates;
            }
        }
    }
}
namespace CymeNex.DatabaseTemplate
{
    /// <summary>
    /// Template that builds a general collection database with categories, collection items and
    /// references.
    /// </summary>
    public class DatabaseTemplate_CollectionOther : Base.DatabaseTemplate_Collection_Base
    {
        /// <summary>
        /// Each instance passes a newly generated Guid to the base class, so two instances never
        /// share that value, unlike the table and field ids below, which come from the string
        /// table.
        /// </summary>
        public DatabaseTemplate_CollectionOther() : base(Guid.NewGuid()) { }
        public override string Name
        {
            get
            {
                return Support.StringTable.GetString(60913);
            }
        }
        public override string Description
        {
            get
            {
                return StringTable.GetString(60910);
            }
        }
        public override string DefaultNewDatabaseFilename
        {
            get { return ""; }
        }
        /// <summary>
        /// Order matters: the categories, check-box and linked tables must exist before the two
        /// later steps, because their lookup and calculated fields point at those tables' ids.
        /// </summary>
        internal override void ApplyTo(Support.DatabaseContext database, int firstArgument, int secondArgument)
        {

            // The database description is copied from this template's own Description property, so
            // both read the same string.
            database.Settings.Description = Description;
            database.Settings.DatabaseGuide = StringTable.GetString(60048);
            // Creates the categories table with its description field; the items table and the
            // references table later both look up into this table.
            TableBuilder.CreateTable(database, TableId_Categories, StringTable.GetString(55814), FieldId_Category_Description, StringTable.GetString(55819), StringTable.GetString(55858));
            // Builds the check-box table whose title and flag fields the references table uses for
            // its type lookup and its three visibility flags.
            new CheckBoxTableBuilder().BuildCheckBoxTable(database);
            // Builds the linked tables; the references table's publication lookup and its two
            // calculated publication fields read fields from them.
            new Support.LinkedTablesBuilder().BuildLinkedTables(database);
            AddCollectionItemsTable(database);
            AddReferencesTable(database);
        }
        /// <summary>
        /// Creates the collection items table with its fields, two grouped views, a linked-items
        /// view and a data-entry form, then adds special rows last.
        /// </summary>
        private void AddCollectionItemsTable(Support.DatabaseContext database)
        {
            CymeNex.Database.Table table = database.GetOrAddTable(CollectionItemTableId);
            table.AddNameUpdate(StringTable.GetString(55965));
            table.AssociatedStorage.IsActive = true;
            // Sync context settings are read, changed and written back as a whole; changing the
            // fetched copy alone is not shown to take effect without SetSyncContext.
            var settings = table.AssociatedStorage.Storage.GetSyncContext();
            settings.Layout = StringTable.GetString(55943);
            table.AssociatedStorage.Storage.SetSyncContext(settings);
            // Mandatory lookup into the categories table, showing its description field.
            TableBuilder.AddLookupField(database, table, FieldId_CollectionItems_Category, TableId_Categories, FieldId_Category_Description, StringTable.GetString(55819), StringTable.GetString(55477), CymeNex.Database.FieldDefinitions.FieldDefinitionOptions.Mandatory);
            TableBuilder.AddField2(table, FieldId_CollectionItems_Item, new CymeNex.Database.FieldDefinitions.FieldDefinition_Text(CymeNex.Database.FieldDefinitions.FieldDefinitionOptions.Mandatory), StringTable.GetString(55459), StringTable.GetString(55470));
            TableBuilder.AddField2(table, FieldId_CollectionItems_Notes, new CymeNex.Database.FieldDefinitions.FieldDefinition_Memo(), StringTable.GetString(55628), StringTable.GetString(55670));
            // Standard components and views come after the table's own fields are added.
            AddStandardDatabaseComponents(table, StringTable.GetString(55570), new[] { StringTable.GetString(55576), StringTable.GetString(55565) });
            AddStandardViews(table, new Guid[] { FieldId_CollectionItems_Category, FieldId_CollectionItems_Item });
            // The first grouped view belongs to the group in which the status field holds the
            // first sample row, encoded the same way as a reference's stored value.
            CymeNex.Design.View.View firstGroupView = new CymeNex.Design.View.View(table);
            firstGroupView.ViewGroupFieldId = FieldId_CollectionItems_Status;
            firstGroupView.ViewGroupStoredValue = CymeNex.Database.FieldDefinitions.FieldDefinition_Reference.ReferencedTableRowIdToStoredValue(SampleDatabaseBuilder.FirstRowId);
            firstGroupView.Name = StringTable.GetString(55613);
            firstGroupView.AddColumn(new CymeNex.Design.View.ViewColumn(table.GetTableField(FieldId_CollectionItems_Category), true));
            firstGroupView.AddColumn(new CymeNex.Design.View.ViewColumn(table.GetTableField(FieldId_CollectionItems_Item), true));
            firstGroupView.AddColumn(new CymeNex.Design.View.ViewColumn(table.GetTableField(FieldId_CollectionItems_CurrentMarketValue), true));
            firstGroupView.AddColumn(new CymeNex.Design.View.ViewColumn(table.GetTableField(FieldId_CollectionItems_OriginalRetailValue), true));
            table.AssociatedStorage.WriteView(firstGroupView);
            // Registers the view under a name key made of the status field id, formatted with a
            // string from the table, then a separator string, then the group's stored value, so
            // the key for a status value leads to this view's id.
            table.AssociatedStorage.SetIdByName(FieldId_CollectionItems_Status.ToString(StringTable.GetString(8457)) + StringTable.GetString(9954) + CymeNex.Database.FieldDefinitions.FieldDefinition_Reference.ReferencedTableRowIdToStoredValue(SampleDatabaseBuilder.FirstRowId), firstGroupView.Id);
            // The second grouped view follows the same steps for the second sample row, but shows
            // location columns in place of the value columns.
            CymeNex.Design.View.View secondGroupView = new CymeNex.Design.View.View(table);
            secondGroupView.ViewGroupFieldId = FieldId_CollectionItems_Status;
            secondGroupView.ViewGroupStoredValue = CymeNex.Database.FieldDefinitions.FieldDefinition_Reference.ReferencedTableRowIdToStoredValue(SampleDatabaseBuilder.SecondRowId);
            secondGroupView.Name = StringTable.GetString(55613);
            secondGroupView.AddColumn(new CymeNex.Design.View.ViewColumn(table.GetTableField(FieldId_CollectionItems_Category), true));
            secondGroupView.AddColumn(new CymeNex.Design.View.ViewColumn(table.GetTableField(FieldId_CollectionItems_Item), true));
            secondGroupView.AddColumn(new CymeNex.Design.View.ViewColumn(table.GetTableField(FieldId_CollectionItems_Location), true));
            secondGroupView.AddColumn(new CymeNex.Design.View.ViewColumn(table.GetTableField(FieldId_CollectionItems_LocationNumber), true));
            secondGroupView.AddColumn(new CymeNex.Design.View.ViewColumn(table.GetTableField(FieldId_CollectionItems_WithCollectionItemId), true));
            table.AssociatedStorage.WriteView(secondGroupView);
            table.AssociatedStorage.SetIdByName(FieldId_CollectionItems_Status.ToString(StringTable.GetString(8457)) + StringTable.GetString(9954) + CymeNex.Database.FieldDefinitions.FieldDefinition_Reference.ReferencedTableRowIdToStoredValue(SampleDatabaseBuilder.SecondRowId), secondGroupView.Id);
            // View used for linked items; SetMappedId below ties it to the field that links one
            // collection item to another.
            CymeNex.Design.View.View linkedItemsView = new CymeNex.Design.View.View(table);
            linkedItemsView.Name = StringTable.GetString(55585);
            linkedItemsView.AddColumn(new CymeNex.Design.View.ViewColumn(table.GetTableField(FieldId_CollectionItems_Status), true));
            linkedItemsView.AddColumn(new CymeNex.Design.View.ViewColumn(table.GetTableField(FieldId_CollectionItems_Category), true));
            linkedItemsView.AddColumn(new CymeNex.Design.View.ViewColumn(table.GetTableField(FieldId_CollectionItems_AmountPaid), true));
            linkedItemsView.AddColumn(new CymeNex.Design.View.ViewColumn(table.GetTableField(FieldId_CollectionItems_DisposedToTrader), true));
            linkedItemsView.AddColumn(new CymeNex.Design.View.ViewColumn(table.GetTableField(FieldId_CollectionItems_AmountReceived), true));
            linkedItemsView.AddColumn(new CymeNex.Design.View.ViewColumn(table.GetTableField(FieldId_CollectionItems_Item), true));
            table.AssociatedStorage.WriteView(linkedItemsView);
            table.AssociatedStorage.SetMappedId(FieldId_CollectionItems_WithCollectionItemId, linkedItemsView.Id);
            // Field widths in each run add up to 12 (3+6+3, then 3+3+3), the same width as the
            // Notes field in its own group.
            CymeNex.Design.Form.Form form = new CymeNex.Design.Form.Form(table);
            form.CreateField(FieldId_CollectionItems_Category, 3U, false, true, true);
            form.CreateField(FieldId_CollectionItems_Item, 6U, false, true, true);
            form.CreateField(FieldId_CollectionItems_Status, 3U, false, true, true);
            form.AddField(FieldId_CollectionItems_Location, 3U, true, false);
            form.AddField(FieldId_CollectionItems_WithCollectionItemId, 3U, false, false);
            form.AddField(FieldId_CollectionItems_LocationNumber, 3U, false, false);
            AddStandardFormGroups(form);
            form.AddGroup(StringTable.GetString(55628)).AddField(FieldId_CollectionItems_Notes, 12U, true, false);
            AddStandardFormRules(form);
            table.AssociatedStorage.SaveForm(form);
            // Special rows are added only after the table, views and form have all been saved.
            AddSpecialRows(database);
        }
        /// <summary>
        /// Creates the references table; three calculated flag fields drive which form fields are
        /// shown for each reference type.
        /// </summary>
        private void AddReferencesTable(Support.DatabaseContext database)
        {
            CymeNex.Database.Table table = database.GetOrAddTable(TableId_References);
            table.AddNameUpdate(StringTable.GetString(8488));
            table.AssociatedStorage.IsActive = true;
            CymeNex.Database.Field referenceTypeField;
            var settings = table.AssociatedStorage.Storage.GetSyncContext();
            settings.Layout = StringTable.GetString(55745);
            table.AssociatedStorage.Storage.SetSyncContext(settings);
            // The returned field is kept because three calculated fields below are built on this
            // reference type lookup.
            referenceTypeField = TableBuilder.AddLookupField(database, table, FieldId_References_ReferenceType, Support.CheckBoxTableBuilder.CheckTableId, Support.CheckBoxTableBuilder.TitleFieldId, StringTable.GetString(54846), StringTable.GetString(54831), CymeNex.Database.FieldDefinitions.FieldDefinitionOptions.Mandatory);
            TableBuilder.AddField2(table, FieldId_References_Weblink, new CymeNex.Database.FieldDefinitions.FieldDefinition_Text(CymeNex.Database.FieldDefinitions.FieldDefinitionOptions.Hyperlink), StringTable.GetString(54987), StringTable.GetString(55026));
            TableBuilder.AddField2(table, FieldId_References_Description, new CymeNex.Database.FieldDefinitions.FieldDefinition_Text(), StringTable.GetString(12943), StringTable.GetString(54935));
            TableBuilder.AddLookupField(database, table, FieldId_References_Publication, Support.LinkedTablesBuilder.LinkTableId, Support.LinkedTablesBuilder.LinkNameFieldId, StringTable.GetString(54967), StringTable.GetString(54971), CymeNex.Database.FieldDefinitions.FieldDefinitionOptions.Mandatory);
            TableBuilder.AddField2(table, FieldId_References_PublicationDate, new CymeNex.Database.FieldDefinitions.FieldDefinition_Date(), StringTable.GetString(55129), StringTable.GetString(55112));
            TableBuilder.AddField2(table, FieldId_References_IssueNumber, new CymeNex.Database.FieldDefinitions.FieldDefinition_IntegerNonAdditive(), StringTable.GetString(55071), StringTable.GetString(55042));
            TableBuilder.AddField2(table, FieldId_References_PageNumber, new CymeNex.Database.FieldDefinitions.FieldDefinition_IntegerNonAdditive(), StringTable.GetString(55080), StringTable.GetString(55260));
            // Calculated field built from this table's publication lookup and a field found by id
            // in the linked tables, so it is added after the publication lookup exists.
            TableBuilder.AddField2(table, FieldId_References_PublicationLocation, new CalculatedReferenceField(table.GetTableField(FieldId_References_Publication), database.FindField(LinkedTablesBuilder.LinkChildFieldId)), StringTable.GetString(55278), StringTable.GetString(55193));
            // The three flag fields each pair the reference type lookup with a different flag
            // field of the check-box table; the availability rules below read them.
            TableBuilder.AddField2(table, FieldId_References_ReferenceTypeLookupShowWebLink, new CalculatedReferenceField(referenceTypeField, database.GetTable(CheckBoxTableBuilder.CheckTableId).GetTableField(CheckBoxTableBuilder.FirstFlagFieldId)), StringTable.GetString(54352), StringTable.GetString(54382));
            TableBuilder.AddField2(table, FieldId_References_ReferenceTypeLookupShowPublicationFields, new CalculatedReferenceField(referenceTypeField, database.GetTable(CheckBoxTableBuilder.CheckTableId).GetTableField(CheckBoxTableBuilder.SecondFlagFieldId)), StringTable.GetString(54491), StringTable.GetString(54431));
            TableBuilder.AddField2(table, FieldId_References_ReferenceTypeLookupShowIssueNumber, new CalculatedReferenceField(referenceTypeField, database.GetTable(CheckBoxTableBuilder.CheckTableId).GetTableField(CheckBoxTableBuilder.ThirdFlagFieldId)), StringTable.GetString(54604), StringTable.GetString(54534));
            TableBuilder.AddField2(table, FieldId_References_Publisher, new CalculatedReferenceField(table.GetTableField(FieldId_References_Publication), database.FindField(LinkedTablesBuilder.LinkParentFieldId)), StringTable.GetString(54771), StringTable.GetString(54777));
            // The only optional lookup here (Options.None); the reference type and publication
            // lookups are mandatory.
            TableBuilder.AddLookupField(database, table, FieldId_References_SubjectCategory, TableId_Categories, FieldId_Category_Description, StringTable.GetString(55819), StringTable.GetString(54706), CymeNex.Database.FieldDefinitions.FieldDefinitionOptions.None);
            TableBuilder.AddField2(table, FieldId_References_SubjectItem, new CymeNex.Database.FieldDefinitions.FieldDefinition_Text(), StringTable.GetString(55459), StringTable.GetString(53839));
            // One list view that shows every data and calculated field except the three flag
            // fields.
            CymeNex.Design.View.View view = new CymeNex.Design.View.View(table);
            view.Name = StringTable.GetString(53866);
            view.AddColumn(new CymeNex.Design.View.ViewColumn(table.GetTableField(FieldId_References_ReferenceType), true));
            view.AddColumn(new CymeNex.Design.View.ViewColumn(table.GetTableField(FieldId_References_Weblink), true));
            view.AddColumn(new CymeNex.Design.View.ViewColumn(table.GetTableField(FieldId_References_Description), true));
            view.AddColumn(new CymeNex.Design.View.ViewColumn(table.GetTableField(FieldId_References_Publisher), true));
            view.AddColumn(new CymeNex.Design.View.ViewColumn(table.GetTableField(FieldId_References_Publication), true));
            view.AddColumn(new CymeNex.Design.View.ViewColumn(table.GetTableField(FieldId_References_PublicationDate), true));
            view.AddColumn(new CymeNex.Design.View.ViewColumn(table.GetTableField(FieldId_References_IssueNumber), true));
            view.AddColumn(new CymeNex.Design.View.ViewColumn(table.GetTableField(FieldId_References_PageNumber), true));
            view.AddColumn(new CymeNex.Design.View.ViewColumn(table.GetTableField(FieldId_References_PublicationLocation), true));
            view.AddColumn(new CymeNex.Design.View.ViewColumn(table.GetTableField(FieldId_References_SubjectCategory), true));
            view.AddColumn(new CymeNex.Design.View.ViewColumn(table.GetTableField(FieldId_References_SubjectItem), true));
            table.AssociatedStorage.WriteView(view);
            // Widths in each run of fields add up to 12 (4+8, 12, 8+4), before the page number
            // field and the subject group.
            CymeNex.Design.Form.Form form = new CymeNex.Design.Form.Form(table);
            form.AddField(FieldId_References_ReferenceType, 4U, false, true);
            form.AddField(FieldId_References_Weblink, 8U, false, true);
            form.AddField(FieldId_References_Description, 12U, false, true);
            form.AddField(FieldId_References_Publication, 8U, false, true);
            form.AddField(FieldId_References_PublicationDate, 4U, false, true);
            form.AddField(FieldId_References_IssueNumber, 4U, false, true);
            form.AddField(FieldId_References_PageNumber, 4U, false, false);
            // The subject group shares the items table's pairing of category and item, with widths
            // 3 and 9.
            CymeNex.Design.Form.FormGroup subjectGroup = form.AddGroup(StringTable.GetString(53789));
            subjectGroup.AddField(FieldId_References_SubjectCategory, 3U, false, false);
            subjectGroup.AddField(FieldId_References_SubjectItem, 9U, false, false);
            // Each rule ties a form field to one calculated flag field with the Removed style. The
            // web link and description follow one flag, the four publication fields follow a
            // second, and the issue number follows the third.
            form.FieldAvailabilityRules.Register(FieldId_References_Weblink, new FieldAvailabilityRule(table.GetTableField(FieldId_References_ReferenceTypeLookupShowWebLink), true, CymeNex.DataEntry.UnavailableStyle.Removed, true));
            form.FieldAvailabilityRules.Register(FieldId_References_Description, new FieldAvailabilityRule(table.GetTableField(FieldId_References_ReferenceTypeLookupShowWebLink), true, CymeNex.DataEntry.UnavailableStyle.Removed, true));
            form.FieldAvailabilityRules.Register(FieldId_References_Publisher, new FieldAvailabilityRule(table.GetTableField(FieldId_References_ReferenceTypeLookupShowPublicationFields), true, CymeNex.DataEntry.UnavailableStyle.Removed, true));
            form.FieldAvailabilityRules.Register(FieldId_References_Publication, new FieldAvailabilityRule(table.GetTableField(FieldId_References_ReferenceTypeLookupShowPublicationFields), true, CymeNex.DataEntry.UnavailableStyle.Removed, true));
            form.FieldAvailabilityRules.Register(FieldId_References_PublicationDate, new FieldAvailabilityRule(table.GetTableField(FieldId_References_ReferenceTypeLookupShowPublicationFields), true, CymeNex.DataEntry.UnavailableStyle.Removed, true));
            form.FieldAvailabilityRules.Register(FieldId_References_PageNumber, new FieldAvailabilityRule(table.GetTableField(FieldId_References_ReferenceTypeLookupShowPublicationFields), true, CymeNex.DataEntry.UnavailableStyle.Removed, true));
            form.FieldAvailabilityRules.Register(FieldId_References_IssueNumber, new FieldAvailabilityRule(table.GetTableField(FieldId_References_ReferenceTypeLookupShowIssueNumber), true, CymeNex.DataEntry.UnavailableStyle.Removed, true));
            table.AssociatedStorage.SaveForm(form);
        }
        /// <summary>
        /// Fixed ids are read from the string table, so ApplyTo gives the same ids on every run.
        /// new Guid throws FormatException for a string that is not a valid Guid, and a failure
        /// while these static fields are set up surfaces as a TypeInitializationException.
        /// </summary>
        public static readonly Guid TableId_Categories = new Guid(StringTable.GetString(53765));
        public static readonly Guid FieldId_Category_Description = new Guid(StringTable.GetString(53792));
        public static readonly Guid FieldId_CollectionItems_Category = new Guid(StringTable.GetString(53963));
        public static readonly Guid FieldId_CollectionItems_Item = new Guid(StringTable.GetString(53910));
        public static readonly Guid FieldId_CollectionItems_Notes = new Guid(StringTable.GetString(53937));
        public static readonly Guid TableId_References = new Guid(StringTable.GetString(54108));
        public static readonly Guid FieldId_References_ReferenceType = new Guid(StringTable.GetString(54119));
        public static readonly Guid FieldId_References_Weblink = new Guid(StringTable.GetString(54018));
        public static readonly Guid FieldId_References_Description = new Guid(StringTable.GetString(54061));
        public static readonly Guid FieldId_References_Publisher = new Guid(StringTable.GetString(54216));
        public static readonly Guid FieldId_References_Publication = new Guid(StringTable.GetString(54163));
        public static readonly Guid FieldId_References_PublicationDate = new Guid(StringTable.GetString(54206));
        public static readonly Guid FieldId_References_IssueNumber = new Guid(StringTable.GetString(53337));
        public static readonly Guid FieldId_References_PageNumber = new Guid(StringTable.GetString(53348));
        public static readonly Guid FieldId_References_PublicationLocation = new Guid(StringTable.GetString(53263));
        public static readonly Guid FieldId_References_ReferenceTypeLookupShowWebLink = new Guid(StringTable.GetString(53290));
        public static readonly Guid FieldId_References_ReferenceTypeLookupShowPublicationFields = new Guid(StringTable.GetString(53493));
        public static readonly Guid FieldId_References_ReferenceTypeLookupShowIssueNumber = new Guid(StringTable.GetString(53392));
        public static readonly Guid FieldId_References_SubjectCategory = new Guid(StringTable.GetString(53435));
        public static readonly Guid FieldId_References_SubjectItem = new Guid(StringTable.GetString(53574));
        
    }
}
