/*
 * Migrates a legacy kit database read over OleDb into a newly created collection database.
 * KitImporter.Import opens the source connection, probes it with a query, creates the target
 * through DatabaseCreation and then runs ImportData. ImportData fills nine lookup tables with
 * ReferenceImporter, runs TableImporter, matches an existing table with ConsistencyCheck, adds
 * user-defined columns described by ColumnMapping, creates and fills one record per source kit,
 * attaches files and builds views. Each importer keeps a map from old integer IDs to new row
 * GUIDs, and later steps turn source foreign keys into stored references through those maps, so
 * the lookup steps must run before the kit rows. Progress flows through ReportStep and
 * ReportSubProgress, which share the current step percentage and message, and a true return from
 * the caller's callback aborts with a ReportException.
 */
namespace App.Contracts
{
    using CymeNex.Database.FieldDefinitions;
    using Support;
    using BooleanConverter = CymeNex.Database.FieldDefinitions.FieldDefinition_CheckBox;
    using CancelledException = Support.ReportException;
    using CoreFieldIds = CymeNex.DatabaseTemplate.DatabaseTemplate_ScaleModel;
    using DateTimeFieldType = CymeNex.Database.FieldDefinitions.FieldDefinition_Date;
    using DecimalFieldType = CymeNex.Database.FieldDefinitions.FieldDefinition_Currency;
    using FieldCollection = CymeNex.Design.Form.FormGroup;
    using FieldType = CymeNex.Database.FieldDefinitions.FieldDefinition;
    using GuidFormatter = CymeNex.Database.FieldDefinitions.FieldDefinition_Reference;
    using ItemDraft = CymeNex.Design.View.View;
    using KitDatabase = Support.DatabaseCreation;
    using KitFieldIds = CymeNex.DatabaseTemplate.Base.DatabaseTemplate_Collection_Base;
    using LocationFieldIds = Support.SampleDatabaseBuilder;
    using LookupValue = CymeNex.Design.View.ViewGroupListItem;
    using MigrationDatabase = Support.DatabaseContext;
    using MigrationField = CymeNex.Database.Field;
    using MigrationRecord = CymeNex.Database.Row;
    using MigrationTable = CymeNex.Database.Table;
    using PhotoAttachment = Support.FileAttachment;
    using RecordField = CymeNex.Design.View.ViewColumn;
    using SchemaEditor = CymeNex.Design.Form.Form;
    using SingleFieldType = CymeNex.Database.FieldDefinitions.FieldDefinition_Float;
    using TextFieldType = CymeNex.Database.FieldDefinitions.FieldDefinition_Text;
    using UtcDateTimeFieldType = CymeNex.Database.FieldDefinitions.FieldDefinition_DateTime;
    using ValueConverter = CymeNex.Database.FieldDefinitions.FieldDefinition_Integer;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.OleDb;
    using System.IO;
    using System.Reflection;
    using System.Threading;

    /// <summary>
    /// Single-use importer: one instance runs Import once, holding the source path, the target
    /// database factory and the progress state that ReportStep and ReportSubProgress share.
    /// </summary>
    internal class KitImporter
    {
        private const string ImportCancelled = "Import Cancelled.";
        private string databasePath;
        private KitDatabase kitDatabase;
        /// <summary>
        /// Set by the first Import call and never cleared, so a second call on the same instance
        /// throws before touching either database.
        /// </summary>
        private bool importStarted;
        /// <summary>
        /// Percentage of the outer 14-step sequence, set by ReportStep and resent unchanged with
        /// every sub-progress callback.
        /// </summary>
        private int stepProgress;
        /// <summary>
        /// Last sub-progress percentage sent to the callback; ReportSubProgress compares against it
        /// so the callback only fires when the whole-number percentage changes.
        /// </summary>
        private int subProgress;
        /// <summary>
        /// Reused by SetCurrencyValue for every currency field instead of creating a formatter per
        /// value.
        /// </summary>
        private DecimalFieldType currencyType = new DecimalFieldType();
        /// <summary>
        /// Message of the current step, repeated in each sub-progress callback until the next
        /// ReportStep replaces it.
        /// </summary>
        private string stepMessage = "";
        private const string KitColumns = ("\r\n    KitRecNo,\r\n    KitTypeID,\r\n    NationID,\r\n    RealManufacturerID,\r\n    TypeNo,\r\n    Name,\r\n    KitManufacturerID,\r\n    KitNo,\r\n    ScaleID,\r\n    LocationID,\r\n    LocationNumber,\r\n    Built,\r\n    AccessoryNotes,\r\n    ReferenceNotes,\r\n    PaintRefNotes,\r\n    StatusID,\r\n    KitMediaID,\r\n    DateFinished,\r\n    DateKitIssued,\r\n    OriginalRetailValue,\r\n    CurrentMarketValue,\r\n    AcquisitionTypeID,\r\n    DateAcquired,\r\n    AcquiredFromTraderID,\r\n    AmountPaid,\r\n    ShippingPaidAcquisition,\r\n    DisposedDate,\r\n    DisposedToTraderID,\r\n    AmountReceived,\r\n    ShippingPaidDisposal,\r\n    AccessoryTypeID,\r\n    Parent_KitRecNo,\r\n    DateStarted,\r\n    ImportStarted\r\n");

        /// <summary>
        /// Only stores the source path and builds the target factory; no file is opened until
        /// Import.
        /// </summary>
        public KitImporter(string kbdbFilePath, string userName, string computerName)
        {
            this.databasePath = kbdbFilePath;
            this.kitDatabase = new KitDatabase(userName, computerName);
        }

        /// <summary>
        /// Returns the target factory's folder, not the source path.
        /// </summary>
        public string ConnectionName
        {
            get
            {
                return this.kitDatabase.DatabaseFolder;
            }
        }

        /// <summary>
        /// Returns the full file path of the target database as reported by the factory.
        /// </summary>
        public string ConnectionDescription
        {
            get
            {
                return this.kitDatabase.DatabaseFilePath;
            }
        }

        /// <summary>
        /// Filter text for a file dialog, read from StringTable on each call.
        /// </summary>
        public static string FileFilterDescription
        {
            get
            {
                return StringTable.dhy(0x8916).ToString();
            }
        }

        public static string FileFilterPattern
        {
            get
            {
                return StringTable.dhy(0x890c).ToString();
            }
        }

        /// <summary>
        /// Builds a path under the personal documents folder and appends a fixed segment from
        /// StringTable.
        /// </summary>
        public static string DefaultInitialDirectory
        {
            get
            {
                string str = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                // Adds the 0x89f4 text only when the path does not already end with it, so it
                // appears exactly once before the next segment.
                if (!str.EndsWith(StringTable.dhy(0x89f4).ToString()))
                {
                    str = str + StringTable.dhy(0x89f4);
                }
                return (str + StringTable.dhy(0x89f6));
            }
        }

        /// <summary>
        /// Extends DefaultInitialDirectory with one more StringTable segment.
        /// </summary>
        public static string DefaultSourcePath
        {
            get
            {
                return (DefaultInitialDirectory + StringTable.dhy(0x89e7));
            }
        }

        /// <summary>
        /// Root folder from DatabaseCreation, independent of any source path.
        /// </summary>
        public static string DefaultFolderLocation
        {
            get
            {
                return KitDatabase.DefaultRootFolder;
            }
        }

        /// <summary>
        /// Opens the source, checks that it can be queried, creates the target database and imports
        /// into it. Both the connection and the new database are disposed by the using blocks even
        /// when a step throws or the user cancels.
        /// </summary>
        public void Import(ProgressCallback callback)
        {
            // The progress fields and importer state are never reset, so only one run per instance
            // is allowed.
            if (this.importStarted)
            {
                throw new ApplicationException(StringTable.dhy(0x89dd).ToString());
            }
            this.importStarted = true;
            // The connection string is the source path between two fixed StringTable pieces; the
            // connection is opened before any check.
            using (OleDbConnection connection = new OleDbConnection(StringTable.dhy(0x89ba) + this.databasePath + StringTable.dhy(0x8988)))
            {
                connection.Open();
                // Runs before the target is created, so an unreadable source fails without
                // creating a new database.
                this.CheckSourceDatabase(connection);
                // The same instance creates the document and later adds its special rows at the
                // end of ImportData, so it is passed through.
                CoreFieldIds streamLabels = new CoreFieldIds(false, true);
                // The returned database is disposed when ImportData returns or throws.
                using (MigrationDatabase newUserKitBase = this.kitDatabase.CreateDocument(streamLabels, null, 0, 0))
                {
                    this.ImportData(connection, this.databasePath, newUserKitBase, streamLabels, callback);
                }
            }
        }

