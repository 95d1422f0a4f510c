/*
 * Builds three fixed demonstration tables in a DatabaseContext: one with a name and an active
 * flag, a parent and a child table joined by a link table with two reference fields, and one with
 * a title and three check boxes. Each builder follows the same sequence: get or add the table by a
 * fixed GUID, name it, set the layout on the storage's sync context, and define fields and rows.
 * It then saves a view, registered under a string-table group name, and a form. Table, field and
 * row IDs are static GUIDs parsed from string-table entries, so every run addresses the same
 * objects.
 */
using CymeNex.Database;
using CymeNex.Database.FieldDefinitions;
using System;

namespace Support
{
    /// <summary>
    /// Legt eine Beispiel-Tabelle mit Namen und Aktiv-Kennzeichen an.
    /// </summary>
    internal class SampleTableBuilder
    {
        internal SampleTableBuilder()
        {
        }

        /// <summary>
        /// The name field is mandatory, unique text. The first row gets only a name, the second a
        /// name and the active flag, and the third only a name.
        /// </summary>
        internal void BuildSampleTable(DatabaseContext context)
        {
            Table table = context.GetOrAddTable(SampleTableId);
            table.AddNameUpdate(StringTable.GetString(97853));
            // The sync context is read, its Layout changed, and then passed back with
            // SetSyncContext; every builder in this file does the same round trip.
            ViewSettings uiGroup = table.AssociatedStorage.Storage.GetSyncContext();
            uiGroup.Layout = StringTable.GetString(97835);
            table.AssociatedStorage.Storage.SetSyncContext(uiGroup);
            Field nameField = table.GetOrAddField(NameFieldId);
            nameField.AddNameUpdate(StringTable.GetString(98197));
            nameField.AddDescriptionUpdate(StringTable.GetString(98180));
            nameField.AddFieldDefinitionUpdate(new FieldDefinition_Text(FieldDefinitionOptions.Mandatory | FieldDefinitionOptions.Unique));
            Field activeField = table.GetOrAddField(ActiveFieldId);
            activeField.AddNameUpdate(StringTable.GetString(97349));
            activeField.AddDescriptionUpdate(StringTable.GetString(97405));
            activeField.AddFieldDefinitionUpdate(new FieldDefinition_CheckBox());
            // Rows are fetched by fixed GUIDs, so the same three row IDs are used on every run.
            table.GetOrAddRow(FirstRowId).AddValueUpdate(table.GetTableField(NameFieldId), DateTime.UtcNow, StringTable.GetString(97535));
            Row secondRow = table.GetOrAddRow(SecondRowId);
            secondRow.AddValueUpdate(table.GetTableField(NameFieldId), DateTime.UtcNow, StringTable.GetString(97529));
            // Only the second row gets a value in the active field; the first and third rows leave
            // it unset.
            secondRow.AddValueUpdate(table.GetTableField(ActiveFieldId), DateTime.UtcNow, StringTable.GetString(2762));
            table.GetOrAddRow(ThirdRowId).AddValueUpdate(table.GetTableField(NameFieldId), DateTime.UtcNow, StringTable.GetString(77320));
            // The view takes the table's name and shows the name and active fields as its two
            // columns.
            CymeNex.Design.View.View view = new CymeNex.Design.View.View(table);
            view.Name = table.Name;
            view.AddColumn(new CymeNex.Design.View.ViewColumn(table.GetTableField(NameFieldId), true));
            view.AddColumn(new CymeNex.Design.View.ViewColumn(table.GetTableField(ActiveFieldId), true));
            table.AssociatedStorage.WriteView(view);
            // The group name and the view ID are registered under the same string-table key.
            table.AssociatedStorage.Group = StringTable.GetString(9954);
            table.AssociatedStorage.SetIdByName(StringTable.GetString(9954), view.Id);
            CymeNex.Design.Form.Form form = new CymeNex.Design.Form.Form(table);
            // The name field goes straight onto the form and the active field into the group; both
            // are 12 wide.
            CymeNex.Design.Form.FormGroup formGroup = form.AddGroup(StringTable.GetString(97506));
            form.AddField(NameFieldId).Size = 12;
            formGroup.AddField(ActiveFieldId).Size = 12;
            table.AssociatedStorage.SaveForm(form);
        }

