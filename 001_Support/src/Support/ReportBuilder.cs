/*
 * Drives a view report through an IViewDesigner in a fixed call sequence: report start, title with
 * creation time, optional filter and grouping notes, column headings, one call per row, subtotal
 * and grand total rows, then closing calls and the row count. When the view groups by its first
 * report column, that column is removed from the data columns, and a header is emitted whenever
 * its value changes, with subtotals flushed before each new header. XmlReportWriter depends on
 * this order to balance its open elements.
 */
using CymeNex.Database;
using CymeNex.Database.FieldDefinitions;
using CymeNex.Design.View;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Support
{
    internal class ReportBuilder
    {
        private DateTime createdAt;
               
        public static string GetViewName(CymeNex.Design.View.View view)
        {
            return view.Name;
        }

        /// <summary>
        /// Text for the extra row written after totals when the database is not linked.
        /// </summary>
        private readonly string placeholderText = StringTable.GetString(18193);

        public ReportBuilder (DateTime createdAt)
        {
            this.createdAt = createdAt;
        }

        internal int WriteReportBody(IViewDesigner designer, CymeNex.Design.View.View view, SortOptions options)
        {
            IReadOnlyList<ViewColumn> columns;
            ViewColumn groupColumn = null;
            string lastGroupValue = null;
            IReadOnlyList<ViewColumn> reportColumns = view.ViewColumnsReport;
                                                              
            // Read once, so the same linked or unlinked decision controls every placeholder row.
            // FormatTotals reads the same flag again from the view.
            bool isRegistered = view.ParentTable.ParentDatabase.IsLinked;
            // Grouping needs at least one report column; with an empty list, grouping is skipped
            // even if the view requests it.
            if (view.GroupByFirstViewField && (reportColumns.Count > 0))
            {
                var otherColumns = new List<ViewColumn>();
                for (int index = 0; index < reportColumns.Count; index++)
                {
                    if (index != 0)
                        otherColumns.Add(reportColumns[index]);
                }
                columns = otherColumns;
                // Example: report columns A, B and C with grouping on give groupColumn A and data
                // columns B and C.
                groupColumn = reportColumns[0];
            }
            else
                columns = reportColumns;
            // Both trackers share the data column list, so their totals stay index-aligned with
            // columns and with FormatTotals.
            var grandTotals = new GroupTracker(columns);
            var groupTotals = new GroupTracker(columns);

            designer.BeginReport(GetViewName(view), columns);

            // The creation time passed to the constructor is formatted with a format string taken
            // from the string table.
            designer.RenameView(GetViewName(view), StringTable.GetString(18211) + createdAt.ToString(StringTable.GetString(18391)));
            
            // Include a list of active filters
            IReadOnlyList<string> filters = view.GetFilterDescriptions(options);
            if (filters.Count > 0)
            {
                // HideColumns receives the filter descriptions, and it is called only when at
                // least one description exists.
                designer.HideColumns(filters);
            }

            if (groupColumn != null)
            {
                designer.WriteNote(StringTable.GetString(18389) + groupColumn.FieldName);
            }

            // Write column titles
            designer.ReorderColumns(columns);

            // Write rows and subtotals
            IReadOnlyList<CymeNex.Database.Row> rows = view.GetViewRows(options, null);
            
            // A group header or placeholder row spans all data columns, or one cell when no data
            // columns remain.
            int span = (columns.Count == 0) ? 1 : columns.Count;
            
            foreach (CymeNex.Database.Row row in rows)
            {
                if (groupColumn != null)
                {
                    string groupValue = row.Values[groupColumn.Field.Id].EditValueLatest;
                    // lastGroupValue starts null, so the first row always opens a group. Example:
                    // group values A, A, B give a header before rows 1 and 3, and A's subtotal is
                    // written just before B's header.
                    if ((lastGroupValue == null) || (groupValue != lastGroupValue))
                    {
                        // A subtotal is written only when some column is additive. The placeholder
                        // row and Reset also happen only in that case.
                        if (groupTotals.HasValues)
                        {
                            designer.ShowColumns(FormatTotals(view, columns, groupTotals.TotalValues));
                            if (!isRegistered)
                            {
                                designer.SetPageSize(placeholderText, span);
                            }
                            groupTotals.Reset();
                        }
                        designer.WriteGroupHeader(groupValue, span);
                        lastGroupValue = groupValue;
                    }
                }
                var values = new List<string>(columns.Count);
                for (int index = 0; index < columns.Count; index++)
                {
                    ViewColumn column = columns[index];
                    string value = row.Values[column.Field.Id].EditValueLatest;
                    values.Add(value);
                }
                // Row cells show EditValueLatest, while GroupTracker totals are built from
                // StoredValueLatest.
                designer.SetColumnFilters(columns, values);
                
                groupTotals.Accumulate(row);
                grandTotals.Accumulate(row);
            }
            // Write subtotals
            if ((groupColumn != null) && (groupTotals.HasValues))
            {
                // The last group's subtotal is written after the loop, because no further value
                // change triggers it.
                designer.ShowColumns(FormatTotals(view, columns, groupTotals.TotalValues));
            }
            if (grandTotals.HasValues)
            { 
                designer.SetGroupBy(FormatTotals(view, columns, grandTotals.TotalValues));
                if (!isRegistered)
                {
                    designer.SetPageSize(placeholderText, span);
                }
            }
            
            // SetDefaultColumns, SetTitle and Refresh come last and in this order, because the XML
            // designer closes its open elements in them.
            designer.SetDefaultColumns(columns);

            // Write row count
            designer.SetTitle(view.GetRowCountText(options));

            designer.Refresh();

            return rows.Count;
        }

        /// <summary>
        /// For linked databases, each total is formatted by its field definition. Otherwise a
        /// non-empty total is replaced by a fixed table entry and an empty one stays empty. Columns
        /// are indexed by the totals' position, which lines up because GroupTracker builds its
        /// totals from the same columns.
        /// </summary>
        private static List<string> FormatTotals (CymeNex.Design.View.View view, IReadOnlyList<ViewColumn> columns, IReadOnlyList<string> totals)
        {
            bool isRegistered = view.ParentTable.ParentDatabase.IsLinked;
            var formatted = new List<string>(totals.Count);
            for (int index = 0; index < totals.Count; index++)
            {
                ViewColumn column = columns[index];
                if (isRegistered)
                {
                    formatted.Add(column.Field.FieldDefinition.FormatChecked(totals[index]));
                }
                else if (totals[index] != "")
                    formatted.Add(StringTable.GetString(18394));
                else
                    formatted.Add("");
            }
            return formatted;
        }
    }
}
