/*
 * Builds table layouts inside a DataSession: one import step fills a scratch table and a benchmark
 * table with generated rows, and four creator classes build tables under fixed Guid ids parsed
 * from resource strings. The creators follow one sequence. They get the record with RecordFor, set
 * Notes on the OptionSet from Proxy.ema and pass it back, create fields with EnsureField and give
 * each a display value and a type through SetLink. They then add rows, hand a ViewFilterSet to
 * Proxy.ckn and Proxy.ckf, and hand a FormRoot to Proxy.cks. TableBuilder holds the shared steps
 * for keyed tables and reference fields. RelatedTablesCreator needs its two lookup tables built
 * before the table that points at them.
 */
namespace App.Catalog
{
  using System;
  using System.Collections.Generic;
  using CymeNex.Database.FieldDefinitions;

  /// <summary>
  /// Import step that fills a table with a given number of random rows.
  /// </summary>
  internal class RowCountBenchmark : ImportStepBase
  {
    /// <summary>
    /// Number of rows FillRows generates into the benchmark table; it is also built into StepName
    /// and StepDescription, so the six instances ItemCatalog registers (100 to 250000 rows) show
    /// different names.
    /// </summary>
    private int rowCount;

    public RowCountBenchmark(int rowCount)
    {
      this.rowCount = rowCount;
    }

    public override string StepName
    {
      // For rowCount 500 this yields dgw(103575) + "500" + dgw(103586); the description below uses
      // the same suffix with a different prefix.
      get { return ResourceStrings.dgw(103575) + rowCount.ToString() + ResourceStrings.dgw(103586); }
    }

    public override string StepCode
    {
      // Does not depend on rowCount, so every instance reports the same StepCode.
      get { return ResourceStrings.dgw(103595); }
    }

    public override string StepDescription
    {
      get { return ResourceStrings.dgw(103455) + rowCount.ToString() + ResourceStrings.dgw(103586); }
    }

