/*
 * Builds the core schema for the catalog: eleven lookup tables, the tables made by LogTableCreator
 * and RelatedTablesCreator, then a main table, a history table and a detail table, each with
 * fields, saved filter views and an entry form. Apply is the entry point. It tags CSchema.Query
 * and then calls the creators in a fixed order, because later tables resolve lookup, log and
 * related-table fields created earlier. The two flags set at construction, _isClient and
 * _isServer, decide throughout which tables get rows and which fields, views, filters, form
 * entries and groups exist. Every table and field is identified by the static Guids at the end of
 * the class.
 */
using System;

using CymeNex.DataEntry;
using CymeNex.Database.FieldDefinitions;

namespace App.Catalog
{

    /// <summary>
    /// Installs the core tables, views and forms
    /// </summary>
    internal class CoreSchemaInstaller : SchemaStepBase
    {
        /// <summary>
        /// Set only in the constructor. When true, CreateTable fills all eleven lookup tables with
        /// their row names, CreateMainViews writes the six overview and schedule filter sets, and
        /// BuildSchema receives two choice strings instead of null.
        /// </summary>
        private bool _isClient;
        /// <summary>
        /// When true, the main table gains the auto-number field SchemaGuid22, the long-text fields
        /// SchemaGuid33 and SchemaGuid35 with their EmptyField companions, the ImportStepBase
        /// registration and two extra form groups, and Apply skips AppendLog. The flags are
        /// independent, so both or neither may be set.
        /// </summary>
        private bool _isServer;

        /// <summary>
        /// Default constructor
        /// </summary>
        public CoreSchemaInstaller() : this(true, false) { }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="isClient"></param>
        /// <param name="isServer"></param>
        public CoreSchemaInstaller(bool isClient, bool isServer) : base(SchemaGuid21)
        {
            // Only stores the flags; nothing is built until Apply runs. The base constructor
            // receives SchemaGuid21, the same id CreateMainTable opens with RecordFor. The
            // parameterless constructor maps to client true and server false.
            _isClient = isClient;
            _isServer = isServer;
        }

        /// <summary>
        /// Each of the three step texts is fetched from ResourceStrings.dgw on every get, not
        /// cached. Apply copies the StepCode value into CSchema.Query.elf.
        /// </summary>
        public override string StepName
        {
            get { return ResourceStrings.dgw(24975); }
        }

        public override string StepCode
        {
            get { return ResourceStrings.dgw(24987); }
        }

        public override string StepDescription
        {
            get { return ResourceStrings.dgw(24762); }
        }

        /// <summary>
        /// The order of calls matters. CreateLookupTables must come first: the main, history and
        /// detail tables resolve key fields of its lookup tables through AddKeyedReferenceField.
        /// CreateHistoryTable also reads fields of the log and related tables that
        /// CreateLookupTables sets up through LogTableCreator and RelatedTablesCreator.
        /// </summary>
        internal override void Apply(DataSession CSchema, int primary_scope_id, int secondary_scope_id)
        {
            // Query.elf and Query.elg are assigned before any table creation call, so they are
            // already set when every creator below runs against CSchema.
            CSchema.Query.elf = StepCode;
            CSchema.Query.elg = ResourceStrings.dgw(24781);
            CreateLookupTables(CSchema);
            CreateMainTable(CSchema);
            CreateHistoryTable(CSchema);
            CreateDetailTable(CSchema);
            // AppendLog runs only when _isServer is false. With the parameterless constructor
            // (client true, server false) it therefore always runs.
            if (!_isServer)
            {
                AppendLog(CSchema);
            }
        }

        /// <summary>
        /// Creates the lookup tables and the related tables
        /// </summary>
        /// <param name="CSchema"></param>
        private void CreateLookupTables(DataSession CSchema)
        {
            // Each call passes the table id, table name, key field id, key name, description and
            // row names, plus a flag that forces rows. These first seven calls pass false, so
            // their rows are written only when _isClient is true. Example: a server-only instance
            // (false, true) builds ReferenceTableId and SchemaGuid01 to SchemaGuid06 as keyed
            // tables, and their row arrays are ignored.
            CreateTable(CSchema, ReferenceTableId, ResourceStrings.dgw(29105), MarkerFieldId, ResourceStrings.dgw(29121), ResourceStrings.dgw(29138), new string[] { ResourceStrings.dgw(28953), ResourceStrings.dgw(28962), ResourceStrings.dgw(28980), ResourceStrings.dgw(28998), ResourceStrings.dgw(29003), ResourceStrings.dgw(29011), ResourceStrings.dgw(29020) }, false);
            CreateTable(CSchema, SchemaGuid01, ResourceStrings.dgw(21905), SchemaGuid11, ResourceStrings.dgw(21931), ResourceStrings.dgw(29029), new string[] { ResourceStrings.dgw(28704), ResourceStrings.dgw(28712), ResourceStrings.dgw(28721), ResourceStrings.dgw(28730), ResourceStrings.dgw(28737), ResourceStrings.dgw(28745), ResourceStrings.dgw(28754), ResourceStrings.dgw(28763) }, false);
            // The table name and the key name come from the same resource, 21881. That resource is
            // also the key name for SchemaGuid31 in the main table and SchemaGuid61 in the history
            // table.
            CreateTable(CSchema, SchemaGuid02, ResourceStrings.dgw(21881), SchemaGuid12, ResourceStrings.dgw(21881), ResourceStrings.dgw(21643), new string[] { ResourceStrings.dgw(28769), ResourceStrings.dgw(28777) }, false);
            CreateTable(CSchema, SchemaGuid03, ResourceStrings.dgw(28787), SchemaGuid13, ResourceStrings.dgw(28793), ResourceStrings.dgw(29568), new string[] { ResourceStrings.dgw(21621), ResourceStrings.dgw(29650), ResourceStrings.dgw(21626), ResourceStrings.dgw(29670) }, false);
            CreateTable(CSchema, SchemaGuid04, ResourceStrings.dgw(22410), SchemaGuid14, ResourceStrings.dgw(22418), ResourceStrings.dgw(29677), new string[] { ResourceStrings.dgw(22158), ResourceStrings.dgw(22164), ResourceStrings.dgw(22173), ResourceStrings.dgw(22182), ResourceStrings.dgw(22190), ResourceStrings.dgw(22184), ResourceStrings.dgw(22204), ResourceStrings.dgw(22213), ResourceStrings.dgw(22230) }, false);
            CreateTable(CSchema, SchemaGuid05, ResourceStrings.dgw(22232), SchemaGuid15, ResourceStrings.dgw(22261), ResourceStrings.dgw(29415), new string[] { ResourceStrings.dgw(101773), ResourceStrings.dgw(20939), ResourceStrings.dgw(101768), ResourceStrings.dgw(20900), ResourceStrings.dgw(101789), ResourceStrings.dgw(101797), ResourceStrings.dgw(101806), ResourceStrings.dgw(101812), ResourceStrings.dgw(101820), ResourceStrings.dgw(101827), ResourceStrings.dgw(101842), ResourceStrings.dgw(101860), ResourceStrings.dgw(101865), ResourceStrings.dgw(101872), ResourceStrings.dgw(101636), ResourceStrings.dgw(101640) }, false);
            CreateTable(CSchema, SchemaGuid06, ResourceStrings.dgw(20953), SchemaGuid16, ResourceStrings.dgw(20962), ResourceStrings.dgw(101663), new string[] { ResourceStrings.dgw(101756), ResourceStrings.dgw(101510), ResourceStrings.dgw(101505), ResourceStrings.dgw(101516), ResourceStrings.dgw(101526), ResourceStrings.dgw(101521), ResourceStrings.dgw(101531) }, false);
            // These last four calls pass true, so SchemaGuid07 to SchemaGuid10 always get their
            // rows, whatever the flags. They are the lookup targets of the detail table's
            // references SchemaGuid64, SchemaGuid65, SchemaGuid68 and SchemaGuid69.
            CreateTable(CSchema, SchemaGuid07, ResourceStrings.dgw(101542), SchemaGuid17, ResourceStrings.dgw(101546), ResourceStrings.dgw(101567), new string[] { ResourceStrings.dgw(101625), ResourceStrings.dgw(101377), ResourceStrings.dgw(101386), ResourceStrings.dgw(101400) }, true);
            // Resource 28754 also appears in the SchemaGuid01 row list. The two tables are
            // separate, so the same row text ends up in both.
            CreateTable(CSchema, SchemaGuid08, ResourceStrings.dgw(101431), SchemaGuid18, ResourceStrings.dgw(101443), ResourceStrings.dgw(101456), new string[] { ResourceStrings.dgw(102299), ResourceStrings.dgw(28754), ResourceStrings.dgw(102307), ResourceStrings.dgw(102313) }, true);
            CreateTable(CSchema, SchemaGuid09, ResourceStrings.dgw(102320), SchemaGuid19, ResourceStrings.dgw(102346), ResourceStrings.dgw(101567), new string[] { ResourceStrings.dgw(102373), ResourceStrings.dgw(102382), ResourceStrings.dgw(102378) }, true);
            CreateTable(CSchema, SchemaGuid10, ResourceStrings.dgw(102388), SchemaGuid20, ResourceStrings.dgw(102148), ResourceStrings.dgw(102165), new string[] { ResourceStrings.dgw(102248), ResourceStrings.dgw(102023), ResourceStrings.dgw(102038) }, true);
            // These two creators run after the lookups and before the main, history and detail
            // tables. CreateHistoryTable reads LogTableCreator.LogTableId with its name, code,
            // count and notes fields, and RelatedTablesCreator's parent table, key and lookup
            // fields, so it depends on these calls having run first.
            new LogTableCreator().CreateLogTable(CSchema);
            new RelatedTablesCreator().CreateRelatedTables(CSchema);
        }

