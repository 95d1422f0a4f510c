/*
 * Base for import steps that build a fixed schema into a session. Table and field ids are static
 * Guids: some are parsed from string-table text, and others are aliases for ids owned by
 * TaskTableCreator and DefaultTableCreator. BuildSchema creates supporting tables, including a
 * link table with its own fields, view and form, then adds a chain of plain, reference, lookup and
 * computed fields to the caller's record. Computed fields take earlier fields as inputs, so the
 * order of additions matters. BuildViews, ConfigureGroups and ConfigureStyles add views, form
 * groups and form rules over those field ids. AppendLog writes one entry into the main table, so
 * it needs BuildSchema to have run first.
 */
using System;
using CymeNex.Database.FieldDefinitions;
using CymeNex.DataEntry;

namespace App.Catalog
{


   internal abstract class SchemaStepBase : ImportStepBase
   {
      /// <summary>
      /// The parent and list table ids are taken from the table creators that BuildSchema runs, so
      /// references made here point at tables those creators build.
      /// </summary>
      public static readonly Guid ParentTableId = TaskTableCreator.TaskTableId;
      /// <summary>
      /// Parsed from string-table text when the type is initialised. Text that is not a valid Guid
      /// makes the constructor throw, which surfaces as a type-initialisation failure on first use
      /// of the class.
      /// </summary>
      public static readonly Guid MainTableId = new Guid(StringTable.Get(111099));
      public static readonly Guid ListTableId = DefaultTableCreator.DefaultTableId;
      public static readonly Guid SourceTableId = new Guid(StringTable.Get(110886));
      public static readonly Guid LinkTableId = new Guid(StringTable.Get(110913));
      public static readonly Guid ReferenceTableId = new Guid(StringTable.Get(110956));
      public static readonly Guid PageTableId = new Guid(StringTable.Get(110743));
      public static readonly Guid DetailTableId = new Guid(StringTable.Get(110770));
      public static readonly Guid DetailKeyFieldId = new Guid(StringTable.Get(110813));
      public static readonly Guid CodeFieldId = new Guid(StringTable.Get(110840));
      public static readonly Guid ViewRootId = new Guid(StringTable.Get(110627));
      public static readonly Guid NameFieldId = new Guid(StringTable.Get(110670));
      public static readonly Guid TypeFieldId = new Guid(StringTable.Get(110697));
      public static readonly Guid ValueFieldId = new Guid(StringTable.Get(111508));
      public static readonly Guid OrderFieldId = new Guid(StringTable.Get(111551));
      public static readonly Guid SpareFieldId = new Guid(StringTable.Get(111578));
      public static readonly Guid TitleFieldId = new Guid(StringTable.Get(111365));
      public static readonly Guid DescriptionFieldId = new Guid(StringTable.Get(111392));
      public static readonly Guid IdentifierFieldId = new Guid(StringTable.Get(111435));
      public static readonly Guid StateFieldId = new Guid(StringTable.Get(111478));
      public static readonly Guid CategoryFieldId = new Guid(StringTable.Get(111249));
      public static readonly Guid LabelFieldId = new Guid(StringTable.Get(111292));
      public static readonly Guid CommentFieldId = new Guid(StringTable.Get(111335));
      public static readonly Guid StartFieldId = new Guid(StringTable.Get(111106));
      public static readonly Guid EndFieldId = new Guid(StringTable.Get(111149));
      public static readonly Guid OwnerFieldId = new Guid(StringTable.Get(111176));
      public static readonly Guid ContactFieldId = new Guid(StringTable.Get(111219));
      public static readonly Guid CreatedFieldId = new Guid(StringTable.Get(118174));
      public static readonly Guid ModifiedFieldId = new Guid(StringTable.Get(118201));
      public static readonly Guid CombinedFieldId = new Guid(StringTable.Get(118244));
      public static readonly Guid TotalFieldId = new Guid(StringTable.Get(118031));
      public static readonly Guid AmountFieldId = new Guid(StringTable.Get(118058));
      public static readonly Guid PeriodFieldId = new Guid(StringTable.Get(118101));
      public static readonly Guid FlagFieldId = new Guid(StringTable.Get(118128));
      public static readonly Guid RatioFieldId = new Guid(StringTable.Get(117915));
      public static readonly Guid ScoreFieldId = new Guid(StringTable.Get(117958));
      public static readonly Guid LinkFieldId = new Guid(StringTable.Get(117985));
      public static readonly Guid ImageFieldId = new Guid(StringTable.Get(117772));
      public static readonly Guid NoteFieldId = new Guid(StringTable.Get(117815));
      public static readonly Guid ColorFieldId = new Guid(StringTable.Get(117842));
      public static readonly Guid SortFieldId = new Guid(StringTable.Get(117885));
      public static readonly Guid HiddenFieldId = new Guid(StringTable.Get(118680));
      /// <summary>
      /// These aliases for TaskTableCreator field ids act as the two key fields of the composite
      /// reference to the parent table (ItemTypeId, ItemKindId). They also act as the fields that
      /// four lookup fields read through it (GroupAId to GroupDId). GroupEId is not read anywhere
      /// in this class.
      /// </summary>
      public static readonly Guid ItemTypeId = TaskTableCreator.TitleFieldId;
      public static readonly Guid ItemKindId = TaskTableCreator.CodeFieldId;
      public static readonly Guid GroupAId = TaskTableCreator.StartDateFieldId;
      public static readonly Guid GroupBId = TaskTableCreator.EndDateFieldId;
      public static readonly Guid GroupCId = TaskTableCreator.OwnerFieldId;
      public static readonly Guid GroupDId = TaskTableCreator.PriorityFieldId;
      public static readonly Guid GroupEId = TaskTableCreator.NotesFieldId;
      public static readonly Guid SchemaRecordId = new Guid(StringTable.Get(118723));
      public static readonly Guid RootRecordId = new Guid(StringTable.Get(118766));
      /// <summary>
      /// These are aliases for DefaultTableCreator fields. ListStyleId keys the state reference
      /// into the list table, and ListLinkId is the field the category lookup reads.
      /// </summary>
      public static readonly Guid ListStyleId = DefaultTableCreator.NameFieldId;
      public static readonly Guid ListLinkId = DefaultTableCreator.DescriptionFieldId;
      public static readonly Guid RevisionFieldId = new Guid(StringTable.Get(118537));
      public static readonly Guid KeyFieldId = new Guid(StringTable.Get(118580));
      public static readonly Guid VersionFieldId = new Guid(StringTable.Get(118623));
      public static readonly Guid UrlFieldId = new Guid(StringTable.Get(118650));
      public static readonly Guid CountFieldId = new Guid(StringTable.Get(118437));
      public static readonly Guid SizeFieldId = new Guid(StringTable.Get(118464));
      public static readonly Guid WeightFieldId = new Guid(StringTable.Get(118507));
      public static readonly Guid TimeFieldId = new Guid(StringTable.Get(118294));
      public static readonly Guid MarkerFieldId = new Guid(StringTable.Get(118321));
      /// <summary>
      /// This is the row id AppendLog gives its main-table entry and the Guid that the conditional
      /// image field is given.
      /// </summary>
      public static readonly Guid DefaultSetId = new Guid(StringTable.Get(118364));