    /// <summary>
    /// Creates three new tables in order: a generated scratch table, a six-row lookup table, then
    /// the benchmark table. The benchmark table's reference field is built from the lookup table,
    /// so the lookup table has to exist first. The major and minor arguments are not used.
    /// </summary>
    internal override void Apply(DataSession session, int major, int minor)
    {
      // The seed is the fixed value 123, so the generator gets the same seed on every run.
      var generator = new RandomDataGenerator(123);
      // The list holds one name set, so the loop below runs once; each extra string array added
      // here would create one more Guid-named table.
      var nameSets = new List<string[]>();
      nameSets.Add(new string[] { ResourceStrings.dgw(103457) });
      foreach (string[] names in nameSets)
      {
        // A fresh Guid as the table name means each Apply makes a new table instead of finding an
        // existing one.
        Record randomTable = session.CreateRecordSet(Guid.NewGuid().ToString());
        generator.GenerateRows(randomTable, names, 10, 500, 2, 10, 2, 15);
        randomTable.Proxy.els = true;
      }

      // Lookup table with a text name column and an integer value column; the reference column at
      // the end of the benchmark table is built from this table and both fields.
      Record lookupTable = session.CreateRecordSet(ResourceStrings.dgw(25620));
      FieldRecord lookupName = lookupTable.AddField(new ShortTextField(), ResourceStrings.dgw(20276), "");
      FieldRecord lookupValue = lookupTable.AddField(new IntegerFieldDefinition(), ResourceStrings.dgw(26510), "");
      // Taken once and shared, so all six lookup rows carry the same timestamp.
      DateTime now = DateTime.UtcNow;
      // Each call adds one row; the six pairs of resource strings become the name and value of the
      // six rows in this order.
      AddLookupEntry(lookupTable, lookupName, lookupValue, now, ResourceStrings.dgw(26561), ResourceStrings.dgw(26568));
      AddLookupEntry(lookupTable, lookupName, lookupValue, now, ResourceStrings.dgw(26582), ResourceStrings.dgw(33725));
      AddLookupEntry(lookupTable, lookupName, lookupValue, now, ResourceStrings.dgw(26591), ResourceStrings.dgw(33727));
      AddLookupEntry(lookupTable, lookupName, lookupValue, now, ResourceStrings.dgw(26585), ResourceStrings.dgw(26596));
      AddLookupEntry(lookupTable, lookupName, lookupValue, now, ResourceStrings.dgw(26594), ResourceStrings.dgw(26603));
      AddLookupEntry(lookupTable, lookupName, lookupValue, now, ResourceStrings.dgw(26601), ResourceStrings.dgw(26610));

      Record benchmarkTable = session.CreateRecordSet(ResourceStrings.dgw(103467));
      // Every column name is a fresh Guid string, so names cannot clash within the table or with a
      // table from an earlier run.
      FieldRecord booleanField = benchmarkTable.AddField(new BooleanField(), Guid.NewGuid().ToString(), "");
      FieldRecord dateField = benchmarkTable.AddField(new DateFieldType(), Guid.NewGuid().ToString(), "");
      FieldRecord dateDefinitionField = benchmarkTable.AddField(new DateFieldDefinition(), Guid.NewGuid().ToString(), "");
      FieldRecord integerField = benchmarkTable.AddField(new IntegerFieldDefinition(), Guid.NewGuid().ToString(), "");
      FieldRecord textField = benchmarkTable.AddField(new ShortTextField(), Guid.NewGuid().ToString(), "");
      FieldRecord cashField = benchmarkTable.AddField(new CashFieldType(), Guid.NewGuid().ToString(), "");
      // Takes the lookup table together with its name and value fields, so generated values of
      // this column come from the six rows added above.
      FieldRecord referenceField = benchmarkTable.AddField(new ListReferenceField(lookupTable, lookupName, lookupValue), Guid.NewGuid().ToString(), "");

      // Created through EnsureField and named through SetValue instead of AddField. Its type is a
      // reference back to benchmarkTable itself, with selfLink as the key field and no value
      // field.
      FieldRecord selfLink = benchmarkTable.EnsureField(Guid.NewGuid());
      selfLink.SetValue(ResourceStrings.dgw(103476));
      selfLink.SetLink(new ListReferenceField(benchmarkTable, selfLink, (FieldRecord)null));

      // Named and typed the same way; both arguments to DecimalSumField are this field itself.
      FieldRecord sumField = benchmarkTable.EnsureField(Guid.NewGuid());
      sumField.SetValue(ResourceStrings.dgw(103509));
      sumField.SetLink(new DecimalSumField(sumField, sumField));

      // Only these seven columns go to FillRows, so selfLink and sumField receive no generated
      // values.
      var filledFields = new List<FieldRecord>
      {
        booleanField,
        dateField,
        dateDefinitionField,
        integerField,
        textField,
        cashField,
        referenceField
      };
      // FillRows gets an empty name array and rowCount rows for the seven columns; the record it
      // returns gets Proxy.els set, as the scratch table did.
      generator.FillRows(benchmarkTable, new string[0], filledFields, rowCount, 2, 10, 2, 15).Proxy.els = true;
    }

    /// <summary>
    /// Adds one row and writes the name and the value into it with the same timestamp; the value is
    /// passed as a string even though the value column is an integer field.
    /// </summary>
    private static void AddLookupEntry(Record table, FieldRecord nameField, FieldRecord valueField, DateTime time, string name, string value)
    {
      RecordEntry entry = table.AddItem();
      entry.SetValue(nameField, time, name);
      entry.SetValue(valueField, time, value);
    }
  }

  /// <summary>
  /// Helpers to create tables and fields.
  /// </summary>
  internal class TableBuilder
  {
    /// <summary>
    /// Gets the table for tableId, names it, sets its notes and gives it one mandatory unique
    /// short-text key field. It adds a filter that lists only that key and a form with the key in a
    /// group titled with the key's name. Notes are set on the OptionSet read from the first
    /// Proxy.ema method, which is then handed to the second one.
    /// </summary>
    internal static Record CreateKeyedTable(DataSession session, Guid tableId, string tableName, Guid keyFieldId, string keyFieldName, string notes)
    {
      Record table = session.RecordFor(tableId);
      table.SetName(tableName);
      OptionSet options = table.Proxy.ema.__n165bb041850183df51327272();
      options.Notes = notes;
      table.Proxy.ema.__nbb7b085e8a6465b81d9f270c(options);

      FieldRecord keyField = table.EnsureField(keyFieldId);
      keyField.SetValue(keyFieldName);
      keyField.SetLink(new ShortTextField(FieldDefinitionOptions.Mandatory | FieldDefinitionOptions.Unique));

      // The filter is named after the table's DisplayName and lists the key field with true. It is
      // passed to Proxy.ckn, and its Id goes to Proxy.ckf under the dgw(33224) string that is also
      // stored in Proxy.elt.
      var filter = new ViewFilterSet(table);
      filter.Name = table.DisplayName;
      filter.AddFilter(new ViewFilterEntry(keyField, true));
      table.Proxy.ckn(filter);
      table.Proxy.elt = ResourceStrings.dgw(33224);
      table.Proxy.ckf(ResourceStrings.dgw(33224), filter.Id);

      var form = new FormRoot(table);
      // The group is created and the key field added to it in one chain; dtf is set to 12 on the
      // entry AddDefault returns.
      form.AddGroup(keyFieldName).AddDefault(keyField.ItemId).dtf = 12u;
      table.Proxy.cks(form);
      return table;
    }