        /// <summary>
        /// Probes the source by reading one fixed query; any failure is rethrown as
        /// ApplicationException with the driver's message appended.
        /// </summary>
        private void CheckSourceDatabase(OleDbConnection oleDbCon)
        {
            try
            {
                string str = StringTable.dhy(0x885a).ToString();
                DbHelper.ReadTable(oleDbCon, str);
            }
            catch (Exception exception)
            {
                throw new ApplicationException(StringTable.dhy(0x883c) + exception.Message);
            }
        }

        /// <summary>
        /// Runs numbered steps 0 to 14 in a fixed order. The lookup importers must finish first
        /// because the kit loop resolves source foreign keys through their ID maps. After step 10
        /// the user-defined columns are created, step 11 allocates a GUID per kit, step 12 writes
        /// all values, step 13 adds files, and the tail builds views and sets defaults. A
        /// cancellation anywhere throws and leaves the partly filled database to be disposed by
        /// Import.
        /// </summary>
        private void ImportData(OleDbConnection oleDbCon, string kbdbFilePath, MigrationDatabase newUserKitBase, CoreFieldIds streamLabels, ProgressCallback callback)
        {
            // Binds this importer and the caller's callback so the sub-importers, which take a
            // two-argument callback, can report through ReportSubProgress.
            ProgressContext progress = new ProgressContext();
            progress.owner = this;
            progress.callback = callback;
            // Each ReportStep call divides its index by 14, so step 0 shows 0 percent and step 14
            // shows 100.
            this.ReportStep(StringTable.dhy(0x88b5), 0, 14, progress.callback);
            ReferenceImporter docYears = new ReferenceImporter();
            // Each ReferenceImporter copies one source lookup table into an empty target table and
            // keeps the old-ID to new-GUID map that SetLookupValue uses later; every call here
            // passes true, so the ID field is flagged deleted.
            docYears.ImportLinkedTable(oleDbCon, StringTable.dhy(0x88a4), StringTable.dhy(0x8895), StringTable.dhy(0x8885), newUserKitBase, KitFieldIds.TableId_AccessoryTypes, KitFieldIds.FieldId_AccessoryType_Description, new ImporterBase.ProgressCallback(progress.CheckProgress1), StringTable.dhy(0x8b77), true);
            this.ReportStep(StringTable.dhy(0x8b69), 1, 14, progress.callback);
            ReferenceImporter locationScores = new ReferenceImporter();
            locationScores.ImportLinkedTable(oleDbCon, StringTable.dhy(0x8b5b), StringTable.dhy(0x8b4f), StringTable.dhy(0x8b21), newUserKitBase, CoreFieldIds.TableId_ProductManufacturers, CoreFieldIds.FieldId_ProductManufacturer_Description, new ImporterBase.ProgressCallback(progress.CheckProgress2), StringTable.dhy(0x8b77), true);
            this.ReportStep(StringTable.dhy(0x8b28), 2, 14, progress.callback);
            ReferenceImporter condScores = new ReferenceImporter();
            condScores.ImportLinkedTable(oleDbCon, StringTable.dhy(0x8b12), StringTable.dhy(0x8b1e), StringTable.dhy(0x8b09), newUserKitBase, CoreFieldIds.TableId_ProductMedia, CoreFieldIds.FieldId_ProductMedia_Description, new ImporterBase.ProgressCallback(progress.CheckProgress3), StringTable.dhy(0x8b77), true);
            this.ReportStep(StringTable.dhy(0x8bf6), 3, 14, progress.callback);
            ReferenceImporter originScores = new ReferenceImporter();
            originScores.ImportLinkedTable(oleDbCon, StringTable.dhy(0x8bff), StringTable.dhy(0x8bea), StringTable.dhy(0x8bd4), newUserKitBase, CoreFieldIds.TableId_KitTypes, CoreFieldIds.FieldId_KitType_Description, new ImporterBase.ProgressCallback(progress.CheckProgress4), StringTable.dhy(0x8b77), true);
            this.ReportStep(StringTable.dhy(0x8bc2), 4, 14, progress.callback);
            ReferenceImporter retValScores = new ReferenceImporter();
            retValScores.ImportLinkedTable(oleDbCon, StringTable.dhy(0x8bcb), StringTable.dhy(0x8bb7), StringTable.dhy(0x8ba2), newUserKitBase, KitFieldIds.TableId_Locations, KitFieldIds.FieldId_Location_Description, new ImporterBase.ProgressCallback(progress.CheckProgress5), StringTable.dhy(0x8b77), true);
            this.ReportStep(StringTable.dhy(0x8baf), 5, 14, progress.callback);
            ReferenceImporter markValScores = new ReferenceImporter();
            markValScores.ImportLinkedTable(oleDbCon, StringTable.dhy(0x8b97), StringTable.dhy(0x8b82), StringTable.dhy(0x8b8b), newUserKitBase, CoreFieldIds.TableId_Nations, CoreFieldIds.FieldId_Nation_Description, new ImporterBase.ProgressCallback(progress.CheckProgress6), StringTable.dhy(0x8b77), true);
            this.ReportStep(StringTable.dhy(0x8a77), 6, 14, progress.callback);
            ReferenceImporter buildWithScores = new ReferenceImporter();
            buildWithScores.ImportLinkedTable(oleDbCon, StringTable.dhy(0x8a6a), StringTable.dhy(0x8a5f), StringTable.dhy(0x8a32), newUserKitBase, CoreFieldIds.TableId_RealManufacturers, CoreFieldIds.FieldId_RealManufacturer_Description, new ImporterBase.ProgressCallback(progress.CheckProgress7), StringTable.dhy(0x8b77), true);
            this.ReportStep(StringTable.dhy(0x8a38), 7, 14, progress.callback);
            ReferenceImporter acquiredTypes = new ReferenceImporter();
            acquiredTypes.ImportLinkedTable(oleDbCon, StringTable.dhy(0x8a3e), StringTable.dhy(0x8a27), StringTable.dhy(0x8a2f), newUserKitBase, CoreFieldIds.TableId_Scales, CoreFieldIds.FieldId_Scale_Description, new ImporterBase.ProgressCallback(progress.CheckProgress8), StringTable.dhy(0x8b77), true);
            this.ReportStep(StringTable.dhy(0x8a19), 8, 14, progress.callback);
            ReferenceImporter linkedValues = new ReferenceImporter();
            linkedValues.ImportLinkedTable(oleDbCon, StringTable.dhy(0x8a00), StringTable.dhy(0x8a0a), StringTable.dhy(0x8af3), newUserKitBase, KitFieldIds.TableId_Traders, KitFieldIds.FieldId_Trader_Name, new ImporterBase.ProgressCallback(progress.CheckProgress9), StringTable.dhy(0x8b77), true);
            this.ReportStep(StringTable.dhy(0x8afe), 9, 14, progress.callback);
            // The acquisition-type lookup in the kit loop resolves through this importer's map.
            TableImporter kitManufs = new TableImporter();
            kitManufs.Import(oleDbCon, newUserKitBase, new ImporterBase.ProgressCallback(progress.CheckProgress10), StringTable.dhy(0x8b77));
            this.ReportStep(StringTable.dhy(0x8aef), 10, 14, progress.callback);
            // Matches source rows against rows already in the target's main table instead of
            // creating them; the kit loop and the view grouping later resolve through its map.
            ConsistencyCheck traders = new ConsistencyCheck();
            traders.RunVerification(oleDbCon, newUserKitBase, new ImporterBase.ProgressCallback(progress.CheckProgress11), StringTable.dhy(0x8b77));
            // Each row of the definition query becomes a new target field, a form entry and a
            // ColumnMapping that later formats the values and maps the field number for views.
            ColumnMappingList attachmentTableInfos = new ColumnMappingList();
            DataTable fieldsToImport = DbHelper.ReadTable(oleDbCon, StringTable.dhy(0x8ad6));
            DataTable userFieldsTable = DbHelper.ReadSchema(oleDbCon, StringTable.dhy(0x8540));
            MigrationTable importUserKit = newUserKitBase.GetTable(CoreFieldIds.TableId_KitsAndAccessories);
            SchemaEditor componentsList = importUserKit.AssociatedStorage.LoadForm();
            FieldCollection mainSection = componentsList.AddGroup(StringTable.dhy(0x8548));
            foreach (DataRow fieldToImport in fieldsToImport.Rows)
            {
                int fieldNumber = (int) fieldToImport[StringTable.dhy(0x8536)];
                string attachTableName = (string) fieldToImport[StringTable.dhy(0x8527)];
                string attachPropName = (string) fieldToImport[StringTable.dhy(0x851a)];
                // The source column's .NET type, read from schema metadata, decides both the field
                // definition and how values are formatted; an unsupported type throws here before
                // any kit is written.
                TypeInfo propType = DbHelper.FindColumnType(userFieldsTable, attachTableName);
                FieldType attachFd = ColumnMapping.CreateFormatter(propType);
                // The new field gets the source property name and an empty description; its Id is
                // what the kit loop and the views use.
                MigrationField attachTable = importUserKit.AddField(attachFd, attachPropName, "");
                attachmentTableInfos.Add(new ColumnMapping(fieldNumber, attachTableName, attachPropName, propType, attachTable.Id));
                mainSection.AddField(attachTable.Id);
            }
            // Saved once after the loop so all user fields land in the single new group.
            importUserKit.AssociatedStorage.SaveForm(componentsList);
            // Maps each source kit number to its new row GUID; filled in step 11 and read in steps
            // 12 and 13.
            GuidRegistry docIdMap = new GuidRegistry();
            this.ReportStep(StringTable.dhy(0x8507), 11, 14, progress.callback);
            // Built from ColumnNames, so every user column is selected; the same query runs twice,
            // once to allocate rows and once to fill them.
            string queryForIds = StringTable.dhy(0x85e9) + attachmentTableInfos.ColumnNames + StringTable.dhy(0x8631);
            MigrationTable kitTable = newUserKitBase.GetTable(CoreFieldIds.TableId_KitsAndAccessories);
            DataTable idRanges = DbHelper.ReadTable(oleDbCon, queryForIds);
            int idCounter = 0;
            // First pass creates every kit row with a fresh GUID before any value is written, so a
            // parent reference to a kit that comes later in the result still resolves in the
            // second pass. A repeated kit number makes AddMapping throw.
            foreach (DataRow idRow in idRanges.Rows)
            {
                int kitrecno = (int) idRow[StringTable.dhy(0x863f)];
                MigrationRecord doc = kitTable.GetOrAddRow(Guid.NewGuid());
                docIdMap.AddMapping(kitrecno, doc.Id);
                idCounter++;
                // A true result from the caller means cancel, so the import stops here with a
                // ReportException.
                if (this.ReportSubProgress(idCounter, idRanges.Rows.Count, progress.callback))
                {
                    throw new CancelledException(StringTable.dhy(0x8b77).ToString());
                }
            }
            this.ReportStep(StringTable.dhy(0x8628), 12, 14, progress.callback);
            // Second pass reads the same rows again and fills each row allocated above; GetGuid
            // throws if a kit number was not seen in the first pass.
            DataTable kitRows = DbHelper.ReadTable(oleDbCon, queryForIds);
            int counter = 0;
            foreach (DataRow kitRow in kitRows.Rows)
            {
                int kitrecno = (int) kitRow[StringTable.dhy(0x863f)];
                MigrationRecord doc = kitTable.GetTableRow(docIdMap.GetGuid(kitrecno));
                // The old record number is kept as an integer field on the new record.
                this.SetIntegerValue(doc, CoreFieldIds.FieldId_KitsAndAccessories_LegacyRecNo, kitRow[StringTable.dhy(0x863f)]);
                this.SetLookupValue(doc, CoreFieldIds.FieldId_KitsAndAccessories_KitType, originScores, kitRow[StringTable.dhy(0x8bea)]);
                this.SetLookupValue(doc, CoreFieldIds.FieldId_KitsAndAccessories_Nation, markValScores, kitRow[StringTable.dhy(0x8b82)]);
                this.SetLookupValue(doc, CoreFieldIds.FieldId_KitsAndAccessories_RealManufacturer, buildWithScores, kitRow[StringTable.dhy(0x8a5f)]);
                this.SetTextValue(doc, CoreFieldIds.FieldId_KitsAndAccessories_TypeNo, kitRow[StringTable.dhy(0x860b)]);
                this.SetTextValue(doc, CoreFieldIds.FieldId_KitsAndAccessories_Name, kitRow[StringTable.dhy(0x86f2)]);
                this.SetLookupValue(doc, CoreFieldIds.FieldId_KitsAndAccessories_ProductManufacturer, locationScores, kitRow[StringTable.dhy(0x8b4f)]);
                this.SetTextValue(doc, CoreFieldIds.FieldId_KitsAndAccessories_ProductNo, kitRow[StringTable.dhy(0x86f7)]);
                this.SetLookupValue(doc, CoreFieldIds.FieldId_KitsAndAccessories_Scale, acquiredTypes, kitRow[StringTable.dhy(0x8a27)]);
                // A kit with a parent link points at the parent's new row and gets its location
                // set to the fixed row KitFieldIds.RowId_Location_WithCollectionItem; otherwise
                // its own location lookup and location number are copied. Only one branch writes
                // the location field.
                if (kitRow[StringTable.dhy(0x86fd)] != DBNull.Value)
                {
                    this.SetLookupValue(doc, KitFieldIds.FieldId_CollectionItems_WithCollectionItemId, docIdMap, kitRow[StringTable.dhy(0x86fd)]);
                    doc.AddValueUpdate(kitTable.GetTableField(KitFieldIds.FieldId_CollectionItems_Location), DateTime.UtcNow, GuidFormatter.ReferencedTableRowIdToStoredValue(KitFieldIds.RowId_Location_WithCollectionItem));
                }
                else
                {
                    this.SetLookupValue(doc, KitFieldIds.FieldId_CollectionItems_Location, retValScores, kitRow[StringTable.dhy(0x8bb7)]);
                    this.SetIntegerValue(doc, KitFieldIds.FieldId_CollectionItems_LocationNumber, kitRow[StringTable.dhy(0x86ed)]);
                }
                this.SetBooleanValue(doc, KitFieldIds.FieldId_CollectionItems_Built, kitRow[StringTable.dhy(0x86dc)]);
                // NormalizeLineBreaks returns an empty string for DBNull, so these three note
                // fields are always written, even for null source values, unlike the other
                // setters.
                this.SetTextValue(doc, CoreFieldIds.FieldId_KitsAndAccessories_AccessoryNotes, this.NormalizeLineBreaks(kitRow[StringTable.dhy(0x86c2)]));
                this.SetTextValue(doc, CoreFieldIds.FieldId_KitsAndAccessories_ReferenceNotes, this.NormalizeLineBreaks(kitRow[StringTable.dhy(0x86b1)]));
                this.SetTextValue(doc, CoreFieldIds.FieldId_KitsAndAccessories_PaintReferenceNotes, this.NormalizeLineBreaks(kitRow[StringTable.dhy(0x86a0)]));
                // The status column resolves through the map built by ConsistencyCheck.
                this.SetLookupValue(doc, KitFieldIds.FieldId_CollectionItems_Status, traders, kitRow[StringTable.dhy(0x86ae)]);
                this.SetLookupValue(doc, CoreFieldIds.FieldId_KitsAndAccessories_ProductMedia, condScores, kitRow[StringTable.dhy(0x8b1e)]);
                this.SetDateValue(doc, KitFieldIds.FieldId_CollectionItems_DateFinished, kitRow[StringTable.dhy(0x8697)]);
                this.SetDateValue(doc, KitFieldIds.FieldId_CollectionItems_DateProductIssued, kitRow[StringTable.dhy(0x8684)]);
                this.SetCurrencyValue(doc, KitFieldIds.FieldId_CollectionItems_OriginalRetailValue, kitRow[StringTable.dhy(0x8172)]);
                this.SetCurrencyValue(doc, KitFieldIds.FieldId_CollectionItems_CurrentMarketValue, kitRow[StringTable.dhy(0x8166)]);
                this.SetLookupValue(doc, KitFieldIds.FieldId_CollectionItems_AcquisitionType, kitManufs, kitRow[StringTable.dhy(0x8159)]);
                this.SetDateValue(doc, KitFieldIds.FieldId_CollectionItems_DateAcquired, kitRow[StringTable.dhy(0x814b)]);
                this.SetLookupValue(doc, KitFieldIds.FieldId_CollectionItems_AcquiredFromTrader, linkedValues, kitRow[StringTable.dhy(0x8138)]);
                this.SetCurrencyValue(doc, KitFieldIds.FieldId_CollectionItems_AmountPaid, kitRow[StringTable.dhy(0x812d)]);
                this.SetCurrencyValue(doc, KitFieldIds.FieldId_CollectionItems_ShippingPaidAcquisition, kitRow[StringTable.dhy(0x8118)]);
                this.SetDateValue(doc, KitFieldIds.FieldId_CollectionItems_DisposedDate, kitRow[StringTable.dhy(0x81f0)]);
                this.SetLookupValue(doc, KitFieldIds.FieldId_CollectionItems_DisposedToTrader, linkedValues, kitRow[StringTable.dhy(0x81fd)]);
                this.SetCurrencyValue(doc, KitFieldIds.FieldId_CollectionItems_AmountReceived, kitRow[StringTable.dhy(0x81d0)]);
                this.SetCurrencyValue(doc, KitFieldIds.FieldId_CollectionItems_ShippingPaidDisposal, kitRow[StringTable.dhy(0x81df)]);
                this.SetLookupValue(doc, KitFieldIds.FieldId_CollectionItems_AccessoryType, docYears, kitRow[StringTable.dhy(0x8895)]);
                this.SetDateValue(doc, KitFieldIds.FieldId_CollectionItems_DateStarted, kitRow[StringTable.dhy(0x81b4)]);
                this.SetUtcDateTimeValue(doc, CoreFieldIds.FieldId_KitsAndAccessories_ImportStarted, kitRow[StringTable.dhy(0x81a0)]);
                // User columns are written as strings from ColumnMapping.FormatValue; a DBNull
                // becomes an empty string and is still written.
                foreach (ColumnMapping attachInfo in attachmentTableInfos.Columns)
                {
                    object attachmentValue = kitRow[attachInfo.ColumnName];
                    string importString = attachInfo.FormatValue(attachmentValue);
                    doc.AddValueUpdate(kitTable.GetTableField(attachInfo.ColumnGuid), DateTime.UtcNow, importString);
                }
                counter++;
                if (this.ReportSubProgress(counter, kitRows.Rows.Count, progress.callback))
                {
                    throw new CancelledException(StringTable.dhy(0x8b77).ToString());
                }
            }
            // After both passes the target table must hold exactly one row per source row; any
            // difference aborts with both counts in the message.
            if (kitRows.Rows.Count != kitTable.TableRowCount)
            {
                string[] messageParts = new string[6];
                messageParts[0] = StringTable.dhy(0x8960).ToString();
                messageParts[1] = kitTable.Name;
                messageParts[2] = StringTable.dhy(0x894d).ToString();
                messageParts[3] = kitRows.Rows.Count.ToString();
                messageParts[4] = StringTable.dhy(0x893f).ToString();
                messageParts[5] = kitTable.TableRowCount.ToString();
                throw new ApplicationException(string.Concat(messageParts));
            }
            this.ReportStep(StringTable.dhy(0x81ae), 13, 14, progress.callback);
            // One progress tick per mapped kit, whether or not it has a folder.
            int totalDocCount = docIdMap.MappedIds.Count;
            int currDocCount = 0;
            foreach (int kitrecno in docIdMap.MappedIds)
            {
                // The folder is the source file path followed by fixed text, the kit number in a
                // fixed format and the same trailing text used by DefaultInitialDirectory.
                string attachmentFolder = kbdbFilePath + StringTable.dhy(0x807a) + kitrecno.ToString(StringTable.dhy(0x8065)) + StringTable.dhy(0x89f4);
                if (Directory.Exists(attachmentFolder))
                {
                    foreach (string filename in Directory.GetFiles(attachmentFolder))
                    {
                        // The name is lowered before the ending test; files with that ending are
                        // skipped and every other file in the folder is attached to the kit's row.
                        if (!filename.ToLower().EndsWith(StringTable.dhy(0x8050)))
                        {
                            PhotoAttachment attachFile = new PhotoAttachment(filename);
                            Guid docId = docIdMap.GetGuid(kitrecno);
                            kitTable.GetTableRow(docId).AddAttachment(attachFile);
                        }
                    }
                }
                currDocCount++;
                if (this.ReportSubProgress(currDocCount, totalDocCount, progress.callback))
                {
                    throw new CancelledException(StringTable.dhy(0x8b77).ToString());
                }
            }
            // Starts with the built-in field numbers and gains each user column's number, so a
            // view definition can name either kind.
            IdGuidMap importAttachmentTables = new IdGuidMap();
            foreach (ColumnMapping attachmentInfo in attachmentTableInfos.Columns)
            {
                // Register uses Dictionary.Add, so a user field number equal to a built-in one
                // throws ArgumentException.
                importAttachmentTables.Register(attachmentInfo.ColumnIndex, attachmentInfo.ColumnGuid);
            }
            // Each row here defines one view: its ID, a second ID that selects the group value, a
            // name and a flag.
            DataTable attachmentTables = DbHelper.ReadTable(oleDbCon, StringTable.dhy(0x805b));
            MigrationTable viewTable = newUserKitBase.GetTable(CoreFieldIds.TableId_KitsAndAccessories);
            foreach (DataRow attachmentRow in attachmentTables.Rows)
            {
                int fileId = (int) attachmentRow[StringTable.dhy(0x8015)];
                int traderId = (int) attachmentRow[StringTable.dhy(0x801c)];
                string attachmentTableName = (string) attachmentRow[StringTable.dhy(0x8005)];
                bool isUniversal = (bool) attachmentRow[StringTable.dhy(0x800e)];
                // Reads that view's column list by placing its ID inside a fixed query.
                DataTable attachmentRange = DbHelper.ReadTable(oleDbCon, StringTable.dhy(0x80f8) + fileId.ToString() + StringTable.dhy(0x80a2));
                // A new view over the kit table, one per definition row.
                ItemDraft attachTable = new ItemDraft(viewTable);
                attachTable.Name = attachmentTableName;
                // The view is grouped on the status field, using the stored reference of the row
                // ConsistencyCheck mapped from the source ID.
                string importString = traders.GetGuidString(traderId);
                attachTable.ViewGroupFieldId = KitFieldIds.FieldId_CollectionItems_Status;
                attachTable.ViewGroupStoredValue = importString;
                // Column numbers with no entry in the map are skipped rather than failing; the
                // flag is passed to the column as given.
                foreach (DataRow range in attachmentRange.Rows)
                {
                    int fieldNumber = (int) range[StringTable.dhy(0x8536)];
                    bool isForKit = (bool) range[StringTable.dhy(0x809c)];
                    Nullable<Guid> kitTableId = importAttachmentTables.TryGetGuid(fieldNumber);
                    if (kitTableId.HasValue)
                    {
                        MigrationField table = viewTable.GetTableField(kitTableId.Value);
                        attachTable.AddColumn(new RecordField(table, isForKit));
                    }
                }
                viewTable.AssociatedStorage.WriteView(attachTable);
                // Flagged views are also registered by name under their group's identifier.
                if (isUniversal)
                {
                    viewTable.AssociatedStorage.SetIdByName(attachTable.ViewGroup.Identifier, attachTable.Id);
                }
            }
            // Sets the table's default group to the status value of LocationFieldIds.SecondRowId.
            LookupValue attachmentComponent = new LookupValue(viewTable.GetTableField(KitFieldIds.FieldId_CollectionItems_Status), GuidFormatter.ReferencedTableRowIdToStoredValue(LocationFieldIds.SecondRowId));
            viewTable.AssociatedStorage.Group = attachmentComponent.Identifier;
            // Special rows are added only after the count checks, so those checks see only
            // imported rows.
            streamLabels.AddSpecialRows(newUserKitBase);
            this.ReportStep(StringTable.dhy(0x808b), 14, 14, progress.callback);
            // Reached only at the end of a successful run; a cancelled or failed run never sets
            // it.
            newUserKitBase.Settings.HandleImageOrientation = false;
        }