        /// <summary>
        /// Creates the main table with its fields, views and form
        /// </summary>
        /// <param name="CSchema"></param>
        private void CreateMainTable(DataSession CSchema)
        {
            // Opens the record for SchemaGuid21, the id also passed to the base constructor, then
            // names the record and makes it visible.
            Record record = CSchema.RecordFor(SchemaGuid21);
            record.SetName(ResourceStrings.dgw(102042));
            record.Proxy.IsVisible = true;
            string[] choices;
            // The OptionSet returned by __n165bb041850183df51327272 is edited and passed back to
            // __nbb7b085e8a6465b81d9f270c. Only Notes changes here. A second round trip after
            // BuildSchema sets the list options.
            OptionSet options = record.Proxy.OptionsView.__n165bb041850183df51327272();
            options.Notes = ResourceStrings.dgw(102069);
            record.Proxy.OptionsView.__nbb7b085e8a6465b81d9f270c(options);
            // Server-only auto-number field, both Mandatory and Unique. Every other use of
            // SchemaGuid22 (the AddExclusionView filter and the form entry) sits behind the same
            // _isServer check, so the field and its uses always appear together.
            if (_isServer)
            {
                TableBuilder.AddField(record, SchemaGuid22, new AutoNumberFieldDefinition(FieldDefinitionOptions.Mandatory | FieldDefinitionOptions.Unique), ResourceStrings.dgw(101217), ResourceStrings.dgw(101226));
            }
            // Each keyed reference links a field of this table to a lookup table and its key
            // field. For example, NoteFieldId points to ReferenceTableId through MarkerFieldId,
            // and SchemaGuid24 points to SchemaGuid03 through SchemaGuid13. Of the seven
            // references, only SchemaGuid24 and SchemaGuid32 are Mandatory.
            TableBuilder.AddKeyedReferenceField(CSchema, record, NoteFieldId, ReferenceTableId, MarkerFieldId, ResourceStrings.dgw(29121), ResourceStrings.dgw(101066), FieldDefinitionOptions.None);
            TableBuilder.AddKeyedReferenceField(CSchema, record, SchemaGuid24, SchemaGuid03, SchemaGuid13, ResourceStrings.dgw(28793), ResourceStrings.dgw(100904), FieldDefinitionOptions.Mandatory);
            TableBuilder.AddKeyedReferenceField(CSchema, record, SchemaGuid25, SchemaGuid04, SchemaGuid14, ResourceStrings.dgw(22418), ResourceStrings.dgw(100953), FieldDefinitionOptions.None);
            TableBuilder.AddKeyedReferenceField(CSchema, record, SchemaGuid26, SchemaGuid05, SchemaGuid15, ResourceStrings.dgw(22261), ResourceStrings.dgw(99731), FieldDefinitionOptions.None);
            TableBuilder.AddField(record, SchemaGuid27, new ShortTextField(), ResourceStrings.dgw(20993), ResourceStrings.dgw(99812));
            TableBuilder.AddField(record, SchemaGuid28, new ShortTextField(), ResourceStrings.dgw(21085), ResourceStrings.dgw(99617));
            TableBuilder.AddKeyedReferenceField(CSchema, record, SchemaGuid29, SchemaGuid01, SchemaGuid11, ResourceStrings.dgw(21931), ResourceStrings.dgw(99683), FieldDefinitionOptions.None);
            TableBuilder.AddField(record, SchemaGuid30, new ShortTextField(), ResourceStrings.dgw(28114), ResourceStrings.dgw(99483));
            TableBuilder.AddKeyedReferenceField(CSchema, record, SchemaGuid31, SchemaGuid02, SchemaGuid12, ResourceStrings.dgw(21881), ResourceStrings.dgw(99521), FieldDefinitionOptions.None);
            TableBuilder.AddKeyedReferenceField(CSchema, record, SchemaGuid32, SchemaGuid06, SchemaGuid16, ResourceStrings.dgw(20962), ResourceStrings.dgw(99583), FieldDefinitionOptions.Mandatory);
            // ColorFieldId and HiddenFieldId are added with DateFieldType and SortFieldId with
            // BooleanField. The form later registers a Disabled rule for HiddenFieldId built from
            // the SortFieldId definition.
            TableBuilder.AddField(record, ColorFieldId, new DateFieldType(), ResourceStrings.dgw(99357), ResourceStrings.dgw(99360));
            TableBuilder.AddField(record, SortFieldId, new BooleanField(), ResourceStrings.dgw(99404), ResourceStrings.dgw(99414));
            TableBuilder.AddField(record, HiddenFieldId, new DateFieldType(), ResourceStrings.dgw(99441), ResourceStrings.dgw(100227));
            // SchemaGuid34 is added in both branches, so it always exists and SchemaGuid39's
            // EmptyField can wrap it unconditionally; only its name and description resources
            // differ between modes. SchemaGuid33 and SchemaGuid35 exist only on server.
            if (_isServer)
            {
                TableBuilder.AddField(record, SchemaGuid33, new LongTextField(), ResourceStrings.dgw(100265), ResourceStrings.dgw(100281));
                TableBuilder.AddField(record, SchemaGuid34, new LongTextField(), ResourceStrings.dgw(100121), ResourceStrings.dgw(100137));
                TableBuilder.AddField(record, SchemaGuid35, new LongTextField(), ResourceStrings.dgw(100202), ResourceStrings.dgw(99972));
            }
            else
            {
                // The client name resource 19588 is reused as the caption of the client's form
                // group that holds SchemaGuid34.
                TableBuilder.AddField(record, SchemaGuid34, new LongTextField(), ResourceStrings.dgw(19588), ResourceStrings.dgw(27979));
            }
            // EmptyField and AppendFlagField take fields already on the record through GetField,
            // so the wrapped fields must be added first. SchemaGuid36 wraps NoteFieldId.
            // SchemaGuid37 combines SchemaGuid24 with SchemaGuid36, which is why it comes after
            // SchemaGuid36.
            TableBuilder.AddField(record, SchemaGuid36, new EmptyField(record.GetField(NoteFieldId)), ResourceStrings.dgw(100015), ResourceStrings.dgw(100021));
            TableBuilder.AddField(record, SchemaGuid37, new AppendFlagField(record.GetField(SchemaGuid24), record.GetField(SchemaGuid36)), ResourceStrings.dgw(100065), ResourceStrings.dgw(100092));
            // SchemaGuid38 and SchemaGuid40 wrap the server-only fields SchemaGuid33 and
            // SchemaGuid35. They sit under the same _isServer check, so the field each one wraps
            // is present whenever it is built.
            if (_isServer)
            {
                TableBuilder.AddField(record, SchemaGuid38, new EmptyField(record.GetField(SchemaGuid33)), ResourceStrings.dgw(99898), ResourceStrings.dgw(99926));
            }
            // SchemaGuid39 always wraps SchemaGuid34; only its name and description resources
            // depend on the mode.
            if (_isServer)
            {
                TableBuilder.AddField(record, SchemaGuid39, new EmptyField(record.GetField(SchemaGuid34)), ResourceStrings.dgw(98688), ResourceStrings.dgw(98716));
            }
            else
            {
                TableBuilder.AddField(record, SchemaGuid39, new EmptyField(record.GetField(SchemaGuid34)), ResourceStrings.dgw(27783), ResourceStrings.dgw(27789));
            }
            if (_isServer)
            {
                TableBuilder.AddField(record, SchemaGuid40, new EmptyField(record.GetField(SchemaGuid35)), ResourceStrings.dgw(98774), ResourceStrings.dgw(98786));
            }
            // In server mode only, the record and SchemaGuid23 are passed to
            // ImportStepBase.AddRecord. SchemaGuid23 is used nowhere else in this class.
            if (_isServer)
            {
                ImportStepBase.AddRecord(record, SchemaGuid23);
            }
            // choices stays null unless _isClient is set, in which case BuildSchema gets two
            // strings. A server-only instance therefore calls BuildSchema with null.
            choices = null;
            if (_isClient)
            {
                choices = new string[] { ResourceStrings.dgw(27840), ResourceStrings.dgw(27856) };
            }
            BuildSchema(record, ResourceStrings.dgw(98598), choices);
            // Second options round trip, made after BuildSchema. It turns on UseCustomValues, uses
            // NoteFieldId as ProfileId, sets caption and name, marks the set hidden, read-only and
            // locked, and gives it six tags.
            OptionSet listOptions = record.Proxy.OptionsView.__n165bb041850183df51327272();
            listOptions.UseCustomValues = true;
            listOptions.ProfileId = NoteFieldId;
            listOptions.Caption = ResourceStrings.dgw(98605);
            listOptions.Name = ResourceStrings.dgw(98619);
            listOptions.IsHidden = true;
            listOptions.IsReadOnly = true;
            listOptions.Tags = new string[] { ResourceStrings.dgw(27874), ResourceStrings.dgw(27880), ResourceStrings.dgw(98655), ResourceStrings.dgw(98650), ResourceStrings.dgw(98669), ResourceStrings.dgw(98679) };
            listOptions.IsLocked = true;
            record.Proxy.OptionsView.__nbb7b085e8a6465b81d9f270c(listOptions);
            // Views must come after all fields above, because CreateFilterSet resolves every id
            // with record.GetField. The exclusion views depend in particular on SchemaGuid36 and,
            // on server, on SchemaGuid22.
            CreateMainViews(record);
            CreateExclusionViews(record);
            // Entries are added in the order written. AddEntry takes a field id, a number and two
            // booleans; CreateEntry takes a field id, a number and three booleans.
            FormRoot form = new FormRoot(record);
            form.AddEntry(NoteFieldId, 6u, false, true);
            form.CreateEntry(SchemaGuid24, 3u, false, true, true);
            // On server, ViewRootId gets 2u and the auto-number SchemaGuid22 gets 1u right after
            // it. Together they add up to the 3u the client gives ViewRootId alone.
            if (_isServer)
            {
                form.CreateEntry(ViewRootId, 2u, false, true, true);
                form.AddEntry(SchemaGuid22, 1u, false, false);
            }
            else
            {
                form.CreateEntry(ViewRootId, 3u, false, true, true);
            }
            form.CreateEntry(SchemaGuid25, 3u, true, true, true);
            form.CreateEntry(SchemaGuid26, 3u, false, true, true);
            form.CreateEntry(SchemaGuid27, 3u, false, true, true);
            form.CreateEntry(SchemaGuid28, 3u, false, true, true);
            form.AddEntry(SchemaGuid29, 3u, true, true);
            form.AddEntry(SchemaGuid30, 3u, false, true);
            form.AddEntry(SchemaGuid31, 3u, false, true);
            form.CreateEntry(SchemaGuid32, 3u, false, true, true);
            form.AddEntry(PageTableId, 3u, true, false);
            form.AddEntry(CodeFieldId, 3u, false, false);
            form.AddEntry(DetailKeyFieldId, 3u, false, false);
            form.CreateEntry(ColorFieldId, 2u, false, false, true);
            form.CreateEntry(SortFieldId, 2u, false, false, true);
            form.CreateEntry(HiddenFieldId, 2u, false, false, true);
            // ConfigureGroups is called after the last ungrouped entry and before any AddGroup
            // call in this method.
            ConfigureGroups(form);
            // On server there are three single-field groups, for SchemaGuid33, SchemaGuid34 and
            // SchemaGuid35. The SchemaGuid33 group reuses that field's name resource, 100265, as
            // its caption. On client there is one group, captioned with resource 19588, holding
            // SchemaGuid34.
            if (_isServer)
            {
                form.AddGroup(ResourceStrings.dgw(100265)).AddEntry(SchemaGuid33, 12u, true, false);
            }
            NamedEntryList group;
            if (_isServer)
            {
                group = form.AddGroup(ResourceStrings.dgw(98686));
            }
            else
            {
                group = form.AddGroup(ResourceStrings.dgw(19588));
            }
            group.AddEntry(SchemaGuid34, 12u, true, false);
            if (_isServer)
            {
                form.AddGroup(ResourceStrings.dgw(98436)).AddEntry(SchemaGuid35, 12u, true, false);
            }
            // The rule for HiddenFieldId is built from the definition CSchema.FindDefinition
            // returns for SortFieldId, with style Disabled, and registered through
            // form.Triggers.ayv. The history table instead takes its rule sources from
            // record.GetField and uses style Removed.
            FieldRecord sortField = CSchema.FindDefinition(SortFieldId);
            form.Triggers.ayv(HiddenFieldId, new UnavailableRule(sortField, true, UnavailableStyle.Disabled, true));
            // ConfigureStyles is the last change to the form before SaveDocument hands it to the
            // record's proxy.
            ConfigureStyles(form);
            record.Proxy.SaveDocument(form);
        }