    /// <summary>
    /// Builds the keyed table, then adds one row per string, writing each string into the key field
    /// with a new Guid and the current UTC time. A null array leaves the table without rows. The
    /// key field is looked up again by id because CreateKeyedTable returns only the table.
    /// </summary>
    internal static Record CreateTableWithRows(DataSession session, Guid tableId, string tableName, Guid keyFieldId, string keyFieldName, string notes, string[] rows)
    {
      Record table = CreateKeyedTable(session, tableId, tableName, keyFieldId, keyFieldName, notes);
      FieldRecord keyField = table.GetField(keyFieldId);
      if (rows != null)
      {
        foreach (string row in rows)
        {
          table.AddItem().AddValue(keyField, Guid.NewGuid(), DateTime.UtcNow, row);
        }
      }
      return table;
    }

    /// <summary>
    /// Shared field setup: EnsureField by id, then display name, sort name and type through
    /// SetLink. The three reference helpers below all end here and differ only in the
    /// ListReferenceField they build.
    /// </summary>
    internal static FieldRecord AddField(Record table, Guid fieldId, FieldType fieldType, string name, string sortName)
    {
      FieldRecord field = table.EnsureField(fieldId);
      field.SetValue(name);
      field.SetSortValue(sortName);
      field.SetLink(fieldType);
      return field;
    }

    /// <summary>
    /// Points the field at the target table with no key or value field. The target is found by id,
    /// so it has to exist before this call. Unlike the two helpers below, this one returns nothing.
    /// </summary>
    internal static void AddReferenceField(DataSession session, Record table, Guid fieldId, Guid targetTableId, string name, string sortName, FieldDefinitionOptions options = FieldDefinitionOptions.None)
    {
      Record target = session.GetRecord(targetTableId);
      AddField(table, fieldId, new ListReferenceField(target, (FieldRecord)null, (FieldRecord)null, options), name, sortName);
    }

    /// <summary>
    /// Same as above but also passes the target's key field, found on the target table by
    /// targetKeyId.
    /// </summary>
    internal static FieldRecord AddKeyedReferenceField(DataSession session, Record table, Guid fieldId, Guid targetTableId, Guid targetKeyId, string name, string sortName, FieldDefinitionOptions options = FieldDefinitionOptions.None)
    {
      Record target = session.GetRecord(targetTableId);
      return AddField(table, fieldId, new ListReferenceField(target, target.GetField(targetKeyId), (FieldRecord)null, options), name, sortName);
    }

    /// <summary>
    /// Passes both a key field and a value field of the target, each found on the target by its id.
    /// </summary>
    internal static FieldRecord AddCompositeReferenceField(DataSession session, Record table, Guid fieldId, Guid targetTableId, Guid targetKeyId, Guid targetValueId, string name, string sortName, FieldDefinitionOptions options = FieldDefinitionOptions.None)
    {
      Record target = session.GetRecord(targetTableId);
      return AddField(table, fieldId, new ListReferenceField(target, target.GetField(targetKeyId), target.GetField(targetValueId), options), name, sortName);
    }
  }

  /// <summary>
  /// Creates the default table with a name and a description field.
  /// </summary>
  internal class DefaultTableCreator
  {
    internal DefaultTableCreator()
    {
    }