        /// <summary>
        /// Writes a reference to the new row that the given importer mapped from the source integer
        /// ID. DBNull leaves the field unset; any non-null value is cast to int, so a source column
        /// of another type throws InvalidCastException.
        /// </summary>
        private void SetLookupValue(MigrationRecord doc, Guid attachName, ImportContext docYears, object docYearValue)
        {
            if (docYearValue != DBNull.Value)
            {
                doc.AddValueUpdate(doc.ParentTable.GetTableField(attachName), DateTime.UtcNow, docYears.GetGuidString((int) docYearValue));
            }
        }

        private void SetGuidValue(MigrationRecord doc, Guid fieldDef, Guid enumValue)
        {
            doc.AddValueUpdate(doc.ParentTable.GetTableField(fieldDef), DateTime.UtcNow, GuidFormatter.ReferencedTableRowIdToStoredValue(enumValue));
        }

        /// <summary>
        /// DBNull leaves the field unset; otherwise the value must be a string and is written as
        /// is, stamped with the current UTC time.
        /// </summary>
        private void SetTextValue(MigrationRecord doc, Guid fieldDef, object memoValue)
        {
            if (memoValue != DBNull.Value)
            {
                string theMemo = (string) memoValue;
                doc.AddValueUpdate(doc.ParentTable.GetTableField(fieldDef), DateTime.UtcNow, theMemo);
            }
        }

