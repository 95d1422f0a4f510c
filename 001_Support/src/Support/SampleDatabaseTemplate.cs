/*
 * Seeds a new database as a DatabaseTemplate subclass. ApplyTo builds two named tables with text,
 * integer and reference fields, fills the first with six rows plus values derived from them, and
 * saves a view and a form for each. It then adds three more tables that get only a name, and last
 * fills the second table through TestDataGenerator. Most tables and fields come through
 * CreateTable and CreateField, which look up or add an item by a fixed Guid read from StringTable
 * and then record a name update; field2, field3 and the reference field are added by AddField with
 * no Guid. All display text comes from StringTable.
 */
using System;
using System.Collections.Generic;
using System.Text;
using CymeNex.Database;
using CymeNex.Database.FieldDefinitions;
using CymeNex.DatabaseTemplate.Base;
using CymeNex.Design.Form;
using CymeNex.Design.View;

namespace Support
{
    internal class SampleDatabaseTemplate : DatabaseTemplate
    {
        public SampleDatabaseTemplate()
        {
        }

        /// <summary>
        /// Name, Description and DefaultNewDatabaseFilename each return one fixed StringTable
        /// entry.
        /// </summary>
        public override string Name
        {
            get
            {
                return StringTable.GetString(77961);
            }
        }

        public override string Description
        {
            get
            {
                return StringTable.GetString(77986);
            }
        }

        public override string DefaultNewDatabaseFilename
        {
            get
            {
                return StringTable.GetString(78093);
            }
        }