    /// <summary>
    /// Builds the table under DefaultTableId with a mandatory unique name field and a second field
    /// typed BooleanField. It then adds three rows under fixed ids, a filter over both fields and a
    /// form. All ids are static Guids, so every call addresses the same table, fields and rows.
    /// </summary>
    internal void CreateDefaultTable(DataSession session)
    {
      Record table = session.RecordFor(DefaultTableId);
      table.SetName(ResourceStrings.dgw(104435));
      OptionSet options = table.Proxy.ema.__n165bb041850183df51327272();
      options.Notes = ResourceStrings.dgw(104193);
      table.Proxy.ema.__nbb7b085e8a6465b81d9f270c(options);

      FieldRecord nameField = table.EnsureField(NameFieldId);
      nameField.SetValue(ResourceStrings.dgw(104011));
      nameField.SetSortValue(ResourceStrings.dgw(104026));
      nameField.SetLink(new ShortTextField(FieldDefinitionOptions.Mandatory | FieldDefinitionOptions.Unique));

      FieldRecord descriptionField = table.EnsureField(DescriptionFieldId);
      descriptionField.SetValue(ResourceStrings.dgw(102811));
      descriptionField.SetSortValue(ResourceStrings.dgw(102835));
      descriptionField.SetLink(new BooleanField());

      // Three rows under fixed view ids; only the detail row also writes a value into the second
      // field.
      table.EnsureItem(ListViewId).SetValue(table.GetField(NameFieldId), DateTime.UtcNow, ResourceStrings.dgw(102709));
      RecordEntry detailView = table.EnsureItem(DetailViewId);
      detailView.SetValue(table.GetField(NameFieldId), DateTime.UtcNow, ResourceStrings.dgw(102719));
      detailView.SetValue(table.GetField(DescriptionFieldId), DateTime.UtcNow, ResourceStrings.dgw(33727));
      table.EnsureItem(SummaryViewId).SetValue(table.GetField(NameFieldId), DateTime.UtcNow, ResourceStrings.dgw(26594));

      // Filter named after the table's DisplayName and listing both fields with true.
      var filter = new ViewFilterSet(table);
      filter.Name = table.DisplayName;
      filter.AddFilter(new ViewFilterEntry(table.GetField(NameFieldId), true));
      filter.AddFilter(new ViewFilterEntry(table.GetField(DescriptionFieldId), true));
      table.Proxy.ckn(filter);
      table.Proxy.elt = ResourceStrings.dgw(33224);
      table.Proxy.ckf(ResourceStrings.dgw(33224), filter.Id);

      var form = new FormRoot(table);
      // The name entry is added at the form root and the description entry inside the group; both
      // get dtf 12.
      NamedEntryList group = form.AddGroup(ResourceStrings.dgw(102712));
      form.AddDefault(NameFieldId).dtf = 12u;
      group.AddDefault(DescriptionFieldId).dtf = 12u;
      table.Proxy.cks(form);
    }

    /// <summary>
    /// These ids are parsed once, on first use of the class; a resource string that is not a valid
    /// Guid makes that first use fail with a TypeInitializationException.
    /// </summary>
    public static readonly Guid DefaultTableId = new Guid(ResourceStrings.dgw(102743));
    public static readonly Guid NameFieldId = new Guid(ResourceStrings.dgw(102770));
    public static readonly Guid DescriptionFieldId = new Guid(ResourceStrings.dgw(102557));
    public static readonly Guid ListViewId = new Guid(ResourceStrings.dgw(102584));
    public static readonly Guid DetailViewId = new Guid(ResourceStrings.dgw(102627));
    public static readonly Guid SummaryViewId = new Guid(ResourceStrings.dgw(102414));
  }

