/*
 * Builds the tables, seed values, views and forms of a die-cast collection database inside a
 * DatabaseContext when ApplyTo is called. ApplyTo first writes description and guide text into the
 * database settings. It then creates six lookup tables seeded with values, then the check-box and
 * linked tables, and only after those the items table and the references table, whose lookup and
 * calculated fields name those earlier tables by ID. Each main table is built the same way: a
 * name, storage switched on, a layout value set through a GetSyncContext/SetSyncContext pair, its
 * fields, its views and finally its form. The static Guid fields are the keys shared by every
 * step, so a table or field is referred to by the same ID wherever it is created, looked up, shown
 * in a view or placed on a form.
 */
using System;
using Support;
using CymeNex.Database;
using CymeNex.DataEntry;
using CymeNex.DatabaseTemplate.Base;
using CymeNex.Design.Form;
using CymeNex.Design.View;
using CymeNex.Database.FieldDefinitions;

namespace CymeNex.DatabaseTemplate
{
    /// <summary>
    /// Die-cast collection database template.
    /// </summary>

    public class DatabaseTemplate_DieCast : DatabaseTemplate_Collection_Base
    {
        /// <summary>
        /// Creates a new Die-cast database template instance.
        /// </summary>

        public DatabaseTemplate_DieCast() : base(TableId_Models)
        {
        }

        /// <summary>
        /// The template name.
        /// </summary>

        public override string Name
        {
            // Returns a constant string; the value is the same for every database and does not
            // depend on any table content.
            get
            {
                return "Die-Cast";
            }
        }

        /// <summary>
        /// The template description.
        /// </summary>

        public override string Description
        {
            get
            {
                // ApplyTo copies this same text into db.Settings.Description, so editing it also
                // changes the description stored in each database this template is applied to.
                return "A collection database suited to the collection of die-cast vehicles.";
            }
        }

        /// <summary>
        /// The template default new database filename.
        /// </summary>

        public override string DefaultNewDatabaseFilename
        {
            get
            {
                // The text uses underscores between words and carries no file extension.
                return "Die-Cast_Collection_Database";
                }
        }

        /// <summary>
        /// Runs the whole build in one fixed sequence against db. Every step adds to the same
        /// context, and later steps name tables and fields that earlier steps create. For example,
        /// AddReferencesTable calls db.GetTable(CheckBoxTableBuilder.CheckTableId) and db.FindField
        /// on linked-table field IDs, so those builders are called before it.
        /// </summary>
        internal override void ApplyTo(DatabaseContext db, int currentTemplateVersion, int databaseTemplateVersion)
        {
            // Reads the Description property instead of repeating its text, so the stored
            // description and the template's own Description stay identical.
            db.Settings.Description = Description;
            // Fixed guide text written into the settings of every database built by this method.
            db.Settings.DatabaseGuide = "This is a Readme guide for the Die-cast collection database.";

            // The six lookup tables come first because the items table's lookup fields and the
            // references table's subject lookups name these table IDs and their description field
            // IDs when they are added.
            AddProductManufacturersTable(db);
            AddMediaTable(db);
            AddTypesTable(db);
            AddNationsTable(db);
            AddRealManufacturerTable(db);
            AddScalesTable(db);

            // Built before AddReferencesTable, which looks up CheckTableId for the reference type
            // and LinkTableId for the publication. It also reads the three flag fields, the child
            // field and the parent field of those tables to build its calculated fields.
            new CheckBoxTableBuilder().BuildCheckBoxTable(db);
            new LinkedTablesBuilder().BuildLinkedTables(db);

            // The items table is added before the references table. Both draw on the same six
            // lookup tables, but neither reads the other's fields in the code shown here.
            AddItemsTable(db);
            AddReferencesTable(db);
            // Runs last, after every table this template adds has been created.
            AddSpecialRows(db);
        }

        #region manufacturers
        /// <summary>
        /// Creates the product manufacturer lookup table. It passes the table ID, a table name, the
        /// ID of the description field, a singular and a plural form of the label, and an array of
        /// two values. The same table ID and description field ID are used by the items
        /// ProductManufacturer lookup and by the references SubjectProductManufacturer lookup.
        /// </summary>
        private void AddProductManufacturersTable(DatabaseContext db)
        {
            TableBuilder.CreateTableWithRows(db, TableId_ProductManufacturers, "Product Manufacturer",
              FieldId_ProductManufacturer_Description,
              "Product manufacturer", "Product manufacturers",
              new string[] { ".565", "ACA", });
        }

        /// <summary>
        /// Same call shape as the manufacturer table, with the two values "1/1" and "1/8".
        /// TableId_ProductMedia and FieldId_ProductMedia_Description are targeted by both the
        /// ProductMedia and the SubjectProductMedia lookups.
        /// </summary>
        private void AddMediaTable(DatabaseContext db)
        {
            TableBuilder.CreateTableWithRows(db, TableId_ProductMedia, "Product media",
              FieldId_ProductMedia_Description,
              "Product media", "Product medias",
              new string[] { "1/1", "1/8", });
        }
        #endregion

        #region other tables
        /// <summary>
        /// Three type values. The items table's Type lookup on this table is Mandatory, while the
        /// references table's SubjectType lookup on the same table uses
        /// FieldDefinitionOptions.None.
        /// </summary>
        private void AddTypesTable(DatabaseContext db)
        {
            TableBuilder.CreateTableWithRows(db, TableId_ModelTypes, "Type",
              FieldId_ModelType_Description,
              "Type", "Types",
              new string[] { "1:64 Reissues", "Passenger Cars", "Commercial Vehicles" });
        }

        /// <summary>
        /// Nine nation values, listed alphabetically from "Aland" to "France". The array literal
        /// runs over two source lines, but it is a single array.
        /// </summary>
        private void AddNationsTable(DatabaseContext db)
        {
            TableBuilder.CreateTableWithRows(db, TableId_Nations, "Nation",
              FieldId_Nation_Description,
              "Nation", "Nations",
              new string[] {"Aland", "Australia", "Austria", "Belgium", "Bulgaria",  "Canada", "Czech Republic", "Denmark",
                "France" });
        }

        /// <summary>
        /// Six real manufacturer values. This table is the target of both the items
        /// RealManufacturer lookup and the references SubjectRealManufacturer lookup.
        /// </summary>
        private void AddRealManufacturerTable(DatabaseContext db)
        {
            TableBuilder.CreateTableWithRows(db, TableId_RealManufacturers, "Real Manufacturer",
              FieldId_RealManufacturer_Description,
              "Real manufacturer", "Real manufacturers",
              new string[] { "Ajani", "A.M.O.", "A.M Richardson", "Alfa-Romeo", "Aston Martin", "Aveling-Barford", });
        }

