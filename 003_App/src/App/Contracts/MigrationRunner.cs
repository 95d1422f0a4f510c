/*
 * Matches rows read from an OLE DB source table against existing rows of a migration table by
 * their display text. It stamps each matched row with the source integer id and checks that a
 * boolean source column agrees with the row's stored value. ImporterBase keeps a map from source
 * integer keys to the matched rows' Guids; TableImporter.Import fills that map while walking the
 * source rows, and GetGuidString later turns a source key into its stored reference form. Import
 * runs only once per instance, since it refuses to start when any mapping already exists. After
 * the loop, the source row count must equal the destination table's row count.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.OleDb;
using System.Linq;
using Support;
using BooleanConverter = CymeNex.Database.FieldDefinitions.FieldDefinition_CheckBox;
using CancelledException = Support.ReportException;
using GuidFormatter = CymeNex.Database.FieldDefinitions.FieldDefinition_Reference;
using MigrationDatabase = Support.DatabaseContext;
using MigrationField = CymeNex.Database.Field;
using MigrationRecord = CymeNex.Database.Row;
using MigrationSchema = Support.SampleTableBuilder;
using MigrationTable = CymeNex.Database.Table;
using ValueConverter = CymeNex.Database.FieldDefinitions.FieldDefinition_Integer;

namespace App.Contracts
{
    abstract class ImporterBase : ImportContext
    {
        /// <summary>
        /// Receives the number of rows processed so far and the total row count; returning true
        /// stops the import.
        /// </summary>
        public delegate bool ProgressCallback(int progress, int count);

        /// <summary>
        /// Old key value to the new key value
        /// </summary>
        private Dictionary<int, Guid> _KeyDictionary = new Dictionary<int, Guid>();
        /// <summary>
        /// Throws KeyNotFoundException when oldKey was never mapped, for example before Import has
        /// run or for an id that is not in the source table.
        /// </summary>
        public string GetGuidString(int oldKey)
        {
            return GuidFormatter.ReferencedTableRowIdToStoredValue(_KeyDictionary[oldKey]);
        }
        protected bool HasMappings
        {
            get
            {
                return _KeyDictionary.Count > 0;
            }
        }
        protected void AddMapping(int oldKey, Guid newKey)
        {
            // Dictionary.Add throws ArgumentException on a duplicate old key, so a source table
            // with a repeated id stops the import at that row.
            _KeyDictionary.Add(oldKey, newKey);
        }
        /// <summary>
        /// Scans linearly and returns the first row whose latest display value for the field equals
        /// the text exactly (case-sensitive). If no row matches it throws rather than returning
        /// null, so callers never receive a missing row.
        /// </summary>
        protected MigrationRecord FindRow(MigrationTable table, Guid fieldKey, string callerDisplayValue)
        {
            foreach (MigrationRecord record in table.TableRows)
            {
                if (record.Values[fieldKey].DisplayValueLatest == callerDisplayValue)
                {
                    return record;
                }
            }
            throw new ApplicationException("Cannot find Item with a display value of \"" + callerDisplayValue + "\" for Items of " + table.Name);
        }
        /// <summary>
        /// oldValue is cast to bool, so a null or DBNull source value throws InvalidCastException.
        /// The bool is converted to the checkbox stored-value form and compared with the row's
        /// latest stored value; a mismatch throws with headerInfo and the field name.
        /// </summary>
        protected void VerifyStoredValue(object oldValue, MigrationRecord newRecord, Guid newFieldKey, string headerInfo)
        {
            string newCalculatedValueAsString = BooleanConverter.StoredValueFromBool((bool)oldValue);
            if (newRecord.Values[newFieldKey].StoredValueLatest != newCalculatedValueAsString)
            {
                throw new ApplicationException(headerInfo + " is " + newRecord.ParentTable.GetTableField(newFieldKey).Name);
            }
        }
    }

    class TableImporter : ImporterBase
    {
        public void Import(OleDbConnection sourceConnection, MigrationDatabase database, ProgressCallback isCancelled, string callerCancelledMessage)
        {
            // The mapping must start empty, because AddMapping would otherwise collide with keys
            // from an earlier run.
            if (HasMappings)
            {
                throw new ApplicationException("This Report has already been migrated. An internal error has occurred.");
            }
            MigrationTable table = database.GetTable(MigrationSchema.SampleTableId);
            MigrationField descriptionField = table.GetTableField(MigrationSchema.NameFieldId);
            table.GetTableField(MigrationSchema.ActiveFieldId);
            string sqlString = @"SELECT * FROM [" + MigrationSourceDef.TableBooksInMigrationReport.TableName + "]";
            DataTable dataTable = DbHelper.ReadTable(sourceConnection, sqlString);
            // Adds an integer field, named after the source table, that receives each matched
            // row's source id.
            MigrationField sourceIdField = table.AddField(new ValueConverter(), MigrationSourceDef.TableBooksInMigrationReport.TableName, "");
            sourceIdField.AddDeletedFlagUpdate(true);

            int rowNum = 0;
            foreach (DataRow row in dataTable.Rows)
            {
                int id = (int)row[MigrationSourceDef.TableBooksInMigrationReport.FieldId.Name];
                string displayValueToFind = (string)row[MigrationSourceDef.TableBooksInMigrationReport.FieldReportDescription.Name];
                string newTableBooksSummary = @"Items: " + table.Name + @", Row.Id=" + id.ToString() + @",";
                MigrationRecord foundRecord = FindRow(table, descriptionField.Id, displayValueToFind);
                // Records the source id on the matched row, timestamped with the current UTC time.
                foundRecord.AddValueUpdate(sourceIdField, DateTime.UtcNow, ValueConverter.IntegerToStoredValue(id));
                VerifyStoredValue(row[MigrationSourceDef.TableBooksInMigrationReport.FieldBookInReport.Name], foundRecord, MigrationSchema.ActiveFieldId, newTableBooksSummary);

                base.AddMapping(id, foundRecord.Id);
                rowNum++;

                // rowNum counts completed rows, so for 40 source rows the callback sees 1/40
                // through 40/40. Cancelling leaves the current row's value update and mapping
                // already applied.
                if (isCancelled(rowNum, dataTable.Rows.Count) == true)
                {
                    throw new CancelledException(callerCancelledMessage);
                }
            }
            // Every source row found some destination row, but extra destination rows would
            // otherwise go unnoticed; for example, 12 source rows against 13 table rows throws
            // here.
            if (dataTable.Rows.Count != table.TableRowCount)
            {
                throw new ApplicationException("Number of Books in " + table.Name + " was expected to be " + dataTable.Rows.Count.ToString() + ", but is " + table.TableRowCount.ToString());
            }
        }
    }
}