  /// <summary>
  /// Creates two lookup tables and a table that refers to both.
  /// </summary>
  internal class RelatedTablesCreator
  {
    /// <summary>
    /// Creates two keyed lookup tables with two rows each through TableBuilder, then a parent table
    /// whose two reference fields point at their key fields. The lookups must come first because
    /// each ListReferenceField is built from the table object and its key field.
    /// </summary>
    internal void CreateRelatedTables(DataSession session)
    {
      Record firstTable = TableBuilder.CreateTableWithRows(session, FirstTableId, ResourceStrings.dgw(102441), FirstTableKeyId, ResourceStrings.dgw(102462), ResourceStrings.dgw(102479), new string[] { ResourceStrings.dgw(103323), ResourceStrings.dgw(103340) });
      Record secondTable = TableBuilder.CreateTableWithRows(session, SecondTableId, ResourceStrings.dgw(103355), SecondTableKeyId, ResourceStrings.dgw(20031), ResourceStrings.dgw(103381), new string[] { ResourceStrings.dgw(103216), ResourceStrings.dgw(103235) });

      Record parentTable = session.RecordFor(ParentTableId);
      parentTable.SetName(ResourceStrings.dgw(103261));
      OptionSet options = parentTable.Proxy.ema.__n165bb041850183df51327272();
      options.Notes = ResourceStrings.dgw(103264);
      parentTable.Proxy.ema.__nbb7b085e8a6465b81d9f270c(options);

      // The key field is mandatory and unique like the lookup keys. Each lookup field references
      // its table's key field and has no value field.
      FieldRecord keyField = parentTable.EnsureField(KeyFieldId);
      keyField.SetLink(new ShortTextField(FieldDefinitionOptions.Mandatory | FieldDefinitionOptions.Unique));
      keyField.SetValue(ResourceStrings.dgw(20312));
      FieldRecord firstLookup = parentTable.EnsureField(FirstLookupFieldId);
      firstLookup.SetLink(new ListReferenceField(firstTable, firstTable.GetField(FirstTableKeyId), (FieldRecord)null));
      firstLookup.SetValue(ResourceStrings.dgw(18468));
      FieldRecord secondLookup = parentTable.EnsureField(SecondLookupFieldId);
      secondLookup.SetLink(new ListReferenceField(secondTable, secondTable.GetField(SecondTableKeyId), (FieldRecord)null));
      secondLookup.SetValue(ResourceStrings.dgw(20031));

      // The parent table is fetched again by id for the filter, and again below for the form; the
      // filter reuses the table's name string and lists all three fields.
      Record viewTable = session.GetRecord(ParentTableId);
      var filter = new ViewFilterSet(viewTable);
      filter.Name = ResourceStrings.dgw(103261);
      filter.AddFilter(new ViewFilterEntry(viewTable.GetField(KeyFieldId), true));
      filter.AddFilter(new ViewFilterEntry(viewTable.GetField(FirstLookupFieldId), true));
      filter.AddFilter(new ViewFilterEntry(viewTable.GetField(SecondLookupFieldId), true));
      viewTable.Proxy.ckn(filter);
      viewTable.Proxy.ckf(ResourceStrings.dgw(33224), filter.Id);
      viewTable.Proxy.elt = ResourceStrings.dgw(33224);

      Record formTable = session.GetRecord(ParentTableId);
      var form = new FormRoot(formTable);
      // The key entry takes dtf 12 at the root; the two lookups share a group at 6 each, and only
      // the second gets true as its third argument.
      form.AddEntry(KeyFieldId, 12u, false, false);
      NamedEntryList group = form.AddGroup(ResourceStrings.dgw(103120));
      group.AddEntry(FirstLookupFieldId, 6u, false, false);
      group.AddEntry(SecondLookupFieldId, 6u, true, false);
      formTable.Proxy.cks(form);
    }

    public static readonly Guid FirstTableId = new Guid(ResourceStrings.dgw(103128));
    public static readonly Guid SecondTableId = new Guid(ResourceStrings.dgw(102915));
    public static readonly Guid ParentTableId = new Guid(ResourceStrings.dgw(102958));
    /// <summary>
    /// Passed to CreateTableWithRows as the key ids, and used again to find the key fields that the
    /// parent's reference fields point at.
    /// </summary>
    public static readonly Guid FirstTableKeyId = new Guid(ResourceStrings.dgw(102985));
    public static readonly Guid SecondTableKeyId = new Guid(ResourceStrings.dgw(103028));
    public static readonly Guid KeyFieldId = new Guid(ResourceStrings.dgw(109983));
    public static readonly Guid FirstLookupFieldId = new Guid(ResourceStrings.dgw(110010));
    public static readonly Guid SecondLookupFieldId = new Guid(ResourceStrings.dgw(110053));
  }

  /// <summary>
  /// Creates the log table with its views and form.
  /// </summary>
  internal class LogTableCreator
  {
    internal LogTableCreator()
    {
    }

