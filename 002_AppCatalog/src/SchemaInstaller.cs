/*
 * Defines a schema made of six preset lookup tables, a main table and a detail table, each with
 * fields, views and an entry form. Apply tags the session query with the step code and a
 * description, then runs DefineTables, DefineMainTable, DefineDetailTable and AppendLog in that
 * order. The lookup, log and related tables created in DefineTables have to exist before the later
 * methods add reference fields that point into them. Every table and field is addressed through
 * the static FieldId Guids, parsed from StringTable when the type is initialised, and AddFilters
 * is the shared helper that turns a list of field ids into view columns.
 */
using CymeNex.Database.FieldDefinitions;
using CymeNex.DataEntry;

namespace App.Catalog
{
    internal class SchemaInstaller : SchemaStepBase
    {
        /// <summary>
        /// FieldId13 is the id DefineMainTable uses for the main table record; static initialisers
        /// run before any instance constructor, so the Guid is already parsed when it is passed to
        /// the base.
        /// </summary>
        public SchemaInstaller()
            : base(FieldId13)
        {

        }

        public override string StepName
        {
            get
            {
                return StringTable.Get(17586);
            }
        }

        public override string StepCode
        {
            get
            {
                return StringTable.Get(17602);
            }
        }

        public override string StepDescription
        {
            get
            {
                return StringTable.Get(18085);
            }
        }

        internal override void Apply(
            DataSession session,
            int major,
            int minor)
        {
            // Author is set to the same string the StepCode property returns, so the query carries
            // this step's code.
            session.Query.Author = StepCode;
            session.Query.Description = StringTable.Get(18092);

            // DefineMainTable looks up the FieldId01–06 lookup tables and their key fields, and
            // DefineDetailTable also reads the log and related tables, so moving either call ahead
            // of DefineTables would run it before those tables are created.
            DefineTables(session);
            DefineMainTable(session);
            DefineDetailTable(session);
            // AppendLog runs last, after both tables have had their views and forms saved.
            AppendLog(session);
        }

        /// <summary>
        /// Defines the lookup tables with their preset rows.
        /// </summary>
        /// <param name="session">
        /// The current data session.
        /// </param>
        private void DefineTables(DataSession session)
        {
            // Each call pairs a table id with a key field id six places further on (FieldId01 with
            // FieldId07, up to FieldId06 with FieldId12), then passes a name, a field name, a
            // further string and the preset row values; row counts are 2, 2, 3, 9, 6 and 6. The
            // same pairs and field-name strings reappear in the AddKeyedReferenceField calls of
            // both the main and detail tables, so changing one side means changing the other.
            TableBuilder.CreateTableWithRows(
                session,
                FieldId01,
                StringTable.Get(21905),
                FieldId07,
                StringTable.Get(21931),
                StringTable.Get(21958),
                new string[] { StringTable.Get(21864), StringTable.Get(21874) });

            // Here the table name and the field name are the same string entry.
            TableBuilder.CreateTableWithRows(
                session,
                FieldId02,
                StringTable.Get(21881),
                FieldId08,
                StringTable.Get(21881),
                StringTable.Get(21643),
                new string[] { StringTable.Get(21745), StringTable.Get(21510) });

            TableBuilder.CreateTableWithRows(
                session,
                FieldId03,
                StringTable.Get(21514),
                FieldId09,
                StringTable.Get(21534),
                StringTable.Get(21539),
                new string[] { StringTable.Get(21610), StringTable.Get(21621), StringTable.Get(21626) });

            TableBuilder.CreateTableWithRows(
                session,
                FieldId04,
                StringTable.Get(22410),
                FieldId10,
                StringTable.Get(22418),
                StringTable.Get(22427),
                new string[]
                {
                    StringTable.Get(22158),
                    StringTable.Get(22164),
                    StringTable.Get(22173),
                    StringTable.Get(22182),
                    StringTable.Get(22190),
                    StringTable.Get(22184),
                    StringTable.Get(22204),
                    StringTable.Get(22213),
                    StringTable.Get(22230)
                });

            TableBuilder.CreateTableWithRows(
                session,
                FieldId05,
                StringTable.Get(22232),
                FieldId11,
                StringTable.Get(22261),
                StringTable.Get(22019),
                new string[]
                {
                    StringTable.Get(20900),
                    StringTable.Get(20911),
                    StringTable.Get(20918),
                    StringTable.Get(20921),
                    StringTable.Get(20930),
                    StringTable.Get(20939)
                });

            TableBuilder.CreateTableWithRows(
                session,
                FieldId06,
                StringTable.Get(20953),
                FieldId12,
                StringTable.Get(20962),
                StringTable.Get(20972),
                new string[]
                {
                    StringTable.Get(20746),
                    StringTable.Get(20757),
                    StringTable.Get(20752),
                    StringTable.Get(20763),
                    StringTable.Get(20774),
                    StringTable.Get(20769)
                });

            // The log and related tables are created after the six lookup tables;
            // DefineDetailTable reads LogTableId, NameFieldId, CodeFieldId, CountFieldId and
            // NotesFieldId as well as the related table's fields, so both calls must stay ahead of
            // it.
            new LogTableCreator().CreateLogTable(session);
            new RelatedTablesCreator().CreateRelatedTables(session);
        }