        /// <summary>
        /// Creates the standard views of the main table
        /// </summary>
        /// <param name="record"></param>
        private void CreateMainViews(Record record)
        {
            // Only client mode writes the six filter sets grouped under
            // TaskTableCreator.OverviewViewId and ScheduleViewId, three per id. The code view
            // after this block is written in every mode.
            if (_isClient)
            {
                // BuildViews receives eight main-table fields, starting with NoteFieldId and the
                // SchemaGuid01 lookup reference SchemaGuid29.
                BuildViews(record, new Guid[] { NoteFieldId, SchemaGuid29, SchemaGuid26, SchemaGuid27, SchemaGuid28, SchemaGuid25, SchemaGuid30, SchemaGuid32 });
                // The three sets per view id differ in fields and order. The 27892 set starts with
                // NoteFieldId and omits SchemaGuid24 and SchemaGuid31. The 27898 set starts with
                // SchemaGuid29 and includes both. The 27666 set is kept in a variable so its id
                // can be registered. Overview sets end with IdentifierFieldId and
                // DescriptionFieldId; schedule sets end with PageTableId, DetailKeyFieldId and
                // CodeFieldId.
                record.Proxy.WriteEntry(CreateFilterSet(record, TaskTableCreator.OverviewViewId, ResourceStrings.dgw(27892), false, NoteFieldId, SchemaGuid25, SchemaGuid26, SchemaGuid27, SchemaGuid28, SchemaGuid29, SchemaGuid30, SchemaGuid32, IdentifierFieldId, DescriptionFieldId));
                record.Proxy.WriteEntry(CreateFilterSet(record, TaskTableCreator.OverviewViewId, ResourceStrings.dgw(27898), false, SchemaGuid29, NoteFieldId, SchemaGuid24, SchemaGuid26, SchemaGuid27, SchemaGuid28, SchemaGuid25, SchemaGuid30, SchemaGuid32, SchemaGuid31, IdentifierFieldId, DescriptionFieldId));
                ViewFilterSet overviewDefault = CreateFilterSet(record, TaskTableCreator.OverviewViewId, ResourceStrings.dgw(27666), false, NoteFieldId, SchemaGuid24, SchemaGuid26, SchemaGuid27, SchemaGuid28, SchemaGuid25, SchemaGuid29, SchemaGuid30, SchemaGuid32, IdentifierFieldId, DescriptionFieldId);
                record.Proxy.WriteEntry(overviewDefault);
                // The default set is registered under a name built from three parts: ViewRootId
                // formatted with the format string from resource 33238, the text of resource
                // 33224, and the view id from ListReferenceField.FormatGuid. The overview and
                // schedule defaults therefore get distinct names that share the same prefix.
                record.Proxy.RegisterName(ViewRootId.ToString(ResourceStrings.dgw(33238)) + ResourceStrings.dgw(33224) + ListReferenceField.FormatGuid(TaskTableCreator.OverviewViewId), overviewDefault.Id);
                record.Proxy.WriteEntry(CreateFilterSet(record, TaskTableCreator.ScheduleViewId, ResourceStrings.dgw(27892), false, NoteFieldId, SchemaGuid25, SchemaGuid26, SchemaGuid27, SchemaGuid28, SchemaGuid29, SchemaGuid30, SchemaGuid32, PageTableId, DetailKeyFieldId, CodeFieldId));
                record.Proxy.WriteEntry(CreateFilterSet(record, TaskTableCreator.ScheduleViewId, ResourceStrings.dgw(27898), false, SchemaGuid29, NoteFieldId, SchemaGuid24, SchemaGuid26, SchemaGuid27, SchemaGuid28, SchemaGuid25, SchemaGuid30, SchemaGuid32, SchemaGuid31, PageTableId, DetailKeyFieldId, CodeFieldId));
                ViewFilterSet scheduleDefault = CreateFilterSet(record, TaskTableCreator.ScheduleViewId, ResourceStrings.dgw(27666), false, NoteFieldId, SchemaGuid24, SchemaGuid26, SchemaGuid27, SchemaGuid28, SchemaGuid25, SchemaGuid29, SchemaGuid30, SchemaGuid32, PageTableId, DetailKeyFieldId, CodeFieldId);
                record.Proxy.WriteEntry(scheduleDefault);
                record.Proxy.RegisterName(ViewRootId.ToString(ResourceStrings.dgw(33238)) + ResourceStrings.dgw(33224) + ListReferenceField.FormatGuid(TaskTableCreator.ScheduleViewId), scheduleDefault.Id);
            }
            // Passing null as viewId leaves the set ungrouped. It lists ViewRootId first, then
            // SchemaGuid24 and the SchemaGuid36 empty-check field. RegisterMapping then ties the
            // set's id to CodeFieldId.
            ViewFilterSet codeView = CreateFilterSet(record, null, ResourceStrings.dgw(98452), false, ViewRootId, SchemaGuid24, SchemaGuid36, NoteFieldId, SortFieldId, StartFieldId, ContactFieldId, CreatedFieldId, SchemaGuid29, SchemaGuid26, SchemaGuid27, SchemaGuid28);
            record.Proxy.WriteEntry(codeView);
            record.Proxy.RegisterMapping(CodeFieldId, codeView.Id);
        }

