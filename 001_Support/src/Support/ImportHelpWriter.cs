/*
 * Produces the import help document for a table by issuing a fixed sequence of writer calls; the
 * order of the calls is the order of the output. Static text comes from string table entries, with
 * the table name spliced between entries in a few places. The middle section lists the field
 * groups computed by ImportFieldCollector, and CloseLog is issued last, after every section.
 */
using CymeNex;
using CymeNex.Database;
using CymeNex.Database.FieldDefinitions;
using CymeNex.Design.View;
using CymeNex.Import;
using System.Collections.Generic;
using System.Text;

namespace Support
{
    internal class ImportHelpWriter
    {
        internal ImportHelpWriter() { }

        /// <summary>
        /// Heading levels do not appear in nested order: a level 1 heading comes after several
        /// level 2 sections, and the field groups use level 3.
        /// </summary>
        internal void WriteImportHelp(Table table, IImportHelper helper, ILogWriter writer)
        {
            // Title and subtitle are written from the same string table entry.
            writer.WriteTitle(StringTable.GetString(26803));
            writer.WriteSubtitle(StringTable.GetString(26803));

            // The table name is concatenated directly between two table entries with no separator
            // added here, so any spacing must come from the entries themselves.
            writer.WriteHeading(2, StringTable.GetString(15798) + table.Name + StringTable.GetString(26962));
            writer.WriteDebug(StringTable.GetString(26970) + table.Name + StringTable.GetString(26934));
            writer.WriteDebug(StringTable.GetString(27063));
            writer.WriteDebug(StringTable.GetString(26138));
            writer.WriteLink(StringTable.GetString(10330), StringTable.GetString(26433), true);
            writer.WriteDebug(StringTable.GetString(26492));
            writer.WriteDebug(StringTable.GetString(26426));

            writer.WriteHeading(2, StringTable.GetString(26573));
            writer.WriteError(StringTable.GetString(26606));
            writer.WriteError(StringTable.GetString(25642));
            writer.WriteError(StringTable.GetString(25782));
            // WriteLines receives these six entries as one block, in the order listed.
            writer.WriteLines(new string[] { StringTable.GetString(25921), StringTable.GetString(25883), StringTable.GetString(26069), StringTable.GetString(26061), StringTable.GetString(25176), StringTable.GetString(25282) });
            writer.WriteError(StringTable.GetString(25328));
            writer.WriteError(StringTable.GetString(25400));
            writer.WriteError(StringTable.GetString(25475));

            writer.WriteHeading(2, StringTable.GetString(24701));
            writer.WriteError(StringTable.GetString(24672));
            writer.WriteError(StringTable.GetString(24891));
            writer.WriteError(StringTable.GetString(24065) + table.Name + StringTable.GetString(24265));
            writer.WriteError(StringTable.GetString(24196));

            // The groups are computed at this point, after the introductory sections, so the
            // helper's import values and mappings are read just before their section is written.
            IReadOnlyList<ImportContext> groups = new ImportFieldCollector(table).GetFieldGroups(helper);

            foreach (ImportContext group in groups)
            {
                // Each group gets a level 3 heading with its SourceName, then its messages, then
                // one list entry per field.
                writer.WriteHeading(3, group.SourceName);
                foreach (string message in group.Messages)
                {
                    writer.WriteError(message);
                }
                // Flush comes between the messages and the field list, and ClearLog comes after
                // the field list. This holds for every group, including the placeholder group
                // returned when no fields exist.
                writer.Flush();
                foreach (ImportHelpImportFieldListItem item in group.Fields)
                {
                    var cells = new List<string>();
                    // Each list entry has exactly two cells: the item's Name followed by its
                    // Notes.
                    cells.Add(item.Name);
                    cells.Add(item.Notes);
                    writer.WriteList(cells);
                }
                writer.ClearLog();
            }

            writer.WriteHeading(2, StringTable.GetString(24572));
            writer.WriteError(StringTable.GetString(24558));
            writer.WriteError(StringTable.GetString(23800));
            writer.WriteError(StringTable.GetString(23894));
            writer.WriteError(StringTable.GetString(23810));
            writer.WriteLines(new string[] { StringTable.GetString(24023), StringTable.GetString(24041), StringTable.GetString(23130), StringTable.GetString(23103) });
            writer.WriteError(StringTable.GetString(23243));
            writer.WriteLines(new string[] { StringTable.GetString(24023), StringTable.GetString(23195), StringTable.GetString(23130), StringTable.GetString(23103) });
            writer.WriteError(StringTable.GetString(23202));
            writer.WriteError(StringTable.GetString(23453));

            writer.WriteHeading(1, StringTable.GetString(22724));
            writer.WriteError(StringTable.GetString(22781));

            writer.WriteHeading(2, StringTable.GetString(23030));
            writer.WriteError(StringTable.GetString(22929));
            writer.WriteLines(new string[] { StringTable.GetString(22022), StringTable.GetString(22065), StringTable.GetString(22247), StringTable.GetString(22362), StringTable.GetString(22299) });
            writer.WriteError(StringTable.GetString(22482));

            writer.WriteHeading(2, StringTable.GetString(22432));
            writer.WriteError(StringTable.GetString(21594) + table.Name + StringTable.GetString(21554));
            writer.WriteError(StringTable.GetString(21703));
            writer.WriteError(StringTable.GetString(21686));

            writer.WriteHeading(2, StringTable.GetString(21806));
            writer.WriteError(StringTable.GetString(21978));
            writer.WriteError(StringTable.GetString(21089));
            writer.WriteError(StringTable.GetString(21350));
            writer.WriteError(StringTable.GetString(21410));

            writer.WriteHeading(2, StringTable.GetString(20728));
            writer.WriteError(StringTable.GetString(20614));
            writer.WriteError(StringTable.GetString(20776));

            writer.WriteHeading(2, StringTable.GetString(20154));
            writer.WriteError(StringTable.GetString(20131));

            writer.WriteHeading(2, StringTable.GetString(20284));
            writer.WriteError(StringTable.GetString(20265));

            writer.WriteHeading(2, StringTable.GetString(19547));
            writer.WriteError(StringTable.GetString(19572));
            writer.WriteError(StringTable.GetString(19680));

            // CloseLog is the final call, and the method writes nothing after it.
            writer.CloseLog();
        }
    }
}
