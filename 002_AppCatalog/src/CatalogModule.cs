/*
 * Adds one schema step that builds the catalog part of the database. Apply first tags the session
 * query and creates a keyed root table at CatalogRootId. It then runs the log-table and
 * related-table creators, and only after that builds the catalog table (at SchemaId) and the
 * details table (at DetailsRootId). The order matters: the details table reads records and field
 * definitions those earlier steps create, and both tables link back to the keyed root table. Every
 * table, field and view identifier is a static Guid parsed from ResourceStrings, so all calls in
 * the step share the same ids.
 */
using System;

namespace App.Catalog
{
    class CatalogModule:SchemaStepBase
    {
        /// <summary>
        /// Each instance passes a freshly generated Guid to the base constructor, so two
        /// CatalogModule objects never carry the same base identifier.
        /// </summary>
        public CatalogModule() : base(Guid.NewGuid())
        {
        }

        public override string StepName
        {
            // The name, code and description are not cached; each property read calls
            // ResourceStrings.Get again with a fixed index.
            get { return ResourceStrings.Get(8201); }
        }

        public override string StepCode
        {
            get { return ResourceStrings.Get(8230); }
        }

        public override string StepDescription
        {
            get { return ResourceStrings.Get(6450); }
        }

        internal override void Apply(DataSession session, int fromVersion, int toVersion)
        {
            // The session query gets StepCode and a fixed description before any table is created,
            // so every table created below runs under that code.
            session.Query.Code = StepCode;
            session.Query.Description = ResourceStrings.Get(9000);

            // This must run before CreateCatalogTable and CreateDetailsTable, because both add
            // keyed reference fields that point at CatalogRootId with RecordTypeId as the key
            // field.
            TableBuilder.CreateKeyedTable(session, CatalogRootId, ResourceStrings.Get(13246), RecordTypeId, ResourceStrings.Get(13251), ResourceStrings.Get(13258));

            // The log and related tables must exist before CreateDetailsTable, which calls
            // session.GetRecord(LogTableCreator.LogTableId) and session.FindDefinition on
            // RelatedTablesCreator lookup fields.
            new LogTableCreator().CreateLogTable(session);
            new RelatedTablesCreator().CreateRelatedTables(session);

            CreateCatalogTable(session);
            CreateDetailsTable(session);
        }

        /// <summary>
        /// Static readonly Guids are parsed once, during type initialization; a resource string
        /// that is not a valid Guid makes new Guid throw, and that fails the first use of the type.
        /// </summary>
        public static readonly Guid CatalogRootId = new Guid(ResourceStrings.Get(19414));
        public static readonly Guid RecordTypeId = new Guid(ResourceStrings.Get(19441));