        /// <summary>
        /// Creates the negated views that exclude entries of the main table
        /// </summary>
        /// <param name="record"></param>
        private void CreateExclusionViews(Record record)
        {
            // Writes four negated sets, two per view id. In each pair, the first passes an empty
            // selectValue, starts at SchemaGuid29 and lacks NoteFieldId and SchemaGuid25. The
            // second passes resource 33727, starts at NoteFieldId and lacks SchemaGuid30 and
            // SchemaGuid31.
            AddExclusionView(record, TaskTableCreator.OverviewViewId, ResourceStrings.dgw(98485), "", SchemaGuid29, SchemaGuid26, SchemaGuid27, SchemaGuid28, SchemaGuid30, SchemaGuid31, SchemaGuid32, DescriptionFieldId, IdentifierFieldId);
            AddExclusionView(record, TaskTableCreator.OverviewViewId, ResourceStrings.dgw(98539), ResourceStrings.dgw(33727), NoteFieldId, SchemaGuid26, SchemaGuid27, SchemaGuid28, SchemaGuid25, SchemaGuid29, SchemaGuid32, DescriptionFieldId, IdentifierFieldId);
            AddExclusionView(record, TaskTableCreator.ScheduleViewId, ResourceStrings.dgw(98330), "", SchemaGuid29, SchemaGuid26, SchemaGuid27, SchemaGuid28, SchemaGuid30, SchemaGuid31, SchemaGuid32, DescriptionFieldId, IdentifierFieldId);
            AddExclusionView(record, TaskTableCreator.ScheduleViewId, ResourceStrings.dgw(98385), ResourceStrings.dgw(33727), NoteFieldId, SchemaGuid26, SchemaGuid27, SchemaGuid28, SchemaGuid25, SchemaGuid29, SchemaGuid32, DescriptionFieldId, IdentifierFieldId);
        }

        /// <summary>
        /// Builds a negated set through CreateFilterSet and appends extra entries after the listed
        /// fields: on server, one for SchemaGuid22; then, in every mode, one for SchemaGuid36. Only
        /// after that is the set written with WriteEntry.
        /// </summary>
        private void AddExclusionView(Record record, Guid viewId, string name, string selectValue, params Guid[] fieldIds)
        {
            ViewFilterSet filterSet = CreateFilterSet(record, viewId, name, true, fieldIds);
            if (_isServer)
            {
                filterSet.AddFilter(new ViewFilterEntry(record.GetField(SchemaGuid22), true));
            }
            // The SchemaGuid36 entry is switched off through IsEnabled and given the caller's
            // value through SelectValue before it joins the set. Callers pass either an empty
            // string or resource 33727.
            ViewFilterEntry emptyEntry = new ViewFilterEntry(record.GetField(SchemaGuid36), true);
            emptyEntry.IsEnabled = false;
            emptyEntry.SelectValue(selectValue);
            filterSet.AddFilter(emptyEntry);
            record.Proxy.WriteEntry(filterSet);
        }