        /// <summary>
        /// Defines the main table, its views and its entry form.
        /// </summary>
        /// <param name="session">
        /// The current data session.
        /// </param>
        private void DefineMainTable(DataSession session)
        {
            // The main table is named, made visible, and given a first option set that holds only
            // its notes text.
            Record table = session.RecordFor(FieldId13);
            table.SetName(StringTable.Get(20779));
            table.Proxy.IsVisible = true;

            OptionSet notesOptions = table.Proxy.OptionsView.CreateOptionSet();
            notesOptions.Notes = StringTable.Get(20788);
            table.Proxy.OptionsView.AddOptionSet(notesOptions);

            // Keyed references take the field id, the lookup table id, that lookup's key field id,
            // a field name, a description and options; only FieldId14 and FieldId22 are Mandatory.
            // Each field name matches the one passed to CreateTableWithRows for the same lookup.
            TableBuilder.AddKeyedReferenceField(session, table, FieldId14, FieldId03, FieldId09, StringTable.Get(21534), StringTable.Get(21326), FieldDefinitionOptions.Mandatory);
            TableBuilder.AddKeyedReferenceField(session, table, FieldId15, FieldId04, FieldId10, StringTable.Get(22418), StringTable.Get(21364), FieldDefinitionOptions.None);
            TableBuilder.AddKeyedReferenceField(session, table, FieldId16, FieldId05, FieldId11, StringTable.Get(22261), StringTable.Get(21167), FieldDefinitionOptions.None);
            TableBuilder.AddField(table, FieldId17, new ShortTextField(), StringTable.Get(20993), StringTable.Get(21001));
            TableBuilder.AddField(table, FieldId18, new ShortTextField(), StringTable.Get(21085), StringTable.Get(21080));
            TableBuilder.AddKeyedReferenceField(session, table, FieldId19, FieldId01, FieldId07, StringTable.Get(21931), StringTable.Get(28065), FieldDefinitionOptions.None);
            TableBuilder.AddField(table, FieldId20, new ShortTextField(), StringTable.Get(28114), StringTable.Get(28135));
            TableBuilder.AddKeyedReferenceField(session, table, FieldId21, FieldId02, FieldId08, StringTable.Get(21881), StringTable.Get(28152), FieldDefinitionOptions.None);
            TableBuilder.AddKeyedReferenceField(session, table, FieldId22, FieldId06, FieldId12, StringTable.Get(20962), StringTable.Get(27955), FieldDefinitionOptions.Mandatory);
            // FieldId23 has to be added before FieldId24, whose EmptyField is built from
            // table.GetField(FieldId23); FieldId24 appears in none of the views and not on the
            // form below.
            TableBuilder.AddField(table, FieldId23, new LongTextField(), StringTable.Get(19588), StringTable.Get(27979));
            TableBuilder.AddField(table, FieldId24, new EmptyField(table.GetField(FieldId23)), StringTable.Get(27783), StringTable.Get(27789));

            // Runs after every field of this table exists and before the views, whose column lists
            // also use base-class ids such as ViewRootId, IdentifierFieldId and
            // DescriptionFieldId.
            BuildSchema(table, StringTable.Get(27825), new string[] { StringTable.Get(27840), StringTable.Get(27856) });

            // A second option set, separate from the notes set, marks the table read-only and
            // locked and carries three tags.
            OptionSet lockedOptions = table.Proxy.OptionsView.CreateOptionSet();
            lockedOptions.IsReadOnly = true;
            lockedOptions.Tags = new string[] { StringTable.Get(27874), StringTable.Get(27886), StringTable.Get(27880) };
            lockedOptions.IsLocked = true;
            table.Proxy.OptionsView.AddOptionSet(lockedOptions);

            // Views are defined only after all fields, since AddFilters resolves each id with
            // table.GetField at the moment it is called.
            DefineViews(table);
            DefineExcludingViews(table);

            /*
             * Entry form
             */
            FormRoot form = new FormRoot(table);
            // CreateEntry takes one more boolean than AddEntry; all top-level entries use 3u, the
            // first ten pass true as their fourth argument, and the page, code and detail key
            // entries pass false.
            form.CreateEntry(FieldId14, 3u, false, true, true);
            form.AddEntry(FieldId21, 3u, false, true);
            form.CreateEntry(FieldId22, 3u, false, true, true);
            form.CreateEntry(SchemaStepBase.ViewRootId, 3u, false, true, true);
            form.CreateEntry(FieldId15, 3u, false, true, true);
            form.CreateEntry(FieldId16, 3u, false, true, true);
            form.CreateEntry(FieldId17, 3u, false, true, true);
            form.CreateEntry(FieldId18, 3u, false, true, true);
            form.AddEntry(FieldId19, 3u, false, true);
            form.AddEntry(FieldId20, 3u, false, true);
            form.AddEntry(SchemaStepBase.PageTableId, 3u, false, false);
            form.AddEntry(SchemaStepBase.CodeFieldId, 3u, false, false);
            form.AddEntry(SchemaStepBase.DetailKeyFieldId, 3u, false, false);
            // ConfigureGroups runs before the long text group is added and ConfigureStyles after
            // it; SaveDocument comes last, so every change above has been made before the form is
            // written.
            ConfigureGroups(form);
            // The long text field FieldId23 gets a group of its own, named with the same string as
            // the field, with 12u and true as its arguments.
            form.AddGroup(StringTable.Get(19588)).AddEntry(FieldId23, 12u, true, false);
            ConfigureStyles(form);
            table.Proxy.SaveDocument(form);
        }