        /// <summary>
        /// Stores the checkbox form of the source bool; DBNull writes nothing.
        /// </summary>
        private void SetBooleanValue(MigrationRecord doc, Guid fieldDef, object boolValue)
        {
            if (boolValue != DBNull.Value)
            {
                bool theBool = (bool) boolValue;
                doc.AddValueUpdate(doc.ParentTable.GetTableField(fieldDef), DateTime.UtcNow, BooleanConverter.StoredValueFromBool(theBool));
            }
        }

        /// <summary>
        /// Formats through the date field type's FormatDate; DBNull writes nothing.
        /// </summary>
        private void SetDateValue(MigrationRecord doc, Guid fieldDef, object dateValue)
        {
            if (dateValue != DBNull.Value)
            {
                DateTime theDate = (DateTime) dateValue;
                doc.AddValueUpdate(doc.ParentTable.GetTableField(fieldDef), DateTime.UtcNow, DateTimeFieldType.FormatDate(theDate));
            }
        }

        /// <summary>
        /// Source date-times are converted to UTC before formatting; a value whose kind is
        /// unspecified is treated as local time by ToUniversalTime.
        /// </summary>
        private void SetUtcDateTimeValue(MigrationRecord doc, Guid fieldDef, object datetimeValue)
        {
            if (datetimeValue != DBNull.Value)
            {
                DateTime theDatetime = (DateTime) datetimeValue;
                theDatetime = theDatetime.ToUniversalTime();
                doc.AddValueUpdate(doc.ParentTable.GetTableField(fieldDef), DateTime.UtcNow, UtcDateTimeFieldType.FormatDateTime(theDatetime));
            }
        }