        /// <summary>
        /// Static helper shared by every view in this class. A non-null viewId groups the set under
        /// ViewRootId, with the view id formatted by ListReferenceField.FormatGuid as the group
        /// value; null leaves both group properties untouched. The set is returned unwritten, so
        /// callers must pass it to WriteEntry themselves.
        /// </summary>
        private static ViewFilterSet CreateFilterSet(Record record, Guid? viewId, string name, bool negated, params Guid[] fieldIds)
        {
            ViewFilterSet filterSet = new ViewFilterSet(record);
            if (viewId.HasValue)
            {
                filterSet.GroupFieldId = ViewRootId;
                filterSet.GroupFieldValue = ListReferenceField.FormatGuid(viewId.Value);
            }
            filterSet.Name = name;
            // IsNegated is only ever set, never cleared, so a false argument keeps whatever value
            // the ViewFilterSet constructor gave it.
            if (negated)
            {
                filterSet.IsNegated = true;
            }
            // One ViewFilterEntry is added per id, in the order given, and an empty array yields a
            // set with no entries. GetField must find every id on the record, so a field has to be
            // added before any view that names it.
            foreach (Guid fieldId in fieldIds)
            {
                filterSet.AddFilter(new ViewFilterEntry(record.GetField(fieldId), true));
            }
            return filterSet;
        }

        /// <summary>
        /// Creates the history table with its fields, views and form
        /// </summary>
        /// <param name="CSchema"></param>
        private void CreateHistoryTable(DataSession CSchema)
        {
            // SchemaGuid41 opens the history table. Its fields SchemaGuid54 to SchemaGuid62 mirror
            // the main table's SchemaGuid24 to SchemaGuid32 in target tables and key names. It
            // also references the log table and the related tables.
            Record record = CSchema.RecordFor(SchemaGuid41);
            record.SetName(ResourceStrings.dgw(19705));
            record.Proxy.IsVisible = true;
            FieldRecord logField;
            OptionSet options = record.Proxy.OptionsView.__n165bb041850183df51327272();
            options.Notes = ResourceStrings.dgw(99201);
            record.Proxy.OptionsView.__nbb7b085e8a6465b81d9f270c(options);
            // logField keeps the FieldRecord returned here so that the three ReferenceFields below
            // can follow it into the log table. Like SchemaGuid46, this reference is Mandatory.
            logField = TableBuilder.AddKeyedReferenceField(CSchema, record, SchemaGuid42, LogTableCreator.LogTableId, LogTableCreator.NameFieldId, ResourceStrings.dgw(20443), ResourceStrings.dgw(20460), FieldDefinitionOptions.Mandatory);
            TableBuilder.AddField(record, SchemaGuid43, new ShortTextField(FieldDefinitionOptions.Hyperlink), ResourceStrings.dgw(20232), ResourceStrings.dgw(20255));
            TableBuilder.AddField(record, SchemaGuid44, new ShortTextField(), ResourceStrings.dgw(20276), ResourceStrings.dgw(20280));
            TableBuilder.AddKeyedReferenceField(CSchema, record, SchemaGuid46, RelatedTablesCreator.ParentTableId, RelatedTablesCreator.KeyFieldId, ResourceStrings.dgw(20312), ResourceStrings.dgw(20332), FieldDefinitionOptions.Mandatory);
            TableBuilder.AddField(record, SchemaGuid47, new DateFieldType(), ResourceStrings.dgw(20106), ResourceStrings.dgw(20121));
            TableBuilder.AddField(record, SchemaGuid48, new IntegerFieldDefinition(), ResourceStrings.dgw(20160), ResourceStrings.dgw(20179));
            TableBuilder.AddField(record, SchemaGuid49, new IntegerFieldDefinition(), ResourceStrings.dgw(20217), ResourceStrings.dgw(19981));
            // Each ReferenceField pairs a field of this record with a field of the referenced
            // table. SchemaGuid50 and SchemaGuid45 go through SchemaGuid46 to
            // RelatedTablesCreator's second and first lookup fields. SchemaGuid51 to SchemaGuid53
            // go through logField to the log table's code, count and notes fields. SchemaGuid46
            // and logField must therefore be added before these calls.
            TableBuilder.AddField(record, SchemaGuid50, new ReferenceField(record.GetField(SchemaGuid46), CSchema.FindDefinition(RelatedTablesCreator.SecondLookupFieldId)), ResourceStrings.dgw(20031), ResourceStrings.dgw(20042));
            TableBuilder.AddField(record, SchemaGuid51, new ReferenceField(logField, CSchema.GetRecord(LogTableCreator.LogTableId).GetField(LogTableCreator.CodeFieldId)), ResourceStrings.dgw(18817), ResourceStrings.dgw(18879));
            TableBuilder.AddField(record, SchemaGuid52, new ReferenceField(logField, CSchema.GetRecord(LogTableCreator.LogTableId).GetField(LogTableCreator.CountFieldId)), ResourceStrings.dgw(18700), ResourceStrings.dgw(18752));
            TableBuilder.AddField(record, SchemaGuid53, new ReferenceField(logField, CSchema.GetRecord(LogTableCreator.LogTableId).GetField(LogTableCreator.NotesFieldId)), ResourceStrings.dgw(18589), ResourceStrings.dgw(18647));
            TableBuilder.AddField(record, SchemaGuid45, new ReferenceField(record.GetField(SchemaGuid46), CSchema.FindDefinition(RelatedTablesCreator.FirstLookupFieldId)), ResourceStrings.dgw(18468), ResourceStrings.dgw(18474));
            // These mirror the main-table references, but here SchemaGuid54 and SchemaGuid62 pass
            // None, whereas SchemaGuid24 and SchemaGuid32 are Mandatory in the main table.
            TableBuilder.AddKeyedReferenceField(CSchema, record, SchemaGuid54, SchemaGuid03, SchemaGuid13, ResourceStrings.dgw(28793), ResourceStrings.dgw(99192), FieldDefinitionOptions.None);
            TableBuilder.AddKeyedReferenceField(CSchema, record, SchemaGuid55, SchemaGuid04, SchemaGuid14, ResourceStrings.dgw(22418), ResourceStrings.dgw(28328), FieldDefinitionOptions.None);
            TableBuilder.AddKeyedReferenceField(CSchema, record, SchemaGuid56, SchemaGuid05, SchemaGuid15, ResourceStrings.dgw(22261), ResourceStrings.dgw(98993), FieldDefinitionOptions.None);
            TableBuilder.AddField(record, SchemaGuid57, new ShortTextField(), ResourceStrings.dgw(20993), ResourceStrings.dgw(28412));
            TableBuilder.AddField(record, SchemaGuid58, new ShortTextField(), ResourceStrings.dgw(21085), ResourceStrings.dgw(28188));
            TableBuilder.AddKeyedReferenceField(CSchema, record, SchemaGuid59, SchemaGuid01, SchemaGuid11, ResourceStrings.dgw(21931), ResourceStrings.dgw(99051), FieldDefinitionOptions.None);
            TableBuilder.AddField(record, SchemaGuid60, new ShortTextField(), ResourceStrings.dgw(28114), ResourceStrings.dgw(28260));
            TableBuilder.AddKeyedReferenceField(CSchema, record, SchemaGuid61, SchemaGuid02, SchemaGuid12, ResourceStrings.dgw(21881), ResourceStrings.dgw(98846), FieldDefinitionOptions.None);
            TableBuilder.AddKeyedReferenceField(CSchema, record, SchemaGuid62, SchemaGuid06, SchemaGuid16, ResourceStrings.dgw(20962), ResourceStrings.dgw(98889), FieldDefinitionOptions.None);
            // Three views list the same eighteen fields in different orders. None of them includes
            // SchemaGuid51, SchemaGuid52 or SchemaGuid53, which in this class serve only as rule
            // sources for the form. The 27898 view leads with SchemaGuid59, just as the main
            // table's 27898 sets lead with SchemaGuid29; both are keyed to lookup SchemaGuid01.
            record.Proxy.WriteEntry(CreateFilterSet(record, null, ResourceStrings.dgw(19387), false, SchemaGuid42, SchemaGuid43, SchemaGuid44, SchemaGuid45, SchemaGuid46, SchemaGuid47, SchemaGuid48, SchemaGuid49, SchemaGuid50, SchemaGuid54, SchemaGuid55, SchemaGuid56, SchemaGuid57, SchemaGuid58, SchemaGuid59, SchemaGuid60, SchemaGuid61, SchemaGuid62));
            record.Proxy.WriteEntry(CreateFilterSet(record, null, ResourceStrings.dgw(27898), false, SchemaGuid59, SchemaGuid54, SchemaGuid56, SchemaGuid57, SchemaGuid58, SchemaGuid55, SchemaGuid60, SchemaGuid61, SchemaGuid62, SchemaGuid42, SchemaGuid43, SchemaGuid44, SchemaGuid45, SchemaGuid46, SchemaGuid47, SchemaGuid48, SchemaGuid49, SchemaGuid50));
            ViewFilterSet defaultView = CreateFilterSet(record, null, ResourceStrings.dgw(27666), false, SchemaGuid54, SchemaGuid56, SchemaGuid57, SchemaGuid58, SchemaGuid55, SchemaGuid59, SchemaGuid60, SchemaGuid61, SchemaGuid62, SchemaGuid42, SchemaGuid43, SchemaGuid44, SchemaGuid45, SchemaGuid46, SchemaGuid47, SchemaGuid48, SchemaGuid49, SchemaGuid50);
            record.Proxy.WriteEntry(defaultView);
            // The default view is registered under resource 33224 alone, without the view-id
            // prefix the main table uses. The same text becomes the proxy's DisplayName.
            record.Proxy.RegisterName(ResourceStrings.dgw(33224), defaultView.Id);
            record.Proxy.DisplayName = ResourceStrings.dgw(33224);
            // Ungrouped entries use 4u, 8u and 12u. The nine mirrored lookup fields go into one
            // group captioned with resource 19406, where only SchemaGuid55 passes true as its
            // first flag.
            FormRoot form = new FormRoot(record);
            form.AddEntry(SchemaGuid42, 4u, false, true);
            form.AddEntry(SchemaGuid43, 8u, false, true);
            form.AddEntry(SchemaGuid44, 12u, false, true);
            form.AddEntry(SchemaGuid46, 8u, false, true);
            form.AddEntry(SchemaGuid47, 4u, false, true);
            form.AddEntry(SchemaGuid48, 4u, false, true);
            form.AddEntry(SchemaGuid49, 4u, false, false);
            NamedEntryList group = form.AddGroup(ResourceStrings.dgw(19406));
            group.AddEntry(SchemaGuid54, 3u, false, false);
            group.AddEntry(SchemaGuid55, 3u, true, false);
            group.AddEntry(SchemaGuid56, 3u, false, false);
            group.AddEntry(SchemaGuid57, 3u, false, false);
            group.AddEntry(SchemaGuid58, 3u, false, false);
            group.AddEntry(SchemaGuid59, 3u, false, false);
            group.AddEntry(SchemaGuid60, 3u, false, false);
            group.AddEntry(SchemaGuid61, 3u, false, false);
            group.AddEntry(SchemaGuid62, 3u, false, false);
            // Seven rules with style Removed. SchemaGuid43 and SchemaGuid44 depend on SchemaGuid51
            // (the log code value). SchemaGuid45, SchemaGuid46, SchemaGuid47 and SchemaGuid49
            // depend on SchemaGuid52 (the log count value). SchemaGuid48 depends on SchemaGuid53
            // (the log notes value). Each source is taken from this record with GetField, so it
            // must already be added. SchemaGuid42 has no rule.
            form.Triggers.ayv(SchemaGuid43, new UnavailableRule(record.GetField(SchemaGuid51), true, UnavailableStyle.Removed, true));
            form.Triggers.ayv(SchemaGuid44, new UnavailableRule(record.GetField(SchemaGuid51), true, UnavailableStyle.Removed, true));
            form.Triggers.ayv(SchemaGuid45, new UnavailableRule(record.GetField(SchemaGuid52), true, UnavailableStyle.Removed, true));
            form.Triggers.ayv(SchemaGuid46, new UnavailableRule(record.GetField(SchemaGuid52), true, UnavailableStyle.Removed, true));
            form.Triggers.ayv(SchemaGuid47, new UnavailableRule(record.GetField(SchemaGuid52), true, UnavailableStyle.Removed, true));
            form.Triggers.ayv(SchemaGuid49, new UnavailableRule(record.GetField(SchemaGuid52), true, UnavailableStyle.Removed, true));
            form.Triggers.ayv(SchemaGuid48, new UnavailableRule(record.GetField(SchemaGuid53), true, UnavailableStyle.Removed, true));
            record.Proxy.SaveDocument(form);
        }