      /// <summary>
      /// Set once by the constructor and exposed read-only through SchemaId.
      /// </summary>
      private Guid _aSchemaId;


      public SchemaStepBase(Guid aSchemaId)
      {
         _aSchemaId = aSchemaId;
      }


      public Guid SchemaId
      {
         get
         {
            return _aSchemaId;
         }
      }


      /// <summary>
      /// Reaches the session through aSheet.Database and switches Query.IsBuilding on before any
      /// table or field is created. Every field added later is found by id, so the ids above must
      /// stay distinct.
      /// </summary>
      protected void BuildSchema(Record aSheet, string aLabel, string[] aRows)
      {
         DataSession lModel = aSheet.Database;
         lModel.Query.IsBuilding = true;

         // The main table is keyed by SchemaRecordId and filled with the caller's aRows. The
         // source table is keyed by RevisionFieldId and gets two fixed rows.
         TableBuilder.CreateTableWithRows(lModel, MainTableId, StringTable.Get(106777), SchemaRecordId, StringTable.Get(106799), StringTable.Get(106806), aRows);
         TableBuilder.CreateTableWithRows(lModel, SourceTableId, StringTable.Get(106668), RevisionFieldId, StringTable.Get(106687), StringTable.Get(106691),
               new string[] { StringTable.Get(106749), StringTable.Get(106498) });

         // This is the link table record for LinkTableId. It is named here, and its fields, view
         // and form follow.
         Record lLinkSheet = lModel.RecordFor(LinkTableId);
         lLinkSheet.SetName(StringTable.Get(106506));

         // The options are read, changed and written back through SetCursor, so the new Notes
         // value is stored.
         OptionSet lOptions = lLinkSheet.Proxy.OptionsView.GetCursor();
         lOptions.Notes = StringTable.Get(106514);
         lLinkSheet.Proxy.OptionsView.SetCursor(lOptions);

         // The link table's key references the source table through RevisionFieldId.
         // VersionFieldId is mandatory and unique, and it later serves as the key for the comment
         // and contact references into this table.
         TableBuilder.AddKeyedReferenceField(lModel, lLinkSheet, KeyFieldId, SourceTableId, RevisionFieldId, StringTable.Get(106687), "", FieldDefinitionOptions.Mandatory);
         TableBuilder.AddField(lLinkSheet, VersionFieldId, new ShortTextField(FieldDefinitionOptions.Mandatory | FieldDefinitionOptions.Unique), StringTable.Get(106622), StringTable.Get(107394));
         TableBuilder.AddField(lLinkSheet, UrlFieldId, new ShortTextField(FieldDefinitionOptions.Hyperlink), StringTable.Get(107439), StringTable.Get(107447));
         TableBuilder.AddField(lLinkSheet, CountFieldId, new ShortTextField(), StringTable.Get(107479), StringTable.Get(107473));
         TableBuilder.AddField(lLinkSheet, SizeFieldId, new ShortTextField(), StringTable.Get(107270), StringTable.Get(107264));
         TableBuilder.AddField(lLinkSheet, WeightFieldId, new ShortTextField(), StringTable.Get(107311), StringTable.Get(107307));
         TableBuilder.AddField(lLinkSheet, TimeFieldId, new LongTextField(), StringTable.Get(107340), StringTable.Get(107348));

         // The view lists six of the seven link fields and leaves out the long text field. The
         // view is written before its name is registered, and the registered key then becomes the
         // display name.
         ViewFilterSet lFilterSet = new ViewFilterSet(lLinkSheet);
         lFilterSet.Name = StringTable.Get(104858);
         lFilterSet.AddFilter(new ViewFilterEntry(lLinkSheet.GetField(KeyFieldId), true));
         lFilterSet.AddFilter(new ViewFilterEntry(lLinkSheet.GetField(VersionFieldId), true));
         lFilterSet.AddFilter(new ViewFilterEntry(lLinkSheet.GetField(UrlFieldId), true));
         lFilterSet.AddFilter(new ViewFilterEntry(lLinkSheet.GetField(CountFieldId), true));
         lFilterSet.AddFilter(new ViewFilterEntry(lLinkSheet.GetField(SizeFieldId), true));
         lFilterSet.AddFilter(new ViewFilterEntry(lLinkSheet.GetField(WeightFieldId), true));
         lLinkSheet.Proxy.WriteEntry(lFilterSet);
         lLinkSheet.Proxy.RegisterName(StringTable.Get(33224), lFilterSet.Id);
         lLinkSheet.Proxy.DisplayName = StringTable.Get(33224);

         // The long text field gets a group of its own, named with the same string that labels the
         // field.
         FormRoot lForm = new FormRoot(lLinkSheet);
         lForm.AddItem(KeyFieldId, 3u, false, true);
         lForm.AddItem(VersionFieldId, 9u, false, true);
         lForm.AddItem(UrlFieldId, 6u, false, true);
         lForm.AddItem(CountFieldId, 6u, false, true);
         lForm.AddItem(SizeFieldId, 6u, false, true);
         lForm.AddItem(WeightFieldId, 6u, false, true);
         lForm.AddGroup(StringTable.Get(107340)).AddItem(TimeFieldId, 12u, false, true);
         lLinkSheet.Proxy.SaveDocument(lForm);

         // The default and task tables are created before the lookups below. Those lookups search
         // for ListLinkId and GroupAId to GroupDId, which are ids from these two creators.
         DefaultTableCreator lDefaultTables = new DefaultTableCreator();
         lDefaultTables.CreateDefaultTable(lModel);

         TaskTableCreator lTaskTables = new TaskTableCreator();
         lTaskTables.CreateTaskTable(lModel);

         // The main table exists by now, so RootRecordId can be added to it as a boolean field.
         // Its label wraps aLabel in two string-table parts.
         TableBuilder.AddField(lModel.GetRecord(MainTableId), RootRecordId, new BooleanField(), StringTable.Get(60922) + aLabel + StringTable.Get(107378), StringTable.Get(107376));

         // PageTableId is a keyed reference from aSheet into the main table. The returned field is
         // the source for the DetailTableId lookup of the main table's RootRecordId.
         FieldRecord lMainReference = TableBuilder.AddKeyedReferenceField(lModel, aSheet, PageTableId, MainTableId, SchemaRecordId, StringTable.Get(106799),
               StringTable.Get(107192) + aLabel + StringTable.Get(107074) + aLabel + StringTable.Get(107124) + aLabel + StringTable.Get(114099), FieldDefinitionOptions.None);
         TableBuilder.AddField(aSheet, DetailTableId, new ReferenceField(lMainReference, lModel.FindDefinition(RootRecordId)), StringTable.Get(114108) + aLabel + StringTable.Get(107378), StringTable.Get(114142));
         TableBuilder.AddField(aSheet, DetailKeyFieldId, new IntegerFieldDefinition(), StringTable.Get(113945), StringTable.Get(113961) + aLabel + StringTable.Get(114033));
         // The code field references aSheet's own table and is mandatory.
         TableBuilder.AddReferenceField(lModel, aSheet, CodeFieldId, aSheet.Id, aLabel, StringTable.Get(113800) + aLabel + StringTable.Get(113679), FieldDefinitionOptions.Mandatory);

         // This composite reference into the parent task table is keyed by two fields. The Name,
         // Type, Value and Order fields below each read one of GroupAId to GroupDId through it.
         FieldRecord lTaskReference = TableBuilder.AddCompositeReferenceField(lModel, aSheet, ViewRootId, ParentTableId, ItemTypeId, ItemKindId, StringTable.Get(25620), StringTable.Get(114604), FieldDefinitionOptions.Mandatory);
         TableBuilder.AddField(aSheet, NameFieldId, new ReferenceField(lTaskReference, lModel.FindDefinition(GroupAId)), StringTable.Get(114657), StringTable.Get(114460));
         TableBuilder.AddField(aSheet, TypeFieldId, new ReferenceField(lTaskReference, lModel.FindDefinition(GroupBId)), StringTable.Get(114546), StringTable.Get(114336));
         TableBuilder.AddField(aSheet, ValueFieldId, new ReferenceField(lTaskReference, lModel.FindDefinition(GroupCId)), StringTable.Get(114426), StringTable.Get(114225));
         TableBuilder.AddField(aSheet, OrderFieldId, new ReferenceField(lTaskReference, lModel.FindDefinition(GroupDId)), StringTable.Get(113034), StringTable.Get(113101));
         TableBuilder.AddField(aSheet, TitleFieldId, new DateFieldType(), StringTable.Get(112939), StringTable.Get(112959));
         TableBuilder.AddField(aSheet, DescriptionFieldId, new CashFieldType(), StringTable.Get(113006), StringTable.Get(113016));
         TableBuilder.AddField(aSheet, IdentifierFieldId, new CashFieldType(), StringTable.Get(112819), StringTable.Get(112846));

         // The state reference into the list table returns the field that the category lookup
         // reads ListLinkId through.
         FieldRecord lListReference = TableBuilder.AddKeyedReferenceField(lModel, aSheet, StateFieldId, ListTableId, ListStyleId, StringTable.Get(104011), StringTable.Get(112889), FieldDefinitionOptions.None);
         TableBuilder.AddField(aSheet, CategoryFieldId, new ReferenceField(lListReference, lModel.FindDefinition(ListLinkId)), StringTable.Get(112765), StringTable.Get(113599));
         TableBuilder.AddField(aSheet, LabelFieldId, new DateFieldType(), StringTable.Get(113455), StringTable.Get(113457));
         // The comment and contact fields both reference the link table, keyed by its unique
         // VersionFieldId.
         TableBuilder.AddKeyedReferenceField(lModel, aSheet, CommentFieldId, LinkTableId, VersionFieldId, StringTable.Get(113518), StringTable.Get(113520), FieldDefinitionOptions.None);
         TableBuilder.AddField(aSheet, StartFieldId, new CashFieldType(), StringTable.Get(113340), StringTable.Get(113344));
         TableBuilder.AddField(aSheet, EndFieldId, new CashFieldType(), StringTable.Get(113406), StringTable.Get(113172));
         TableBuilder.AddField(aSheet, OwnerFieldId, new DateFieldType(), StringTable.Get(113206), StringTable.Get(113208));
         TableBuilder.AddKeyedReferenceField(lModel, aSheet, ContactFieldId, LinkTableId, VersionFieldId, StringTable.Get(112007), StringTable.Get(112011), FieldDefinitionOptions.None);
         TableBuilder.AddField(aSheet, CreatedFieldId, new CashFieldType(), StringTable.Get(112103), StringTable.Get(112119));
         TableBuilder.AddField(aSheet, ModifiedFieldId, new CashFieldType(), StringTable.Get(111932), StringTable.Get(111957));

         // From here on, each computed field takes inputs fetched by aSheet.GetField, so every
         // input must already be added above. For example, the total sums the identifier and
         // combined fields, and combined is added just before it. The score uses period and ratio,
         // both added earlier.
         TableBuilder.AddField(aSheet, CombinedFieldId, new ReferenceField2(aSheet.GetField(CodeFieldId), aSheet.GetField(IdentifierFieldId)),
               StringTable.Get(111755) + aLabel + StringTable.Get(36198), StringTable.Get(111780));
         TableBuilder.AddField(aSheet, TotalFieldId, new DecimalSumField(aSheet.GetField(IdentifierFieldId), aSheet.GetField(CombinedFieldId)),
               StringTable.Get(111846), StringTable.Get(111867) + aLabel + StringTable.Get(111646));
         TableBuilder.AddField(aSheet, AmountFieldId, new YearField(aSheet.GetField(TitleFieldId)), StringTable.Get(111680), StringTable.Get(111700));
         TableBuilder.AddField(aSheet, PeriodFieldId, new DecimalSumField(aSheet.GetField(StartFieldId), aSheet.GetField(EndFieldId)), StringTable.Get(111730), StringTable.Get(112519));
         TableBuilder.AddField(aSheet, RatioFieldId, new ReferenceField2(aSheet.GetField(CodeFieldId), aSheet.GetField(PeriodFieldId)),
               StringTable.Get(112558) + aLabel + StringTable.Get(36198), StringTable.Get(112561));
         TableBuilder.AddField(aSheet, ScoreFieldId, new DecimalSumField(aSheet.GetField(PeriodFieldId), aSheet.GetField(RatioFieldId)),
               StringTable.Get(112622), StringTable.Get(112637) + aLabel + StringTable.Get(112395));
         // The flag field is computed from the created and modified fields.
         TableBuilder.AddField(aSheet, FlagFieldId, new DecimalDifference(aSheet.GetField(CreatedFieldId), aSheet.GetField(ModifiedFieldId)), StringTable.Get(112439), StringTable.Get(112442));
         TableBuilder.AddField(aSheet, LinkFieldId, new EmptyField(aSheet.GetField(CodeFieldId)), StringTable.Get(112481) + aLabel + StringTable.Get(112263), StringTable.Get(112266));
         // The conditional field combines the link and page fields with DefaultSetId and null as
         // its two optional Guids. ConfigureStyles later ties it to PageTableId as a default-value
         // rule.
         TableBuilder.AddField(aSheet, ImageFieldId, new ConditionalValueField(aSheet.GetField(LinkFieldId), aSheet.GetField(PageTableId), (Guid?)DefaultSetId, (Guid?)null),
               StringTable.Get(112383), StringTable.Get(112150));
      }