    /// <summary>
    /// Builds the log table with one short-text field and three BooleanField fields. It then adds
    /// three rows under fixed view ids, a filter over all four fields and a form.
    /// </summary>
    internal void CreateLogTable(DataSession session)
    {
      Record table = session.RecordFor(LogTableId);
      table.SetName(ResourceStrings.dgw(109824));
      OptionSet options = table.Proxy.ema.__n165bb041850183df51327272();
      options.Notes = ResourceStrings.dgw(109840);
      table.Proxy.ema.__nbb7b085e8a6465b81d9f270c(options);

      FieldRecord nameField = table.EnsureField(NameFieldId);
      nameField.SetLink(new ShortTextField());
      nameField.SetValue(ResourceStrings.dgw(20443));
      FieldRecord codeField = table.EnsureField(CodeFieldId);
      codeField.SetLink(new BooleanField());
      codeField.SetValue(ResourceStrings.dgw(109782));
      FieldRecord countField = table.EnsureField(CountFieldId);
      countField.SetLink(new BooleanField());
      countField.SetValue(ResourceStrings.dgw(109784));
      FieldRecord notesField = table.EnsureField(NotesFieldId);
      notesField.SetLink(new BooleanField());
      notesField.SetValue(ResourceStrings.dgw(109808));

      // Each row writes all four fields. dgw(33727) goes into the code field for the first row,
      // into count and notes for the second, and into count for the third; the remaining fields
      // get an empty string.
      RecordEntry allRecords = table.EnsureItem(AllRecordsViewId);
      allRecords.SetValue(nameField, DateTime.UtcNow, ResourceStrings.dgw(109582));
      allRecords.SetValue(codeField, DateTime.UtcNow, ResourceStrings.dgw(33727));
      allRecords.SetValue(countField, DateTime.UtcNow, "");
      allRecords.SetValue(notesField, DateTime.UtcNow, "");
      RecordEntry activeView = table.EnsureItem(ActiveViewId);
      activeView.SetValue(nameField, DateTime.UtcNow, ResourceStrings.dgw(109578));
      activeView.SetValue(codeField, DateTime.UtcNow, "");
      activeView.SetValue(countField, DateTime.UtcNow, ResourceStrings.dgw(33727));
      activeView.SetValue(notesField, DateTime.UtcNow, ResourceStrings.dgw(33727));
      RecordEntry archivedView = table.EnsureItem(ArchivedViewId);
      archivedView.SetValue(nameField, DateTime.UtcNow, ResourceStrings.dgw(109593));
      archivedView.SetValue(codeField, DateTime.UtcNow, "");
      archivedView.SetValue(countField, DateTime.UtcNow, ResourceStrings.dgw(33727));
      archivedView.SetValue(notesField, DateTime.UtcNow, "");

      // The table is fetched again by id for the filter and again for the form, and the filter is
      // named with the table's name string.
      Record viewTable = session.GetRecord(LogTableId);
      var filter = new ViewFilterSet(viewTable);
      filter.Name = ResourceStrings.dgw(109824);
      filter.AddFilter(new ViewFilterEntry(viewTable.GetField(NameFieldId), true));
      filter.AddFilter(new ViewFilterEntry(viewTable.GetField(CodeFieldId), true));
      filter.AddFilter(new ViewFilterEntry(viewTable.GetField(CountFieldId), true));
      filter.AddFilter(new ViewFilterEntry(viewTable.GetField(NotesFieldId), true));
      viewTable.Proxy.ckn(filter);
      viewTable.Proxy.ckf(ResourceStrings.dgw(33224), filter.Id);
      viewTable.Proxy.elt = ResourceStrings.dgw(33224);

      Record formTable = session.GetRecord(LogTableId);
      var form = new FormRoot(formTable);
      // The name entry takes dtf 12 alone at the root; the three group entries take 3 each.
      form.AddEntry(NameFieldId, 12u, false, false);
      NamedEntryList group = form.AddGroup(ResourceStrings.dgw(102712));
      group.AddEntry(CodeFieldId, 3u, false, false);
      group.AddEntry(CountFieldId, 3u, true, false);
      group.AddEntry(NotesFieldId, 3u, false, false);
      formTable.Proxy.cks(form);
    }