        /// <summary>
        /// Parsed from the string table when the class is first used. An entry that is not a valid
        /// GUID string makes the type initializer fail with a TypeInitializationException.
        /// </summary>
        public static readonly Guid SampleTableId = new Guid(StringTable.GetString(97425));
        public static readonly Guid NameFieldId = new Guid(StringTable.GetString(97468));
        public static readonly Guid ActiveFieldId = new Guid(StringTable.GetString(97607));
        public static readonly Guid FirstRowId = new Guid(StringTable.GetString(97634));
        public static readonly Guid SecondRowId = new Guid(StringTable.GetString(97549));
        public static readonly Guid ThirdRowId = new Guid(StringTable.GetString(97576));
    }

    /// <summary>
    /// Legt zwei Tabellen und eine Verknüpfungstabelle mit Verweisen auf beide an.
    /// </summary>
    internal class LinkedTablesBuilder
    {
        /// <summary>
        /// Parent and child tables are built first, with two rows each, because the link table's
        /// reference fields need those Table objects and their key fields.
        /// </summary>
        internal void BuildLinkedTables(DatabaseContext context)
        {
            Table parentTable = TableBuilder.CreateTableWithRows(context, ParentTableId, StringTable.GetString(97779), ParentKeyFieldId, StringTable.GetString(97784), StringTable.GetString(97769), new string[] { StringTable.GetString(96837), StringTable.GetString(96886) });
            Table childTable = TableBuilder.CreateTableWithRows(context, ChildTableId, StringTable.GetString(96869), ChildKeyFieldId, StringTable.GetString(55278), StringTable.GetString(96799), new string[] { StringTable.GetString(97018), StringTable.GetString(97005) });
            Table linkTable = context.GetOrAddTable(LinkTableId);
            linkTable.AddNameUpdate(StringTable.GetString(96903));
            ViewSettings uiGroup = linkTable.AssociatedStorage.Storage.GetSyncContext();
            uiGroup.Layout = StringTable.GetString(96906);
            linkTable.AssociatedStorage.Storage.SetSyncContext(uiGroup);
            Field nameField = linkTable.GetOrAddField(LinkNameFieldId);
            nameField.AddFieldDefinitionUpdate(new FieldDefinition_Text(FieldDefinitionOptions.Mandatory | FieldDefinitionOptions.Unique));
            nameField.AddNameUpdate(StringTable.GetString(54967));
            Field parentField = linkTable.GetOrAddField(LinkParentFieldId);
            // Refers to the parent table with its key field as the first display field and no
            // second one; childField below does the same for the child table.
            parentField.AddFieldDefinitionUpdate(new FieldDefinition_Reference(parentTable, parentTable.GetTableField(ParentKeyFieldId), null));
            parentField.AddNameUpdate(StringTable.GetString(54771));
            Field childField = linkTable.GetOrAddField(LinkChildFieldId);
            childField.AddFieldDefinitionUpdate(new FieldDefinition_Reference(childTable, childTable.GetTableField(ChildKeyFieldId), null));
            childField.AddNameUpdate(StringTable.GetString(55278));
            // The link table is fetched again by LinkTableId here and once more for the form, so
            // view and form both target the table built above.
            Table viewTable = context.GetTable(LinkTableId);
            CymeNex.Design.View.View view = new CymeNex.Design.View.View(viewTable);
            view.Name = StringTable.GetString(96903);
            // Three columns: the name, the parent reference and the child reference.
            view.AddColumn(new CymeNex.Design.View.ViewColumn(viewTable.GetTableField(LinkNameFieldId), true));
            view.AddColumn(new CymeNex.Design.View.ViewColumn(viewTable.GetTableField(LinkParentFieldId), true));
            view.AddColumn(new CymeNex.Design.View.ViewColumn(viewTable.GetTableField(LinkChildFieldId), true));
            viewTable.AssociatedStorage.WriteView(view);
            viewTable.AssociatedStorage.SetIdByName(StringTable.GetString(9954), view.Id);
            viewTable.AssociatedStorage.Group = StringTable.GetString(9954);
            Table formTable = context.GetTable(LinkTableId);
            CymeNex.Design.Form.Form form = new CymeNex.Design.Form.Form(formTable);
            // The name field stands alone at width 12, followed by a group holding parent and
            // child at width 6 each. The child passes true as its third argument where the parent
            // passes false.
            form.AddField(LinkNameFieldId, 12, false, false);
            CymeNex.Design.Form.FormGroup formGroup = form.AddGroup(StringTable.GetString(97050));
            formGroup.AddField(LinkParentFieldId, 6, false, false);
            formGroup.AddField(LinkChildFieldId, 6, true, false);
            formTable.AssociatedStorage.SaveForm(form);
        }

