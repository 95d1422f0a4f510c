/*
 * Builds a generated test database in three steps: a randomly named table filled by
 * TestDataGenerator.CreateTestTable, a six-row root table, and a main table with typed fields
 * filled by TestDataGenerator.PopulateTable. One of the main table's fields is a reference into
 * the root table. A single generator instance serves both generator calls. The number given to the
 * constructor is stored once, appears in the displayed name and in the default filename, and is
 * passed to PopulateTable.
 */
using System;
using System.Collections.Generic;
using System.Text;

using CymeNex.Database;

using CymeNex.Database.FieldDefinitions;
using Support;

namespace CymeNex.DatabaseTemplate
{
    public class DatabaseTemplate_StressTest : CymeNex.DatabaseTemplate.Base.DatabaseTemplate
    {
        /// <summary>
        /// Set only by the constructor. TemplateRegistry creates one instance per value, from 100
        /// up to 250000, and this number is what makes their Name and filename differ.
        /// </summary>
        private int MainTableRows;
        public DatabaseTemplate_StressTest(int mainTableRows) : base()
        {
            this.MainTableRows = mainTableRows;
        }
        public override string Name
        {
            get
            {
                // The number sits between two string-table texts, so a template built with 500
                // shows 500 in its name.
                return StringTable.GetString(65873) + MainTableRows + StringTable.GetString(65868);
            }
        }
        public override string Description
        {
            get
            {
                return StringTable.GetString(65909);
            }
        }
        public override string DefaultNewDatabaseFilename
        {
            get
            {
                // Uses the same trailing string-table text as Name, with a different leading text.
                return StringTable.GetString(66009) + MainTableRows + StringTable.GetString(65868);
            }
        }

        internal override void ApplyTo(DatabaseContext storage, int rowcount, int nestingDepth)
        {

            // This instance is used both for the loop below and for PopulateTable at the end, so
            // both draw from the same generator.
            var ex = new TestDataGenerator(123);

            // The list holds a single one-element string array, so the loop below runs exactly
            // once and creates one table.
            List<string[]> AlleZeiten = new List<string[]>() {
                new String[] { StringTable.GetString(65995) },
            };

            foreach (string[] sz in AlleZeiten)
            {
                // The table is named with a fresh GUID, so each application of the template yields
                // a table with a different name.
                Table t = storage.CreateTable(System.Guid.NewGuid().ToString());
                ex.CreateTestTable(t, sz, 10, 500, 2, 10, 2, 15);
                t.AssociatedStorage.DebugCalculation = true;
            }

            // Die "Root"-Tabelle
            Table tROOT = storage.CreateTable(StringTable.GetString(78296));
            Field fROOTText = tROOT.AddField(new FieldDefinition_Text(), StringTable.GetString(12943), "");
            Field fROOTZähler = tROOT.AddField(new FieldDefinition_IntegerNonAdditive(), StringTable.GetString(77394), "");

            // Taken once so that all six root rows carry the same timestamp.
            DateTime utcNow = DateTime.UtcNow;
            Row r;
            // Six rows, each with a text value and an integer value taken from the string table.
            // These are the rows that fReference in the main table points into.
            r = tROOT.AddRow();
            r.AddValueUpdate(fROOTText, utcNow, StringTable.GetString(77333));
            r.AddValueUpdate(fROOTZähler, utcNow, StringTable.GetString(13141));
            r = tROOT.AddRow();
            r.AddValueUpdate(fROOTText, utcNow, StringTable.GetString(77340));
            r.AddValueUpdate(fROOTZähler, utcNow, StringTable.GetString(2760));
            r = tROOT.AddRow();
            r.AddValueUpdate(fROOTText, utcNow, StringTable.GetString(77317));
            r.AddValueUpdate(fROOTZähler, utcNow, StringTable.GetString(2762));
            r = tROOT.AddRow();
            r.AddValueUpdate(fROOTText, utcNow, StringTable.GetString(77327));
            r.AddValueUpdate(fROOTZähler, utcNow, StringTable.GetString(77322));
            r = tROOT.AddRow();
            r.AddValueUpdate(fROOTText, utcNow, StringTable.GetString(77320));
            r.AddValueUpdate(fROOTZähler, utcNow, StringTable.GetString(13074));
            r = tROOT.AddRow();
            r.AddValueUpdate(fROOTText, utcNow, StringTable.GetString(77361));
            r.AddValueUpdate(fROOTZähler, utcNow, StringTable.GetString(13107));

            Table table = storage.CreateTable(StringTable.GetString(66037));
            var fCheckBox = table.AddField(new FieldDefinition_CheckBox(), System.Guid.NewGuid().ToString(), "");
            var fDate = table.AddField(new FieldDefinition_Date(), System.Guid.NewGuid().ToString(), "");
            var fDateTime = table.AddField(new FieldDefinition_DateTime(), System.Guid.NewGuid().ToString(), "");
            var fInteger = table.AddField(new FieldDefinition_IntegerNonAdditive(), System.Guid.NewGuid().ToString(), "");
            var fText = table.AddField(new FieldDefinition_Text(), System.Guid.NewGuid().ToString(), "");
            var fCurrency = table.AddField(new FieldDefinition_Currency(), System.Guid.NewGuid().ToString(), "");
            // Needs tROOT and both of its fields as objects, so the root table has to be created
            // and filled above before this line runs.
            var fReference = table.AddField(new FieldDefinition_Reference(tROOT, fROOTText, fROOTZähler), System.Guid.NewGuid().ToString(), "");
            // Added by GUID, then named and given a definition as separate updates, unlike the
            // fields above, which get definition and name in a single AddField call.
            var fRandomReference = table.GetOrAddField(System.Guid.NewGuid());
            fRandomReference.AddNameUpdate(StringTable.GetString(66046));
            fRandomReference.AddFieldDefinitionUpdate(new FieldDefinition_Reference(table, fRandomReference, null));
            var fExpression = table.GetOrAddField(System.Guid.NewGuid());
            fExpression.AddNameUpdate(StringTable.GetString(65951));
            fExpression.AddFieldDefinitionUpdate(new FieldDefinitionCalculated_CurrencyAdd(fExpression, fExpression));

            // These seven fields are the ones PopulateTable receives.
            var fieldlist = new List<Field>() { fCheckBox, fDate, fDateTime, fInteger, fText, fCurrency, fReference };

            // MainTableRows is passed here. The returned table's storage gets the same
            // DebugCalculation flag as the table created in the loop.
            var randFields = ex.PopulateTable(table, new string[] { }, fieldlist, MainTableRows, 2, 10, 2, 15);
            randFields.AssociatedStorage.DebugCalculation = true;

        }


    }
}