    public static readonly Guid LogTableId = new Guid(ResourceStrings.dgw(109604));
    public static readonly Guid NameFieldId = new Guid(ResourceStrings.dgw(109647));
    public static readonly Guid CodeFieldId = new Guid(ResourceStrings.dgw(109674));
    public static readonly Guid CountFieldId = new Guid(ResourceStrings.dgw(110485));
    public static readonly Guid NotesFieldId = new Guid(ResourceStrings.dgw(110512));
    public static readonly Guid AllRecordsViewId = new Guid(ResourceStrings.dgw(110555));
    public static readonly Guid ActiveViewId = new Guid(ResourceStrings.dgw(110342));
    public static readonly Guid ArchivedViewId = new Guid(ResourceStrings.dgw(110369));
  }

  /// <summary>
  /// Creates the task table with its views and form.
  /// </summary>
  internal class TaskTableCreator
  {
    internal TaskTableCreator()
    {
    }

    /// <summary>
    /// Builds the task table with a mandatory unique short-text title, a mandatory unique integer
    /// code and five BooleanField fields. It then adds six rows through AddView, a filter over all
    /// seven fields and a form. Every field must exist before AddView runs, because AddView finds
    /// them with GetField by id.
    /// </summary>
    internal void CreateTaskTable(DataSession session)
    {
      Record table = session.RecordFor(TaskTableId);
      table.SetName(ResourceStrings.dgw(25620));
      OptionSet options = table.Proxy.ema.__n165bb041850183df51327272();
      options.Notes = ResourceStrings.dgw(110412);
      table.Proxy.ema.__nbb7b085e8a6465b81d9f270c(options);

      FieldRecord titleField = table.EnsureField(TitleFieldId);
      titleField.SetValue(ResourceStrings.dgw(25620));
      titleField.SetSortValue(ResourceStrings.dgw(110139));
      titleField.SetLink(new ShortTextField(FieldDefinitionOptions.Mandatory | FieldDefinitionOptions.Unique));
      FieldRecord codeField = table.EnsureField(CodeFieldId);
      codeField.SetValue(ResourceStrings.dgw(110182));
      codeField.SetSortValue(ResourceStrings.dgw(110187));
      codeField.SetLink(new IntegerFieldDefinition(FieldDefinitionOptions.Mandatory | FieldDefinitionOptions.Unique));
      FieldRecord startField = table.EnsureField(StartDateFieldId);
      startField.SetValue(ResourceStrings.dgw(108952));
      startField.SetSortValue(ResourceStrings.dgw(108991));
      startField.SetLink(new BooleanField());
      FieldRecord endField = table.EnsureField(EndDateFieldId);
      endField.SetValue(ResourceStrings.dgw(108830));
      endField.SetSortValue(ResourceStrings.dgw(108840));
      endField.SetLink(new BooleanField());
      FieldRecord ownerField = table.EnsureField(OwnerFieldId);
      ownerField.SetValue(ResourceStrings.dgw(108692));
      ownerField.SetSortValue(ResourceStrings.dgw(108727));
      ownerField.SetLink(new BooleanField());
      FieldRecord priorityField = table.EnsureField(PriorityFieldId);
      priorityField.SetValue(ResourceStrings.dgw(108599));
      priorityField.SetSortValue(ResourceStrings.dgw(108630));
      priorityField.SetLink(new BooleanField());
      FieldRecord notesField = table.EnsureField(NotesFieldId);
      notesField.SetValue(ResourceStrings.dgw(109499));
      notesField.SetSortValue(ResourceStrings.dgw(109513));
      notesField.SetLink(new BooleanField());

      // The same string is written into every field a row lists; fields a row does not list stay
      // unset in that row.
      string shown = ResourceStrings.dgw(33727);
      AddView(table, OverviewViewId, ResourceStrings.dgw(26582), ResourceStrings.dgw(109214), shown);
      // Example: the schedule row gets title dgw(26591), code dgw(109210) and the shown string in
      // StartDateFieldId only, while the overview row above gets title and code alone.
      AddView(table, ScheduleViewId, ResourceStrings.dgw(26591), ResourceStrings.dgw(109210), shown, StartDateFieldId);
      AddView(table, DetailViewId, ResourceStrings.dgw(26585), ResourceStrings.dgw(109222), shown, StartDateFieldId, EndDateFieldId, OwnerFieldId, PriorityFieldId, NotesFieldId);
      AddView(table, OwnerViewId, ResourceStrings.dgw(26594), ResourceStrings.dgw(109218), shown, StartDateFieldId, EndDateFieldId, OwnerFieldId, NotesFieldId);
      AddView(table, ProgressViewId, ResourceStrings.dgw(26601), ResourceStrings.dgw(109230), shown, StartDateFieldId, EndDateFieldId, OwnerFieldId, NotesFieldId);
      AddView(table, CalendarViewId, ResourceStrings.dgw(26561), ResourceStrings.dgw(109226), shown, StartDateFieldId, EndDateFieldId, NotesFieldId);

      // Filter named after the table's DisplayName, listing code first and then the other six
      // fields.
      var filter = new ViewFilterSet(table);
      filter.Name = table.DisplayName;
      filter.AddFilter(new ViewFilterEntry(table.GetField(CodeFieldId), true));
      filter.AddFilter(new ViewFilterEntry(table.GetField(TitleFieldId), true));
      filter.AddFilter(new ViewFilterEntry(table.GetField(StartDateFieldId), true));
      filter.AddFilter(new ViewFilterEntry(table.GetField(EndDateFieldId), true));
      filter.AddFilter(new ViewFilterEntry(table.GetField(OwnerFieldId), true));
      filter.AddFilter(new ViewFilterEntry(table.GetField(PriorityFieldId), true));
      filter.AddFilter(new ViewFilterEntry(table.GetField(NotesFieldId), true));
      table.Proxy.ckn(filter);
      table.Proxy.elt = ResourceStrings.dgw(33224);
      table.Proxy.ckf(ResourceStrings.dgw(33224), filter.Id);

      var form = new FormRoot(table);
      // The root entries use dtf 9 and 3, which add up to the 12 given to single entries
      // elsewhere; the group then uses 12, three entries of 4, and 12.
      form.AddDefault(TitleFieldId).dtf = 9u;
      form.AddDefault(CodeFieldId).dtf = 3u;
      NamedEntryList group = form.AddGroup(ResourceStrings.dgw(102712));
      group.AddDefault(StartDateFieldId).dtf = 12u;
      group.AddDefault(EndDateFieldId).dtf = 4u;
      group.AddDefault(OwnerFieldId).dtf = 4u;
      group.AddDefault(PriorityFieldId).dtf = 4u;
      group.AddDefault(NotesFieldId).dtf = 12u;
      table.Proxy.cks(form);
    }