        /// <summary>
        /// The six scale values are listed in numeric order of the second number (6, 8, 10, 12, 14,
        /// 16). An ordinal string sort would not give this order, since "1:10" sorts before "1:6".
        /// </summary>
        private void AddScalesTable(DatabaseContext db)
        {
            TableBuilder.CreateTableWithRows(db, TableId_Scales, "Scale",
              FieldId_Scale_Description,
              "Scale", "Scales",
              new string[] { "1:6", "1:8", "1:10", "1:12", "1:14",  "1:16" });
        }
        #endregion

        #region items
        /// <summary>
        /// Builds the main items table. Its ID, TableId_Models, is also the one handed to the base
        /// constructor. The table gets eleven fields of its own, then the base class's standard
        /// components, gallery settings, views and a form, in that order.
        /// </summary>
        private void AddItemsTable(DatabaseContext db)
        {
            var itemsTable = db.GetOrAddTable(TableId_Models);
            // Gives the table the name "Die-cast" through AddNameUpdate; the singular label used
            // by AddReferencesTable for its own table follows the same call.
            itemsTable.AddNameUpdate("Die-cast");
            // Storage is switched on before the sync-context calls below read and write it through
            // AssociatedStorage.Storage.
            itemsTable.AssociatedStorage.IsActive = true;

            // Storage items are created with GetSyncContext and only take part once they are passed
            // back to SetSyncContext, after their properties are set.
            var t = itemsTable.AssociatedStorage.Storage.GetSyncContext();
            // Sets the layout label to "Producers". The gallery step later in this method uses a
            // separate GetSyncContext/SetSyncContext round for its own settings.
            t.Layout = "Producers";
            itemsTable.AssociatedStorage.Storage.SetSyncContext(t);

            // Type is a Mandatory lookup, and so is Scale further down. Every other lookup in this
            // table passes FieldDefinitionOptions.None, so those fields may be left empty.
            TableBuilder.AddLookupField(db, itemsTable, FieldId_Models_Type, TableId_ModelTypes,
              FieldId_ModelType_Description, "Type", "", FieldDefinitionOptions.Mandatory);
            TableBuilder.AddLookupField(db, itemsTable, FieldId_Models_Nation, TableId_Nations,
              FieldId_Nation_Description, "Nation", "", FieldDefinitionOptions.None);
            TableBuilder.AddLookupField(db, itemsTable, FieldId_Models_RealManufacturer, TableId_RealManufacturers,
              FieldId_RealManufacturer_Description, "Real manufacturer", "", FieldDefinitionOptions.None);
            // Type No., Name and Product No. are plain text fields. A value such as a catalogue
            // number containing letters or leading zeros is therefore kept exactly as typed rather
            // than parsed as a number.
            TableBuilder.AddField2(itemsTable, FieldId_Models_TypeNo, new FieldDefinition_Text(), "Type No.", "");
            TableBuilder.AddField2(itemsTable, FieldId_Models_Name, new FieldDefinition_Text(), "Name", "");
            TableBuilder.AddLookupField(db, itemsTable, FieldId_Models_ProductManufacturer, TableId_ProductManufacturers,
              FieldId_ProductManufacturer_Description, "Product manufacturer", "", FieldDefinitionOptions.None);
            TableBuilder.AddField2(itemsTable, FieldId_Models_ProductNo, new FieldDefinition_Text(), "Product No.", "");
            TableBuilder.AddLookupField(db, itemsTable, FieldId_Models_ProductMedia, TableId_ProductMedia,
              FieldId_ProductMedia_Description, "Product media", "", FieldDefinitionOptions.None);
            TableBuilder.AddLookupField(db, itemsTable, FieldId_Models_Scale, TableId_Scales,
              FieldId_Scale_Description, "Scale", "", FieldDefinitionOptions.Mandatory);
            // The Notes memo field is added before NotesFlag because the next call fetches it with
            // GetTableField to build the flag.
            TableBuilder.AddField2(itemsTable, FieldId_Models_Notes, new FieldDefinition_Memo(),
              "Notes", "");
            // NotesFlag is a calculated field built on the Notes field object, not a value the
            // user enters. Its constructor argument comes from GetTableField, so it relies on
            // Notes already being on the table.
            TableBuilder.AddField2(itemsTable, FieldId_Models_NotesFlag, new CalculatedNotBlankIndicator(itemsTable.GetTableField(FieldId_Models_Notes)),
              "Has Notes", "");

            // Base-class helper called after all of this table's own fields and before the gallery
            // settings. It receives the label "Image" and two further strings.
            AddStandardDatabaseComponents(itemsTable, "Image", new string[] { "Image type", "No image file found" });

            // The table's gallery is shown with three fixed producer groups and the all-attachments
            // group; it is set up fully before SetSyncContext is called, the same way as the layout
            // item above.
            var pm = itemsTable.AssociatedStorage.Storage.GetSyncContext();
            pm.ShowGallery = true;
            pm.FieldNames = new string[] { "Producer 1", "Producer 2", "Producer 3" };
            pm.ShowAllAttachmentsGroup = true;
            itemsTable.AssociatedStorage.Storage.SetSyncContext(pm);

            // Views and the form come last because they refer both to the fields added above and
            // to the FieldId_CollectionItems_* fields declared in the base class.
            AddItemsViews(itemsTable);
            AddItemsGroupedViews(itemsTable);
            AddItemsForm(itemsTable);
        }