        public LinkedTablesBuilder()
        {
        }

        /// <summary>
        /// All eight IDs are parsed from the string table on first use of the class, like the other
        /// builders' IDs.
        /// </summary>
        public static readonly Guid ParentTableId = new Guid(StringTable.GetString(97026));
        public static readonly Guid ChildTableId = new Guid(StringTable.GetString(97069));
        public static readonly Guid LinkTableId = new Guid(StringTable.GetString(97224));
        public static readonly Guid ParentKeyFieldId = new Guid(StringTable.GetString(97171));
        public static readonly Guid ChildKeyFieldId = new Guid(StringTable.GetString(97214));
        public static readonly Guid LinkNameFieldId = new Guid(StringTable.GetString(96345));
        public static readonly Guid LinkParentFieldId = new Guid(StringTable.GetString(96356));
        public static readonly Guid LinkChildFieldId = new Guid(StringTable.GetString(96271));
    }

    /// <summary>
    /// Legt eine Tabelle mit einem Titel und drei Kontrollkästchen an.
    /// </summary>
    internal class CheckBoxTableBuilder
    {
        internal CheckBoxTableBuilder()
        {
        }

        /// <summary>
        /// Follows the same order as LinkedTablesBuilder: table and layout, fields, rows, view,
        /// then form. The table is fetched again by CheckTableId for the view and for the form.
        /// </summary>
        internal void BuildCheckBoxTable(DatabaseContext context)
        {
            Table table = context.GetOrAddTable(CheckTableId);
            table.AddNameUpdate(StringTable.GetString(96298));
            Field titleField, firstFlagField, secondFlagField, thirdFlagField;
            ViewSettings uiGroup = table.AssociatedStorage.Storage.GetSyncContext();
            uiGroup.Layout = StringTable.GetString(96474);
            table.AssociatedStorage.Storage.SetSyncContext(uiGroup);
            titleField = table.GetOrAddField(TitleFieldId);
            titleField.AddFieldDefinitionUpdate(new FieldDefinition_Text());
            titleField.AddNameUpdate(StringTable.GetString(54846));
            firstFlagField = table.GetOrAddField(FirstFlagFieldId);
            firstFlagField.AddFieldDefinitionUpdate(new FieldDefinition_CheckBox());
            firstFlagField.AddNameUpdate(StringTable.GetString(96528));
            secondFlagField = table.GetOrAddField(SecondFlagFieldId);
            secondFlagField.AddFieldDefinitionUpdate(new FieldDefinition_CheckBox());
            secondFlagField.AddNameUpdate(StringTable.GetString(96514));
            thirdFlagField = table.GetOrAddField(ThirdFlagFieldId);
            thirdFlagField.AddFieldDefinitionUpdate(new FieldDefinition_CheckBox());
            thirdFlagField.AddNameUpdate(StringTable.GetString(96570));
            // A check box is set with string-table entry 2762, the same value SampleTableBuilder
            // writes to its active flag, and left blank with "". The open row sets only the first
            // box, the middle row sets the second and third, and the last row sets only the
            // second.
            Row openRow = table.GetOrAddRow(OpenRowId);
            openRow.AddValueUpdate(titleField, DateTime.UtcNow, StringTable.GetString(96552));
            openRow.AddValueUpdate(firstFlagField, DateTime.UtcNow, StringTable.GetString(2762));
            openRow.AddValueUpdate(secondFlagField, DateTime.UtcNow, "");
            openRow.AddValueUpdate(thirdFlagField, DateTime.UtcNow, "");
            Row middleRow = table.GetOrAddRow(MiddleRowId);
            middleRow.AddValueUpdate(titleField, DateTime.UtcNow, StringTable.GetString(96724));
            middleRow.AddValueUpdate(firstFlagField, DateTime.UtcNow, "");
            middleRow.AddValueUpdate(secondFlagField, DateTime.UtcNow, StringTable.GetString(2762));
            middleRow.AddValueUpdate(thirdFlagField, DateTime.UtcNow, StringTable.GetString(2762));
            Row lastRow = table.GetOrAddRow(LastRowId);
            lastRow.AddValueUpdate(titleField, DateTime.UtcNow, StringTable.GetString(96707));
            lastRow.AddValueUpdate(firstFlagField, DateTime.UtcNow, "");
            lastRow.AddValueUpdate(secondFlagField, DateTime.UtcNow, StringTable.GetString(2762));
            lastRow.AddValueUpdate(thirdFlagField, DateTime.UtcNow, "");
            Table viewTable = context.GetTable(CheckTableId);
            CymeNex.Design.View.View view = new CymeNex.Design.View.View(viewTable);
            view.Name = StringTable.GetString(96298);
            view.AddColumn(new CymeNex.Design.View.ViewColumn(viewTable.GetTableField(TitleFieldId), true));
            view.AddColumn(new CymeNex.Design.View.ViewColumn(viewTable.GetTableField(FirstFlagFieldId), true));
            view.AddColumn(new CymeNex.Design.View.ViewColumn(viewTable.GetTableField(SecondFlagFieldId), true));
            view.AddColumn(new CymeNex.Design.View.ViewColumn(viewTable.GetTableField(ThirdFlagFieldId), true));
            viewTable.AssociatedStorage.WriteView(view);
            viewTable.AssociatedStorage.SetIdByName(StringTable.GetString(9954), view.Id);
            viewTable.AssociatedStorage.Group = StringTable.GetString(9954);
            Table formTable = context.GetTable(CheckTableId);
            CymeNex.Design.Form.Form form = new CymeNex.Design.Form.Form(formTable);
            // The title sits at width 12, then the three check boxes share one group at width 3
            // each; only the second box passes true as its third argument.
            form.AddField(TitleFieldId, 12, false, false);
            CymeNex.Design.Form.FormGroup formGroup = form.AddGroup(StringTable.GetString(97506));
            formGroup.AddField(FirstFlagFieldId, 3, false, false);
            formGroup.AddField(SecondFlagFieldId, 3, true, false);
            formGroup.AddField(ThirdFlagFieldId, 3, false, false);
            formTable.AssociatedStorage.SaveForm(form);
        }

        /// <summary>
        /// Parsed from the string table on first use of the class, like the other builders' IDs.
        /// </summary>
        public static readonly Guid CheckTableId = new Guid(StringTable.GetString(96718));
        public static readonly Guid TitleFieldId = new Guid(StringTable.GetString(96745));
        public static readonly Guid FirstFlagFieldId = new Guid(StringTable.GetString(96692));
        public static readonly Guid SecondFlagFieldId = new Guid(StringTable.GetString(95839));
        public static readonly Guid ThirdFlagFieldId = new Guid(StringTable.GetString(95866));
        public static readonly Guid OpenRowId = new Guid(StringTable.GetString(95749));
        public static readonly Guid MiddleRowId = new Guid(StringTable.GetString(95776));
        public static readonly Guid LastRowId = new Guid(StringTable.GetString(95947));
    }
}