        /// <summary>
        /// Passes the decimal through the currency field's own text handling: it is formatted,
        /// checked and converted to storage form, and only the first converted string is written.
        /// </summary>
        private void SetCurrencyValue(MigrationRecord doc, Guid fieldDef, object currencyValue)
        {
            if (currencyValue != DBNull.Value)
            {
                string upNumbers;
                string loNumbers;
                string num = DecimalFieldType.FormatDecimal((decimal) currencyValue);
                string urToLr = this.currencyType.FormatChecked(num);
                this.currencyType.TryConvertToStorageSafely(urToLr, out upNumbers, out loNumbers);
                doc.AddValueUpdate(doc.ParentTable.GetTableField(fieldDef), DateTime.UtcNow, upNumbers);
            }
        }

        private void SetIntegerValue(MigrationRecord doc, Guid fieldDef, object intValue)
        {
            if (intValue != DBNull.Value)
            {
                int theInt = (int) intValue;
                doc.AddValueUpdate(doc.ParentTable.GetTableField(fieldDef), DateTime.UtcNow, ValueConverter.IntegerToStoredValue(theInt));
            }
        }

        private void SetSingleValue(MigrationRecord doc, Guid fieldDef, object singleValue)
        {
            if (singleValue != DBNull.Value)
            {
                float theNum = (float) singleValue;
                doc.AddValueUpdate(doc.ParentTable.GetTableField(fieldDef), DateTime.UtcNow, SingleFieldType.FormatFloat(theNum));
            }
        }

        /// <summary>
        /// Starts a new outer step: computes its percentage, resets sub-progress to zero and always
        /// calls the callback without reading its result, so cancellation is only seen at
        /// sub-progress calls. Example: step 9 of 14 gives 900 / 14 = 64 percent by integer
        /// division.
        /// </summary>
        private void ReportStep(string message, int progress, int completeProgress, ProgressCallback callback)
        {
            // Each step waits 100 ms before reporting.
            Thread.Sleep(100);
            // A zero total gives 0 percent instead of dividing by zero.
            if (completeProgress == 0)
            {
                this.stepProgress = 0;
            }
            else
            {
                this.stepProgress = (progress * 100) / completeProgress;
            }
            this.stepMessage = message;
            this.subProgress = 0;
            callback(this.stepProgress, this.stepMessage, this.subProgress);
        }

        /// <summary>
        /// Returns true only when the callback was called and asked to cancel. The callback fires
        /// only when the whole percentage changes: with 1000 items, counts 1 to 9 give 0, equal to
        /// the reset value, so nothing is sent; count 10 gives 1 and the callback runs. progress
        /// times 100 must fit in an int.
        /// </summary>
        private bool ReportSubProgress(int progress, int completeProgress, ProgressCallback callback)
        {
            int displayProgress;
            // Sleeps 1 ms per item, so large tables add at least that many milliseconds.
            Thread.Sleep(1);
            if (completeProgress == 0)
            {
                displayProgress = 0;
            }
            else
            {
                displayProgress = (progress * 100) / completeProgress;
            }
            if (displayProgress != this.subProgress)
            {
                this.subProgress = displayProgress;
                return callback(this.stepProgress, this.stepMessage, this.subProgress);
            }
            // An unchanged percentage never calls the callback, so a cancel request is only seen
            // on the next change.
            return false;
        }

        /// <summary>
        /// Returns an empty string for DBNull. Otherwise removes every occurrence of one
        /// StringTable text, splits on newline characters dropping empty pieces, and rejoins with
        /// another StringTable text, so blank lines and leading or trailing newlines disappear.
        /// </summary>
        private object NormalizeLineBreaks(object comp_by)
        {
            if (comp_by == DBNull.Value)
            {
                return "";
            }
            string[] stringSeparators = new string[] { "\n" };
            string[] lines = ((string) comp_by).Replace(StringTable.dhy(0x8375), "").Split(stringSeparators, StringSplitOptions.RemoveEmptyEntries);
            return string.Join(StringTable.dhy(0x8377), lines);
        }

        /// <summary>
        /// Progress sink: overall percentage, step message and sub-step percentage; returning true
        /// requests cancellation.
        /// </summary>
        public delegate bool ProgressCallback(int amount, string message, int subAmount);

        /// <summary>
        /// Old kit record number to new row GUID map, used for parent references and attachments.
        /// </summary>
        private class GuidRegistry : ImportContext
        {
            public void AddMapping(int oldId, Guid newId)
            {
                // Dictionary.Add throws ArgumentException on a repeated kit number.
                this.mappings.Add(oldId, newId);
            }

            public ICollection<int> MappedIds
            {
                get
                {
                    return this.mappings.Keys;
                }
            }

            /// <summary>
            /// Throws KeyNotFoundException for a number never added.
            /// </summary>
            public Guid GetGuid(int oldId)
            {
                return this.mappings[oldId];
            }

