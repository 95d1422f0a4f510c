using System;
using CymeNex.Database;
using CymeNex.Database.FieldDefinitions;
using CymeNex.Design.Form;
using CymeNex.Design.View;

namespace Support
{
    /// <summary>
    /// Builds the fixed sample table, its fields, six sample rows, a default view and an entry
    /// form. Every ID is a constant, so building again targets the same table, fields and rows.
    /// </summary>
    internal class SampleDatabaseBuilder
    {
        /// <summary>
        /// These IDs are fixed rather than generated, so each run of the builder addresses the same
        /// objects. Changing one makes a later run create a new object instead of updating the
        /// existing one.
        /// </summary>
        public static readonly Guid MainTableId = new Guid("71f1b99a-3b6c-48a9-a4bc-b7b21542235e"); // Table
        public static readonly Guid AutoNumberFieldId = new Guid("c2c609d6-9c83-42cb-8ea7-92cbe107af2d"); // Field
        public static readonly Guid NumberFieldId = new Guid("b0e63293-0608-4ed5-9c45-d46b8dc3f33d"); // Field
        public static readonly Guid FlagAFieldId = new Guid("996a00d2-457d-4e6d-84c9-527f0ac2f5ce"); // Field
        public static readonly Guid FlagBFieldId = new Guid("3f72ef9a-8e6a-4543-a5cd-62fca0f211af"); // Field
        public static readonly Guid FlagCFieldId = new Guid("f659e16e-958a-4847-b4bb-a80c88dddf89"); // Field
        public static readonly Guid FlagDFieldId = new Guid("2548cba5-f1fa-4e70-ba01-a6254e929219"); // Field
        public static readonly Guid FlagEFieldId = new Guid("bf648bb9-3a4b-4902-9c59-fd1e68207a4d"); // Field
        public static readonly Guid FirstRowId = new Guid("1dcfdf80-78fb-40c1-add0-68e3a4edd4b6"); // Row
        public static readonly Guid SecondRowId = new Guid("c34576fb-f738-4f87-94eb-0f99fbaa7585"); // Row
        public static readonly Guid ThirdRowId = new Guid("29a63200-4b56-41c0-a336-ead40ac35093"); // Row
        public static readonly Guid FourthRowId = new Guid("1e174bf1-ab94-4f9d-ad10-965f79d92d71"); // Row
        public static readonly Guid FifthRowId = new Guid("0dfab28e-88f3-4394-9b0b-be153eb8777b"); // Row
        public static readonly Guid SixthRowId = new Guid("1f8ac661-6e3a-45b6-9847-f8fac2f714b2"); // Row

        internal SampleDatabaseBuilder() { }