        /// <summary>
        /// Defines the views of the main table.
        /// </summary>
        /// <param name="table">
        /// The main table.
        /// </param>
        private void DefineViews(Record table)
        {
            // BuildViews receives seven main-table field ids; after it, three overview views,
            // three schedule views and one summary view are written.
            BuildViews(table, new System.Guid[] { FieldId19, FieldId16, FieldId17, FieldId18, FieldId15, FieldId20, FieldId22 });

            /*
             * Overview views
             */
            ViewFilterSet overviewShort = new ViewFilterSet(table);
            // Overview views are grouped by ViewRootId, with OverviewViewId formatted by
            // ListReferenceField.FormatGuid as the group value; the schedule set below reuses the
            // same three names with ScheduleViewId, so a name is distinct only within its group.
            overviewShort.GroupFieldId = SchemaStepBase.ViewRootId;
            overviewShort.GroupFieldValue = ListReferenceField.FormatGuid(TaskTableCreator.OverviewViewId);
            overviewShort.Name = StringTable.Get(27892);
            // Columns differ per view: the short view starts with FieldId15, the wide one starts
            // with FieldId19 and adds FieldId14 and FieldId21, and the default starts with
            // FieldId14; all three end with IdentifierFieldId and DescriptionFieldId.
            AddFilters(overviewShort, table, FieldId15, FieldId16, FieldId17, FieldId18, FieldId19, FieldId20, FieldId22, SchemaStepBase.IdentifierFieldId, SchemaStepBase.DescriptionFieldId);
            table.Proxy.WriteEntry(overviewShort);

            ViewFilterSet overviewWide = new ViewFilterSet(table);
            overviewWide.GroupFieldId = SchemaStepBase.ViewRootId;
            overviewWide.GroupFieldValue = ListReferenceField.FormatGuid(TaskTableCreator.OverviewViewId);
            overviewWide.Name = StringTable.Get(27898);
            AddFilters(overviewWide, table, FieldId19, FieldId14, FieldId16, FieldId17, FieldId18, FieldId15, FieldId20, FieldId22, FieldId21, SchemaStepBase.IdentifierFieldId, SchemaStepBase.DescriptionFieldId);
            table.Proxy.WriteEntry(overviewWide);

            ViewFilterSet overviewDefault = new ViewFilterSet(table);
            overviewDefault.GroupFieldId = SchemaStepBase.ViewRootId;
            overviewDefault.GroupFieldValue = ListReferenceField.FormatGuid(TaskTableCreator.OverviewViewId);
            overviewDefault.Name = StringTable.Get(27666);
            AddFilters(overviewDefault, table, FieldId14, FieldId16, FieldId17, FieldId18, FieldId15, FieldId19, FieldId20, FieldId22, SchemaStepBase.IdentifierFieldId, SchemaStepBase.DescriptionFieldId);
            table.Proxy.WriteEntry(overviewDefault);

            // The key joins ViewRootId formatted with a format string from the table, a separator
            // string and the formatted overview Guid; it maps to overviewDefault.Id, which is read
            // after WriteEntry has been called for that view.
            table.Proxy.RegisterName(
                SchemaStepBase.ViewRootId.ToString(StringTable.Get(33238)) + StringTable.Get(33224) + ListReferenceField.FormatGuid(TaskTableCreator.OverviewViewId),
                overviewDefault.Id);

            /*
             * Schedule views
             */
            ViewFilterSet scheduleShort = new ViewFilterSet(table);
            scheduleShort.GroupFieldId = SchemaStepBase.ViewRootId;
            scheduleShort.GroupFieldValue = ListReferenceField.FormatGuid(TaskTableCreator.ScheduleViewId);
            scheduleShort.Name = StringTable.Get(27892);
            // Schedule views keep the overview column orders but end with PageTableId,
            // DetailKeyFieldId and CodeFieldId in place of the identifier and description columns.
            AddFilters(scheduleShort, table, FieldId15, FieldId16, FieldId17, FieldId18, FieldId19, FieldId20, FieldId22, SchemaStepBase.PageTableId, SchemaStepBase.DetailKeyFieldId, SchemaStepBase.CodeFieldId);
            table.Proxy.WriteEntry(scheduleShort);

            ViewFilterSet scheduleWide = new ViewFilterSet(table);
            scheduleWide.GroupFieldId = SchemaStepBase.ViewRootId;
            scheduleWide.GroupFieldValue = ListReferenceField.FormatGuid(TaskTableCreator.ScheduleViewId);
            scheduleWide.Name = StringTable.Get(27898);
            AddFilters(scheduleWide, table, FieldId19, FieldId14, FieldId16, FieldId17, FieldId18, FieldId15, FieldId20, FieldId22, FieldId21, SchemaStepBase.PageTableId, SchemaStepBase.DetailKeyFieldId, SchemaStepBase.CodeFieldId);
            table.Proxy.WriteEntry(scheduleWide);

            ViewFilterSet scheduleDefault = new ViewFilterSet(table);
            scheduleDefault.GroupFieldId = SchemaStepBase.ViewRootId;
            scheduleDefault.GroupFieldValue = ListReferenceField.FormatGuid(TaskTableCreator.ScheduleViewId);
            scheduleDefault.Name = StringTable.Get(27666);
            AddFilters(scheduleDefault, table, FieldId14, FieldId16, FieldId17, FieldId18, FieldId15, FieldId19, FieldId20, FieldId22, SchemaStepBase.PageTableId, SchemaStepBase.DetailKeyFieldId, SchemaStepBase.CodeFieldId);
            table.Proxy.WriteEntry(scheduleDefault);

            // Same key scheme as the overview default but with ScheduleViewId, so each group's
            // default view is registered under its own key.
            table.Proxy.RegisterName(
                SchemaStepBase.ViewRootId.ToString(StringTable.Get(33238)) + StringTable.Get(33224) + ListReferenceField.FormatGuid(TaskTableCreator.ScheduleViewId),
                scheduleDefault.Id);

            /*
             * Summary view
             */
            ViewFilterSet summary = new ViewFilterSet(table);
            // The summary view has no group field; it starts with ViewRootId and FieldId14
            // followed by base-class start, contact and created fields, and is registered as the
            // mapping for CodeFieldId.
            summary.Name = StringTable.Get(27693);
            AddFilters(summary, table, SchemaStepBase.ViewRootId, FieldId14, SchemaStepBase.StartFieldId, SchemaStepBase.ContactFieldId, SchemaStepBase.CreatedFieldId, FieldId19, FieldId16, FieldId17, FieldId18);
            table.Proxy.WriteEntry(summary);
            table.Proxy.RegisterMapping(SchemaStepBase.CodeFieldId, summary.Id);
        }