      /// <summary>
      /// Writes seven views on aSheet. Each is grouped on ViewRootId under one TaskTableCreator
      /// view id, and each lists a leading field, then aFieldIds in order, then fixed trailing
      /// fields. Five views are registered under ViewName of their view id. The two contact-first
      /// views share the detail and owner view ids, reuse one name string, and are written without
      /// registering a name. Every id in aFieldIds must be a field of aSheet. An empty array leaves
      /// only the fixed fields.
      /// </summary>
      protected void BuildViews(Record aSheet, Guid[] aFieldIds)
      {
         ViewFilterSet lSchedule = new ViewFilterSet(aSheet);
         lSchedule.GroupFieldId = ViewRootId;
         lSchedule.GroupFieldValue = ListReferenceField.FormatGuid(TaskTableCreator.ScheduleViewId);
         lSchedule.Name = StringTable.Get(111005);
         // The schedule view's leading label entry passes false, unlike the entries that follow.
         lSchedule.AddFilter(new ViewFilterEntry(aSheet.GetField(LabelFieldId), false));

         foreach (Guid lFieldId in aFieldIds)
         {
            lSchedule.AddFilter(new ViewFilterEntry(aSheet.GetField(lFieldId), true));
         }

         lSchedule.AddFilter(new ViewFilterEntry(aSheet.GetField(StateFieldId), true));
         lSchedule.AddFilter(new ViewFilterEntry(aSheet.GetField(CommentFieldId), true));
         lSchedule.AddFilter(new ViewFilterEntry(aSheet.GetField(StartFieldId), true));
         lSchedule.AddFilter(new ViewFilterEntry(aSheet.GetField(EndFieldId), true));
         lSchedule.AddFilter(new ViewFilterEntry(aSheet.GetField(PeriodFieldId), true));
         aSheet.Proxy.WriteEntry(lSchedule);
         aSheet.Proxy.RegisterName(ViewName(TaskTableCreator.ScheduleViewId), lSchedule.Id);

         // The detail view starts with the owner field and ends with the created, modified, flag
         // and contact fields.
         ViewFilterSet lDetail = new ViewFilterSet(aSheet);
         lDetail.GroupFieldId = ViewRootId;
         lDetail.GroupFieldValue = ListReferenceField.FormatGuid(TaskTableCreator.DetailViewId);
         lDetail.Name = StringTable.Get(111020);
         lDetail.AddFilter(new ViewFilterEntry(aSheet.GetField(OwnerFieldId), false));

         foreach (Guid lFieldId in aFieldIds)
         {
            lDetail.AddFilter(new ViewFilterEntry(aSheet.GetField(lFieldId), true));
         }

         lDetail.AddFilter(new ViewFilterEntry(aSheet.GetField(CreatedFieldId), true));
         lDetail.AddFilter(new ViewFilterEntry(aSheet.GetField(ModifiedFieldId), true));
         lDetail.AddFilter(new ViewFilterEntry(aSheet.GetField(FlagFieldId), true));
         lDetail.AddFilter(new ViewFilterEntry(aSheet.GetField(ContactFieldId), true));
         aSheet.Proxy.WriteEntry(lDetail);
         aSheet.Proxy.RegisterName(ViewName(TaskTableCreator.DetailViewId), lDetail.Id);

         // Same view id as the detail view, but contact comes first and owner moves in front of
         // the created, modified and flag fields.
         ViewFilterSet lDetailByContact = new ViewFilterSet(aSheet);
         lDetailByContact.GroupFieldId = ViewRootId;
         lDetailByContact.GroupFieldValue = ListReferenceField.FormatGuid(TaskTableCreator.DetailViewId);
         lDetailByContact.Name = StringTable.Get(111039);
         lDetailByContact.AddFilter(new ViewFilterEntry(aSheet.GetField(ContactFieldId), true));

         foreach (Guid lFieldId in aFieldIds)
         {
            lDetailByContact.AddFilter(new ViewFilterEntry(aSheet.GetField(lFieldId), true));
         }

         lDetailByContact.AddFilter(new ViewFilterEntry(aSheet.GetField(OwnerFieldId), true));
         lDetailByContact.AddFilter(new ViewFilterEntry(aSheet.GetField(CreatedFieldId), true));
         lDetailByContact.AddFilter(new ViewFilterEntry(aSheet.GetField(ModifiedFieldId), true));
         lDetailByContact.AddFilter(new ViewFilterEntry(aSheet.GetField(FlagFieldId), true));
         aSheet.Proxy.WriteEntry(lDetailByContact);

         // The owner, progress and calendar views all start with the owner entry passing false.
         // The first two end with contact, and the calendar view adds nothing after aFieldIds.
         ViewFilterSet lOwner = new ViewFilterSet(aSheet);
         lOwner.GroupFieldId = ViewRootId;
         lOwner.GroupFieldValue = ListReferenceField.FormatGuid(TaskTableCreator.OwnerViewId);
         lOwner.Name = StringTable.Get(111045);
         lOwner.AddFilter(new ViewFilterEntry(aSheet.GetField(OwnerFieldId), false));

         foreach (Guid lFieldId in aFieldIds)
         {
            lOwner.AddFilter(new ViewFilterEntry(aSheet.GetField(lFieldId), true));
         }

         lOwner.AddFilter(new ViewFilterEntry(aSheet.GetField(ContactFieldId), true));
         aSheet.Proxy.WriteEntry(lOwner);
         aSheet.Proxy.RegisterName(ViewName(TaskTableCreator.OwnerViewId), lOwner.Id);

         ViewFilterSet lOwnerByContact = new ViewFilterSet(aSheet);
         lOwnerByContact.GroupFieldId = ViewRootId;
         lOwnerByContact.GroupFieldValue = ListReferenceField.FormatGuid(TaskTableCreator.OwnerViewId);
         lOwnerByContact.Name = StringTable.Get(111039);
         lOwnerByContact.AddFilter(new ViewFilterEntry(aSheet.GetField(ContactFieldId), true));

         foreach (Guid lFieldId in aFieldIds)
         {
            lOwnerByContact.AddFilter(new ViewFilterEntry(aSheet.GetField(lFieldId), true));
         }

         lOwnerByContact.AddFilter(new ViewFilterEntry(aSheet.GetField(OwnerFieldId), true));
         aSheet.Proxy.WriteEntry(lOwnerByContact);

         ViewFilterSet lProgress = new ViewFilterSet(aSheet);
         lProgress.GroupFieldId = ViewRootId;
         lProgress.GroupFieldValue = ListReferenceField.FormatGuid(TaskTableCreator.ProgressViewId);
         lProgress.Name = StringTable.Get(111062);
         lProgress.AddFilter(new ViewFilterEntry(aSheet.GetField(OwnerFieldId), false));

         foreach (Guid lFieldId in aFieldIds)
         {
            lProgress.AddFilter(new ViewFilterEntry(aSheet.GetField(lFieldId), true));
         }

         lProgress.AddFilter(new ViewFilterEntry(aSheet.GetField(ContactFieldId), true));
         aSheet.Proxy.WriteEntry(lProgress);
         aSheet.Proxy.RegisterName(ViewName(TaskTableCreator.ProgressViewId), lProgress.Id);

         ViewFilterSet lCalendar = new ViewFilterSet(aSheet);
         lCalendar.GroupFieldId = ViewRootId;
         lCalendar.GroupFieldValue = ListReferenceField.FormatGuid(TaskTableCreator.CalendarViewId);
         lCalendar.Name = StringTable.Get(111079);
         lCalendar.AddFilter(new ViewFilterEntry(aSheet.GetField(OwnerFieldId), false));

         foreach (Guid lFieldId in aFieldIds)
         {
            lCalendar.AddFilter(new ViewFilterEntry(aSheet.GetField(lFieldId), true));
         }

         aSheet.Proxy.WriteEntry(lCalendar);
         aSheet.Proxy.RegisterName(ViewName(TaskTableCreator.CalendarViewId), lCalendar.Id);

         // The display name is set to the schedule view's name key, which is registered above.
         aSheet.Proxy.DisplayName = ViewName(TaskTableCreator.ScheduleViewId);
      }