        /// <summary>
        /// Builds the catalog table on the base SchemaId: fields, schema, views, two grouped filter
        /// sets, one ungrouped set, and a form, then appends the session log.
        /// </summary>
        private void CreateCatalogTable(DataSession session)
        {
            Record record = session.RecordFor(SchemaId);
            record.SetName(ResourceStrings.Get(13109));
            record.Proxy.IsVisible = true;
            
            var options = record.Proxy.OptionsView.CreateOptions();
            options.Notes = ResourceStrings.Get(13119);
            record.Proxy.OptionsView.SaveOptions(options);

            // Mandatory reference from each catalog row to a row of the keyed root table; the
            // label index 13251 matches the one given to CreateKeyedTable, and it is used again
            // for DetailDateField.
            TableBuilder.AddKeyedReferenceField(session, record, CatalogModule.ItemIdField, CatalogModule.CatalogRootId, CatalogModule.RecordTypeId, ResourceStrings.Get(13251), ResourceStrings.Get(19789), CymeNex.Database.FieldDefinitions.FieldDefinitionOptions.Mandatory);

            // TitleField is a mandatory short text field. CountField on the next line is a long
            // text field, and that type is what its group on the form shows.
            TableBuilder.AddField(record, CatalogModule.TitleField, new ShortTextField(CymeNex.Database.FieldDefinitions.FieldDefinitionOptions.Mandatory), ResourceStrings.Get(19803), ResourceStrings.Get(19814));
            TableBuilder.AddField(record, CatalogModule.CountField, new LongTextField(), ResourceStrings.Get(19588), ResourceStrings.Get(19598));

            this.BuildSchema(record, ResourceStrings.Get(19626), new string[]
            {
                ResourceStrings.Get(19632),
                ResourceStrings.Get(19653)
            });

            this.BuildViews(record, new Guid[]
            {
                CatalogModule.ItemIdField,
                CatalogModule.TitleField
            });

            // The first two filter sets share the name from index 19669 and the same GroupFieldId,
            // ViewRootId. They differ only in GroupFieldValue (OverviewViewId versus
            // ScheduleViewId) and in their columns, so each value of the group field gets its own
            // column list.
            ViewFilterSet viewSet = new ViewFilterSet(record);
            viewSet.GroupFieldId = SchemaStepBase.ViewRootId;
            viewSet.GroupFieldValue = ListReferenceField.FormatGuid(TaskTableCreator.OverviewViewId);
            viewSet.Name = ResourceStrings.Get(19669);
            viewSet.AddFilter(new ViewFilterEntry(record.GetField(CatalogModule.ItemIdField), true));
            viewSet.AddFilter(new ViewFilterEntry(record.GetField(CatalogModule.TitleField), true));
            viewSet.AddFilter(new ViewFilterEntry(record.GetField(SchemaStepBase.IdentifierFieldId), true));
            viewSet.AddFilter(new ViewFilterEntry(record.GetField(SchemaStepBase.DescriptionFieldId), true));
            record.Proxy.WriteEntry(viewSet);
            
            // The registered key repeats the set's group pair: ViewRootId formatted with the
            // string at index 33238, then the string at index 33224, then the formatted view Guid.
            // A lookup built the same way resolves to viewSet.Id, so this key must stay in step
            // with GroupFieldId and GroupFieldValue above.
            record.Proxy.RegisterName(SchemaStepBase.ViewRootId.ToString(ResourceStrings.Get(33238)) + ResourceStrings.Get(33224) + ListReferenceField.FormatGuid(TaskTableCreator.OverviewViewId), viewSet.Id);

            ViewFilterSet viewSet2 = new ViewFilterSet(record);
            viewSet2.GroupFieldId = SchemaStepBase.ViewRootId;
            viewSet2.GroupFieldValue = ListReferenceField.FormatGuid(TaskTableCreator.ScheduleViewId);
            viewSet2.Name = ResourceStrings.Get(19669);
            viewSet2.AddFilter(new ViewFilterEntry(record.GetField(CatalogModule.ItemIdField), true));
            viewSet2.AddFilter(new ViewFilterEntry(record.GetField(CatalogModule.TitleField), true));
            viewSet2.AddFilter(new ViewFilterEntry(record.GetField(SchemaStepBase.PageTableId), true));
            viewSet2.AddFilter(new ViewFilterEntry(record.GetField(SchemaStepBase.DetailKeyFieldId), true));
            viewSet2.AddFilter(new ViewFilterEntry(record.GetField(SchemaStepBase.CodeFieldId), true));
            record.Proxy.WriteEntry(viewSet2);
            
            // Same key scheme as above, this time for ScheduleViewId; changing one key without the
            // other makes the two registrations inconsistent.
            record.Proxy.RegisterName(SchemaStepBase.ViewRootId.ToString(ResourceStrings.Get(33238)) + ResourceStrings.Get(33224) + ListReferenceField.FormatGuid(TaskTableCreator.ScheduleViewId), viewSet2.Id);

            // This third set has no group field and shows ViewRootId as an ordinary column.
            // Instead of a name-based key, it is registered as the mapping for CodeFieldId.
            ViewFilterSet viewSet3 = new ViewFilterSet(record);
            viewSet3.Name = ResourceStrings.Get(19673);
            viewSet3.AddFilter(new ViewFilterEntry(record.GetField(SchemaStepBase.ViewRootId), true));
            viewSet3.AddFilter(new ViewFilterEntry(record.GetField(CatalogModule.ItemIdField), true));
            viewSet3.AddFilter(new ViewFilterEntry(record.GetField(SchemaStepBase.StartFieldId), true));
            viewSet3.AddFilter(new ViewFilterEntry(record.GetField(SchemaStepBase.ContactFieldId), true));
            viewSet3.AddFilter(new ViewFilterEntry(record.GetField(SchemaStepBase.CreatedFieldId), true));
            viewSet3.AddFilter(new ViewFilterEntry(record.GetField(CatalogModule.TitleField), true));
            record.Proxy.WriteEntry(viewSet3);
            
            record.Proxy.RegisterMapping(SchemaStepBase.CodeFieldId, viewSet3.Id);

            FormRoot form = new FormRoot(record);
            // The header column widths are 3 + 6 + 3 = 12, the same width the Count group column
            // uses below.
            form.AddHeaderColumn(CatalogModule.ItemIdField, 3u, false, true, true);
            form.AddHeaderColumn(CatalogModule.TitleField, 6u, false, true, true);
            form.AddHeaderColumn(SchemaStepBase.ViewRootId, 3u, false, true, true);
            form.AddColumn(SchemaStepBase.PageTableId, 3u, true, false);
            form.AddColumn(SchemaStepBase.CodeFieldId, 3u, false, false);
            form.AddColumn(SchemaStepBase.DetailKeyFieldId, 3u, false, false);

            // ConfigureGroups runs before the Count group is added and ConfigureStyles runs after
            // it. The form is saved only once both have run.
            this.ConfigureGroups(form);
            form.AddGroup(ResourceStrings.Get(19588)).AddColumn(CatalogModule.CountField, 12u, true, false);
            this.ConfigureStyles(form);

            record.Proxy.SaveDocument(form);
            
            // The log entry is appended only after the form is saved, so it comes last in the
            // catalog table's setup.
            this.AppendLog(session);
        }