        /// <summary>
        /// Creates the detail table with its fields, views and form
        /// </summary>
        /// <param name="CSchema"></param>
        private void CreateDetailTable(DataSession CSchema)
        {
            // SchemaGuid63 opens the detail table. Its references target lookup tables
            // SchemaGuid07 to SchemaGuid10, which CreateTable always fills with rows. Three of the
            // four references are Mandatory; SchemaGuid69 is not.
            Record record = CSchema.RecordFor(SchemaGuid63);
            record.SetName(ResourceStrings.dgw(98936));
            record.Proxy.IsVisible = true;
            OptionSet options = record.Proxy.OptionsView.__n165bb041850183df51327272();
            options.Notes = ResourceStrings.dgw(105868);
            record.Proxy.OptionsView.__nbb7b085e8a6465b81d9f270c(options);
            TableBuilder.AddKeyedReferenceField(CSchema, record, SchemaGuid64, SchemaGuid07, SchemaGuid17, ResourceStrings.dgw(101546), ResourceStrings.dgw(105855), FieldDefinitionOptions.Mandatory);
            TableBuilder.AddKeyedReferenceField(CSchema, record, SchemaGuid65, SchemaGuid08, SchemaGuid18, ResourceStrings.dgw(101443), ResourceStrings.dgw(105624), FieldDefinitionOptions.Mandatory);
            TableBuilder.AddField(record, SchemaGuid66, new ShortTextField(), ResourceStrings.dgw(105664), ResourceStrings.dgw(105683));
            TableBuilder.AddField(record, SchemaGuid67, new ShortTextField(), ResourceStrings.dgw(105714), ResourceStrings.dgw(105479));
            TableBuilder.AddKeyedReferenceField(CSchema, record, SchemaGuid68, SchemaGuid09, SchemaGuid19, ResourceStrings.dgw(102346), ResourceStrings.dgw(105488), FieldDefinitionOptions.Mandatory);
            // SchemaGuid70 is added between SchemaGuid68 and SchemaGuid69 and keeps that place in
            // every view and in the form, so positions follow this add order, not the numbering.
            TableBuilder.AddField(record, SchemaGuid70, new IntegerFieldDefinition(), ResourceStrings.dgw(105533), ResourceStrings.dgw(105545));
            TableBuilder.AddKeyedReferenceField(CSchema, record, SchemaGuid69, SchemaGuid10, SchemaGuid20, ResourceStrings.dgw(102148), ResourceStrings.dgw(105578), FieldDefinitionOptions.None);
            TableBuilder.AddField(record, SchemaGuid71, new IntegerFieldDefinition(), ResourceStrings.dgw(106418), ResourceStrings.dgw(106455));
            TableBuilder.AddField(record, SchemaGuid72, new IntegerFieldDefinition(), ResourceStrings.dgw(106472), ResourceStrings.dgw(106243));
            TableBuilder.AddField(record, SchemaGuid73, new IntegerFieldDefinition(), ResourceStrings.dgw(106282), ResourceStrings.dgw(106296));
            TableBuilder.AddField(record, SchemaGuid74, new ShortTextField(), ResourceStrings.dgw(106350), ResourceStrings.dgw(106365));
            TableBuilder.AddField(record, SchemaGuid75, new ShortTextField(), ResourceStrings.dgw(106154), ResourceStrings.dgw(106183));
            TableBuilder.AddField(record, SchemaGuid76, new ShortTextField(), ResourceStrings.dgw(106223), ResourceStrings.dgw(106237));
            TableBuilder.AddField(record, SchemaGuid77, new ShortTextField(), ResourceStrings.dgw(106022), ResourceStrings.dgw(106034));
            TableBuilder.AddField(record, SchemaGuid78, new ShortTextField(), ResourceStrings.dgw(106073), ResourceStrings.dgw(106100));
            // Five views. The default (resource 104858) lists all fifteen fields starting at
            // SchemaGuid64 and is registered under resource 33224 right after being written. The
            // next two lead with SchemaGuid65 and SchemaGuid67. The last two lead with
            // SchemaGuid77 and SchemaGuid78 and keep only nine fields each.
            ViewFilterSet defaultView = CreateFilterSet(record, null, ResourceStrings.dgw(104858), false, SchemaGuid64, SchemaGuid65, SchemaGuid66, SchemaGuid67, SchemaGuid68, SchemaGuid70, SchemaGuid69, SchemaGuid71, SchemaGuid72, SchemaGuid73, SchemaGuid74, SchemaGuid75, SchemaGuid76, SchemaGuid77, SchemaGuid78);
            record.Proxy.WriteEntry(defaultView);
            record.Proxy.RegisterName(ResourceStrings.dgw(33224), defaultView.Id);
            record.Proxy.WriteEntry(CreateFilterSet(record, null, ResourceStrings.dgw(104866), false, SchemaGuid65, SchemaGuid64, SchemaGuid66, SchemaGuid67, SchemaGuid68, SchemaGuid70, SchemaGuid69, SchemaGuid71, SchemaGuid72, SchemaGuid73, SchemaGuid74, SchemaGuid75, SchemaGuid76, SchemaGuid77, SchemaGuid78));
            record.Proxy.WriteEntry(CreateFilterSet(record, null, ResourceStrings.dgw(104882), false, SchemaGuid67, SchemaGuid64, SchemaGuid65, SchemaGuid66, SchemaGuid68, SchemaGuid70, SchemaGuid69, SchemaGuid71, SchemaGuid72, SchemaGuid73, SchemaGuid74, SchemaGuid75, SchemaGuid76, SchemaGuid77, SchemaGuid78));
            record.Proxy.WriteEntry(CreateFilterSet(record, null, ResourceStrings.dgw(104890), false, SchemaGuid77, SchemaGuid65, SchemaGuid66, SchemaGuid67, SchemaGuid70, SchemaGuid69, SchemaGuid71, SchemaGuid72, SchemaGuid73));
            record.Proxy.WriteEntry(CreateFilterSet(record, null, ResourceStrings.dgw(104919), false, SchemaGuid78, SchemaGuid65, SchemaGuid66, SchemaGuid67, SchemaGuid70, SchemaGuid69, SchemaGuid71, SchemaGuid72, SchemaGuid73));
            record.Proxy.DisplayName = ResourceStrings.dgw(33224);
            // The form puts SchemaGuid67 before SchemaGuid66, unlike the views. Ten entries are
            // ungrouped, and the five short-text fields SchemaGuid74 to SchemaGuid78 form one
            // group captioned with resource 104931. No triggers are registered for this form.
            FormRoot form = new FormRoot(record);
            form.AddEntry(SchemaGuid64, 3u, false, true);
            form.AddEntry(SchemaGuid65, 3u, false, true);
            form.AddEntry(SchemaGuid67, 3u, false, true);
            form.AddEntry(SchemaGuid66, 3u, false, true);
            form.AddEntry(SchemaGuid68, 3u, false, true);
            form.AddEntry(SchemaGuid70, 3u, false, true);
            form.AddEntry(SchemaGuid69, 3u, false, false);
            form.AddEntry(SchemaGuid71, 3u, true, false);
            form.AddEntry(SchemaGuid72, 3u, false, false);
            form.AddEntry(SchemaGuid73, 3u, false, false);
            NamedEntryList group = form.AddGroup(ResourceStrings.dgw(104931));
            group.AddEntry(SchemaGuid74, 3u, false, true);
            group.AddEntry(SchemaGuid75, 3u, false, true);
            group.AddEntry(SchemaGuid76, 3u, false, true);
            group.AddEntry(SchemaGuid77, 3u, false, true);
            group.AddEntry(SchemaGuid78, 3u, false, true);
            record.Proxy.SaveDocument(form);
        }