        /// <summary>
        /// Defines the negated views of the main table.
        /// </summary>
        /// <param name="table">
        /// The main table.
        /// </param>
        private void DefineExcludingViews(Record table)
        {
            // Both excluding views set IsNegated and use one identical column list, differing only
            // in group value and name; the list leaves out FieldId14 and FieldId15.
            ViewFilterSet overviewExcluding = new ViewFilterSet(table);
            overviewExcluding.GroupFieldId = SchemaStepBase.ViewRootId;
            overviewExcluding.GroupFieldValue = ListReferenceField.FormatGuid(TaskTableCreator.OverviewViewId);
            overviewExcluding.Name = StringTable.Get(27724);
            overviewExcluding.IsNegated = true;
            AddFilters(overviewExcluding, table, FieldId19, FieldId16, FieldId17, FieldId18, FieldId20, FieldId21, FieldId22, SchemaStepBase.DescriptionFieldId, SchemaStepBase.IdentifierFieldId);
            table.Proxy.WriteEntry(overviewExcluding);

            ViewFilterSet scheduleExcluding = new ViewFilterSet(table);
            scheduleExcluding.GroupFieldId = SchemaStepBase.ViewRootId;
            scheduleExcluding.GroupFieldValue = ListReferenceField.FormatGuid(TaskTableCreator.ScheduleViewId);
            scheduleExcluding.Name = StringTable.Get(28544);
            scheduleExcluding.IsNegated = true;
            AddFilters(scheduleExcluding, table, FieldId19, FieldId16, FieldId17, FieldId18, FieldId20, FieldId21, FieldId22, SchemaStepBase.DescriptionFieldId, SchemaStepBase.IdentifierFieldId);
            table.Proxy.WriteEntry(scheduleExcluding);
        }

