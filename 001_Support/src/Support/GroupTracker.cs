/*
 * Keeps one running total string per column for ReportBuilder, which uses one instance per group
 * and one for the whole report. Totals start empty, are folded in row by row through each additive
 * field definition, and are cleared by Reset between groups.
 */
using CymeNex.Database.FieldDefinitions;
using CymeNex.Design.View;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Support
{
    internal class GroupTracker
    {
        private IReadOnlyList<ViewColumn> columns;
        private List<string> totals;
        private bool hasValues;

        public GroupTracker(IReadOnlyList<ViewColumn> columns)
        {
            this.columns = columns;
            HasValues = false;
            // The list holds exactly one entry per column, index-aligned with columns, so
            // TotalValues can later be paired with the same column list when formatting.
            totals = new List<string>(columns.Count);
            for (int index = 0; index < columns.Count; index++)
                {
                totals.Add("");
            }
        }

        public bool HasValues
        {
            get { return hasValues; }
            private set { hasValues = value; }
        }

        public void Reset() 
        {
            HasValues = false;
            for (int index = 0; index < totals.Count; index++)
            {
                totals[index] = "";
            }

        }

        /// <summary>
        /// Only additive fields are accumulated. HasValues becomes true as soon as any such column
        /// exists, even if its values are empty.
        /// </summary>
        public void Accumulate(CymeNex.Database.Row row)
        {
            for (int index = 0; index < columns.Count; index++)
            {
                ViewColumn column = columns[index];
                FieldDefinition definition = column.Field.FieldDefinition;
                if (definition.IsAdditive)
                {
                    HasValues = true;
                    // NormalizeValue combines the running total with this row's stored value.
                    // Columns that are not additive keep their empty string for the whole run.
                    totals[index] = definition.NormalizeValue(totals[index], row.Values[column.Field.Id].StoredValueLatest);
                }
            }
        }

        public IReadOnlyList<string> TotalValues
        {
            get { return totals; }
        }
       
    }
}