        /// <summary>
        /// Builds the details table. Most of its fields are pulled through two reference keys, one
        /// into the log table and one into the related table. Its form hides some inputs depending
        /// on the values of those pulled fields.
        /// </summary>
        private void CreateDetailsTable(DataSession session)
        {
            Record record = session.RecordFor(CatalogModule.DetailsRootId);
            record.SetName(ResourceStrings.Get(19705));
            record.Proxy.IsVisible = true;
            
            var options = record.Proxy.OptionsView.CreateOptions();
            options.Notes = ResourceStrings.Get(19470);
            record.Proxy.OptionsView.SaveOptions(options);

            // The returned key field is kept because the Unit, Category and Supplier reference
            // fields below read through it into the log table's Code, Count and Notes fields.
            var keyField = TableBuilder.AddKeyedReferenceField(session, record, CatalogModule.DetailItemIdField, LogTableCreator.LogTableId, LogTableCreator.NameFieldId, ResourceStrings.Get(20443), ResourceStrings.Get(20460), CymeNex.Database.FieldDefinitions.FieldDefinitionOptions.Mandatory);

            TableBuilder.AddField(record, CatalogModule.DetailLinkField, new ShortTextField(CymeNex.Database.FieldDefinitions.FieldDefinitionOptions.Hyperlink), ResourceStrings.Get(20232), ResourceStrings.Get(20255));
            TableBuilder.AddField(record, CatalogModule.DetailNoteField, new ShortTextField(), ResourceStrings.Get(20276), ResourceStrings.Get(20280));

            // This must be added before the Total and Status reference fields, because they look
            // it up with record.GetField(DetailRelatedIdField).
            TableBuilder.AddKeyedReferenceField(session, record, CatalogModule.DetailRelatedIdField, RelatedTablesCreator.ParentTableId, RelatedTablesCreator.KeyFieldId, ResourceStrings.Get(20312), ResourceStrings.Get(20332), CymeNex.Database.FieldDefinitions.FieldDefinitionOptions.Mandatory);

            // Field types follow the code, not the names: DetailQuantityField is a date field, and
            // the Price and Discount fields are integer fields.
            TableBuilder.AddField(record, CatalogModule.DetailQuantityField, new DateFieldType(), ResourceStrings.Get(20106), ResourceStrings.Get(20121));
            TableBuilder.AddField(record, CatalogModule.DetailPriceField, new IntegerFieldDefinition(), ResourceStrings.Get(20160), ResourceStrings.Get(20179));
            TableBuilder.AddField(record, CatalogModule.DetailDiscountField, new IntegerFieldDefinition(), ResourceStrings.Get(20217), ResourceStrings.Get(19981));

            // Total and Status read through DetailRelatedIdField into the related table's second
            // and first lookup definitions, found with session.FindDefinition.
            TableBuilder.AddField(record, CatalogModule.DetailTotalField, new ReferenceField(record.GetField(CatalogModule.DetailRelatedIdField), session.FindDefinition(RelatedTablesCreator.SecondLookupFieldId)), ResourceStrings.Get(20031), ResourceStrings.Get(20042));
            TableBuilder.AddField(record, CatalogModule.DetailUnitField, new ReferenceField(keyField, session.GetRecord(LogTableCreator.LogTableId).GetField(LogTableCreator.CodeFieldId)), ResourceStrings.Get(18817), ResourceStrings.Get(18879));
            TableBuilder.AddField(record, CatalogModule.DetailCategoryField, new ReferenceField(keyField, session.GetRecord(LogTableCreator.LogTableId).GetField(LogTableCreator.CountFieldId)), ResourceStrings.Get(18700), ResourceStrings.Get(18752));
            TableBuilder.AddField(record, CatalogModule.DetailSupplierField, new ReferenceField(keyField, session.GetRecord(LogTableCreator.LogTableId).GetField(LogTableCreator.NotesFieldId)), ResourceStrings.Get(18589), ResourceStrings.Get(18647));
            TableBuilder.AddField(record, CatalogModule.DetailStatusField, new ReferenceField(record.GetField(CatalogModule.DetailRelatedIdField), session.FindDefinition(RelatedTablesCreator.FirstLookupFieldId)), ResourceStrings.Get(18468), ResourceStrings.Get(18474));

            // Links each detail row to the keyed root table like ItemIdField does, but with
            // FieldDefinitionOptions.None instead of Mandatory, so this link may be left empty.
            TableBuilder.AddKeyedReferenceField(session, record, CatalogModule.DetailDateField, CatalogModule.CatalogRootId, CatalogModule.RecordTypeId, ResourceStrings.Get(13251), ResourceStrings.Get(18531), CymeNex.Database.FieldDefinitions.FieldDefinitionOptions.None);

            // The label index 19803 is the one TitleField uses in the catalog table.
            TableBuilder.AddField(record, CatalogModule.DetailFlagField, new ShortTextField(), ResourceStrings.Get(19803), ResourceStrings.Get(19344));

            // The view lists 11 fields. It leaves out only the three log-table reference fields
            // (Unit, Category, Supplier), which the form rules below use as conditions.
            ViewFilterSet viewSet = new ViewFilterSet(record);
            viewSet.Name = ResourceStrings.Get(19387);
            viewSet.AddFilter(new ViewFilterEntry(record.GetField(CatalogModule.DetailItemIdField), true));
            viewSet.AddFilter(new ViewFilterEntry(record.GetField(CatalogModule.DetailLinkField), true));
            viewSet.AddFilter(new ViewFilterEntry(record.GetField(CatalogModule.DetailNoteField), true));
            viewSet.AddFilter(new ViewFilterEntry(record.GetField(CatalogModule.DetailStatusField), true));
            viewSet.AddFilter(new ViewFilterEntry(record.GetField(CatalogModule.DetailRelatedIdField), true));
            viewSet.AddFilter(new ViewFilterEntry(record.GetField(CatalogModule.DetailQuantityField), true));
            viewSet.AddFilter(new ViewFilterEntry(record.GetField(CatalogModule.DetailPriceField), true));
            viewSet.AddFilter(new ViewFilterEntry(record.GetField(CatalogModule.DetailDiscountField), true));
            viewSet.AddFilter(new ViewFilterEntry(record.GetField(CatalogModule.DetailTotalField), true));
            viewSet.AddFilter(new ViewFilterEntry(record.GetField(CatalogModule.DetailDateField), true));
            viewSet.AddFilter(new ViewFilterEntry(record.GetField(CatalogModule.DetailFlagField), true));
            record.Proxy.WriteEntry(viewSet);

            // Every column except Discount passes true as the last argument. The group below adds
            // 3 + 9 = 12 width for the Date and Flag columns.
            FormRoot form = new FormRoot(record);
            form.AddColumn(CatalogModule.DetailItemIdField, 4u, false, true);
            form.AddColumn(CatalogModule.DetailLinkField, 8u, false, true);
            form.AddColumn(CatalogModule.DetailNoteField, 12u, false, true);
            form.AddColumn(CatalogModule.DetailRelatedIdField, 8u, false, true);
            form.AddColumn(CatalogModule.DetailQuantityField, 4u, false, true);
            form.AddColumn(CatalogModule.DetailPriceField, 4u, false, true);
            form.AddColumn(CatalogModule.DetailDiscountField, 4u, false, false);

            NamedEntryList group = form.AddGroup(ResourceStrings.Get(19406));
            group.AddColumn(CatalogModule.DetailDateField, 3u, false, false);
            group.AddColumn(CatalogModule.DetailFlagField, 9u, false, false);

            form.Triggers.AddRule(CatalogModule.DetailLinkField, new UnavailableRule(record.GetField(CatalogModule.DetailUnitField), true, CymeNex.DataEntry.UnavailableStyle.Removed, true));
            form.Triggers.AddRule(CatalogModule.DetailNoteField, new UnavailableRule(record.GetField(CatalogModule.DetailUnitField), true, CymeNex.DataEntry.UnavailableStyle.Removed, true));
            form.Triggers.AddRule(CatalogModule.DetailStatusField, new UnavailableRule(record.GetField(CatalogModule.DetailCategoryField), true, CymeNex.DataEntry.UnavailableStyle.Removed, true));
            form.Triggers.AddRule(CatalogModule.DetailRelatedIdField, new UnavailableRule(record.GetField(CatalogModule.DetailCategoryField), true, CymeNex.DataEntry.UnavailableStyle.Removed, true));
            form.Triggers.AddRule(CatalogModule.DetailQuantityField, new UnavailableRule(record.GetField(CatalogModule.DetailCategoryField), true, CymeNex.DataEntry.UnavailableStyle.Removed, true));
            form.Triggers.AddRule(CatalogModule.DetailDiscountField, new UnavailableRule(record.GetField(CatalogModule.DetailCategoryField), true, CymeNex.DataEntry.UnavailableStyle.Removed, true));
            form.Triggers.AddRule(CatalogModule.DetailPriceField, new UnavailableRule(record.GetField(CatalogModule.DetailSupplierField), true, CymeNex.DataEntry.UnavailableStyle.Removed, true));

            // Unlike the catalog table, the details table registers no name or mapping for its
            // view, and no log entry is appended after its form is saved.
            record.Proxy.SaveDocument(form);
        }