        /// <summary>
        /// Defines the detail table, its views and its entry form.
        /// </summary>
        /// <param name="session">
        /// The current data session.
        /// </param>
        private void DefineDetailTable(DataSession session)
        {
            // The detail table uses FieldId25 and is named, made visible and given a notes option
            // set in the same way as the main table.
            Record table = session.RecordFor(FieldId25);
            table.SetName(StringTable.Get(19705));
            table.Proxy.IsVisible = true;

            OptionSet notesOptions = table.Proxy.OptionsView.CreateOptionSet();
            notesOptions.Notes = StringTable.Get(28613);
            table.Proxy.OptionsView.AddOptionSet(notesOptions);

            // The returned FieldRecord is kept because FieldId35–37 are built from it below; it
            // links to the log table through that table's name field and is Mandatory, as is
            // FieldId30.
            FieldRecord logKey = TableBuilder.AddKeyedReferenceField(session, table, FieldId26, LogTableCreator.LogTableId, LogTableCreator.NameFieldId, StringTable.Get(20443), StringTable.Get(20460), FieldDefinitionOptions.Mandatory);
            TableBuilder.AddField(table, FieldId27, new ShortTextField(FieldDefinitionOptions.Hyperlink), StringTable.Get(20232), StringTable.Get(20255));
            TableBuilder.AddField(table, FieldId28, new ShortTextField(), StringTable.Get(20276), StringTable.Get(20280));
            TableBuilder.AddKeyedReferenceField(session, table, FieldId30, RelatedTablesCreator.ParentTableId, RelatedTablesCreator.KeyFieldId, StringTable.Get(20312), StringTable.Get(20332), FieldDefinitionOptions.Mandatory);
            TableBuilder.AddField(table, FieldId31, new DateFieldType(), StringTable.Get(20106), StringTable.Get(20121));
            TableBuilder.AddField(table, FieldId32, new IntegerFieldDefinition(), StringTable.Get(20160), StringTable.Get(20179));
            TableBuilder.AddField(table, FieldId33, new IntegerFieldDefinition(), StringTable.Get(20217), StringTable.Get(19981));
            // These reference fields read through a key field into another table: FieldId34 and
            // FieldId29 go through FieldId30 to the related table's second and first lookup
            // definitions, and FieldId35–37 go through logKey to the log table's code, count and
            // notes fields. Each key field must already be on the table, which is why FieldId30
            // and logKey are added first.
            TableBuilder.AddField(table, FieldId34, new ReferenceField(table.GetField(FieldId30), session.FindDefinition(RelatedTablesCreator.SecondLookupFieldId)), StringTable.Get(20031), StringTable.Get(20042));
            TableBuilder.AddField(table, FieldId35, new ReferenceField(logKey, session.GetRecord(LogTableCreator.LogTableId).GetField(LogTableCreator.CodeFieldId)), StringTable.Get(18817), StringTable.Get(18879));
            TableBuilder.AddField(table, FieldId36, new ReferenceField(logKey, session.GetRecord(LogTableCreator.LogTableId).GetField(LogTableCreator.CountFieldId)), StringTable.Get(18700), StringTable.Get(18752));
            TableBuilder.AddField(table, FieldId37, new ReferenceField(logKey, session.GetRecord(LogTableCreator.LogTableId).GetField(LogTableCreator.NotesFieldId)), StringTable.Get(18589), StringTable.Get(18647));
            TableBuilder.AddField(table, FieldId29, new ReferenceField(table.GetField(FieldId30), session.FindDefinition(RelatedTablesCreator.FirstLookupFieldId)), StringTable.Get(18468), StringTable.Get(18474));
            // FieldId38–46 repeat the main table's FieldId14–22 with the same lookup pairs and
            // field-name strings but different descriptions; all use None, so none is mandatory
            // here, although FieldId14 and FieldId22 are mandatory on the main table.
            TableBuilder.AddKeyedReferenceField(session, table, FieldId38, FieldId03, FieldId09, StringTable.Get(21534), StringTable.Get(18531), FieldDefinitionOptions.None);
            TableBuilder.AddKeyedReferenceField(session, table, FieldId39, FieldId04, FieldId10, StringTable.Get(22418), StringTable.Get(28328), FieldDefinitionOptions.None);
            TableBuilder.AddKeyedReferenceField(session, table, FieldId40, FieldId05, FieldId11, StringTable.Get(22261), StringTable.Get(28365), FieldDefinitionOptions.None);
            TableBuilder.AddField(table, FieldId41, new ShortTextField(), StringTable.Get(20993), StringTable.Get(28412));
            TableBuilder.AddField(table, FieldId42, new ShortTextField(), StringTable.Get(21085), StringTable.Get(28188));
            TableBuilder.AddKeyedReferenceField(session, table, FieldId43, FieldId01, FieldId07, StringTable.Get(21931), StringTable.Get(28211), FieldDefinitionOptions.None);
            TableBuilder.AddField(table, FieldId44, new ShortTextField(), StringTable.Get(28114), StringTable.Get(28260));
            TableBuilder.AddKeyedReferenceField(session, table, FieldId45, FieldId02, FieldId08, StringTable.Get(21881), StringTable.Get(27009), FieldDefinitionOptions.None);
            TableBuilder.AddKeyedReferenceField(session, table, FieldId46, FieldId06, FieldId12, StringTable.Get(20962), StringTable.Get(27064), FieldDefinitionOptions.None);

            /*
             * Views
             */
            ViewFilterSet allFields = new ViewFilterSet(table);
            // All three views hold the same eighteen fields in different orders; FieldId35,
            // FieldId36 and FieldId37 appear in none of them.
            allFields.Name = StringTable.Get(19387);
            AddFilters(allFields, table, FieldId26, FieldId27, FieldId28, FieldId29, FieldId30, FieldId31, FieldId32, FieldId33, FieldId34, FieldId38, FieldId39, FieldId40, FieldId41, FieldId42, FieldId43, FieldId44, FieldId45, FieldId46);
            table.Proxy.WriteEntry(allFields);

            ViewFilterSet wide = new ViewFilterSet(table);
            wide.Name = StringTable.Get(27898);
            AddFilters(wide, table, FieldId43, FieldId38, FieldId40, FieldId41, FieldId42, FieldId39, FieldId44, FieldId45, FieldId46, FieldId26, FieldId27, FieldId28, FieldId29, FieldId30, FieldId31, FieldId32, FieldId33, FieldId34);
            table.Proxy.WriteEntry(wide);

            ViewFilterSet standard = new ViewFilterSet(table);
            standard.Name = StringTable.Get(27666);
            AddFilters(standard, table, FieldId38, FieldId40, FieldId41, FieldId42, FieldId39, FieldId43, FieldId44, FieldId45, FieldId46, FieldId26, FieldId27, FieldId28, FieldId29, FieldId30, FieldId31, FieldId32, FieldId33, FieldId34);
            table.Proxy.WriteEntry(standard);

            // The standard view is registered under the same string that becomes the table's
            // DisplayName; that string entry is also the separator used in the main table's view
            // keys.
            table.Proxy.RegisterName(StringTable.Get(33224), standard.Id);
            table.Proxy.DisplayName = StringTable.Get(33224);

            /*
             * Entry form
             */
            FormRoot form = new FormRoot(table);
            // Top-level entries run from FieldId26 to FieldId33, with FieldId30 placed before
            // FieldId29; only FieldId33 passes false as the last argument.
            form.AddEntry(FieldId26, 4u, false, true);
            form.AddEntry(FieldId27, 8u, false, true);
            form.AddEntry(FieldId28, 12u, false, true);
            form.AddEntry(FieldId30, 8u, false, true);
            form.AddEntry(FieldId29, 4u, false, true);
            form.AddEntry(FieldId31, 4u, false, true);
            form.AddEntry(FieldId32, 4u, false, true);
            form.AddEntry(FieldId33, 4u, false, false);

            // The group holds the nine lookup-style fields, and FieldId39 is the only one that
            // passes true as its third argument.
            NamedEntryList group = form.AddGroup(StringTable.Get(19406));
            group.AddEntry(FieldId38, 3u, false, false);
            group.AddEntry(FieldId45, 3u, false, false);
            group.AddEntry(FieldId46, 3u, false, false);
            group.AddEntry(FieldId39, 3u, true, false);
            group.AddEntry(FieldId40, 3u, false, false);
            group.AddEntry(FieldId41, 3u, false, false);
            group.AddEntry(FieldId42, 3u, false, false);
            group.AddEntry(FieldId43, 3u, false, false);
            group.AddEntry(FieldId44, 3u, false, false);

            // Each trigger attaches an UnavailableRule with style Removed to a form entry and
            // reads one log-table reference field: FieldId35 for FieldId27 and FieldId28,
            // FieldId36 for FieldId29, 30, 31 and 33, and FieldId37 for FieldId32. Those three
            // fields are not on the form, so in this file they serve only as rule sources, and the
            // triggers are added before the form is saved.
            form.Triggers.Add(FieldId27, new UnavailableRule(table.GetField(FieldId35), true, UnavailableStyle.Removed, true));
            form.Triggers.Add(FieldId28, new UnavailableRule(table.GetField(FieldId35), true, UnavailableStyle.Removed, true));
            form.Triggers.Add(FieldId29, new UnavailableRule(table.GetField(FieldId36), true, UnavailableStyle.Removed, true));
            form.Triggers.Add(FieldId30, new UnavailableRule(table.GetField(FieldId36), true, UnavailableStyle.Removed, true));
            form.Triggers.Add(FieldId31, new UnavailableRule(table.GetField(FieldId36), true, UnavailableStyle.Removed, true));
            form.Triggers.Add(FieldId33, new UnavailableRule(table.GetField(FieldId36), true, UnavailableStyle.Removed, true));
            form.Triggers.Add(FieldId32, new UnavailableRule(table.GetField(FieldId37), true, UnavailableStyle.Removed, true));
            table.Proxy.SaveDocument(form);
        }

