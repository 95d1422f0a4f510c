/*
 * Builds two linked sample tables in a data session and fills them with data. Apply first creates
 * a source table with text and integer fields, writes six preset rows, derives copy columns from
 * each row, and saves a view and an entry form. It then creates a target table whose first field
 * references the source table's label and number fields, saves its own view and form, and hands
 * the target's fields to a seeded random generator. CreateTable and CreateField are the shared
 * helpers, and each records a name entry stamped with the current UTC time.
 */
using System;
using System.Collections.Generic;

namespace App.Catalog
{
    internal class DashboardInstaller : ImportStepBase
    {
        public DashboardInstaller()
        {
        }

        /// <summary>
        /// Each of the three step properties calls StringTable.Get on every read and returns that
        /// fixed entry.
        /// </summary>
        public override string StepName
        {
            get
            {
                return StringTable.Get(25957);
            }
        }

        public override string StepCode
        {
            get
            {
                return StringTable.Get(25982);
            }
        }

        public override string StepDescription
        {
            get
            {
                return StringTable.Get(25817);
            }
        }

        /// <summary>
        /// Order matters here: the source table and its label and number fields must exist before
        /// the target's ListReferenceField is built from them, and every target field must be added
        /// before the generator receives its field list.
        /// </summary>
        internal override void Apply(
            DataSession session,
            int major,
            int minor)
        {
            /*
             * First stage: source table with preset rows
             */
            Record sourceTable =
                CreateTable(
                    session,
                    new Guid(StringTable.Get(25833)),
                    StringTable.Get(25620));

            // label and labelCopy get the same display-name entry, as do number and numberCopy, so
            // only their fixed Guids tell them apart; remark goes through AddField instead of
            // CreateField and gets no fixed Guid.
            FieldRecord label = CreateField(sourceTable, new Guid(StringTable.Get(25629)), new ShortTextField(), StringTable.Get(20276));
            FieldRecord labelCopy = CreateField(sourceTable, new Guid(StringTable.Get(25656)), new ShortTextField(), StringTable.Get(20276));
            FieldRecord number = CreateField(sourceTable, new Guid(StringTable.Get(25699)), new IntegerFieldDefinition(), StringTable.Get(26510));
            FieldRecord numberCopy = CreateField(sourceTable, new Guid(StringTable.Get(26516)), new IntegerFieldDefinition(), StringTable.Get(26510));
            FieldRecord remark = sourceTable.AddField(new ShortTextField(), StringTable.Get(26559), "");

            // One timestamp is taken for the whole preset loop, so every preset value carries the
            // same time, while the copy loop below reads the clock again for each value.
            DateTime now = DateTime.UtcNow;
            // Each inner array is {label text, number text}, so six items are added, with remark,
            // labelCopy and numberCopy left unset until the next loop.
            string[][] presetRows =
            {
                new string[] { StringTable.Get(26561), StringTable.Get(26568) },
                new string[] { StringTable.Get(26582), StringTable.Get(33725) },
                new string[] { StringTable.Get(26591), StringTable.Get(33727) },
                new string[] { StringTable.Get(26585), StringTable.Get(26596) },
                new string[] { StringTable.Get(26594), StringTable.Get(26603) },
                new string[] { StringTable.Get(26601), StringTable.Get(26610) }
            };
            foreach (string[] presetRow in presetRows)
            {
                RecordEntry row = sourceTable.AddItem();
                row.SetValue(label, now, presetRow[0]);
                row.SetValue(number, now, presetRow[1]);
            }

            // Runs over every item in Items, not only the six just added, and reads each row's
            // latest stored label and number. Example: a row whose number text is "5" gets
            // numberCopy set to the prefix string followed by "5", and labelCopy is the label
            // followed by a suffix; both are plain string concatenation, even for the integer
            // field.
            foreach (RecordEntry row in sourceTable.Items)
            {
                row.SetValue(labelCopy, DateTime.UtcNow, row.Values[label.ItemId].StoredValueLatest + StringTable.Get(26608));
                row.SetValue(numberCopy, DateTime.UtcNow, StringTable.Get(26619) + row.Values[number.ItemId].StoredValueLatest);
            }

            // The view lists the number column before the label, which differs from the order the
            // fields were created in; the form below follows the same column order.
            ViewFilterSet sourceView = new ViewFilterSet(sourceTable);
            sourceView.Name = StringTable.Get(26616);
            sourceView.AddFilter(new ViewFilterEntry(number, true));
            sourceView.AddFilter(new ViewFilterEntry(label, true));
            sourceView.AddFilter(new ViewFilterEntry(numberCopy, true));
            sourceView.AddFilter(new ViewFilterEntry(labelCopy, true));
            sourceView.AddFilter(new ViewFilterEntry(remark, true));
            sourceTable.Proxy.WriteEntry(sourceView);

            FormRoot sourceForm = new FormRoot(sourceTable);
            // Form entries follow the view's order; both number fields are given 3u and both label
            // fields 9u as their numeric argument.
            sourceForm.AddEntry(number.ItemId, 3u, false, false);
            sourceForm.AddEntry(label.ItemId, 9u, false, false);
            sourceForm.AddEntry(numberCopy.ItemId, 3u, false, false);
            sourceForm.AddEntry(labelCopy.ItemId, 9u, false, false);
            sourceForm.AddEntry(remark.ItemId, 6u, false, false);
            sourceTable.Proxy.SaveDocument(sourceForm);

            /*
             * Second stage: target table filled with generated rows
             */
            CreateTable(session, new Guid(StringTable.Get(26390)), StringTable.Get(25620));

            // The call just above creates another record under the source table's name and
            // discards it; targetTable is the record that actually gets fields, a view, a form and
            // rows.
            Record targetTable =
                CreateTable(
                    session,
                    new Guid(StringTable.Get(26417)),
                    StringTable.Get(26460));

            // reference is built from sourceTable, label and number, which links target rows to
            // source rows through those two fields; first and second share one name string, and
            // third, fourth and fifth share another.
            FieldRecord reference = targetTable.AddField(new ListReferenceField(sourceTable, label, number), StringTable.Get(25620), "");
            FieldRecord note = targetTable.AddField(new ShortTextField(), StringTable.Get(26559), "");
            FieldRecord first = CreateField(targetTable, new Guid(StringTable.Get(26471)), new ShortTextField(), StringTable.Get(26242));
            FieldRecord second = CreateField(targetTable, new Guid(StringTable.Get(26248)), new ShortTextField(), StringTable.Get(26242));
            FieldRecord third = CreateField(targetTable, new Guid(StringTable.Get(26291)), new ShortTextField(), StringTable.Get(26334));
            FieldRecord fourth = CreateField(targetTable, new Guid(StringTable.Get(26339)), new ShortTextField(), StringTable.Get(26334));
            FieldRecord fifth = CreateField(targetTable, new Guid(StringTable.Get(26126)), new ShortTextField(), StringTable.Get(26334));

            ViewFilterSet targetView = new ViewFilterSet(targetTable);
            targetView.Name = StringTable.Get(26153);
            targetView.AddFilter(new ViewFilterEntry(reference, true));
            targetView.AddFilter(new ViewFilterEntry(note, true));
            targetView.AddFilter(new ViewFilterEntry(first, true));
            targetView.AddFilter(new ViewFilterEntry(second, true));
            targetView.AddFilter(new ViewFilterEntry(third, true));
            targetView.AddFilter(new ViewFilterEntry(fourth, true));
            targetView.AddFilter(new ViewFilterEntry(fifth, true));
            targetTable.Proxy.WriteEntry(targetView);

            FormRoot targetForm = new FormRoot(targetTable);
            targetForm.AddEntry(reference.ItemId, 6u, false, false);
            targetForm.AddEntry(note.ItemId, 6u, false, false);
            targetForm.AddEntry(first.ItemId, 6u, false, false);
            targetForm.AddEntry(second.ItemId, 6u, false, false);
            targetForm.AddEntry(third.ItemId, 6u, false, false);
            targetForm.AddEntry(fourth.ItemId, 6u, false, false);
            targetForm.AddEntry(fifth.ItemId, 6u, false, false);
            targetTable.Proxy.SaveDocument(targetForm);

            // Two more records are created under the target table's name; they are only named and
            // get no fields.
            CreateTable(session, new Guid(StringTable.Get(26169)), StringTable.Get(26460));
            CreateTable(session, new Guid(StringTable.Get(26212)), StringTable.Get(26460));

            // The generator gets the constant seed 123, and its field list is a new List copied
            // from targetTable.Fields at this point, so it holds every field added above.
            RandomDataGenerator generator = new RandomDataGenerator(123);
            generator.FillRows(targetTable, new string[0], new List<FieldRecord>(targetTable.Fields), 150, 0, 0, 1, 20);
        }

        /// <summary>
        /// RecordFor returns the record for the id; the name is attached as an update with a fresh
        /// Guid and the current UTC time, and the same record is returned so callers can keep
        /// configuring it.
        /// </summary>
        private Record CreateTable(DataSession session, Guid id, string name)
        {
            Record table = session.RecordFor(id);
            table.AddNameUpdate(Guid.NewGuid(), DateTime.UtcNow, name);
            return table;
        }

        /// <summary>
        /// EnsureField looks up or adds the field by id, SetLink gives it the field type, and the
        /// display name is added as a value with a fresh Guid and timestamp; every caller passes a
        /// new type instance.
        /// </summary>
        private FieldRecord CreateField(Record table, Guid id, FieldType type, string name)
        {
            FieldRecord field = table.EnsureField(id);
            field.SetLink(type);
            field.AddValue(Guid.NewGuid(), DateTime.UtcNow, name);
            return field;
        }
    }
}