      /// <summary>
      /// Builds the registration key from ViewRootId formatted with a string-table format, a
      /// separator, and the formatted view id. Views sharing a view id therefore get the same key.
      /// </summary>
      private static string ViewName(Guid aViewId)
      {
         return ViewRootId.ToString(StringTable.Get(33238)) + StringTable.Get(33224) + ListReferenceField.FormatGuid(aViewId);
      }


      /// <summary>
      /// Adds two groups to the form. The first holds the general fields, and the second holds the
      /// owner, contact, created, modified and flag fields. Only the owner and contact items pass
      /// the fifth argument to AddItem.
      /// </summary>
      protected void ConfigureGroups(FormRoot aForm)
      {
         NamedEntryList lGeneral = aForm.AddGroup(StringTable.Get(103120));
         lGeneral.AddItem(TitleFieldId, 3u, false, true);
         lGeneral.AddItem(DescriptionFieldId, 3u, false, true);
         lGeneral.AddItem(IdentifierFieldId, 3u, false, true);
         lGeneral.AddItem(StateFieldId, 3u, true, false);
         lGeneral.AddItem(LabelFieldId, 3u, false, false);
         lGeneral.AddItem(CommentFieldId, 6u, false, false);
         lGeneral.AddItem(StartFieldId, 3u, true, false);
         lGeneral.AddItem(EndFieldId, 3u, false, false);
         lGeneral.AddItem(PeriodFieldId, 3u, false, false);

         NamedEntryList lPeople = aForm.AddGroup(StringTable.Get(111094));
         lPeople.AddItem(OwnerFieldId, 3u, false, false, true);
         lPeople.AddItem(ContactFieldId, 6u, false, false, true);
         lPeople.AddItem(CreatedFieldId, 3u, true, false);
         lPeople.AddItem(ModifiedFieldId, 3u, false, false);
         lPeople.AddItem(FlagFieldId, 3u, false, false);
      }