    /// <summary>
    /// Writes title and code into the row with the given id, then the shown string into each listed
    /// field; with no ids passed it writes only title and code. Every id passed must match a field
    /// already created on the table.
    /// </summary>
    private static void AddView(Record table, Guid viewId, string title, string code, string shown, params Guid[] shownFieldIds)
    {
      RecordEntry view = table.EnsureItem(viewId);
      view.SetValue(table.GetField(TitleFieldId), DateTime.UtcNow, title);
      view.SetValue(table.GetField(CodeFieldId), DateTime.UtcNow, code);
      foreach (Guid fieldId in shownFieldIds)
      {
        view.SetValue(table.GetField(fieldId), DateTime.UtcNow, shown);
      }
    }

    public static readonly Guid TaskTableId = new Guid(ResourceStrings.dgw(109238));
    public static readonly Guid TitleFieldId = new Guid(ResourceStrings.dgw(109265));
    public static readonly Guid CodeFieldId = new Guid(ResourceStrings.dgw(109308));
    public static readonly Guid StartDateFieldId = new Guid(ResourceStrings.dgw(109095));
    public static readonly Guid EndDateFieldId = new Guid(ResourceStrings.dgw(109122));
    public static readonly Guid OwnerFieldId = new Guid(ResourceStrings.dgw(109165));
    public static readonly Guid PriorityFieldId = new Guid(ResourceStrings.dgw(107912));
    public static readonly Guid NotesFieldId = new Guid(ResourceStrings.dgw(107955));
    public static readonly Guid OverviewViewId = new Guid(ResourceStrings.dgw(107998));
    public static readonly Guid ScheduleViewId = new Guid(ResourceStrings.dgw(108025));
    public static readonly Guid DetailViewId = new Guid(ResourceStrings.dgw(107812));
    public static readonly Guid OwnerViewId = new Guid(ResourceStrings.dgw(107855));
    public static readonly Guid ProgressViewId = new Guid(ResourceStrings.dgw(107882));
    public static readonly Guid CalendarViewId = new Guid(ResourceStrings.dgw(107669));
  }
}