        /// <summary>
        /// Adds the base class's standard views, then seven views of its own. Three are tied to the
        /// status value for SampleDatabaseBuilder.FirstRowId, three to the value for SecondRowId,
        /// and one is not tied to any status value. It also registers three view IDs with the
        /// table's storage.
        /// </summary>
        private void AddItemsViews(Table toTable)
        {
            // Passes seven item field IDs, with ProductManufacturer first, to the base
            // AddStandardViews. Nation, RealManufacturer and the rest follow in the array's order.
            AddStandardViews(toTable, new Guid[] { FieldId_Models_ProductManufacturer, FieldId_Models_RealManufacturer, FieldId_Models_TypeNo, FieldId_Models_Name, FieldId_Models_Nation,
              FieldId_Models_ProductNo, FieldId_Models_Scale });

            // One variable is reused for every view. Each view is written with WriteView before
            // newv is reassigned, and any view ID needed later is read before the next new View
            // replaces it.
            View newv;

            newv = new View(toTable);
            // Setting ViewGroupFieldId and ViewGroupStoredValue ties this view to the status field
            // and one stored value. The value comes from passing SampleDatabaseBuilder.FirstRowId
            // through ReferencedTableRowIdToStoredValue, the same conversion used in the key
            // registered after the third view. Changing one without the other would break that
            // match.
            newv.ViewGroupFieldId = DatabaseTemplate_Collection_Base.FieldId_CollectionItems_Status;
            newv.ViewGroupStoredValue = CymeNex.Database.FieldDefinitions.FieldDefinition_Reference.ReferencedTableRowIdToStoredValue(SampleDatabaseBuilder.FirstRowId);
            newv.Name = "Brief Details";
            newv.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_Models_Nation), true));
            newv.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_Models_RealManufacturer), true));
            newv.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_Models_TypeNo), true));
            newv.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_Models_Name), true));
            newv.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_Models_ProductManufacturer), true));
            newv.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_Models_ProductNo), true));
            newv.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_Models_Scale), true));
            // This first group ends with the two value columns, current market value and original
            // retail value. The SecondRowId group below puts location columns in their place.
            newv.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_CollectionItems_CurrentMarketValue), true));
            newv.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_CollectionItems_OriginalRetailValue), true));
            // Stores the finished view. The nine columns above are copied into the written view
            // only if WriteView runs after every AddColumn call, which is why it closes each
            // block.
            toTable.AssociatedStorage.WriteView(newv);

            // Eleven columns: the nine of Brief Details plus Type and ProductMedia, with
            // ProductManufacturer moved to the front.
            newv = new View(toTable);
            newv.ViewGroupFieldId = DatabaseTemplate_Collection_Base.FieldId_CollectionItems_Status;
            newv.ViewGroupStoredValue = CymeNex.Database.FieldDefinitions.FieldDefinition_Reference.ReferencedTableRowIdToStoredValue(SampleDatabaseBuilder.FirstRowId);
            newv.Name = "Wanted Items";
            newv.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_Models_ProductManufacturer), true));
            newv.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_Models_Type), true));
            newv.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_Models_RealManufacturer), true));
            newv.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_Models_TypeNo), true));
            newv.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_Models_Name), true));
            newv.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_Models_Nation), true));
            newv.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_Models_ProductNo), true));
            newv.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_Models_Scale), true));
            newv.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_Models_ProductMedia), true));
            newv.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_CollectionItems_CurrentMarketValue), true));
            newv.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_CollectionItems_OriginalRetailValue), true));
            toTable.AssociatedStorage.WriteView(newv);

            // Ten columns: the nine of Brief Details plus Type, starting with Type instead of
            // Nation.
            newv = new View(toTable);
            newv.ViewGroupFieldId = DatabaseTemplate_Collection_Base.FieldId_CollectionItems_Status;
            newv.ViewGroupStoredValue = CymeNex.Database.FieldDefinitions.FieldDefinition_Reference.ReferencedTableRowIdToStoredValue(SampleDatabaseBuilder.FirstRowId);
            newv.Name = "Proposed Items";
            newv.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_Models_Type), true));
            newv.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_Models_RealManufacturer), true));
            newv.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_Models_TypeNo), true));
            newv.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_Models_Name), true));
            newv.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_Models_Nation), true));
            newv.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_Models_ProductManufacturer), true));
            newv.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_Models_ProductNo), true));
            newv.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_Models_Scale), true));
            newv.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_CollectionItems_CurrentMarketValue), true));
            newv.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_CollectionItems_OriginalRetailValue), true));
            toTable.AssociatedStorage.WriteView(newv);

            // newv still holds the Proposed Items view here, so this name maps to it rather than
            // to Brief Details. The key is the status field ID in default hyphenated form (36
            // characters), then ".ReferenceTableRowId.", then the stored value for FirstRowId. The
            // key is built with the same conversion as ViewGroupStoredValue above.
            toTable.AssociatedStorage.SetIdByName(FieldId_CollectionItems_Status.ToString() + ".ReferenceTableRowId." + CymeNex.Database.FieldDefinitions.FieldDefinition_Reference.ReferencedTableRowIdToStoredValue(SampleDatabaseBuilder.FirstRowId), newv.Id);

            // Second group, tied to the stored value for SampleDatabaseBuilder.SecondRowId. This
            // Brief Details has ten columns: the first seven of the earlier one, then Location,
            // LocationNumber and WithCollectionItemId instead of the two value columns.
            newv = new View(toTable);
            newv.ViewGroupFieldId = DatabaseTemplate_Collection_Base.FieldId_CollectionItems_Status;
            newv.ViewGroupStoredValue = CymeNex.Database.FieldDefinitions.FieldDefinition_Reference.ReferencedTableRowIdToStoredValue(SampleDatabaseBuilder.SecondRowId);
            newv.Name = "Brief Details";
            newv.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_Models_Nation), true));
            newv.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_Models_RealManufacturer), true));
            newv.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_Models_TypeNo), true));
            newv.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_Models_Name), true));
            newv.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_Models_ProductManufacturer), true));
            newv.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_Models_ProductNo), true));
            newv.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_Models_Scale), true));
            newv.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_CollectionItems_Location), true));
            newv.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_CollectionItems_LocationNumber), true));
            newv.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_CollectionItems_WithCollectionItemId), true));
            toTable.AssociatedStorage.WriteView(newv);

            // Twelve columns: the first nine of the earlier Wanted Items followed by the three
            // location columns.
            newv = new View(toTable);
            newv.ViewGroupFieldId = DatabaseTemplate_Collection_Base.FieldId_CollectionItems_Status;
            newv.ViewGroupStoredValue = CymeNex.Database.FieldDefinitions.FieldDefinition_Reference.ReferencedTableRowIdToStoredValue(SampleDatabaseBuilder.SecondRowId);
            newv.Name = "Wanted Items";
            newv.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_Models_ProductManufacturer), true));
            newv.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_Models_Type), true));
            newv.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_Models_RealManufacturer), true));
            newv.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_Models_TypeNo), true));
            newv.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_Models_Name), true));
            newv.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_Models_Nation), true));
            newv.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_Models_ProductNo), true));
            newv.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_Models_Scale), true));
            newv.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_Models_ProductMedia), true));
            newv.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_CollectionItems_Location), true));
            newv.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_CollectionItems_LocationNumber), true));
            newv.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_CollectionItems_WithCollectionItemId), true));
            toTable.AssociatedStorage.WriteView(newv);

            // Eleven columns: the first eight of the earlier Proposed Items followed by the three
            // location columns.
            newv = new View(toTable);
            newv.ViewGroupFieldId = DatabaseTemplate_Collection_Base.FieldId_CollectionItems_Status;
            newv.ViewGroupStoredValue = CymeNex.Database.FieldDefinitions.FieldDefinition_Reference.ReferencedTableRowIdToStoredValue(SampleDatabaseBuilder.SecondRowId);
            newv.Name = "Proposed Items";
            newv.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_Models_Type), true));
            newv.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_Models_RealManufacturer), true));
            newv.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_Models_TypeNo), true));
            newv.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_Models_Name), true));
            newv.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_Models_Nation), true));
            newv.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_Models_ProductManufacturer), true));
            newv.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_Models_ProductNo), true));
            newv.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_Models_Scale), true));
            newv.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_CollectionItems_Location), true));
            newv.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_CollectionItems_LocationNumber), true));
            newv.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_CollectionItems_WithCollectionItemId), true));
            toTable.AssociatedStorage.WriteView(newv);

            // Same key pattern as for the first group, but with the SecondRowId stored value. It
            // maps that name to the second Proposed Items view, the last one written.
            toTable.AssociatedStorage.SetIdByName(FieldId_CollectionItems_Status.ToString() + ".ReferenceTableRowId." + CymeNex.Database.FieldDefinitions.FieldDefinition_Reference.ReferencedTableRowIdToStoredValue(SampleDatabaseBuilder.SecondRowId), newv.Id);

            // No ViewGroupFieldId or ViewGroupStoredValue is set, so this view is not tied to one
            // status value and shows Status as its first column. Its nine columns include
            // AmountPaid, DisposedToTrader and AmountReceived, which no other view in this method
            // shows.
            newv = new View(toTable);
            newv.Name = "Acquisitions & Disposals";
            newv.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_CollectionItems_Status), true));
            newv.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_Models_Type), true));
            newv.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_CollectionItems_AmountPaid), true));
            newv.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_CollectionItems_DisposedToTrader), true));
            newv.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_CollectionItems_AmountReceived), true));
            newv.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_Models_ProductManufacturer), true));
            newv.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_Models_RealManufacturer), true));
            newv.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_Models_TypeNo), true));
            newv.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_Models_Name), true));
            toTable.AssociatedStorage.WriteView(newv);

            // Maps the WithCollectionItemId field to the Acquisitions & Disposals view. newv.Id is
            // read while newv still holds that view, so this line must stay before any further new
            // View.
            toTable.AssociatedStorage.SetMappedId(FieldId_CollectionItems_WithCollectionItemId, newv.Id);
        }

        /// <summary>
        /// Adds two views grouped by their first column, one for each of the two status values.
        /// Unlike AddItemsViews, it registers no view ID with SetIdByName or SetMappedId.
        /// </summary>
        private void AddItemsGroupedViews(Table toTable)
        {
            View newv;

            newv = new View(toTable);
            newv.ViewGroupFieldId = DatabaseTemplate_Collection_Base.FieldId_CollectionItems_Status;
            newv.ViewGroupStoredValue = CymeNex.Database.FieldDefinitions.FieldDefinition_Reference.ReferencedTableRowIdToStoredValue(SampleDatabaseBuilder.FirstRowId);
            newv.Name = "Grouped by Manufacturer";
            // GroupByFirstViewField is set, so the grouping field is whichever column is added
            // first. Here that is ProductManufacturer, and putting another column first would
            // change what the rows are grouped by.
            newv.GroupByFirstViewField = true;
            newv.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_Models_ProductManufacturer), true));
            newv.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_Models_RealManufacturer), true));
            newv.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_Models_TypeNo), true));
            newv.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_Models_Name), true));
            newv.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_Models_ProductNo), true));
            newv.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_Models_ProductMedia), true));
            newv.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_Models_Scale), true));
            newv.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_CollectionItems_OriginalRetailValue), true));
            newv.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_CollectionItems_CurrentMarketValue), true));
            toTable.AssociatedStorage.WriteView(newv);

            // Same nine columns in the same order as the view above. The only differences are the
            // name and the SecondRowId stored value.
            newv = new View(toTable);
            newv.ViewGroupFieldId = DatabaseTemplate_Collection_Base.FieldId_CollectionItems_Status;
            newv.ViewGroupStoredValue = CymeNex.Database.FieldDefinitions.FieldDefinition_Reference.ReferencedTableRowIdToStoredValue(SampleDatabaseBuilder.SecondRowId);
            newv.Name = "Disposed Grouped by Manufacturer";
            newv.GroupByFirstViewField = true;
            newv.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_Models_ProductManufacturer), true));
            newv.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_Models_RealManufacturer), true));
            newv.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_Models_TypeNo), true));
            newv.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_Models_Name), true));
            newv.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_Models_ProductNo), true));
            newv.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_Models_ProductMedia), true));
            newv.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_Models_Scale), true));
            newv.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_CollectionItems_OriginalRetailValue), true));
            newv.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_CollectionItems_CurrentMarketValue), true));
            toTable.AssociatedStorage.WriteView(newv);
        }

        /// <summary>
        /// Places thirteen fields on the top of the form. The base standard groups, a Notes group
        /// and the base form rules follow, and the form is saved to the table's storage last.
        /// </summary>
        private void AddItemsForm(Table toTable)
        {
            Form frm = new Form(toTable);
            // Type, Scale, Status, Nation, RealManufacturer, TypeNo and Name go through
            // CreateField with an extra trailing true. ProductMedia, ProductManufacturer and
            // ProductNo go through AddField. Status comes from the base class and sits between
            // Scale and Nation.
            frm.CreateField(FieldId_Models_Type, 3, false, true, true);
            frm.AddField(FieldId_Models_ProductMedia, 3, false, true);
            frm.CreateField(FieldId_Models_Scale, 3, false, true, true);
            frm.CreateField(DatabaseTemplate_Collection_Base.FieldId_CollectionItems_Status, 3, false, true, true);
            frm.CreateField(FieldId_Models_Nation, 3, false, true, true);
            frm.CreateField(FieldId_Models_RealManufacturer, 3, false, true, true);
            frm.CreateField(FieldId_Models_TypeNo, 3, false, true, true);
            frm.CreateField(FieldId_Models_Name, 3, false, true, true);
            frm.AddField(FieldId_Models_ProductManufacturer, 3, false, true);
            frm.AddField(FieldId_Models_ProductNo, 3, false, true);
            // The last three entries, Location, WithCollectionItemId and LocationNumber, pass
            // false as their final argument, whereas the ten fields above pass true.
            frm.AddField(DatabaseTemplate_Collection_Base.FieldId_CollectionItems_Location, 3, false, false);
            frm.AddField(DatabaseTemplate_Collection_Base.FieldId_CollectionItems_WithCollectionItemId, 3, false, false);
            frm.AddField(DatabaseTemplate_Collection_Base.FieldId_CollectionItems_LocationNumber, 3, false, false);

            // Called between the top fields and the Notes group, so any groups it adds come before
            // Notes.
            AddStandardFormGroups(frm);

            FormGroup grp = frm.AddGroup("Notes");
            // Notes is the only field in its group and uses the value 12 where every top field
            // uses 3. The NotesFlag field is not placed on the form.
            grp.AddField(FieldId_Models_Notes, 12, true, false);

            // Called once all fields and groups are on the form.
            AddStandardFormRules(frm);

            // Persists the form only after the fields, groups and rules above have been added;
            // changes made to frm after this line are not part of this call.
            toTable.AssociatedStorage.SaveForm(frm);
        }

        /// <summary>
        /// Builds the references table. The table gets a name, active storage, a layout label,
        /// twenty-one fields, then three views and a form. Five of those fields are calculated from
        /// lookups into the check-box and linked tables built earlier in ApplyTo.
        /// </summary>
        private void AddReferencesTable(DatabaseContext db)
        {
            var refTable = db.GetOrAddTable(TableId_References);
            refTable.AddNameUpdate("Reference");
            refTable.AssociatedStorage.IsActive = true;

            // Same GetSyncContext/SetSyncContext round as the items table, with its own layout
            // label "Received From/Given To".
            var dataEntryUserList = refTable.AssociatedStorage.Storage.GetSyncContext();
            dataEntryUserList.Layout = "Received From/Given To";
            refTable.AssociatedStorage.Storage.SetSyncContext(dataEntryUserList);

            // The returned Field is kept in refTypeField because the three show-flag fields below
            // are calculated from it. The lookup is Mandatory, so every reference row names a row
            // of the check-box table.
            Field refTypeField = TableBuilder.AddLookupField(db, refTable, FieldId_References_ReferenceType,
              CheckBoxTableBuilder.CheckTableId, CheckBoxTableBuilder.TitleFieldId, "Reference type", "", FieldDefinitionOptions.Mandatory);
            // Only this field carries the Hyperlink option; the description next to it is plain
            // text.
            TableBuilder.AddField2(refTable, FieldId_References_Weblink,
              new FieldDefinition_Text(FieldDefinitionOptions.Hyperlink), "Web link", "");
            TableBuilder.AddField2(refTable, FieldId_References_Description, new FieldDefinition_Text(), "Reference description", "");
            // Publication is a Mandatory lookup against the linked table's name field. Both
            // Publisher and PublicationLocation below are calculated from this field, so it is
            // added before them.
            TableBuilder.AddLookupField(db, refTable, FieldId_References_Publication, LinkedTablesBuilder.LinkTableId,
              LinkedTablesBuilder.LinkNameFieldId, "Publication", "", FieldDefinitionOptions.Mandatory);
            TableBuilder.AddField2(refTable, FieldId_References_PublicationDate, new FieldDefinition_Date(), "Publication date", "");
            // Issue and page numbers use FieldDefinition_IntegerNonAdditive, the same type for
            // both fields.
            TableBuilder.AddField2(refTable, FieldId_References_IssueNumber, new FieldDefinition_IntegerNonAdditive(),
              "Issue number", "");
            TableBuilder.AddField2(refTable, FieldId_References_PageNumber, new FieldDefinition_IntegerNonAdditive(),
              "Page number", "");

            // PublicationLocation is calculated from this table's Publication field and the field
            // db.FindField returns for LinkedTablesBuilder.LinkChildFieldId. It has no value of
            // its own to enter.
            TableBuilder.AddField2(refTable, FieldId_References_PublicationLocation, new CalculatedReferenceField(refTable.GetTableField(FieldId_References_Publication), db.FindField(LinkedTablesBuilder.LinkChildFieldId)),
              "Publication location", "");

            // Each of the three show flags pairs refTypeField with one flag field of the check-box
            // table: the first flag, then the second, then the third. These flags drive the
            // availability rules registered in AddReferencesForm.
            TableBuilder.AddField2(refTable, FieldId_References_ReferenceTypeLookupShowWebLink,
              new CalculatedReferenceField(refTypeField, db.GetTable(CheckBoxTableBuilder.CheckTableId).GetTableField(CheckBoxTableBuilder.FirstFlagFieldId)),
              "Show web link", "");
            TableBuilder.AddField2(refTable, FieldId_References_ReferenceTypeLookupShowPublicationFields,
              new CalculatedReferenceField(refTypeField, db.GetTable(CheckBoxTableBuilder.CheckTableId).GetTableField(CheckBoxTableBuilder.SecondFlagFieldId)),
              "Show publication fields", "");
            TableBuilder.AddField2(refTable, FieldId_References_ReferenceTypeLookupShowIssueNumber,
              new CalculatedReferenceField(refTypeField, db.GetTable(CheckBoxTableBuilder.CheckTableId).GetTableField(CheckBoxTableBuilder.ThirdFlagFieldId)),
              "Show issue number", "");

            // Publisher is calculated from the same Publication field as PublicationLocation, but
            // reads the linked table's parent field instead of its child field.
            TableBuilder.AddField2(refTable, FieldId_References_Publisher,
              new CalculatedReferenceField(refTable.GetTableField(FieldId_References_Publication),
              db.FindField(LinkedTablesBuilder.LinkParentFieldId)), "Publisher", "");

            // The nine subject fields mirror the item fields and reuse the same lookup tables and
            // description fields. Here every subject lookup passes FieldDefinitionOptions.None,
            // including Type and Scale, which are Mandatory on the items table.
            TableBuilder.AddLookupField(db, refTable, FieldId_References_SubjectType, TableId_ModelTypes,
              FieldId_ModelType_Description, "Type", "", FieldDefinitionOptions.None);
            TableBuilder.AddLookupField(db, refTable, FieldId_References_SubjectNation, TableId_Nations,
              FieldId_Nation_Description, "Nation", "", FieldDefinitionOptions.None);
            TableBuilder.AddLookupField(db, refTable, FieldId_References_SubjectRealManufacturer, TableId_RealManufacturers,
              FieldId_RealManufacturer_Description, "Real manufacturer", "", FieldDefinitionOptions.None);
            TableBuilder.AddField2(refTable, FieldId_References_SubjectTypeNo, new FieldDefinition_Text(), "Type No.", "");
            TableBuilder.AddField2(refTable, FieldId_References_SubjectName, new FieldDefinition_Text(), "Name", "");
            TableBuilder.AddLookupField(db, refTable, FieldId_References_SubjectProductManufacturer, TableId_ProductManufacturers,
              FieldId_ProductManufacturer_Description, "Product manufacturer", "", FieldDefinitionOptions.None);
            TableBuilder.AddField2(refTable, FieldId_References_SubjectProductNo, new FieldDefinition_Text(), "Product No.", "");
            TableBuilder.AddLookupField(db, refTable, FieldId_References_SubjectProductMedia, TableId_ProductMedia,
              FieldId_ProductMedia_Description, "Product media", "", FieldDefinitionOptions.None);
            TableBuilder.AddLookupField(db, refTable, FieldId_References_SubjectScale, TableId_Scales,
              FieldId_Scale_Description, "Scale", "", FieldDefinitionOptions.None);

            // Views are written before the form is saved, the same order used for the items table.
            AddReferencesViews(refTable);
            AddReferencesForm(refTable);
        }

        /// <summary>
        /// Writes three views that all have the same eighteen columns: nine reference fields and
        /// nine subject fields, in different orders. None sets ViewGroupFieldId, and the three
        /// show-flag fields appear in none of them.
        /// </summary>
        private void AddReferencesViews(Table toTable)
        {
            View newView;

            newView = new View(toTable);
            // Reference Details lists the nine reference fields first, from ReferenceType to
            // PublicationLocation, then the nine subject fields.
            newView.Name = "Reference Details";
            newView.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_References_ReferenceType), true));
            newView.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_References_Weblink), true));
            newView.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_References_Description), true));
            newView.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_References_Publisher), true));
            newView.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_References_Publication), true));
            newView.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_References_PublicationDate), true));
            newView.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_References_IssueNumber), true));
            newView.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_References_PageNumber), true));
            newView.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_References_PublicationLocation), true));
            newView.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_References_SubjectType), true));
            newView.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_References_SubjectNation), true));
            newView.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_References_SubjectRealManufacturer), true));
            newView.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_References_SubjectTypeNo), true));
            newView.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_References_SubjectName), true));
            newView.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_References_SubjectProductManufacturer), true));
            newView.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_References_SubjectProductNo), true));
            newView.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_References_SubjectProductMedia), true));
            newView.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_References_SubjectScale), true));
            toTable.AssociatedStorage.WriteView(newView);

            // Wanted Items reverses that order: the subject fields come first, starting with
            // SubjectProductManufacturer, followed by the nine reference fields.
            newView = new View(toTable);
            newView.Name = "Wanted Items";
            newView.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_References_SubjectProductManufacturer), true));
            newView.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_References_SubjectType), true));
            newView.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_References_SubjectRealManufacturer), true));
            newView.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_References_SubjectTypeNo), true));
            newView.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_References_SubjectName), true));
            newView.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_References_SubjectNation), true));
            newView.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_References_SubjectProductNo), true));
            newView.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_References_SubjectProductMedia), true));
            newView.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_References_SubjectScale), true));
            newView.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_References_ReferenceType), true));
            newView.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_References_Weblink), true));
            newView.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_References_Description), true));
            newView.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_References_Publisher), true));
            newView.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_References_Publication), true));
            newView.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_References_PublicationDate), true));
            newView.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_References_IssueNumber), true));
            newView.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_References_PageNumber), true));
            newView.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_References_PublicationLocation), true));
            toTable.AssociatedStorage.WriteView(newView);

            // Proposed Items also starts with the subject fields, but begins with SubjectType and
            // moves SubjectProductManufacturer to sixth place.
            newView = new View(toTable);
            newView.Name = "Proposed Items";
            newView.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_References_SubjectType), true));
            newView.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_References_SubjectRealManufacturer), true));
            newView.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_References_SubjectTypeNo), true));
            newView.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_References_SubjectName), true));
            newView.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_References_SubjectNation), true));
            newView.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_References_SubjectProductManufacturer), true));
            newView.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_References_SubjectProductNo), true));
            newView.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_References_SubjectProductMedia), true));
            newView.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_References_SubjectScale), true));
            newView.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_References_ReferenceType), true));
            newView.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_References_Weblink), true));
            newView.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_References_Description), true));
            newView.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_References_Publisher), true));
            newView.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_References_Publication), true));
            newView.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_References_PublicationDate), true));
            newView.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_References_IssueNumber), true));
            newView.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_References_PageNumber), true));
            newView.AddColumn(new ViewColumn(toTable.GetTableField(FieldId_References_PublicationLocation), true));
            toTable.AssociatedStorage.WriteView(newView);

            // newView holds Proposed Items at this point, so that view's ID is registered. Unlike
            // the items table keys, this one is the bare ".ReferenceTableRowId." with no field ID
            // before it and no stored value after it.
            toTable.AssociatedStorage.SetIdByName(".ReferenceTableRowId.", newView.Id);

            // Group is set to the same string used as the key in the previous call.
            toTable.AssociatedStorage.Group = ".ReferenceTableRowId.";
        }

        /// <summary>
        /// Places seven reference fields on the form and nine subject fields in a "Subject" group.
        /// It then registers seven availability rules driven by the three show-flag fields before
        /// saving.
        /// </summary>
        private void AddReferencesForm(Table toTable)
        {
            Form frm = new Form(toTable);
            frm.AddField(FieldId_References_ReferenceType, 4, false, true);
            frm.AddField(FieldId_References_Weblink, 8, false, true);
            frm.AddField(FieldId_References_Description, 12, false, true);
            frm.AddField(FieldId_References_Publication, 8, false, true);
            frm.AddField(FieldId_References_PublicationDate, 4, false, true);
            frm.AddField(FieldId_References_IssueNumber, 4, false, true);
            frm.AddField(FieldId_References_PageNumber, 4, false, false);

            // The Subject group takes the nine subject fields, each with the value 3. Only
            // SubjectNation passes true as its third argument.
            FormGroup grp = frm.AddGroup("Subject");
            grp.AddField(FieldId_References_SubjectType, 3, false, false);
            grp.AddField(FieldId_References_SubjectProductMedia, 3, false, false);
            grp.AddField(FieldId_References_SubjectScale, 3, false, false);
            grp.AddField(FieldId_References_SubjectNation, 3, true, false);
            grp.AddField(FieldId_References_SubjectRealManufacturer, 3, false, false);
            grp.AddField(FieldId_References_SubjectTypeNo, 3, false, false);
            grp.AddField(FieldId_References_SubjectName, 3, false, false);
            grp.AddField(FieldId_References_SubjectProductManufacturer, 3, false, false);
            grp.AddField(FieldId_References_SubjectProductNo, 3, false, false);

            // Each rule names one of the calculated show-flag fields and passes true,
            // UnavailableStyle.Removed and true. For example, a ReferenceType row whose first flag
            // field is set gives ShowWebLink that flag's value, and the Weblink and Description
            // rules both depend on that one flag.
            frm.FieldAvailabilityRules.Register(FieldId_References_Weblink,
              new FieldAvailabilityRule(toTable.GetTableField(FieldId_References_ReferenceTypeLookupShowWebLink),
              true, UnavailableStyle.Removed, true));
            frm.FieldAvailabilityRules.Register(FieldId_References_Description,
              new FieldAvailabilityRule(toTable.GetTableField(FieldId_References_ReferenceTypeLookupShowWebLink),
              true, UnavailableStyle.Removed, true));

            // Publisher, Publication, PublicationDate and PageNumber all depend on
            // ShowPublicationFields, which comes from the check-box table's second flag field.
            frm.FieldAvailabilityRules.Register(FieldId_References_Publisher,
              new FieldAvailabilityRule(toTable.GetTableField(FieldId_References_ReferenceTypeLookupShowPublicationFields),
              true, UnavailableStyle.Removed, true));
            frm.FieldAvailabilityRules.Register(FieldId_References_Publication,
              new FieldAvailabilityRule(toTable.GetTableField(FieldId_References_ReferenceTypeLookupShowPublicationFields),
              true, UnavailableStyle.Removed, true));
            frm.FieldAvailabilityRules.Register(FieldId_References_PublicationDate,
              new FieldAvailabilityRule(toTable.GetTableField(FieldId_References_ReferenceTypeLookupShowPublicationFields),
              true, UnavailableStyle.Removed, true));
            frm.FieldAvailabilityRules.Register(FieldId_References_PageNumber,
              new FieldAvailabilityRule(toTable.GetTableField(FieldId_References_ReferenceTypeLookupShowPublicationFields),
              true, UnavailableStyle.Removed, true));

            // IssueNumber has its own flag, ShowIssueNumber, which comes from the third flag
            // field. Unlike the other publication fields, it is not tied to ShowPublicationFields.
            frm.FieldAvailabilityRules.Register(FieldId_References_IssueNumber,
              new FieldAvailabilityRule(toTable.GetTableField(FieldId_References_ReferenceTypeLookupShowIssueNumber),
              true, UnavailableStyle.Removed, true));

            // Saved after all seven rules are registered, so the stored form includes them.
            toTable.AssociatedStorage.SaveForm(frm);
        }
        #endregion

        #region field IDs - collectable items
        /// <summary>
        /// The Product Manufacturers table unique ID.
        /// </summary>
        public static readonly Guid TableId_ProductManufacturers = new Guid("e0e2966c-8454-4a87-94bf-e81adb9cf5a0");

        /// <summary>
        /// The Product Media table unique ID.
        /// </summary>
        public static readonly Guid TableId_ProductMedia = new Guid("4e902cf4-2b52-46e3-8794-f12206e72bf8");

        /// <summary>
        /// The Types table unique ID.
        /// </summary>
        public static readonly Guid TableId_ModelTypes = new Guid("acfb41d9-de74-4a14-8baa-b638e16ad01b");

        /// <summary>
        /// The Nations table unique ID.
        /// </summary>
        public static readonly Guid TableId_Nations = new Guid("eed639b1-8bed-4355-ba79-cc011bddf69b");

        /// <summary>
        /// The Real Manufacturers table unique ID.
        /// </summary>
        public static readonly Guid TableId_RealManufacturers = new Guid("8fac0269-8278-444e-981b-f1ebba6c3c5b");

        /// <summary>
        /// The Scales table unique ID.
        /// </summary>
        public static readonly Guid TableId_Scales = new Guid("a30dcee3-f09b-45bf-90f7-139d5f031dc8");

        /// <summary>
        /// Product Manufacturer description field unique ID.
        /// </summary>
        public static readonly Guid FieldId_ProductManufacturer_Description = new Guid("5618b7a2-cf31-4204-aac0-154d6badfb88");

        /// <summary>
        /// Media description field unique ID.
        /// </summary>
        public static readonly Guid FieldId_ProductMedia_Description = new Guid("b879d745-28f4-4a5f-bb6a-598521d7a337");

        /// <summary>
        /// Type description field unique ID.
        /// </summary>
        public static readonly Guid FieldId_ModelType_Description = new Guid("a85d9bdf-e32f-45ff-b783-159f59f10edb");

        /// <summary>
        /// Nation description field unique ID.
        /// </summary>
        public static readonly Guid FieldId_Nation_Description = new Guid("2dbb708a-81d1-4f3c-87ea-a704c14d3283");

        /// <summary>
        /// Real manufacturer description field unique ID.
        /// </summary>
        public static readonly Guid FieldId_RealManufacturer_Description = new Guid("eb006fbd-3dec-4b32-91b1-9441b9c144a2");

        /// <summary>
        /// Scale description field unique ID.
        /// </summary>
        public static readonly Guid FieldId_Scale_Description = new Guid("e294959c-6e99-421c-b3d1-29a444caf9ae");
        #endregion

        #region field IDs - items
        /// <summary>
        /// Items ("Models") table unique ID.
        /// </summary>
        public static readonly Guid TableId_Models = new Guid("fb9f67b9-9ca0-45d9-8b87-24e2a19c839c");
        /// <summary>
        /// Item ("Model") table type unique ID.
        /// </summary>
        public static readonly Guid FieldId_Models_Type = new Guid("f4ef887d-6034-41fc-b46e-d17094618ccf");
        /// <summary>
        /// Item ("Model") table nation unique ID.
        /// </summary>
        public static readonly Guid FieldId_Models_Nation = new Guid("9b879ebe-d06e-450f-b982-82375094242c");
        /// <summary>
        /// Item ("Model") real manufacturer unique ID.
        /// </summary>
        public static readonly Guid FieldId_Models_RealManufacturer = new Guid("0bae1762-2e4a-4e94-a2ac-2deaf5cdc046");
        /// <summary>
        /// Item ("Model") type no. unique ID.
        /// </summary>
        public static readonly Guid FieldId_Models_TypeNo = new Guid("9575f7bc-fa46-4ee6-b59e-f8711c95a9d4");
        /// <summary>
        /// Item ("Model") name unique ID.
        /// </summary>
        public static readonly Guid FieldId_Models_Name = new Guid("b61c0e0b-ad3e-4c0d-9a2a-2d08d09d7240");
        /// <summary>
        /// Item ("Model") product manufacturer unique ID.
        /// </summary>
        public static readonly Guid FieldId_Models_ProductManufacturer = new Guid("b2c3839a-1a39-45c7-8750-dcac4882f88a");
        /// <summary>
        /// Item ("Model") product no. unique ID.
        /// </summary>
        public static readonly Guid FieldId_Models_ProductNo = new Guid("b32bfd83-25ef-4079-885e-c207e151446b");
        /// <summary>
        /// Item ("Model") product media unique ID.
        /// </summary>
        public static readonly Guid FieldId_Models_ProductMedia = new Guid("326ee412-a8a9-45c9-a646-c8ec22ec254d");
        /// <summary>
        /// Item ("Model") scale unique ID.
        /// </summary>
        public static readonly Guid FieldId_Models_Scale = new Guid("87ee1316-672a-4536-853d-671c3639913d");
        /// <summary>
        /// Item ("Model") notes field unique ID.
        /// </summary>
        public static readonly Guid FieldId_Models_Notes = new Guid("6269ae5a-7d39-4cec-9187-97fc6b5e3d33");
        /// <summary>
        /// Item ("Model") notes flag field unique ID.
        /// </summary>
        public static readonly Guid FieldId_Models_NotesFlag = new Guid("6e0eac31-54dc-4ea2-b7a0-109151cbaf6c");
        #endregion

        #region field IDs - references
        /// <summary>
        /// References table unique ID.
        /// </summary>
        public static readonly Guid TableId_References = new Guid("691dd21a-7257-43c2-b4fb-6174be42efbb");

        /// <summary>
        /// Reference type field unique ID.
        /// </summary>
        public static readonly Guid FieldId_References_ReferenceType = new Guid("9b7bf253-ad15-4dfd-bff8-d056a75e81b7");
        /// <summary>
        /// Web link field unique ID.
        /// </summary>
        public static readonly Guid FieldId_References_Weblink = new Guid("669009b5-a4bf-4f28-a147-80f0022be2a5");
        /// <summary>
        /// Description field unique ID.
        /// </summary>
        public static readonly Guid FieldId_References_Description = new Guid("393f47cc-7913-43ba-bbd7-d70f64007f6d");
        /// <summary>
        /// Publisher field unique ID.
        /// </summary>
        public static readonly Guid FieldId_References_Publisher = new Guid("f2b55e6a-431d-417a-8c98-d0d475f461db");
        /// <summary>
        /// Publication field unique ID.
        /// </summary>
        public static readonly Guid FieldId_References_Publication = new Guid("fbeb0616-bd8a-449e-b2cc-0736a37eb804");
        /// <summary>
        /// Publication date field unique ID.
        /// </summary>
        public static readonly Guid FieldId_References_PublicationDate = new Guid("b698c743-c3f7-4a86-be8a-ec919ae54f7c");
        /// <summary>
        /// Issue number field unique ID.
        /// </summary>
        public static readonly Guid FieldId_References_IssueNumber = new Guid("c0bbc7bc-4899-4128-abfc-145350a00177");
        /// <summary>
        /// Page number field unique ID.
        /// </summary>
        public static readonly Guid FieldId_References_PageNumber = new Guid("1082473c-e215-4e3c-a35c-8226be94f320");
        /// <summary>
        /// Publication location field unique ID.
        /// </summary>
        public static readonly Guid FieldId_References_PublicationLocation = new Guid("f5aca269-f70a-49ad-8d36-d142b2869dd6");
        /// <summary>
        /// Reference type lookup ("showWebLink") field unique ID.
        /// </summary>
        public static readonly Guid FieldId_References_ReferenceTypeLookupShowWebLink = new Guid("b66fc9ad-64b2-45f3-a7ec-2e4ffd95b245");
        /// <summary>
        /// Reference type lookup ("showPublicationFields") field unique ID.
        /// </summary>
        public static readonly Guid FieldId_References_ReferenceTypeLookupShowPublicationFields = new Guid("e964a18c-8a85-43fa-9f9e-3e8ed43bc6c0");
        /// <summary>
        /// Reference type lookup ("showIssueNumber") field unique ID.
        /// </summary>
        public static readonly Guid FieldId_References_ReferenceTypeLookupShowIssueNumber = new Guid("93700e97-06c9-4468-bc3a-b9b43245be2c");
        /// <summary>
        /// Subject type field unique ID.
        /// </summary>
        public static readonly Guid FieldId_References_SubjectType = new Guid("1223cdff-be04-4922-b03d-1c2f3fe3fdc2");
        /// <summary>
        /// Subject nation field unique ID.
        /// </summary>
        public static readonly Guid FieldId_References_SubjectNation = new Guid("b6b0adec-66b2-4656-aea9-88c16cf53a98");
        /// <summary>
        /// Subject real manufacturer field unique ID.
        /// </summary>
        public static readonly Guid FieldId_References_SubjectRealManufacturer = new Guid("34406a2b-db01-470f-be7e-abee07de363f");
        /// <summary>
        /// Subject type no. field unique ID.
        /// </summary>
        public static readonly Guid FieldId_References_SubjectTypeNo = new Guid("e4361cf8-e91b-4b06-8639-76eec3ed3e2a");
        /// <summary>
        /// Subject name field unique ID.
        /// </summary>
        public static readonly Guid FieldId_References_SubjectName = new Guid("8170cc2f-ad41-4d94-9112-9dc3f38dc9aa");
        /// <summary>
        /// Subject product manufacturer field unique ID.
        /// </summary>
        public static readonly Guid FieldId_References_SubjectProductManufacturer = new Guid("40bab8ee-0bf7-48a7-b734-698c8cb9ecf1");
        /// <summary>
        /// Subject product no. field unique ID.
        /// </summary>
        public static readonly Guid FieldId_References_SubjectProductNo = new Guid("701d0c23-ed89-4f40-8dd2-585fdbda37c8");
        /// <summary>
        /// Subject product media field unique ID.
        /// </summary>
        public static readonly Guid FieldId_References_SubjectProductMedia = new Guid("1519b327-bd40-4c36-9c6b-71127154aa35");
        /// <summary>
        /// Subject scale field unique ID.
        /// </summary>
        public static readonly Guid FieldId_References_SubjectScale = new Guid("ac7cfcbc-9613-43b1-9371-aac75a980a33");
        #endregion
    }
}