      /// <summary>
      /// Registers unavailable-state rules on the form, keyed by the affected field and bound to a
      /// controlling field's definition. The detail lookup controls the detail key (false) and code
      /// (true) fields with the Removed style. The name, category, type, value and order lookups
      /// each disable their group of fields. Every definition comes from FindDefinition, so
      /// BuildSchema must already have added these fields.
      /// </summary>
      protected void ConfigureStyles(FormRoot aForm)
      {
         DataSession lModel = aForm.Source.Database;

         FieldRecord lDetail = lModel.FindDefinition(DetailTableId);
         aForm.Triggers.Register(DetailKeyFieldId, new UnavailableRule(lDetail, false, UnavailableStyle.Removed, true));
         aForm.Triggers.Register(CodeFieldId, new UnavailableRule(lDetail, true, UnavailableStyle.Removed, true));

         FieldRecord lName = lModel.FindDefinition(NameFieldId);
         aForm.Triggers.Register(StateFieldId, new UnavailableRule(lName, true, UnavailableStyle.Disabled, true));
         aForm.Triggers.Register(LabelFieldId, new UnavailableRule(lName, true, UnavailableStyle.Disabled, true));
         aForm.Triggers.Register(CommentFieldId, new UnavailableRule(lName, true, UnavailableStyle.Disabled, true));

         FieldRecord lCategory = lModel.FindDefinition(CategoryFieldId);
         aForm.Triggers.Register(StartFieldId, new UnavailableRule(lCategory, true, UnavailableStyle.Disabled, true));
         aForm.Triggers.Register(EndFieldId, new UnavailableRule(lCategory, true, UnavailableStyle.Disabled, true));
         aForm.Triggers.Register(PeriodFieldId, new UnavailableRule(lCategory, true, UnavailableStyle.Disabled, true));

         FieldRecord lType = lModel.FindDefinition(TypeFieldId);
         aForm.Triggers.Register(OwnerFieldId, new UnavailableRule(lType, true, UnavailableStyle.Disabled, true));

         FieldRecord lValue = lModel.FindDefinition(ValueFieldId);
         aForm.Triggers.Register(ContactFieldId, new UnavailableRule(lValue, true, UnavailableStyle.Disabled, true));

         FieldRecord lOrder = lModel.FindDefinition(OrderFieldId);
         aForm.Triggers.Register(CreatedFieldId, new UnavailableRule(lOrder, true, UnavailableStyle.Disabled, true));
         aForm.Triggers.Register(ModifiedFieldId, new UnavailableRule(lOrder, true, UnavailableStyle.Disabled, true));
         aForm.Triggers.Register(FlagFieldId, new UnavailableRule(lOrder, true, UnavailableStyle.Disabled, true));

         // Attaches a default-value rule on the page reference, driven by the conditional field
         // built at the end of BuildSchema.
         aForm.Callbacks.Register(PageTableId, new DefaultValueRule(lModel.FindDefinition(ImageFieldId)));
      }


      /// <summary>
      /// Adds or reuses the main-table entry with id DefaultSetId. It sets the key field to text
      /// built around the code field's display name, and sets RootRecordId to a fixed string, both
      /// stamped with the current UTC time.
      /// </summary>
      public void AppendLog(DataSession aModel)
      {
         Record lMainSheet = aModel.GetRecord(MainTableId);
         FieldRecord lRootField = lMainSheet.GetField(RootRecordId);
         string lCodeName = aModel.FindDefinition(CodeFieldId).DisplayName;

         RecordEntry lEntry = lMainSheet.EnsureItem(DefaultSetId);
         lEntry.SetValue(lMainSheet.GetField(SchemaRecordId), DateTime.UtcNow, StringTable.Get(111101) + lCodeName + StringTable.Get(36198));
         lEntry.SetValue(lRootField, DateTime.UtcNow, StringTable.Get(33727));
      }
   }
}