        /// <summary>
        /// Shared field ids. Both tables and other steps can refer to these columns through them,
        /// so changing a resource string changes which column every reference points to.
        /// </summary>
        public static readonly Guid ItemIdField = new Guid(ResourceStrings.Get(19228));
        public static readonly Guid TitleField = new Guid(ResourceStrings.Get(19271));
        public static readonly Guid CountField = new Guid(ResourceStrings.Get(19298));
        public static readonly Guid DetailsRootId = new Guid(ResourceStrings.Get(19085));
        public static readonly Guid DetailItemIdField = new Guid(ResourceStrings.Get(19112));
        public static readonly Guid DetailLinkField = new Guid(ResourceStrings.Get(19155));
        public static readonly Guid DetailNoteField = new Guid(ResourceStrings.Get(19198));
        public static readonly Guid DetailStatusField = new Guid(ResourceStrings.Get(18969));
        public static readonly Guid DetailRelatedIdField = new Guid(ResourceStrings.Get(19012));
        public static readonly Guid DetailQuantityField = new Guid(ResourceStrings.Get(19055));
        public static readonly Guid DetailPriceField = new Guid(ResourceStrings.Get(17802));
        public static readonly Guid DetailDiscountField = new Guid(ResourceStrings.Get(17845));
        public static readonly Guid DetailTotalField = new Guid(ResourceStrings.Get(17872));
        public static readonly Guid DetailUnitField = new Guid(ResourceStrings.Get(17915));
        public static readonly Guid DetailCategoryField = new Guid(ResourceStrings.Get(17702));
        public static readonly Guid DetailSupplierField = new Guid(ResourceStrings.Get(17729));
        public static readonly Guid DetailDateField = new Guid(ResourceStrings.Get(17772));
        public static readonly Guid DetailFlagField = new Guid(ResourceStrings.Get(17559));
    }
}