            /// <summary>
            /// Same lookup as GetGuid, returned in the stored reference format.
            /// </summary>
            public string GetGuidString(int docId)
            {
                return GuidFormatter.ReferencedTableRowIdToStoredValue(this.mappings[docId]);
            }

            private Dictionary<int, Guid> mappings = new Dictionary<int, Guid>();
        }

        /// <summary>
        /// Holds the owner and the caller's callback; each CheckProgress method matches the
        /// two-argument ImporterBase.ProgressCallback and forwards to ReportSubProgress.
        /// </summary>
        private sealed class ProgressContext
        {
            public KitImporter owner;
            public ProgressCallback callback;

            /// <summary>
            /// The eleven methods are identical; each step gets its own, but all share the owner's
            /// sub-progress state.
            /// </summary>
            internal bool CheckProgress1(int progress, int completeProgress)
            {
                return this.owner.ReportSubProgress(progress, completeProgress, this.callback);
            }

            internal bool CheckProgress2(int progress, int completeProgress)
            {
                return this.owner.ReportSubProgress(progress, completeProgress, this.callback);
            }

            internal bool CheckProgress3(int progress, int completeProgress)
            {
                return this.owner.ReportSubProgress(progress, completeProgress, this.callback);
            }

            internal bool CheckProgress4(int progress, int completeProgress)
            {
                return this.owner.ReportSubProgress(progress, completeProgress, this.callback);
            }

            internal bool CheckProgress5(int progress, int completeProgress)
            {
                return this.owner.ReportSubProgress(progress, completeProgress, this.callback);
            }

            internal bool CheckProgress6(int progress, int completeProgress)
            {
                return this.owner.ReportSubProgress(progress, completeProgress, this.callback);
            }

            internal bool CheckProgress7(int progress, int completeProgress)
            {
                return this.owner.ReportSubProgress(progress, completeProgress, this.callback);
            }

            internal bool CheckProgress8(int progress, int completeProgress)
            {
                return this.owner.ReportSubProgress(progress, completeProgress, this.callback);
            }

            internal bool CheckProgress9(int progress, int completeProgress)
            {
                return this.owner.ReportSubProgress(progress, completeProgress, this.callback);
            }

            internal bool CheckProgress10(int progress, int completeProgress)
            {
                return this.owner.ReportSubProgress(progress, completeProgress, this.callback);
            }

            internal bool CheckProgress11(int progress, int completeProgress)
            {
                return this.owner.ReportSubProgress(progress, completeProgress, this.callback);
            }
        }
    }

    /// <summary>
    /// Matches each source row against a row already in the target's main table, checks that its
    /// stored number and flags agree with the source, and records the old ID to row GUID mapping
    /// for later lookups.
    /// </summary>
    internal class ConsistencyCheck : ImporterBase
    {
        public void RunVerification(OleDbConnection oleDbCon, MigrationDatabase newUserKitBase, ProgressCallback callback, string importCancelledMessage)
        {
            // A second run on the same instance is refused because mappings already exist.
            if (this.HasMappings)
            {
                throw new ApplicationException(StringTable.dhy(0x8e54).ToString());
            }
            MigrationTable userComp = newUserKitBase.GetTable(LocationFieldIds.MainTableId);
            MigrationField compLoc = userComp.GetTableField(LocationFieldIds.AutoNumberFieldId);
            string tradersInfo = StringTable.dhy(0x8379).ToString();
            DataTable tradersTable = DbHelper.ReadTable(oleDbCon, tradersInfo);
            // Adds an integer field that records each matched row's source ID; it is flagged
            // deleted right away.
            MigrationField compNames = userComp.AddField(new ValueConverter(), StringTable.dhy(0x8eec), StringTable.dhy(0x8ed7));
            compNames.AddDeletedFlagUpdate(true);
            int counter = 0;
            foreach (DataRow row in tradersTable.Rows)
            {
                int traderID = (int) row[StringTable.dhy(0x86ae)];
                string traderName = (string) row[StringTable.dhy(0x83dd)];
                int storedNumber = (int) row[StringTable.dhy(0x83c8)];
                string diagString = StringTable.dhy(0x8e97) + userComp.Name + StringTable.dhy(0x8e9f) + traderID.ToString() + StringTable.dhy(0x8e8d);
                // The row is found by name on the auto-number field; behaviour on no match depends
                // on FindRow.
                MigrationRecord doc = this.FindRow(userComp, compLoc.Id, traderName);
                doc.AddValueUpdate(compNames, DateTime.UtcNow, ValueConverter.IntegerToStoredValue(traderID));
                string numInDatabase = doc.Values[LocationFieldIds.NumberFieldId].DisplayValueLatest;
                // Two number checks: the row's number must equal the source's stored number and
                // also the source ID times 100. Example: ID 3 with stored number 300 and row
                // number 300 passes; a stored number of 301 fails the first check.
                if (storedNumber.ToString() != numInDatabase)
                {
                    throw new ApplicationException(diagString + StringTable.dhy(0x83b2) + storedNumber.ToString() + StringTable.dhy(0x839b) + numInDatabase);
                }
                if ((traderID * 100).ToString() != numInDatabase)
                {
                    throw new ApplicationException(diagString + StringTable.dhy(0x8270) + traderID.ToString() + StringTable.dhy(0x839b) + numInDatabase);
                }
                // Five flag columns are compared with their target fields by VerifyStoredValue,
                // each with the same diagnostic prefix.
                this.VerifyStoredValue(row[StringTable.dhy(0x8231)], doc, LocationFieldIds.FlagAFieldId, diagString);
                this.VerifyStoredValue(row[StringTable.dhy(0x8228)], doc, LocationFieldIds.FlagBFieldId, diagString);
                this.VerifyStoredValue(row[StringTable.dhy(0x821c)], doc, LocationFieldIds.FlagCFieldId, diagString);
                this.VerifyStoredValue(row[StringTable.dhy(0x82f0)], doc, LocationFieldIds.FlagDFieldId, diagString);
                this.VerifyStoredValue(row[StringTable.dhy(0x82e8)], doc, LocationFieldIds.FlagEFieldId, diagString);
                // The mapping is added only after every check for the row passed.
                this.AddMapping(traderID, doc.Id);
                counter++;
                if (callback(counter, tradersTable.Rows.Count))
                {
                    throw new CancelledException(importCancelledMessage);
                }
            }
            // The target table must have exactly as many rows as the source query returned, so
            // extra unmatched rows in the target fail the run.
            if (tradersTable.Rows.Count != userComp.TableRowCount)
            {
                throw new ApplicationException(StringTable.dhy(0x8960) + userComp.Name + StringTable.dhy(0x894d) + tradersTable.Rows.Count.ToString() + StringTable.dhy(0x893f) + userComp.TableRowCount.ToString());
            }
        }
    }