        /// <summary>
        /// Adds a filter entry to the view for each of the given fields, in order.
        /// </summary>
        private static void AddFilters(ViewFilterSet view, Record table, params System.Guid[] fieldIds)
        {
            // Columns are added in the order the ids are passed, so the argument order at each
            // call is the view's column order, and an empty list adds nothing; GetField runs once
            // per id at call time, so each id must already belong to the table.
            foreach (System.Guid fieldId in fieldIds)
            {
                view.AddFilter(new ViewFilterEntry(table.GetField(fieldId), true));
            }
        }

        /// <summary>
        /// Forty-six Guids are parsed from StringTable during type initialisation; new Guid throws
        /// on a malformed string, which makes the type initialiser fail and with it every use of
        /// the class. Despite the names, FieldId01–06, FieldId13 and FieldId25 serve as table ids,
        /// FieldId07–12 as lookup key field ids, and the rest as field ids.
        /// </summary>
        public static readonly System.Guid FieldId01 = new System.Guid(StringTable.Get(27104));
        public static readonly System.Guid FieldId02 = new System.Guid(StringTable.Get(26891));
        public static readonly System.Guid FieldId03 = new System.Guid(StringTable.Get(26934));
        public static readonly System.Guid FieldId04 = new System.Guid(StringTable.Get(26961));
        public static readonly System.Guid FieldId05 = new System.Guid(StringTable.Get(27004));
        public static readonly System.Guid FieldId06 = new System.Guid(StringTable.Get(26791));
        public static readonly System.Guid FieldId07 = new System.Guid(StringTable.Get(26818));
        public static readonly System.Guid FieldId08 = new System.Guid(StringTable.Get(26861));
        public static readonly System.Guid FieldId09 = new System.Guid(StringTable.Get(26632));
        public static readonly System.Guid FieldId10 = new System.Guid(StringTable.Get(26675));
        public static readonly System.Guid FieldId11 = new System.Guid(StringTable.Get(26718));
        public static readonly System.Guid FieldId12 = new System.Guid(StringTable.Get(26745));
        public static readonly System.Guid FieldId13 = new System.Guid(StringTable.Get(27556));
        public static readonly System.Guid FieldId14 = new System.Guid(StringTable.Get(27599));
        public static readonly System.Guid FieldId15 = new System.Guid(StringTable.Get(27626));
        public static readonly System.Guid FieldId16 = new System.Guid(StringTable.Get(27413));
        public static readonly System.Guid FieldId17 = new System.Guid(StringTable.Get(27440));
        public static readonly System.Guid FieldId18 = new System.Guid(StringTable.Get(27483));
        public static readonly System.Guid FieldId19 = new System.Guid(StringTable.Get(27270));
        public static readonly System.Guid FieldId20 = new System.Guid(StringTable.Get(27297));
        public static readonly System.Guid FieldId21 = new System.Guid(StringTable.Get(27340));
        public static readonly System.Guid FieldId22 = new System.Guid(StringTable.Get(27383));
        public static readonly System.Guid FieldId23 = new System.Guid(StringTable.Get(27154));
        public static readonly System.Guid FieldId24 = new System.Guid(StringTable.Get(27197));
        public static readonly System.Guid FieldId25 = new System.Guid(StringTable.Get(19085));
        public static readonly System.Guid FieldId26 = new System.Guid(StringTable.Get(19112));
        public static readonly System.Guid FieldId27 = new System.Guid(StringTable.Get(19155));
        public static readonly System.Guid FieldId28 = new System.Guid(StringTable.Get(19198));
        public static readonly System.Guid FieldId29 = new System.Guid(StringTable.Get(18969));
        public static readonly System.Guid FieldId30 = new System.Guid(StringTable.Get(19012));
        public static readonly System.Guid FieldId31 = new System.Guid(StringTable.Get(19055));
        public static readonly System.Guid FieldId32 = new System.Guid(StringTable.Get(17802));
        public static readonly System.Guid FieldId33 = new System.Guid(StringTable.Get(17845));
        public static readonly System.Guid FieldId34 = new System.Guid(StringTable.Get(17872));
        public static readonly System.Guid FieldId35 = new System.Guid(StringTable.Get(17915));
        public static readonly System.Guid FieldId36 = new System.Guid(StringTable.Get(17702));
        public static readonly System.Guid FieldId37 = new System.Guid(StringTable.Get(17729));
        public static readonly System.Guid FieldId38 = new System.Guid(StringTable.Get(17772));
        public static readonly System.Guid FieldId39 = new System.Guid(StringTable.Get(27224));
        public static readonly System.Guid FieldId40 = new System.Guid(StringTable.Get(25987));
        public static readonly System.Guid FieldId41 = new System.Guid(StringTable.Get(26030));
        public static readonly System.Guid FieldId42 = new System.Guid(StringTable.Get(17559));
        public static readonly System.Guid FieldId43 = new System.Guid(StringTable.Get(26057));
        public static readonly System.Guid FieldId44 = new System.Guid(StringTable.Get(26100));
        public static readonly System.Guid FieldId45 = new System.Guid(StringTable.Get(25887));
        public static readonly System.Guid FieldId46 = new System.Guid(StringTable.Get(25914));
    }
}