        /// <summary>
        /// Order matters: fields must exist before rows set values through GetTableField, and the
        /// view and form refer to fields by ID.
        /// </summary>
        internal void CreateSampleSchema(DatabaseContext database)
        {
            // GetOrAdd returns the existing table when this ID is already present, so calling this
            // twice reuses the table rather than duplicating it.
            Table table = database.GetOrAddTable(MainTableId); // Policies (Table ID).
            table.AddNameUpdate("Policy_");
            // The sync settings are read, changed and written back as a whole. Setting Layout
            // alone without SetSyncContext would not be stored.
            ViewSettings syncSettings = table.AssociatedStorage.Storage.GetSyncContext();
            // The row number pattern matches the sample values below, for example "Policy_000001"
            // for the first row.
            syncSettings.Layout = "Policy_000000";
            table.AssociatedStorage.Storage.SetSyncContext(syncSettings);

            Field rowNumberField = table.GetOrAddField(AutoNumberFieldId); // Row number (Field ID).
            rowNumberField.AddNameUpdate("Policy_");
            rowNumberField.AddDescriptionUpdate("Automatically generated row identifier.");
            // Mandatory and Unique: each row needs a distinct row number, so the six sample rows
            // use "Policy_000001" to "Policy_000006".
            rowNumberField.AddFieldDefinitionUpdate(new FieldDefinition_Text(FieldDefinitionOptions.Mandatory | FieldDefinitionOptions.Unique));

            Field accountRefField = table.GetOrAddField(NumberFieldId); // Account ref. (Field ID).
            accountRefField.AddNameUpdate("Account ref.");
            accountRefField.AddDescriptionUpdate("Unique identifier for insurance record.");
            // Unique applies here as well, so the sample account references 16781, 29503, 40816,
            // 31856, 29183 and 46337 must stay distinct.
            accountRefField.AddFieldDefinitionUpdate(new FieldDefinition_IntegerNonAdditive(FieldDefinitionOptions.Mandatory | FieldDefinitionOptions.Unique));

            Field firstNameField = table.GetOrAddField(FlagAFieldId); // First name (Field ID).
            firstNameField.AddNameUpdate("First name");
            firstNameField.AddDescriptionUpdate("Contact first name.");
            firstNameField.AddFieldDefinitionUpdate(new FieldDefinition_CheckBox());

            Field lastNameField = table.GetOrAddField(FlagBFieldId); // Last name (Field ID).
            lastNameField.AddNameUpdate("Last name");
            lastNameField.AddDescriptionUpdate("Contact last name.");
            lastNameField.AddFieldDefinitionUpdate(new FieldDefinition_CheckBox());

            Field insuranceTypeField = table.GetOrAddField(FlagCFieldId); // Insurance type (Field ID).
            insuranceTypeField.AddNameUpdate("Insurance type");
            insuranceTypeField.AddDescriptionUpdate("Types of insurance.");
            insuranceTypeField.AddFieldDefinitionUpdate(new FieldDefinition_CheckBox());

            Field premiumField = table.GetOrAddField(FlagDFieldId); // Policy premium (Field ID).
            premiumField.AddNameUpdate("Policy premium");
            premiumField.AddDescriptionUpdate("Insurance premium paid by customer.");
            premiumField.AddFieldDefinitionUpdate(new FieldDefinition_CheckBox());

            Field policyNumberField = table.GetOrAddField(FlagEFieldId); // Policy number (Field ID).
            policyNumberField.AddNameUpdate("Policy number");
            policyNumberField.AddDescriptionUpdate("Insurance policy number.");
            policyNumberField.AddFieldDefinitionUpdate(new FieldDefinition_CheckBox());

            // The first row sets only the two mandatory fields. The other rows also set some of
            // the remaining fields, and not every row sets all of them.
            Row firstRow = table.GetOrAddRow(FirstRowId); // Policy #1 (Row ID).
            // Each value update carries its own UTC timestamp, taken at call time.
            firstRow.AddValueUpdate(table.GetTableField(AutoNumberFieldId), DateTime.UtcNow, "Policy_000001"); // Row number (Field ID).
            firstRow.AddValueUpdate(table.GetTableField(NumberFieldId), DateTime.UtcNow, "16781");         // Account ref. (Field ID).

            Row secondRow = table.GetOrAddRow(SecondRowId); // Policy #2 (Row ID).
            secondRow.AddValueUpdate(table.GetTableField(AutoNumberFieldId), DateTime.UtcNow, "Policy_000002"); // Row number (Field ID).
            secondRow.AddValueUpdate(table.GetTableField(NumberFieldId), DateTime.UtcNow, "29503");         // Account ref. (Field ID).
            secondRow.AddValueUpdate(table.GetTableField(FlagAFieldId), DateTime.UtcNow, "");              // First name (Field ID).

            Row thirdRow = table.GetOrAddRow(ThirdRowId); // Policy #3 (Row ID).
            thirdRow.AddValueUpdate(table.GetTableField(AutoNumberFieldId), DateTime.UtcNow, "Policy_000003"); // Row number (Field ID).
            thirdRow.AddValueUpdate(table.GetTableField(NumberFieldId), DateTime.UtcNow, "40816");         // Account ref. (Field ID).
            thirdRow.AddValueUpdate(table.GetTableField(FlagAFieldId), DateTime.UtcNow, "");              // First name (Field ID).
            thirdRow.AddValueUpdate(table.GetTableField(FlagBFieldId), DateTime.UtcNow, "");              // Last name (Field ID).
            thirdRow.AddValueUpdate(table.GetTableField(FlagCFieldId), DateTime.UtcNow, "");              // Insurance type (Field ID).
            thirdRow.AddValueUpdate(table.GetTableField(FlagDFieldId), DateTime.UtcNow, "");              // Policy premium (Field ID).
            thirdRow.AddValueUpdate(table.GetTableField(FlagEFieldId), DateTime.UtcNow, "");              // Policy number (Field ID).

            Row fourthRow = table.GetOrAddRow(FourthRowId); // Policy #4 (Row ID).
            fourthRow.AddValueUpdate(table.GetTableField(AutoNumberFieldId), DateTime.UtcNow, "Policy_000004"); // Row number (Field ID).
            fourthRow.AddValueUpdate(table.GetTableField(NumberFieldId), DateTime.UtcNow, "31856");         // Account ref. (Field ID).
            fourthRow.AddValueUpdate(table.GetTableField(FlagAFieldId), DateTime.UtcNow, "");              // First name (Field ID).
            fourthRow.AddValueUpdate(table.GetTableField(FlagBFieldId), DateTime.UtcNow, "");              // Last name (Field ID).
            fourthRow.AddValueUpdate(table.GetTableField(FlagCFieldId), DateTime.UtcNow, "");              // Insurance type (Field ID).
            fourthRow.AddValueUpdate(table.GetTableField(FlagEFieldId), DateTime.UtcNow, "");              // Policy number (Field ID).

            Row fifthRow = table.GetOrAddRow(FifthRowId); // Policy #5 (Row ID).
            fifthRow.AddValueUpdate(table.GetTableField(AutoNumberFieldId), DateTime.UtcNow, "Policy_000005"); // Row number (Field ID).
            fifthRow.AddValueUpdate(table.GetTableField(NumberFieldId), DateTime.UtcNow, "29183");         // Account ref. (Field ID).
            fifthRow.AddValueUpdate(table.GetTableField(FlagAFieldId), DateTime.UtcNow, "");              // First name (Field ID).
            fifthRow.AddValueUpdate(table.GetTableField(FlagBFieldId), DateTime.UtcNow, "");              // Last name (Field ID).
            fifthRow.AddValueUpdate(table.GetTableField(FlagCFieldId), DateTime.UtcNow, "");              // Insurance type (Field ID).
            fifthRow.AddValueUpdate(table.GetTableField(FlagEFieldId), DateTime.UtcNow, "");              // Policy number (Field ID).

            Row sixthRow = table.GetOrAddRow(SixthRowId); // Policy #6 (Row ID).
            sixthRow.AddValueUpdate(table.GetTableField(AutoNumberFieldId), DateTime.UtcNow, "Policy_000006"); // Row number (Field ID).
            sixthRow.AddValueUpdate(table.GetTableField(NumberFieldId), DateTime.UtcNow, "46337");         // Account ref. (Field ID).
            sixthRow.AddValueUpdate(table.GetTableField(FlagAFieldId), DateTime.UtcNow, "");              // First name (Field ID).
            sixthRow.AddValueUpdate(table.GetTableField(FlagBFieldId), DateTime.UtcNow, "");              // Last name (Field ID).
            sixthRow.AddValueUpdate(table.GetTableField(FlagEFieldId), DateTime.UtcNow, "");              // Policy number (Field ID).

            // The columns are added in this order, so Account ref. comes before Row number in the
            // view.
            View view = new View(table); // View for (Table ID).
            view.Name = table.Name;
            view.AddColumn(new ViewColumn(table.GetTableField(NumberFieldId), true)); // Account ref. (Field ID).
            view.AddColumn(new ViewColumn(table.GetTableField(AutoNumberFieldId), true)); // Row number (Field ID).
            view.AddColumn(new ViewColumn(table.GetTableField(FlagAFieldId), true)); // First name (Field ID).
            view.AddColumn(new ViewColumn(table.GetTableField(FlagBFieldId), true)); // Last name (Field ID).
            view.AddColumn(new ViewColumn(table.GetTableField(FlagCFieldId), true)); // Insurance type (Field ID).
            view.AddColumn(new ViewColumn(table.GetTableField(FlagDFieldId), true)); // Policy premium (Field ID).
            view.AddColumn(new ViewColumn(table.GetTableField(FlagEFieldId), true)); // Policy number (Field ID).
            table.AssociatedStorage.WriteView(view);
            // Group refers to a view by name, so the name must also be mapped to this
            // view's ID on the next line.
            table.AssociatedStorage.Group = "view_default";
            table.AssociatedStorage.SetIdByName("view_default", view.Id);

            // Fields added directly to the form come first. The group that follows holds the
            // contact and policy fields.
            Form form = new Form(table); // Form for (Table ID).
            // Size values differ per field, for example 9 for row number and 3 for account ref.
            form.AddField(AutoNumberFieldId).Size = 9; // Row number (Field ID).
            form.AddField(NumberFieldId).Size = 3; // Account ref. (Field ID).
            FormGroup group = form.AddGroup("Policy holder details"); // Create a group called this.
            group.AddField(FlagAFieldId).Size = 12; // First name (Field ID).
            group.AddField(FlagBFieldId).Size = 4;  // Last name (Field ID).
            group.AddField(FlagCFieldId).Size = 4;  // Insurance type (Field ID).
            group.AddField(FlagDFieldId).Size = 4;  // Policy premium (Field ID).
            group.AddField(FlagEFieldId).Size = 12; // Policy number (Field ID).
            table.AssociatedStorage.SaveForm(form);
        }
    }
}