        /// <summary>
        /// Helper method, creates a table with rows or a keyed table
        /// </summary>
        private Record CreateTable(DataSession CSchema, Guid tableId, string name, Guid keyFieldId, string keyName, string description, string[] rows, bool withRows = false)
        {
            if (_isClient | withRows)
            {
                return TableBuilder.CreateTableWithRows(CSchema, tableId, name, keyFieldId, keyName, description, rows);
            }
            return TableBuilder.CreateKeyedTable(CSchema, tableId, name, keyFieldId, keyName, description);
        }

        /// <summary>
        /// SchemaGuid01 to SchemaGuid10 are the lookup table ids. Each id is parsed once, with new
        /// Guid, from the string ResourceStrings.dgw returns, when the type is first initialized. A
        /// string not in a Guid format throws from the static initializer and makes the whole type
        /// unusable.
        /// </summary>
        public static readonly Guid SchemaGuid01 = new Guid(ResourceStrings.dgw(27104));
        public static readonly Guid SchemaGuid02 = new Guid(ResourceStrings.dgw(26891));
        public static readonly Guid SchemaGuid03 = new Guid(ResourceStrings.dgw(26934));
        public static readonly Guid SchemaGuid04 = new Guid(ResourceStrings.dgw(26961));
        public static readonly Guid SchemaGuid05 = new Guid(ResourceStrings.dgw(27004));
        public static readonly Guid SchemaGuid06 = new Guid(ResourceStrings.dgw(26791));
        public static readonly Guid SchemaGuid07 = new Guid(ResourceStrings.dgw(104951));
        public static readonly Guid SchemaGuid08 = new Guid(ResourceStrings.dgw(104722));
        public static readonly Guid SchemaGuid09 = new Guid(ResourceStrings.dgw(104765));
        public static readonly Guid SchemaGuid10 = new Guid(ResourceStrings.dgw(104792));
        /// <summary>
        /// SchemaGuid11 to SchemaGuid20 are the key fields of lookup tables SchemaGuid01 to
        /// SchemaGuid10, paired in order: SchemaGuid01 with SchemaGuid11, and so on up to
        /// SchemaGuid10 with SchemaGuid20.
        /// </summary>
        public static readonly Guid SchemaGuid11 = new Guid(ResourceStrings.dgw(26818));
        public static readonly Guid SchemaGuid12 = new Guid(ResourceStrings.dgw(26861));
        public static readonly Guid SchemaGuid13 = new Guid(ResourceStrings.dgw(26632));
        public static readonly Guid SchemaGuid14 = new Guid(ResourceStrings.dgw(26675));
        public static readonly Guid SchemaGuid15 = new Guid(ResourceStrings.dgw(26718));
        public static readonly Guid SchemaGuid16 = new Guid(ResourceStrings.dgw(26745));
        public static readonly Guid SchemaGuid17 = new Guid(ResourceStrings.dgw(104579));
        public static readonly Guid SchemaGuid18 = new Guid(ResourceStrings.dgw(104622));
        public static readonly Guid SchemaGuid19 = new Guid(ResourceStrings.dgw(104649));
        public static readonly Guid SchemaGuid20 = new Guid(ResourceStrings.dgw(104692));
        /// <summary>
        /// The main table id, also passed to the base constructor. Static readonly fields are
        /// initialized before any instance constructor runs, so the value is set when that base
        /// call reads it.
        /// </summary>
        public static readonly Guid SchemaGuid21 = new Guid(ResourceStrings.dgw(27556));
        /// <summary>
        /// SchemaGuid22 to SchemaGuid40 are main-table field ids, except SchemaGuid23, which is
        /// only passed to ImportStepBase.AddRecord. SchemaGuid22, SchemaGuid33, SchemaGuid35,
        /// SchemaGuid38 and SchemaGuid40 are used only in server mode.
        /// </summary>
        public static readonly Guid SchemaGuid22 = new Guid(ResourceStrings.dgw(104479));
        public static readonly Guid SchemaGuid23 = new Guid(ResourceStrings.dgw(104506));
        public static readonly Guid SchemaGuid24 = new Guid(ResourceStrings.dgw(27599));
        public static readonly Guid SchemaGuid25 = new Guid(ResourceStrings.dgw(27626));
        public static readonly Guid SchemaGuid26 = new Guid(ResourceStrings.dgw(27413));
        public static readonly Guid SchemaGuid27 = new Guid(ResourceStrings.dgw(27440));
        public static readonly Guid SchemaGuid28 = new Guid(ResourceStrings.dgw(27483));
        public static readonly Guid SchemaGuid29 = new Guid(ResourceStrings.dgw(27270));
        public static readonly Guid SchemaGuid30 = new Guid(ResourceStrings.dgw(27297));
        public static readonly Guid SchemaGuid31 = new Guid(ResourceStrings.dgw(27340));
        public static readonly Guid SchemaGuid32 = new Guid(ResourceStrings.dgw(27383));
        public static readonly Guid SchemaGuid33 = new Guid(ResourceStrings.dgw(27154));
        public static readonly Guid SchemaGuid34 = new Guid(ResourceStrings.dgw(104549));
        public static readonly Guid SchemaGuid35 = new Guid(ResourceStrings.dgw(105344));
        public static readonly Guid SchemaGuid36 = new Guid(ResourceStrings.dgw(105387));
        public static readonly Guid SchemaGuid37 = new Guid(ResourceStrings.dgw(105430));
        public static readonly Guid SchemaGuid38 = new Guid(ResourceStrings.dgw(27197));
        public static readonly Guid SchemaGuid39 = new Guid(ResourceStrings.dgw(105457));
        public static readonly Guid SchemaGuid40 = new Guid(ResourceStrings.dgw(105244));
        /// <summary>
        /// The history table id. SchemaGuid42 to SchemaGuid62 are its fields.
        /// </summary>
        public static readonly Guid SchemaGuid41 = new Guid(ResourceStrings.dgw(19085));
        public static readonly Guid SchemaGuid42 = new Guid(ResourceStrings.dgw(19112));
        public static readonly Guid SchemaGuid43 = new Guid(ResourceStrings.dgw(19155));
        public static readonly Guid SchemaGuid44 = new Guid(ResourceStrings.dgw(19198));
        public static readonly Guid SchemaGuid45 = new Guid(ResourceStrings.dgw(18969));
        public static readonly Guid SchemaGuid46 = new Guid(ResourceStrings.dgw(19012));
        public static readonly Guid SchemaGuid47 = new Guid(ResourceStrings.dgw(19055));
        public static readonly Guid SchemaGuid48 = new Guid(ResourceStrings.dgw(17802));
        public static readonly Guid SchemaGuid49 = new Guid(ResourceStrings.dgw(17845));
        public static readonly Guid SchemaGuid50 = new Guid(ResourceStrings.dgw(17872));
        public static readonly Guid SchemaGuid51 = new Guid(ResourceStrings.dgw(17915));
        public static readonly Guid SchemaGuid52 = new Guid(ResourceStrings.dgw(17702));
        public static readonly Guid SchemaGuid53 = new Guid(ResourceStrings.dgw(17729));
        public static readonly Guid SchemaGuid54 = new Guid(ResourceStrings.dgw(17772));
        public static readonly Guid SchemaGuid55 = new Guid(ResourceStrings.dgw(27224));
        public static readonly Guid SchemaGuid56 = new Guid(ResourceStrings.dgw(25987));
        public static readonly Guid SchemaGuid57 = new Guid(ResourceStrings.dgw(26030));
        public static readonly Guid SchemaGuid58 = new Guid(ResourceStrings.dgw(17559));
        public static readonly Guid SchemaGuid59 = new Guid(ResourceStrings.dgw(26057));
        public static readonly Guid SchemaGuid60 = new Guid(ResourceStrings.dgw(26100));
        public static readonly Guid SchemaGuid61 = new Guid(ResourceStrings.dgw(25887));
        public static readonly Guid SchemaGuid62 = new Guid(ResourceStrings.dgw(25914));
        /// <summary>
        /// The detail table id. SchemaGuid64 to SchemaGuid78 are its fields.
        /// </summary>
        public static readonly Guid SchemaGuid63 = new Guid(ResourceStrings.dgw(105287));
        public static readonly Guid SchemaGuid64 = new Guid(ResourceStrings.dgw(105314));
        public static readonly Guid SchemaGuid65 = new Guid(ResourceStrings.dgw(105101));
        public static readonly Guid SchemaGuid66 = new Guid(ResourceStrings.dgw(105128));
        public static readonly Guid SchemaGuid67 = new Guid(ResourceStrings.dgw(105171));
        public static readonly Guid SchemaGuid68 = new Guid(ResourceStrings.dgw(105214));
        public static readonly Guid SchemaGuid69 = new Guid(ResourceStrings.dgw(104985));
        public static readonly Guid SchemaGuid70 = new Guid(ResourceStrings.dgw(105028));
        public static readonly Guid SchemaGuid71 = new Guid(ResourceStrings.dgw(105071));
        public static readonly Guid SchemaGuid72 = new Guid(ResourceStrings.dgw(103818));
        public static readonly Guid SchemaGuid73 = new Guid(ResourceStrings.dgw(103861));
        public static readonly Guid SchemaGuid74 = new Guid(ResourceStrings.dgw(103888));
        public static readonly Guid SchemaGuid75 = new Guid(ResourceStrings.dgw(103931));
        public static readonly Guid SchemaGuid76 = new Guid(ResourceStrings.dgw(103718));
        public static readonly Guid SchemaGuid77 = new Guid(ResourceStrings.dgw(103745));
        public static readonly Guid SchemaGuid78 = new Guid(ResourceStrings.dgw(103788));
    }
}