    /// <summary>
    /// Copies one source lookup table of integer ID and text into an empty target table, one new
    /// row per source row, and keeps the ID map.
    /// </summary>
    internal class ReferenceImporter : ImporterBase
    {
        public void ImportLinkedTable(OleDbConnection oleDbCon, string whereClause, string idField, string valueField, MigrationDatabase newUserKitBase, Guid componentId, Guid saveTo, ProgressCallback callback, string importCancelledMessage, bool hasLookup = true)
        {
            MigrationTable userComp = newUserKitBase.GetTable(componentId);
            MigrationField compLoc = userComp.GetTableField(saveTo);
            // Refuses reuse of an instance and refuses a target table that already has rows, so
            // the later count check compares only imported rows.
            if (this.HasMappings)
            {
                throw new ApplicationException(StringTable.dhy(0x82d9).ToString() + userComp.Name + StringTable.dhy(0x82a5));
            }
            if (userComp.TableRowCount != 0)
            {
                throw new ApplicationException(StringTable.dhy(0x82a8).ToString() + userComp.Name + StringTable.dhy(0x8297));
            }
            // The query is assembled from fixed StringTable text, the two column names and the
            // trailing clause argument.
            string theQuery = StringTable.dhy(0x9d70).ToString() + idField + StringTable.dhy(0x9d78) + valueField + StringTable.dhy(0x9d7b) + whereClause;
            DataTable theTable = DbHelper.ReadTable(oleDbCon, theQuery);
            MigrationField numCompLoc = userComp.AddField(new ValueConverter(), StringTable.dhy(0x8eec), StringTable.dhy(0x8ed7));
            // With hasLookup the ID field is flagged deleted; otherwise it is shown in a new form
            // group and added as a column to the first view of a fixed view group.
            if (hasLookup)
            {
                numCompLoc.AddDeletedFlagUpdate(true);
            }
            else
            {
                SchemaEditor newCompsList = userComp.AssociatedStorage.LoadForm();
                newCompsList.AddGroup(StringTable.dhy(0x9d62)).AddField(numCompLoc.Id, 3, false, false);
                userComp.AssociatedStorage.SaveForm(newCompsList);
                ItemDraft propComp = userComp.AssociatedStorage.LoadView(userComp.AssociatedStorage.GetViewsInGroup(StringTable.dhy(0x9d6e))[0].ViewId);
                propComp.AddColumn(new RecordField(numCompLoc, true));
                userComp.AssociatedStorage.SaveView(propComp);
            }
            int counter = 0;
            foreach (DataRow row in theTable.Rows)
            {
                // Both columns are cast directly, so a null ID or text in the source throws
                // InvalidCastException.
                int docNum = (int) row[idField];
                string docText = (string) row[valueField];
                MigrationRecord doc = userComp.GetOrAddRow(Guid.NewGuid());
                doc.AddValueUpdate(numCompLoc, DateTime.UtcNow, ValueConverter.IntegerToStoredValue(docNum));
                doc.AddValueUpdate(compLoc, DateTime.UtcNow, docText);
                this.AddMapping(docNum, doc.Id);
                counter++;
                if (callback(counter, theTable.Rows.Count))
                {
                    throw new CancelledException(importCancelledMessage);
                }
            }
            // Confirms one target row per source row.
            if (theTable.Rows.Count != userComp.TableRowCount)
            {
                throw new ApplicationException(StringTable.dhy(0x8960) + userComp.Name + StringTable.dhy(0x894d) + theTable.Rows.Count.ToString() + StringTable.dhy(0x893f) + userComp.TableRowCount.ToString());
            }
            counter++;
            if (callback(counter, theTable.Rows.Count))
            {
                throw new CancelledException(importCancelledMessage);
            }
        }
    }

    /// <summary>
    /// Maps the numeric field codes used by the source view definitions to target field GUIDs; the
    /// constructor preloads built-in fields and Register adds user-defined ones.
    /// </summary>
    internal class IdGuidMap
    {
        private Dictionary<int, Guid> map;

        public IdGuidMap()
        {
            this.map = new Dictionary<int, Guid>();
            // Numbers are written partly in hex: 0x11 is 17 and 0x26 is 38. There is no preloaded
            // entry for 16.
            this.map.Add(1, CoreFieldIds.FieldId_KitsAndAccessories_KitTypeAccessorySuffix);
            this.map.Add(2, KitFieldIds.FieldId_CollectionItems_Status);
            this.map.Add(3, CoreFieldIds.FieldId_KitsAndAccessories_LegacyRecNo);
            this.map.Add(4, CoreFieldIds.FieldId_KitsAndAccessories_Nation);
            this.map.Add(5, CoreFieldIds.FieldId_KitsAndAccessories_RealManufacturer);
            this.map.Add(6, CoreFieldIds.FieldId_KitsAndAccessories_TypeNo);
            this.map.Add(7, CoreFieldIds.FieldId_KitsAndAccessories_Name);
            this.map.Add(8, CoreFieldIds.FieldId_KitsAndAccessories_ProductManufacturer);
            this.map.Add(9, CoreFieldIds.FieldId_KitsAndAccessories_ProductNo);
            this.map.Add(10, CoreFieldIds.FieldId_KitsAndAccessories_ProductMedia);
            this.map.Add(11, CoreFieldIds.FieldId_KitsAndAccessories_Scale);
            this.map.Add(12, KitFieldIds.FieldId_CollectionItems_Location);
            this.map.Add(13, KitFieldIds.FieldId_CollectionItems_LocationNumber);
            this.map.Add(14, KitFieldIds.FieldId_CollectionItems_Built);
            this.map.Add(15, KitFieldIds.FieldId_CollectionItems_DateFinished);
            this.map.Add(0x11, CoreFieldIds.FieldId_KitsAndAccessories_AccessoryNotesFlag);
            this.map.Add(0x12, CoreFieldIds.FieldId_KitsAndAccessories_ReferenceNotesFlag);
            this.map.Add(0x13, CoreFieldIds.FieldId_KitsAndAccessories_PaintReferenceNotesFlag);
            this.map.Add(20, KitFieldIds.FieldId_CollectionItems_DateProductIssued);
            this.map.Add(0x15, KitFieldIds.FieldId_CollectionItems_OriginalRetailValue);
            this.map.Add(0x16, KitFieldIds.FieldId_CollectionItems_CurrentMarketValue);
            this.map.Add(0x17, KitFieldIds.FieldId_CollectionItems_AcquisitionType);
            this.map.Add(0x18, KitFieldIds.FieldId_CollectionItems_DateAcquired);
            this.map.Add(0x19, KitFieldIds.FieldId_CollectionItems_AcquiredFromTrader);
            this.map.Add(0x1a, KitFieldIds.FieldId_CollectionItems_AmountPaid);
            this.map.Add(0x1b, KitFieldIds.FieldId_CollectionItems_ShippingPaidAcquisition);
            this.map.Add(0x1c, KitFieldIds.FieldId_CollectionItems_TotalPaid);
            this.map.Add(0x1d, KitFieldIds.FieldId_CollectionItems_DisposedDate);
            this.map.Add(30, KitFieldIds.FieldId_CollectionItems_DisposedToTrader);
            this.map.Add(0x1f, KitFieldIds.FieldId_CollectionItems_AmountReceived);
            this.map.Add(0x20, KitFieldIds.FieldId_CollectionItems_ShippingPaidDisposal);
            this.map.Add(0x21, KitFieldIds.FieldId_CollectionItems_NetReceived);
            this.map.Add(0x22, KitFieldIds.FieldId_CollectionItems_AccessoryType);
            this.map.Add(0x23, KitFieldIds.FieldId_CollectionItems_WithCollectionItemId);
            this.map.Add(0x24, KitFieldIds.FieldId_CollectionItems_DateStarted);
            this.map.Add(0x25, CoreFieldIds.FieldId_KitsAndAccessories_ImportStarted);
            this.map.Add(0x26, KitFieldIds.FieldId_CollectionItems_YearIssued);
        }

        public void Register(int tableNumberId, Guid tableId)
        {
            this.map.Add(tableNumberId, tableId);
        }

        /// <summary>
        /// Returns null for an unknown number, letting ImportData skip that view column.
        /// </summary>
        public Nullable<Guid> TryGetGuid(int tableNumberId)
        {
            if (this.map.ContainsKey(tableNumberId))
            {
                return new Nullable<Guid>(this.map[tableNumberId]);
            }
            return null;
        }
    }

    /// <summary>
    /// Static OleDb helpers; they use the caller's open connection and never close it.
    /// </summary>
    internal class DbHelper
    {
        /// <summary>
        /// Runs a text command, fills a new DataSet and returns its first table; the command and
        /// adapter are disposed while the DataTable stays usable. If the query returns no result
        /// set, Tables is empty and Tables[0] throws.
        /// </summary>
        public static DataTable ReadTable(OleDbConnection con, string query)
        {
            OleDbCommand storedProcedure = null;
            OleDbDataAdapter newDataAdapter = null;
            DataTable result;
            try
            {
                storedProcedure = new OleDbCommand();
                storedProcedure.Connection = con;
                storedProcedure.CommandType = CommandType.Text;
                storedProcedure.CommandText = query;
                newDataAdapter = new OleDbDataAdapter(storedProcedure);
                DataSet dataSet = new DataSet();
                newDataAdapter.Fill(dataSet);
                result = dataSet.Tables[0];
            }
            finally
            {
                if (newDataAdapter != null)
                {
                    newDataAdapter.Dispose();
                }
                if (storedProcedure != null)
                {
                    storedProcedure.Dispose();
                }
            }
            return result;
        }