        /// <summary>
        /// Steps run in dependency order: table1 and its fields first, then the rows and derived
        /// values, then table2, whose reference field points into table1, and the generated data
        /// last.
        /// </summary>
        internal override void ApplyTo(DatabaseContext context, Int32 first, Int32 second)
        {
            Table table1 = this.CreateTable(context, new Guid(StringTable.GetString(78141)), StringTable.GetString(78296));
            // field1 and text1 share one name entry but have different Guids, so they stay
            // separate fields; integer1 and integer2 are paired the same way.
            Field field1 = this.CreateField(table1, new Guid(StringTable.GetString(78273)), new FieldDefinition_Text(), StringTable.GetString(12943));
            Field text1 = this.CreateField(table1, new Guid(StringTable.GetString(78316)), new FieldDefinition_Text(), StringTable.GetString(12943));
            Field integer1 = this.CreateField(table1, new Guid(StringTable.GetString(78263)), new FieldDefinition_IntegerNonAdditive(), StringTable.GetString(77394));
            Field integer2 = this.CreateField(table1, new Guid(StringTable.GetString(77400)), new FieldDefinition_IntegerNonAdditive(), StringTable.GetString(77394));
            Field field2 = table1.AddField(new FieldDefinition_Text(), StringTable.GetString(77411), "");
            // One timestamp is shared by every initial value update of the six rows; the loop
            // below takes fresh timestamps, so derived values carry later times.
            DateTime utcNow1 = DateTime.UtcNow;
            Row row1 = table1.AddRow();
            row1.AddValueUpdate(field1, utcNow1, StringTable.GetString(77333));
            row1.AddValueUpdate(integer1, utcNow1, StringTable.GetString(13141));
            Row row2 = table1.AddRow();
            row2.AddValueUpdate(field1, utcNow1, StringTable.GetString(77340));
            row2.AddValueUpdate(integer1, utcNow1, StringTable.GetString(2760));
            Row row3 = table1.AddRow();
            row3.AddValueUpdate(field1, utcNow1, StringTable.GetString(77317));
            row3.AddValueUpdate(integer1, utcNow1, StringTable.GetString(2762));
            Row row4 = table1.AddRow();
            row4.AddValueUpdate(field1, utcNow1, StringTable.GetString(77327));
            row4.AddValueUpdate(integer1, utcNow1, StringTable.GetString(77322));
            Row row5 = table1.AddRow();
            row5.AddValueUpdate(field1, utcNow1, StringTable.GetString(77320));
            row5.AddValueUpdate(integer1, utcNow1, StringTable.GetString(13074));
            Row row6 = table1.AddRow();
            row6.AddValueUpdate(field1, utcNow1, StringTable.GetString(77361));
            row6.AddValueUpdate(integer1, utcNow1, StringTable.GetString(13107));
            // TableRows may also hold rows that were already there, since CreateTable can return
            // an existing table through GetOrAddTable.
            foreach (Row tableRow in table1.TableRows)
            {
                Row row = tableRow;
                Field derivedTextField = text1;
                DateTime utcNow2 = DateTime.UtcNow;
                // Reads the value written above for field1 and appends a suffix entry, so text1
                // holds field1's text plus that suffix; integer2 gets a prefix entry followed by
                // integer1's value.
                string str1 = row.Values[field1.Id].StoredValueLatest + StringTable.GetString(77370);
                row.AddValueUpdate(derivedTextField, utcNow2, str1);
                Field derivedIntegerField = integer2;
                DateTime utcNow3 = DateTime.UtcNow;
                string str2 = StringTable.GetString(77349) + row.Values[integer1.Id].StoredValueLatest;
                row.AddValueUpdate(derivedIntegerField, utcNow3, str2);
            }
            // Columns are added in the same order as the form fields below: integer1, field1,
            // integer2, text1, field2.
            View view1 = new View(table1);
            view1.Name = StringTable.GetString(77346);
            view1.AddColumn(new ViewColumn(integer1, true));
            view1.AddColumn(new ViewColumn(field1, true));
            view1.AddColumn(new ViewColumn(integer2, true));
            view1.AddColumn(new ViewColumn(text1, true));
            view1.AddColumn(new ViewColumn(field2, true));
            // The view is written only after all of its columns are added.
            table1.AssociatedStorage.WriteView(view1);
            Form form1 = new Form(table1);
            form1.AddField(integer1.Id, 3U, false, false);
            form1.AddField(field1.Id, 9U, false, false);
            form1.AddField(integer2.Id, 3U, false, false);
            form1.AddField(text1.Id, 9U, false, false);
            form1.AddField(field2.Id, 6U, false, false);
            table1.AssociatedStorage.SaveForm(form1);
            // Two table-creating calls here and at 125 and 126 reuse a name entry already used for
            // table1 or table2, but each has its own Guid; their tables are not kept.
            this.CreateTable(context, new Guid(StringTable.GetString(77520)), StringTable.GetString(78296));
            Table table2 = this.CreateTable(context, new Guid(StringTable.GetString(77563)), StringTable.GetString(77446));
            // The reference definition needs table1, field1 and integer1, which already exist at
            // this point.
            Field reference = table2.AddField(new FieldDefinition_Reference(table1, field1, integer1), StringTable.GetString(78296), "");
            Field field3 = table2.AddField(new FieldDefinition_Text(), StringTable.GetString(77411), "");
            Field text2 = this.CreateField(table2, new Guid(StringTable.GetString(77441)), new FieldDefinition_Text(), StringTable.GetString(77484));
            Field text3 = this.CreateField(table2, new Guid(StringTable.GetString(77650)), new FieldDefinition_Text(), StringTable.GetString(77484));
            Field text4 = this.CreateField(table2, new Guid(StringTable.GetString(77693)), new FieldDefinition_Text(), StringTable.GetString(77592));
            Field text5 = this.CreateField(table2, new Guid(StringTable.GetString(77581)), new FieldDefinition_Text(), StringTable.GetString(77592));
            Field text6 = this.CreateField(table2, new Guid(StringTable.GetString(77608)), new FieldDefinition_Text(), StringTable.GetString(77592));
            View view2 = new View(table2);
            view2.Name = StringTable.GetString(77811);
            view2.AddColumn(new ViewColumn(reference, true));
            view2.AddColumn(new ViewColumn(field3, true));
            view2.AddColumn(new ViewColumn(text2, true));
            view2.AddColumn(new ViewColumn(text3, true));
            view2.AddColumn(new ViewColumn(text4, true));
            view2.AddColumn(new ViewColumn(text5, true));
            view2.AddColumn(new ViewColumn(text6, true));
            table2.AssociatedStorage.WriteView(view2);
            Form form2 = new Form(table2);
            form2.AddField(reference.Id, 6U, false, false);
            form2.AddField(field3.Id, 6U, false, false);
            form2.AddField(text2.Id, 6U, false, false);
            form2.AddField(text3.Id, 6U, false, false);
            form2.AddField(text4.Id, 6U, false, false);
            form2.AddField(text5.Id, 6U, false, false);
            form2.AddField(text6.Id, 6U, false, false);
            table2.AssociatedStorage.SaveForm(form2);
            this.CreateTable(context, new Guid(StringTable.GetString(77795)), StringTable.GetString(77446));
            this.CreateTable(context, new Guid(StringTable.GetString(77710)), StringTable.GetString(77446));
            // Runs last, so the list copy of AllFields includes all seven fields of table2.
            new TestDataGenerator(123).PopulateTable(table2, new string[0], new List<Field>(table2.AllFields), 150, 0, 0, 1, 20);
        }

        /// <summary>
        /// GetOrAddTable looks the table up by its Guid or adds it; the name update gets its own
        /// new Guid and the current UTC time.
        /// </summary>
        private Table CreateTable(DatabaseContext context, Guid tableId, string name)
        {
            Table table = context.GetOrAddTable(tableId);
            table.ApplyNameUpdate(Guid.NewGuid(), DateTime.UtcNow, name);
            return table;
        }

        private Field CreateField(
          Table table,
          Guid fieldId,
          FieldDefinition definition,
          string name)
        {
            // The field's definition update is recorded before its name update.
            Field field = table.GetOrAddField(fieldId);
            field.AddFieldDefinitionUpdate(definition);
            field.ApplyNameUpdate(Guid.NewGuid(), DateTime.UtcNow, name);
            return field;
        }
    }
}