        /// <summary>
        /// Executes a fixed query around the table name with KeyInfo and returns the reader's
        /// schema table, one row per result column, rather than any data.
        /// </summary>
        public static DataTable ReadSchema(OleDbConnection con, string table)
        {
            OleDbCommand storedProcedure = null;
            OleDbDataReader dataReader = null;
            DataTable result;
            try
            {
                storedProcedure = new OleDbCommand();
                storedProcedure.Connection = con;
                storedProcedure.CommandType = CommandType.Text;
                storedProcedure.CommandText = StringTable.dhy(0x9d50) + table + StringTable.dhy(0x9d5f);
                dataReader = storedProcedure.ExecuteReader(CommandBehavior.KeyInfo);
                result = dataReader.GetSchemaTable();
            }
            finally
            {
                if (dataReader != null)
                {
                    dataReader.Dispose();
                }
                if (storedProcedure != null)
                {
                    storedProcedure.Dispose();
                }
            }
            return result;
        }

        /// <summary>
        /// Linear scan of the schema rows for a column whose name matches exactly and
        /// case-sensitively; returns that row's type or throws with the name appended when none
        /// matches.
        /// </summary>
        public static TypeInfo FindColumnType(DataTable usertable, string nameText)
        {
            foreach (DataRow row in usertable.Rows)
            {
                if (((string) row[StringTable.dhy(0x9d4c)]) == nameText)
                {
                    return (TypeInfo) row[StringTable.dhy(0x9d37)];
                }
            }
            throw new ApplicationException(StringTable.dhy(0x9d20).ToString() + nameText);
        }
    }

    /// <summary>
    /// One user-defined column: its source field number and column name, a label, its .NET type and
    /// the GUID of the target field created for it. The type chooses both the field definition and
    /// the value formatting.
    /// </summary>
    internal class ColumnMapping
    {
        private System.Type columnType;
        private int columnIndex;
        private string columnName;
        private string columnNote;
        private Guid columnGuid;
        private ValueConverter integerType = new ValueConverter();
        private DecimalFieldType decimalType = new DecimalFieldType();
        private BooleanConverter booleanType = new BooleanConverter();
        private DateTimeFieldType dateType = new DateTimeFieldType();

        public ColumnMapping(int tableNumber, string tableName, string propName, System.Type type, Guid id)
        {
            this.ColumnIndex = tableNumber;
            this.ColumnName = tableName;
            this.ColumnNote = propName;
            this.columnType = type;
            this.ColumnGuid = id;
        }

        public int ColumnIndex
        {
            get
            {
                return this.columnIndex;
            }
            private set
            {
                this.columnIndex = value;
            }
        }

        public string ColumnName
        {
            get
            {
                return this.columnName;
            }
            private set
            {
                this.columnName = value;
            }
        }

        public string ColumnNote
        {
            get
            {
                return this.columnNote;
            }
            private set
            {
                this.columnNote = value;
            }
        }

        public Guid ColumnGuid
        {
            get
            {
                return this.columnGuid;
            }
            private set
            {
                this.columnGuid = value;
            }
        }

        /// <summary>
        /// DBNull always yields an empty string whatever the type. Non-null values of the five
        /// handled types go through the matching field definition; any other type reaches the
        /// exception.
        /// </summary>
        public string FormatValue(object theValue)
        {
            if (theValue != DBNull.Value)
            {
                if (this.columnType == typeof(string))
                {
                    return (string) theValue;
                }
                if (this.columnType == typeof(int))
                {
                    return this.integerType.FormatInteger(new Nullable<int>((int) theValue));
                }
                if (this.columnType == typeof(decimal))
                {
                    return this.decimalType.FormatDecimal(new Nullable<decimal>((decimal) theValue));
                }
                if (this.columnType == typeof(bool))
                {
                    return this.booleanType.FormatBoolean((bool) theValue);
                }
                if (this.columnType == typeof(DateTime))
                {
                    return this.dateType.FormatDateTime(new Nullable<DateTime>((DateTime) theValue));
                }
            }
            else
            {
                return "";
            }
            throw new ApplicationException(StringTable.dhy(0x9d1c).ToString() + this.columnType.ToString());
        }

        /// <summary>
        /// Handles the same five types as FormatValue, so a column accepted here is never rejected
        /// by FormatValue. Text fields get the previous-values drop-down option.
        /// </summary>
        public static FieldType CreateFormatter(System.Type propType)
        {
            if (propType == typeof(string))
            {
                return new TextFieldType(FieldDefinitionOptions.PreviousValuesDropDown);
            }
            if (propType == typeof(int))
            {
                return new ValueConverter();
            }
            if (propType == typeof(decimal))
            {
                return new DecimalFieldType();
            }
            if (propType == typeof(bool))
            {
                return new BooleanConverter();
            }
            if (propType == typeof(DateTime))
            {
                return new DateTimeFieldType();
            }
            throw new ApplicationException(StringTable.dhy(0x9d1c).ToString() + propType.ToString());
        }
    }

    /// <summary>
    /// Ordered list of user columns, so ColumnNames and the value loop see the columns in the same
    /// sequence.
    /// </summary>
    internal class ColumnMappingList
    {
        private List<ColumnMapping> columns = new List<ColumnMapping>();

        public void Add(ColumnMapping attachTableInfo)
        {
            this.columns.Add(attachTableInfo);
        }

        public IReadOnlyList<ColumnMapping> Columns
        {
            get
            {
                return this.columns;
            }
        }

        /// <summary>
        /// Starts with fixed StringTable text and appends each column name after the same joining
        /// text ReferenceImporter places between its two column names; with no columns only the
        /// leading text is returned.
        /// </summary>
        public string ColumnNames
        {
            get
            {
                string resultString = StringTable.dhy(0x9dfd).ToString();
                foreach (ColumnMapping attachInfo in this.columns)
                {
                    resultString = resultString + StringTable.dhy(0x9d78) + attachInfo.ColumnName;
                }
                return resultString;
            }
        }
    }

    /// <summary>
    /// Decrypts one 64-bit TEA block given as two 32-bit halves, using a 128-bit key in four words.
    /// </summary>
    internal class TeaBlockCipher
    {
        public static void TeaDecryptBlock(uint v0, uint v1, out uint w0, out uint w1, uint k0, uint k1, uint k2, uint k3)
        {
            uint y = v0;
            uint z = v1;
            // Starts at 32 times the delta below, modulo 2^32, and drops by delta each round, so
            // it reaches zero after the last round, running the encryption schedule backwards.
            uint sum = 3337565984;
            uint delta = 0x9e3779b9;
            uint key0 = k0;
            uint key1 = k1;
            uint key2 = k2;
            uint key3 = k3;
            uint rounds = 0x20;
            // 32 rounds, relying on uint arithmetic wrapping modulo 2^32.
            while (rounds-- > 0)
            {
                // Each round undoes one encryption round: z is restored first with key words 2 and
                // 3, then y with words 0 and 1.
                z -= (((y << 4) + key2) ^ (y + sum)) ^ ((y >> 5) + key3);
                y -= (((z << 4) + key0) ^ (z + sum)) ^ ((z >> 5) + key1);
                sum -= delta;
            }
            w0 = y;
            w1 = z;
        }
    }

    /// <summary>
    /// Rotates printable characters by 47 positions inside a 94-character range; applying it twice
    /// returns the input.
    /// </summary>
    internal class CharRotator
    {
        public static string RotateChars(string asciiString)
        {
            char[] characters = asciiString.ToCharArray();
            int counter = 0;
            while (counter < characters.Length)
            {
                char c = characters[counter];
                characters[counter] = RotateChar(c);
                counter++;
            }
            return new string(characters);
        }

        /// <summary>
        /// Codes 32 to 78 move up by 47 and 79 to 125 move down by 47, so the two halves swap; all
        /// others, including 126 and control characters, are unchanged. Example: 'A' (65) becomes
        /// 'p' (112), and 'p' becomes 'A'.
        /// </summary>
        private static char RotateChar(char inChar)
        {
            int integerRepresentation = inChar;
            if ((integerRepresentation >= ' ') && (integerRepresentation <= 'N'))
            {
                integerRepresentation += 0x2f;
            }
            else if ((integerRepresentation >= 'O') && (integerRepresentation <= '}'))
            {
                integerRepresentation -= 0x2f;
            }
            return (char) integerRepresentation;
        }
    }
}
