/*
 * Builds the shared part of a collection-style database template around one collection-items table
 * that a subclass supplies. AddStandardDatabaseComponents creates the Locations, Trader Types and
 * Traders tables. It then has SampleTableBuilder and SampleDatabaseBuilder build the
 * acquisition-type and status tables, and adds lookup, reference and calculated fields to the
 * collection table. AddStandardViews, AddStandardFormRules and AddSpecialRows find those tables
 * and fields again through the static reserved GUIDs, so they need that method to have run first
 * on the same database. One chain runs through several methods: the self-reference "with" field
 * feeds a hidden not-blank indicator, which feeds a hidden conditional reference to a special
 * Locations row that AddSpecialRows creates, and AddStandardFormRules makes that the default for
 * Location.
 */
using System;
using System.Linq;
using CymeNex;
using CymeNex.Database;
using CymeNex.Database.FieldDefinitions;
using CymeNex.Database.FieldDefinitions.Calculated;
using CymeNex.DataEntry;
using CymeNex.Design.Form;
using CymeNex.Design.View;
using Support;

namespace CymeNex.DatabaseTemplate.Base
{
    /// <summary>
    /// The class is abstract, so a subclass passes its collection-items table id to the constructor
    /// and calls the protected Add methods with its own table and form. Nothing in this class calls
    /// those methods, so the subclass decides the order. AddStandardDatabaseComponents has to come
    /// before AddStandardViews, AddStandardFormRules and AddSpecialRows, because those look up the
    /// tables and fields it creates.
    /// </summary>
    public abstract class DatabaseTemplate_Collection_Base : DatabaseTemplate
    {

        /// <summary>
        /// Assigned only in the constructor and exposed without a setter, so it keeps the value
        /// given at construction for the life of the template object.
        /// </summary>
        private System.Guid _collectionItemTableId;

        /// <summary>
        /// The class is abstract, so this constructor only runs as part of a subclass constructor.
        /// The id is stored as given, with no check.
        /// </summary>
        public DatabaseTemplate_Collection_Base(System.Guid collectionItemTableId)
        {
            _collectionItemTableId = collectionItemTableId;
        }

        /// <summary>
        /// Read-only access to the table id passed to the constructor.
        /// </summary>
        public System.Guid CollectionItemTableId
        {
            get
            {
                return _collectionItemTableId;
            }
        }

        #region Reserved GUIDs

        /// <summary>
        /// Several reserved ids are aliases of ids owned by SampleDatabaseBuilder and
        /// SampleTableBuilder. So the status table and the acquisition-type table that those
        /// builders create inside AddStandardDatabaseComponents are the same tables this class
        /// calls Status and AcquisitionType, and every lookup into them uses the builders' own ids.
        /// </summary>
        public static readonly System.Guid TableId_Status = SampleDatabaseBuilder.MainTableId;
        /// <summary>
        /// The literal GUIDs are passed straight to table, field and row creation, and later code
        /// finds the same objects by the same constants. Creation and lookup must therefore always
        /// name one and the same static field, or the lookup misses the object.
        /// </summary>
        public static readonly System.Guid TableId_Locations = new System.Guid("da8bda78-81fa-11e5-832b-cbf14c317cfb");
        public static readonly System.Guid TableId_AcquisitionType = SampleTableBuilder.SampleTableId;
        public static readonly System.Guid TableId_TraderTypes = new System.Guid("1f0eb7b8-85f9-11e5-82ca-e359e28974c8");
        public static readonly System.Guid TableId_Traders = new System.Guid("2840d141-7ec8-11e5-9c59-977288baeb3b");
        public static readonly System.Guid TableId_AccessoryTypes = new System.Guid("0800d12e-f6d5-11e5-90f3-3390cdc78b3a");

        /// <summary>
        /// Ids of fields on the collection-items table. AddStandardDatabaseComponents gives most of
        /// them plain, lookup or reference definitions. The Lookup ids get CalculatedReferenceField
        /// definitions that copy a flag through a Location, Status or AcquisitionType reference.
        /// </summary>
        public static readonly System.Guid FieldId_CollectionItems_Location = new System.Guid("e277c95e-8603-11e5-aea1-6b181317ecd1");
        public static readonly System.Guid FieldId_CollectionItems_LocationLookupWithCollectionItem = new System.Guid("e6bb42ee-8603-11e5-9b5c-dbd36c8b271e");
        public static readonly System.Guid FieldId_CollectionItems_LocationNumber = new System.Guid("0f76db40-7db5-11e5-bc34-0322421ac482");
        /// <summary>
        /// Id of the self-reference field: it points from one collection item to another row of the
        /// same table. Both SumChildren fields and the hidden not-blank indicator are built on it,
        /// and AddSpecialRows reads its name.
        /// </summary>
        public static readonly System.Guid FieldId_CollectionItems_WithCollectionItemId = new System.Guid("cb60f196-85fb-11e5-9e3c-1b6566e6e360");
        /// <summary>
        /// The status reference on a collection item. AddStandardViews groups every view on this
        /// field, and GetStatusViewKey formats this id into each registered view name.
        /// </summary>
        public static readonly System.Guid FieldId_CollectionItems_Status = new System.Guid("3307fb40-7db5-11e5-9b2c-6b37799f3398");
        public static readonly System.Guid FieldId_CollectionItems_StatusLookupAllowAcquisitionFields = new System.Guid("ce4ec94c-85fb-11e5-be36-6725124c513e");
        public static readonly System.Guid FieldId_CollectionItems_StatusLookupAllowDisposalFields = new System.Guid("3b7205c2-7db5-11e5-bd9e-e312a09b0c91");
        public static readonly System.Guid FieldId_CollectionItems_StatusLookupAllowDisposalTraderFields = new System.Guid("206730ec-8587-11e5-abb7-9f73c2c6f2dc");
        public static readonly System.Guid FieldId_CollectionItems_StatusLookupAllowDisposalCashValueFields = new System.Guid("71bc15d0-7db5-11e5-840c-d7f0a657091a");
        public static readonly System.Guid FieldId_CollectionItems_StatusLookupConfirmAdditions = new System.Guid("d563a0bc-7db5-11e5-a7dc-6789c506a72c");
        public static readonly System.Guid FieldId_CollectionItems_DateProductIssued = new System.Guid("be3b6c65-7db5-11e5-8d99-dbeb8f7c3549");
        public static readonly System.Guid FieldId_CollectionItems_OriginalRetailValue = new System.Guid("684e00ac-7db5-11e5-ab3b-4fc812366927");
        public static readonly System.Guid FieldId_CollectionItems_CurrentMarketValue = new System.Guid("0155302c-7db5-11e5-8756-47e06cd9a8ad");
        public static readonly System.Guid FieldId_CollectionItems_AcquisitionType = new System.Guid("daf6150c-7db5-11e5-9ce1-d396996a4262");
        public static readonly System.Guid FieldId_CollectionItems_AcquisitionTypeLookupAllowCashValueFields = new System.Guid("1b302844-80c7-11e5-8034-dfd81e7ec7b7");
        public static readonly System.Guid FieldId_CollectionItems_DateAcquired = new System.Guid("1e23e56a-7db5-11e5-8cb5-3fe4e5c8f400");
        public static readonly System.Guid FieldId_CollectionItems_AcquiredFromTrader = new System.Guid("5ebbfed0-7db5-11e5-bc2c-a762124875db");
        public static readonly System.Guid FieldId_CollectionItems_AmountPaid = new System.Guid("93002b9c-7db5-11e5-8bfb-a3f622d5c0f7");
        public static readonly System.Guid FieldId_CollectionItems_ShippingPaidAcquisition = new System.Guid("4dda84da-7db9-11e5-b2a1-e74431281a15");
        public static readonly System.Guid FieldId_CollectionItems_DisposedDate = new System.Guid("45f2d3a2-7db5-11e5-8c63-4b8ddf18bb2c");
        public static readonly System.Guid FieldId_CollectionItems_DisposedToTrader = new System.Guid("08d3b15e-7db5-11e5-ba4c-6f5ffc6fadc1");
        public static readonly System.Guid FieldId_CollectionItems_AmountReceived = new System.Guid("3505e86a-ab87-11e5-826a-334868215803");
        public static readonly System.Guid FieldId_CollectionItems_ShippingPaidDisposal = new System.Guid("34ac5d1c-ab87-11e5-b7ba-0f81c430ad32");
        /// <summary>
        /// The _With, _Box, TotalPaid, NetReceived and YearIssued ids get calculated definitions
        /// whose inputs are other collection fields. That is why AddStandardDatabaseComponents adds
        /// them only after the fields they read.
        /// </summary>
        public static readonly System.Guid FieldId_CollectionItems_CurrentMarketValue_With = new System.Guid("a57a18a0-a544-11e5-ae7e-334d38787da7");
        public static readonly System.Guid FieldId_CollectionItems_CurrentMarketValue_Box = new System.Guid("1b638c9c-a544-11e5-8417-83cad81ce1c4");
        public static readonly System.Guid FieldId_CollectionItems_YearIssued = new System.Guid("3b422b8c-a544-11e5-afff-b7587b458f39");
        public static readonly System.Guid FieldId_CollectionItems_TotalPaid = new System.Guid("2d8199ea-86fe-11e5-ac3f-4f08c533b73c");
        public static readonly System.Guid FieldId_CollectionItems_NetReceived = new System.Guid("0189f4ca-ab4b-11e5-85ba-c36467449ff3");
        public static readonly System.Guid FieldId_CollectionItems_TotalPaid_With = new System.Guid("6f225726-86ff-11e5-8fd4-e30f1901b242");
        public static readonly System.Guid FieldId_CollectionItems_TotalPaid_Box = new System.Guid("6fd57428-86ff-11e5-9194-3309bd59ca48");
        /// <summary>
        /// The two hidden ids carry the calculated values behind the Location default rule. The
        /// not-blank indicator on the self-reference is built first, and the conditional reference
        /// then reads it.
        /// </summary>
        public static readonly System.Guid FieldId_CollectionItems_WithItemIsFilled_Hidden = new System.Guid("c481a8bc-c02c-11e5-8445-4b96da4ae284");
        public static readonly System.Guid FieldId_CollectionItems_LocationDefault_Hidden = new System.Guid("51917e18-80c8-11e5-9616-3344625eda3b");
        public static readonly System.Guid FieldId_CollectionItems_AccessoryType = new System.Guid("0e2b9fb2-f6d5-11e5-83c0-1174bdeca6e7");
        public static readonly System.Guid FieldId_CollectionItems_DateStarted = new System.Guid("cdbfeca4-f6ef-11e5-a52d-afd7ab27b9f7");
        public static readonly System.Guid FieldId_CollectionItems_Built = new System.Guid("12ab94ec-f50e-11e5-a1f9-6b2048e37f9a");
        public static readonly System.Guid FieldId_CollectionItems_DateFinished = new System.Guid("15519034-f6ef-11e5-a2a5-07f563b4c260");

        /// <summary>
        /// The status field ids map onto SampleDatabaseBuilder's fields. The description maps to
        /// its auto-number field, the sort order to its number field, and the five flags to its
        /// flag fields A to E, in the order they are declared here.
        /// </summary>
        public static readonly System.Guid FieldId_Status_Description = SampleDatabaseBuilder.AutoNumberFieldId;
        public static readonly System.Guid FieldId_Status_SortOrder = SampleDatabaseBuilder.NumberFieldId;
        public static readonly System.Guid FieldId_Status_AllowAcquisitionFields = SampleDatabaseBuilder.FlagAFieldId;
        public static readonly System.Guid FieldId_Status_AllowDisposalFields = SampleDatabaseBuilder.FlagBFieldId;
        public static readonly System.Guid FieldId_Status_AllowDisposalTraderFields = SampleDatabaseBuilder.FlagCFieldId;
        public static readonly System.Guid FieldId_Status_AllowDisposalCashValueFields = SampleDatabaseBuilder.FlagDFieldId;
        public static readonly System.Guid FieldId_Status_ConfirmAdditions = SampleDatabaseBuilder.FlagEFieldId;

        /// <summary>
        /// The Description field comes with the Locations table from CreateTableWithRows. The
        /// WithCollectionItem checkbox is added separately later in AddStandardDatabaseComponents,
        /// after the sample builders have run.
        /// </summary>
        public static readonly System.Guid FieldId_Location_Description = new System.Guid("dd3adc24-80a9-11e5-861f-43ec9ee1879b");
        public static readonly System.Guid FieldId_Location_WithCollectionItem = new System.Guid("da927fd0-813f-11e5-8aa4-0f8fe55842b6");

        /// <summary>
        /// The acquisition-type fields are SampleTableBuilder's name and active fields. The active
        /// field serves as the switch that the form rules use for the acquisition cash fields.
        /// </summary>
        public static readonly System.Guid FieldId_AcquisitionType_Description = SampleTableBuilder.NameFieldId;
        public static readonly System.Guid FieldId_AcquisitionType_AllowCashValueFields = SampleTableBuilder.ActiveFieldId;

        public static readonly System.Guid FieldId_TraderType_Description = new System.Guid("2fd76b32-85f9-11e5-9702-1f174c727fe0");

        /// <summary>
        /// Fields of the Traders table, all created in the Traders block of
        /// AddStandardDatabaseComponents. The Name field is also what the acquired-from and
        /// disposed-to lookups display.
        /// </summary>
        public static readonly System.Guid FieldId_Trader_TraderType = new System.Guid("282620b4-7ec8-11e5-8631-871ab12fdd52");
        public static readonly System.Guid FieldId_Trader_Name = new System.Guid("6fc38014-7ec8-11e5-87e8-732f63e96890");
        public static readonly System.Guid FieldId_Trader_WebSite = new System.Guid("29b80a8a-7ec8-11e5-a3f2-af2c2fd62eac");
        public static readonly System.Guid FieldId_Trader_Email = new System.Guid("41b22b3e-7ec8-11e5-8ca0-67c46c6f8e2d");
        public static readonly System.Guid FieldId_Trader_Phone = new System.Guid("2bc0bb60-7ec8-11e5-8695-97a255e9916a");
        public static readonly System.Guid FieldId_Trader_Fax = new System.Guid("59523300-7ec8-11e5-8639-0f0b5b83c3d0");
        public static readonly System.Guid FieldId_Trader_Address = new System.Guid("7a7d9e78-7ec8-11e5-8562-c7ee98b48357");

        public static readonly System.Guid FieldId_AccessoryType_Description = new System.Guid("fd01d6d6-f6c1-11e5-85a8-c30dcf26b1f9");

        /// <summary>
        /// Fixed id of the special Locations row that AddSpecialRows creates. The hidden
        /// LocationDefault_Hidden definition names the same id, so the two must use this one
        /// constant.
        /// </summary>
        public static readonly System.Guid RowId_Location_WithCollectionItem = new System.Guid("a046aa88-80c7-11e5-92e0-b79f8dd829b4");

        #endregion

        /// <summary>
        /// Adds every table and field of the template to the database that owns
        /// tableCollectionItems. withCollectionItemTerm is spliced into many field names and
        /// descriptions and passed as the name of the self-reference field. sampleLocationData goes
        /// to CreateTableWithRows as the Locations rows. The order of the blocks matters: each
        /// FindField or GetTableField call reads a table or field created earlier in this method.
        /// The Traders lookup needs Trader Types, the flag lookups need the sample builders'
        /// tables, and each calculated field needs its inputs, so moving a block above one it
        /// depends on breaks the lookup.
        /// </summary>
        protected void AddStandardDatabaseComponents(Table tableCollectionItems, string withCollectionItemTerm, string[] sampleLocationData)
        {

            // All later work goes through this DatabaseContext, so the collection-items table must
            // already belong to a database when the method is called.
            DatabaseContext databaseCurrent = tableCollectionItems.ParentDatabase;
            // A database-wide setting, switched on here for every subclass that uses this method.
            databaseCurrent.Settings.HandleImageOrientation = true;

            #region Database_Structure_Locations

            //Location table
            TableBuilder.CreateTableWithRows(
                    databaseCurrent,
                    TableId_Locations,
                    KitBase.Resources.DatabaseTemplateString_Table_Locations__Plural,
                    FieldId_Location_Description, KitBase.Resources.DatabaseTemplateString_Field_Locations__Description,
                    KitBase.Resources.DatabaseTemplateString_Table_Locations__IconResourceName,
                    sampleLocationData);

            #endregion
            #region Database_Structure_Trader Types

            //Trader Type table
            TableBuilder.CreateTableWithRows(
                databaseCurrent,
                TableId_TraderTypes,
                KitBase.Resources.DatabaseTemplateString_Table_TraderTypes__Plural,
                FieldId_TraderType_Description, KitBase.Resources.DatabaseTemplateString_Field_TraderTypes__Description,
                KitBase.Resources.DatabaseTemplateString_Table_TraderTypes__IconResourceName,
                new string[] { KitBase.Resources.DatabaseTemplateString_Table_TraderTypes__SampleData_Retailer, KitBase.Resources.DatabaseTemplateString_Table_TraderTypes__SampleData_Trader });

            #endregion
            #region Database_Structure_Traders

            //Traders table
            Table tableTraders = databaseCurrent.GetOrAddTable(TableId_Traders);
            // Traders has seven fields, a lookup, a view and a form. So unlike Locations and
            // Trader Types it is assembled step by step with GetOrAddTable and separate field
            // calls.
            tableTraders.AddNameUpdate(KitBase.Resources.DatabaseTemplateString_Table_Traders__Plural);
            // The associated data is read, changed and written back in that order. Without the
            // final SetSyncContext, the icon set on Layout would not be stored.
            ViewSettings tableTradersAssociatedData = tableTraders.AssociatedStorage.Storage.GetSyncContext();
            tableTradersAssociatedData.Layout = KitBase.Resources.DatabaseTemplateString_Table_Traders__IconResourceName;
            tableTraders.AssociatedStorage.Storage.SetSyncContext(tableTradersAssociatedData);

            // Trader Types must already exist here, which the block order above ensures. The
            // lookup is Mandatory, displays the trader-type description field, and gets an empty
            // string as its field description.
            TableBuilder.AddLookupField(databaseCurrent, tableTraders, FieldId_Trader_TraderType, TableId_TraderTypes, FieldId_TraderType_Description,
                KitBase.Resources.DatabaseTemplateString_Field_TraderTypes__Description, "", FieldDefinitionOptions.Mandatory);
            // Mandatory and Unique are combined bitwise into one options value. This Name field is
            // the display field that the acquired-from and disposed-to trader lookups on the
            // collection table use later in the method.
            TableBuilder.AddField2(tableTraders, FieldId_Trader_Name,
                new FieldDefinition_Text(FieldDefinitionOptions.Mandatory | FieldDefinitionOptions.Unique),
                    KitBase.Resources.DatabaseTemplateString_Field_Traders__Name, KitBase.Resources.DatabaseTemplateString_Field_Traders__Name__Description);
            // Only WebSite carries the Hyperlink option. Email, phone and fax are plain text
            // fields, and address uses a memo definition.
            TableBuilder.AddField2(tableTraders, FieldId_Trader_WebSite, 
                new FieldDefinition_Text(FieldDefinitionOptions.Hyperlink),
                    KitBase.Resources.DatabaseTemplateString_Field_Traders__WebSite, KitBase.Resources.DatabaseTemplateString_Field_Traders__WebSite__Description);
            TableBuilder.AddField2(tableTraders, FieldId_Trader_Email, new FieldDefinition_Text(),
                    KitBase.Resources.DatabaseTemplateString_Field_Traders__Email, KitBase.Resources.DatabaseTemplateString_Field_Traders__Email__Description);
            TableBuilder.AddField2(tableTraders, FieldId_Trader_Phone, new FieldDefinition_Text(),
                    KitBase.Resources.DatabaseTemplateString_Field_Traders__Phone, KitBase.Resources.DatabaseTemplateString_Field_Traders__Phone__Description);
            TableBuilder.AddField2(tableTraders, FieldId_Trader_Fax, new FieldDefinition_Text(),
                    KitBase.Resources.DatabaseTemplateString_Field_Traders__Fax, KitBase.Resources.DatabaseTemplateString_Field_Traders__Fax__Description);
            // Address is the one memo field. It is left out of the main view below and appears
            // only in its own form group.
            TableBuilder.AddField2(tableTraders, FieldId_Trader_Address, new FieldDefinition_Memo(),
                    KitBase.Resources.DatabaseTemplateString_Field_Traders__Address, KitBase.Resources.DatabaseTemplateString_Field_Traders__Address__Description);

            // The main view lists six of the seven trader fields in the order the fields were
            // added, each column created with true.
            View traderViewMain = new View(tableTraders);
            traderViewMain.Name = KitBase.Resources.DatabaseTemplateString_View_Main;
            traderViewMain.AddColumn(new ViewColumn(tableTraders.GetTableField(FieldId_Trader_TraderType), true));
            traderViewMain.AddColumn(new ViewColumn(tableTraders.GetTableField(FieldId_Trader_Name), true));
            traderViewMain.AddColumn(new ViewColumn(tableTraders.GetTableField(FieldId_Trader_WebSite), true));
            traderViewMain.AddColumn(new ViewColumn(tableTraders.GetTableField(FieldId_Trader_Email), true));
            traderViewMain.AddColumn(new ViewColumn(tableTraders.GetTableField(FieldId_Trader_Phone), true));
            traderViewMain.AddColumn(new ViewColumn(tableTraders.GetTableField(FieldId_Trader_Fax), true));
            // The view is written to the table's associated storage before its Id is registered by
            // name. SetIdByName and Group both use the separator resource as the name here, while
            // the collection table's views are registered with GetStatusViewKey names.
            tableTraders.AssociatedStorage.WriteView(traderViewMain);
            tableTraders.AssociatedStorage.SetIdByName(KitBase.Resources.DatabaseTemplateString_ViewKey_Separator, traderViewMain.Id);
            tableTraders.AssociatedStorage.Group = KitBase.Resources.DatabaseTemplateString_ViewKey_Separator;

            // The numeric arguments pair up to 12 in this form (3 + 9, 6 + 6, 6 + 6), and Address
            // alone takes 12 in its own group.
            Form traderFormMain = new Form(tableTraders);
            traderFormMain.AddField(FieldId_Trader_TraderType, 3, false, true);
            traderFormMain.AddField(FieldId_Trader_Name, 9, false, true);
            traderFormMain.AddField(FieldId_Trader_WebSite, 6, false, true);
            traderFormMain.AddField(FieldId_Trader_Email, 6, false, true);
            traderFormMain.AddField(FieldId_Trader_Phone, 6, false, true);
            traderFormMain.AddField(FieldId_Trader_Fax, 6, false, true);
            // AddGroup returns the new group, so Address is added to that group and not to the
            // form's top level.
            traderFormMain.AddGroup(KitBase.Resources.DatabaseTemplateString_Field_Traders__Address).AddField(FieldId_Trader_Address, 12, false, true);
            // The form is saved only after all its fields and the Address group are in place.
            tableTraders.AssociatedStorage.SaveForm(traderFormMain);

            #endregion
            #region Database_Structure_Acquisition Types and Status

            // The two builders must run before the rest of the method. The
            // CalculatedReferenceField definitions below look up the builders' flag fields with
            // FindField, and the status and acquisition-type reference fields point at the tables
            // the builders create.
            SampleTableBuilder acquisitionTypes = new SampleTableBuilder();
            // BuildSampleTable creates the table that TableId_AcquisitionType aliases. The
            // acquisition-type lookup reads its name field, and the allow-cash calculated field
            // reads its active field through that lookup.
            acquisitionTypes.BuildSampleTable(databaseCurrent);
            // The status table comes from this builder. Its five flag fields are what the four
            // status CalculatedReferenceField definitions copy through the status composite
            // reference. The composite reference also uses the builder's number field as
            // FieldId_Status_SortOrder.
            SampleDatabaseBuilder status = new SampleDatabaseBuilder();
            // Everything after this call adds fields to Locations and the collection table, and
            // each calculated field needs its inputs to exist already. CurrentMarketValue_Box adds
            // CurrentMarketValue to CurrentMarketValue_With, which is a SumChildren over the
            // self-reference. Likewise TotalPaid_With sums TotalPaid, and TotalPaid_Box adds
            // TotalPaid and TotalPaid_With. If these definitions do as named, an item paid 20.00
            // plus 5.00 shipping has a TotalPaid of 25.00. Two items pointing at it with a
            // TotalPaid of 10.00 each then give a TotalPaid_With of 20.00 and a TotalPaid_Box of
            // 45.00.
            status.CreateSampleSchema(databaseCurrent);

            #endregion

            #region Database_Structure_Item_Locations

            // Add location "With XXXXX" flag
            TableBuilder.AddField2(databaseCurrent.GetTable(TableId_Locations), FieldId_Location_WithCollectionItem,
                new FieldDefinition_CheckBox(),
                KitBase.Resources.DatabaseTemplateString_Field_Locations__With + withCollectionItemTerm + KitBase.Resources.DatabaseTemplateString_Field_Locations__With_Suffix,
                    KitBase.Resources.DatabaseTemplateString_Field_Locations__WithCollectionItem__Description);

            // Location field on collection
            Field fieldLocationGUID = TableBuilder.AddLookupField(databaseCurrent, tableCollectionItems, FieldId_CollectionItems_Location,
                TableId_Locations, FieldId_Location_Description, KitBase.Resources.DatabaseTemplateString_Field_Locations__Description,
                    KitBase.Resources.DatabaseTemplateString_Field_CollectionItems__Location__Description_Part1 +
                    withCollectionItemTerm + KitBase.Resources.DatabaseTemplateString_Field_CollectionItems__Location__Description_Part2 +
                    withCollectionItemTerm + KitBase.Resources.DatabaseTemplateString_Field_CollectionItems__Location__Description_Part3 +
                    withCollectionItemTerm + KitBase.Resources.DatabaseTemplateString_Field_CollectionItems__Location__Description_Part4,
                FieldDefinitionOptions.None);

            // Add location lookup "With XXXXX" allowed
            TableBuilder.AddField2(tableCollectionItems, FieldId_CollectionItems_LocationLookupWithCollectionItem,
                new CalculatedReferenceField(fieldLocationGUID,
                    databaseCurrent.FindField(FieldId_Location_WithCollectionItem)),
                    KitBase.Resources.DatabaseTemplateString_Field_CollectionItems__LocationLookupWithCollectionItem__Name + withCollectionItemTerm + KitBase.Resources.DatabaseTemplateString_Field_Locations__With_Suffix,
                    KitBase.Resources.DatabaseTemplateString_Field_CollectionItems__LocationLookupWithCollectionItem__Description);

            // Add Location Number
            TableBuilder.AddField2(tableCollectionItems, FieldId_CollectionItems_LocationNumber,
                new FieldDefinition_IntegerNonAdditive(),
                    KitBase.Resources.DatabaseTemplateString_Field_CollectionItems__LocationNumber,
                    KitBase.Resources.DatabaseTemplateString_Field_CollectionItems__LocationNumber__Description + withCollectionItemTerm + KitBase.Resources.DatabaseTemplateString_Field_CollectionItems__LocationNumber__Description_Suffix);

            // Add "With XXXXX  item"
            TableBuilder.AddReferenceField(databaseCurrent, tableCollectionItems,
                FieldId_CollectionItems_WithCollectionItemId,
                tableCollectionItems.Id, withCollectionItemTerm,
                KitBase.Resources.DatabaseTemplateString_Field_CollectionItems__WithCollectionItem__Description_Prefix + withCollectionItemTerm + KitBase.Resources.DatabaseTemplateString_Field_CollectionItems__WithCollectionItem__Description_Suffix,
                FieldDefinitionOptions.Mandatory);

            #endregion
            #region Database_Structure_Status

            //Add Status
            Field fieldStatusId = TableBuilder.AddCompositeReferenceField(
                    databaseCurrent,
                    tableCollectionItems, FieldId_CollectionItems_Status, TableId_Status, FieldId_Status_Description, FieldId_Status_SortOrder,
                    KitBase.Resources.DatabaseTemplateString_Table_Status__Singular, KitBase.Resources.DatabaseTemplateString_Field_CollectionItems__Status__Description,
                    FieldDefinitionOptions.Mandatory);

            // Status lookup "Allow acquisition fields"
            TableBuilder.AddField2(tableCollectionItems, FieldId_CollectionItems_StatusLookupAllowAcquisitionFields,
                new CalculatedReferenceField(fieldStatusId, databaseCurrent.FindField(FieldId_Status_AllowAcquisitionFields)),
                    KitBase.Resources.DatabaseTemplateString_Field_CollectionItems__StatusLookupAllowAcquisitionFields__Name, KitBase.Resources.DatabaseTemplateString_Field_CollectionItems__StatusLookupAllowAcquisitionFields__Description);

            // Status lookup "Allow disposal fields"
            TableBuilder.AddField2(tableCollectionItems, FieldId_CollectionItems_StatusLookupAllowDisposalFields,
                new CalculatedReferenceField(fieldStatusId, databaseCurrent.FindField(FieldId_Status_AllowDisposalFields)),
                    KitBase.Resources.DatabaseTemplateString_Field_CollectionItems__StatusAllowDisposalFields__Name, KitBase.Resources.DatabaseTemplateString_Field_CollectionItems__StatusAllowDisposalFields__Description);

            // Status lookup "Allow disposal trader fields"
            TableBuilder.AddField2(tableCollectionItems, FieldId_CollectionItems_StatusLookupAllowDisposalTraderFields,
                new CalculatedReferenceField(fieldStatusId, databaseCurrent.FindField(FieldId_Status_AllowDisposalTraderFields)),
                    KitBase.Resources.DatabaseTemplateString_Field_CollectionItems__StatusAllowDisposalTraderFields__Name, KitBase.Resources.DatabaseTemplateString_Field_CollectionItems__StatusAllowDisposalTraderFields__Description);

            // Status lookup "Allow disposal cash value fields"
            TableBuilder.AddField2(tableCollectionItems, FieldId_CollectionItems_StatusLookupAllowDisposalCashValueFields,
                new CalculatedReferenceField(fieldStatusId, databaseCurrent.FindField(FieldId_Status_AllowDisposalCashValueFields)),
                KitBase.Resources.DatabaseTemplateString_Field_CollectionItems__StatusAllowDisposalCashValueFields__Name, KitBase.Resources.DatabaseTemplateString_Field_CollectionItems__StatusAllowDisposalCashValueFields__Description);

            #endregion
            #region Database_Structure_Collect_Item

            // Add Date of Issue
            TableBuilder.AddField2(tableCollectionItems, FieldId_CollectionItems_DateProductIssued, new FieldDefinition_Date(),
                KitBase.Resources.DatabaseTemplateString_Field_CollectionItems__DateProductIssued, KitBase.Resources.DatabaseTemplateString_Field_CollectionItems__DateProductIssued__Description);

            // Acquisition - Add Release Value 
            TableBuilder.AddField2(tableCollectionItems, FieldId_CollectionItems_OriginalRetailValue, new FieldDefinition_Currency(),
                KitBase.Resources.DatabaseTemplateString_Field_CollectionItems__OriginalRetailValue, KitBase.Resources.DatabaseTemplateString_Field_CollectionItems__OriginalRetailValue__Description);

            // Add Market Value
            TableBuilder.AddField2(tableCollectionItems, FieldId_CollectionItems_CurrentMarketValue, new FieldDefinition_Currency(),
                KitBase.Resources.DatabaseTemplateString_Field_CollectionItems__CurrentMarketValue, KitBase.Resources.DatabaseTemplateString_Field_CollectionItems__CurrentMarketValue__Description);

            #endregion
            #region Database_Structure_Acquisition

            //Add AcquisitionType
            Field fieldAcquisitionTypeId = TableBuilder.AddLookupField(
                databaseCurrent,
                tableCollectionItems,
                FieldId_CollectionItems_AcquisitionType,
                DatabaseTemplate_Collection_Base.TableId_AcquisitionType,
                FieldId_AcquisitionType_Description,
                KitBase.Resources.DatabaseTemplateString_Table_AcquisitionTypes__Singular,
                KitBase.LocalizableResources.DatabaseTemplateLocalizableString_Field_CollectionItems__AcquisitionType,
                FieldDefinitionOptions.None);

            // Acquisition type lookup "Allow cash value fields"
            TableBuilder.AddField2(tableCollectionItems, FieldId_CollectionItems_AcquisitionTypeLookupAllowCashValueFields,
                new CalculatedReferenceField(fieldAcquisitionTypeId, databaseCurrent.FindField(FieldId_AcquisitionType_AllowCashValueFields)), KitBase.Resources.DatabaseTemplateString_Field_CollectionItems__LocationLookupAcquisitionCost__Name, KitBase.Resources.DatabaseTemplateString_Field_CollectionItems__LocationLookupAcquisitionCost__Description);

            // Add AcquisitionDate
            TableBuilder.AddField2(tableCollectionItems, FieldId_CollectionItems_DateAcquired, new FieldDefinition_Date(),
                KitBase.Resources.DatabaseTemplateString_Field_CollectionItems__DateAcquired, KitBase.Resources.DatabaseTemplateString_Field_CollectionItems__DateAcquired__Description);

            // Add AcquisitionTrader 
            TableBuilder.AddLookupField(databaseCurrent,
                tableCollectionItems, FieldId_CollectionItems_AcquiredFromTrader,
                CymeNex.DatabaseTemplate.Base.DatabaseTemplate_Collection_Base.TableId_Traders, CymeNex.DatabaseTemplate.Base.DatabaseTemplate_Collection_Base.FieldId_Trader_Name,
                KitBase.LocalizableResources.DatabaseTemplateString_Table_Traders__Singular,
                KitBase.Resources.DatabaseTemplateString_Field_CollectionItems__AcquiredFromTrader__Description,
                FieldDefinitionOptions.None);

            // Add AcquisitionCostValue
            TableBuilder.AddField2(tableCollectionItems, FieldId_CollectionItems_AmountPaid, new FieldDefinition_Currency(),
                KitBase.Resources.DatabaseTemplateString_Field_CollectionItems__AmountPaid, KitBase.Resources.DatabaseTemplateString_Field_CollectionItems__AmountPaid__Description);

            // Add Acquisition Postage Cost field
            TableBuilder.AddField2(tableCollectionItems, FieldId_CollectionItems_ShippingPaidAcquisition, new FieldDefinition_Currency(),
                KitBase.Resources.DatabaseTemplateString_Field_CollectionItems__ShippingPaidAcquisition, KitBase.Resources.DatabaseTemplateString_Field_CollectionItems__ShippingPaidAcquisition__Description);

            #endregion
            #region Database_Structure_Disposal
            // Add DisposalDate
            TableBuilder.AddField2(tableCollectionItems, FieldId_CollectionItems_DisposedDate,
                new FieldDefinition_Date(),
                KitBase.Resources.DatabaseTemplateString_Field_CollectionItems__DisposedDate, KitBase.Resources.DatabaseTemplateString_Field_CollectionItems__DisposedDate__Description);

            // Add DisposalTrader
            TableBuilder.AddLookupField(databaseCurrent, tableCollectionItems, FieldId_CollectionItems_DisposedToTrader,
                DatabaseTemplate_Collection_Base.TableId_Traders,
                DatabaseTemplate_Collection_Base.FieldId_Trader_Name,
                KitBase.Resources.DatabaseTemplateString_Table_Traders__Singular,
                KitBase.Resources.DatabaseTemplateString_Field_CollectionItems__DisposedToTrader__Description,
                FieldDefinitionOptions.None);

            // Add Disposed amount received
            TableBuilder.AddField2(tableCollectionItems, FieldId_CollectionItems_AmountReceived, new FieldDefinition_Currency(), KitBase.Resources.DatabaseTemplateString_Field_CollectionItems__AmountReceived,
                KitBase.Resources.DatabaseTemplateString_Field_CollectionItems__AmountReceived__Description);

            // Add Disposal Postage Cost
            TableBuilder.AddField2(tableCollectionItems, FieldId_CollectionItems_ShippingPaidDisposal,
                new FieldDefinition_Currency(), KitBase.Resources.DatabaseTemplateString_Field_CollectionItems__ShippingPaidDisposal,
                KitBase.Resources.DatabaseTemplateString_Field_CollectionItems__ShippingPaidDisposal__Description);

            #endregion
            #region Database_Structure_Function

            //Add Formula Current Value
            TableBuilder.AddField2(tableCollectionItems, FieldId_CollectionItems_CurrentMarketValue_With,
                new FieldDefinitionCalculated_SumChildren(
                    tableCollectionItems.GetTableField(FieldId_CollectionItems_WithCollectionItemId),
                       tableCollectionItems.GetTableField(FieldId_CollectionItems_CurrentMarketValue)),
                       KitBase.Resources.DatabaseTemplateString_Field_CollectionItems__CurrentMarketValue__Name + withCollectionItemTerm + KitBase.Resources.DatabaseTemplateString_Field_Locations__WithRecordSuffix,
                       KitBase.Resources.DatabaseTemplateString_Field_CollectionItems__CurrentMarketValue_With__Description);

            // Add "With XXXXX" Box"
            TableBuilder.AddField2(tableCollectionItems, FieldId_CollectionItems_CurrentMarketValue_Box,
                new FieldDefinitionCalculated_CurrencyAdd(
                    tableCollectionItems.GetTableField(FieldId_CollectionItems_CurrentMarketValue),
                    tableCollectionItems.GetTableField(FieldId_CollectionItems_CurrentMarketValue_With)),
                    KitBase.Resources.DatabaseTemplateString_Field_CollectionItems__CurrentMarketValue__N3,
                    KitBase.Resources.DatabaseTemplateString_Field_CollectionItems__CurrentMarketValue__N3_Description + withCollectionItemTerm + KitBase.Resources.DatabaseTemplateString_Field_CollectionItems__CurrentMarketValue__N3_Suffix);

            // Add Formula Year Issued
            TableBuilder.AddField2(tableCollectionItems, FieldId_CollectionItems_YearIssued,
                new YearOfDateCalculated(tableCollectionItems.GetTableField(FieldId_CollectionItems_DateProductIssued)),
                    KitBase.Resources.DatabaseTemplateString_Field_CollectionItems__YearIssued, KitBase.Resources.DatabaseTemplateString_Field_CollectionItems__YearIssued__Description);

            // Add Formula Total Paid
            TableBuilder.AddField2(tableCollectionItems, FieldId_CollectionItems_TotalPaid,
                new FieldDefinitionCalculated_CurrencyAdd(
                    tableCollectionItems.GetTableField(FieldId_CollectionItems_AmountPaid),
                    tableCollectionItems.GetTableField(FieldId_CollectionItems_ShippingPaidAcquisition)),
                    KitBase.Resources.DatabaseTemplateString_Field_CollectionItems__TotalPaid,
                    KitBase.Resources.DatabaseTemplateString_Field_CollectionItems__TotalPaid__Description);

            // Add Formula Total Paid for Collection with Item

            TableBuilder.AddField2(tableCollectionItems, FieldId_CollectionItems_TotalPaid_With,
                new FieldDefinitionCalculated_SumChildren(
                    tableCollectionItems.GetTableField(FieldId_CollectionItems_WithCollectionItemId),
                       tableCollectionItems.GetTableField(FieldId_CollectionItems_TotalPaid)),
                       KitBase.Resources.DatabaseTemplateString_Field_CollectionItems__TotalPaid__N3 + withCollectionItemTerm + KitBase.Resources.DatabaseTemplateString_Field_Locations__WithRecordSuffix,
                       KitBase.Resources.DatabaseTemplateString_Field_CollectionItems__TotalPaid__N3_Desription);

            // Add "With XXXXX" Box and description
            TableBuilder.AddField2(tableCollectionItems, FieldId_CollectionItems_TotalPaid_Box,
                new FieldDefinitionCalculated_CurrencyAdd(
                    tableCollectionItems.GetTableField(FieldId_CollectionItems_TotalPaid),
                    tableCollectionItems.GetTableField(FieldId_CollectionItems_TotalPaid_With)),
                    KitBase.Resources.DatabaseTemplateString_Field_CollectionItems__TotalPaid__N3A,
                    KitBase.Resources.DatabaseTemplateString_Field_CollectionItems__TotalPaid__N3A_Description + withCollectionItemTerm + KitBase.Resources.DatabaseTemplateString_Field_CollectionItems__TotalPaid__N3A_Suffix);

            // Add Formula Disposal Price Received
            TableBuilder.AddField2(tableCollectionItems, FieldId_CollectionItems_NetReceived,
                new CalculatedCurrencyDifferenceField(
                    tableCollectionItems.GetTableField(FieldId_CollectionItems_AmountReceived),
                    tableCollectionItems.GetTableField(FieldId_CollectionItems_ShippingPaidDisposal)),
                    KitBase.Resources.DatabaseTemplateString_Field_CollectionItems__NetReceived,
                    KitBase.Resources.DatabaseTemplateString_Field_CollectionItems__NetReceived__Description);

            //Add Formula With
            TableBuilder.AddField2(tableCollectionItems, FieldId_CollectionItems_WithItemIsFilled_Hidden,
                new CalculatedNotBlankIndicator(
                    tableCollectionItems.GetTableField(FieldId_CollectionItems_WithCollectionItemId)),
                    KitBase.Resources.DatabaseTemplateString_Field_Locations__With__Description + withCollectionItemTerm + KitBase.Resources.DatabaseTemplateString_Field_Locations__With__Description_Suffix,
                    KitBase.Resources.DatabaseTemplateString_Field_CollectionItems__Location_WithItemIsFilled__Description);

            //Add Formula With+Location
            TableBuilder.AddField2(tableCollectionItems, FieldId_CollectionItems_LocationDefault_Hidden,
                new CalculatedConditionalReference(
                    tableCollectionItems.GetTableField(FieldId_CollectionItems_WithItemIsFilled_Hidden),
                    tableCollectionItems.GetTableField(FieldId_CollectionItems_Location),
                        RowId_Location_WithCollectionItem, null),
                    KitBase.Resources.DatabaseTemplateString_Field_CollectionItems__Location_Default__Name,
                    KitBase.Resources.DatabaseTemplateString_Field_CollectionItems__Location_Default__Description);
            #endregion

        }

        /// <summary>
        /// Builds the name under which one status row's main view is registered. The parts are the
        /// status field id formatted with the resource's format string, then the separator, then
        /// the row id converted by ReferencedTableRowIdToStoredValue. The same row always gives the
        /// same key and different rows give different keys. That is what lets the Group assignment
        /// at the end of AddStandardViews match the second row's SetIdByName call.
        /// </summary>
        private static string GetStatusViewKey(Guid statusRowId)
        {
            // The format resource goes to Guid.ToString(string), so it must be one of the standard
            // Guid format specifiers; any other value makes ToString throw FormatException.
            return FieldId_CollectionItems_Status.ToString(KitBase.Resources.DatabaseTemplateString_ViewKey_GuidFormat)
                + KitBase.Resources.DatabaseTemplateString_ViewKey_Separator
                + FieldDefinition_Reference.ReferencedTableRowIdToStoredValue(statusRowId);
        }

        /// <summary>
        /// Writes six views of the collection table, each limited to one status row through
        /// ViewGroupFieldId and ViewGroupStoredValue. There is one view each for the second, fifth
        /// and sixth rows, and a main view plus a by-trader view for the third and fourth. The
        /// caller's columns go straight after each view's first column, and every GUID in the array
        /// must name a field of tableCollectionItems. An empty array adds no columns. A null array
        /// makes the first foreach throw NullReferenceException before any view is written.
        /// </summary>
        protected void AddStandardViews(Table tableCollectionItems, Guid[] standardFieldsOnDisposedViews)
        {
            // Create views : Owned
            View viewMainOwned = new View(tableCollectionItems);
            // The group value is produced by the same ReferencedTableRowIdToStoredValue conversion
            // that GetStatusViewKey uses, so the view's filter and its registered name refer to
            // the same status row.
            viewMainOwned.ViewGroupFieldId = FieldId_CollectionItems_Status;
            viewMainOwned.ViewGroupStoredValue = FieldDefinition_Reference.ReferencedTableRowIdToStoredValue(SampleDatabaseBuilder.SecondRowId);
            viewMainOwned.Name = KitBase.Resources.DatabaseTemplateString_View_Acquired;
            // The first column is created with false and the rest with true. The main views for
            // the third to sixth rows follow the same pattern, with DisposedDate first.
            viewMainOwned.AddColumn(new ViewColumn(tableCollectionItems.GetTableField(FieldId_CollectionItems_DateAcquired), false));
            foreach (Guid guid in standardFieldsOnDisposedViews)
            {
                viewMainOwned.AddColumn(new ViewColumn(tableCollectionItems.GetTableField(guid), true));
            }
            // After the caller's columns come the acquisition details, ending with the calculated
            // TotalPaid.
            viewMainOwned.AddColumn(new ViewColumn(tableCollectionItems.GetTableField(FieldId_CollectionItems_AcquisitionType), true));
            viewMainOwned.AddColumn(new ViewColumn(tableCollectionItems.GetTableField(FieldId_CollectionItems_AcquiredFromTrader), true));
            viewMainOwned.AddColumn(new ViewColumn(tableCollectionItems.GetTableField(FieldId_CollectionItems_AmountPaid), true));
            viewMainOwned.AddColumn(new ViewColumn(tableCollectionItems.GetTableField(FieldId_CollectionItems_ShippingPaidAcquisition), true));
            viewMainOwned.AddColumn(new ViewColumn(tableCollectionItems.GetTableField(FieldId_CollectionItems_TotalPaid), true));
            // This view is written and registered with SetIdByName, like the main views for
            // the third to sixth status rows.
            tableCollectionItems.AssociatedStorage.WriteView(viewMainOwned);
            tableCollectionItems.AssociatedStorage.SetIdByName(GetStatusViewKey(SampleDatabaseBuilder.SecondRowId), viewMainOwned.Id);
            
            // The third row's main view carries the disposal columns: amount received, shipping,
            // the calculated NetReceived and the trader the item went to.
            View viewMainDisposed = new View(tableCollectionItems);
            viewMainDisposed.ViewGroupFieldId = FieldId_CollectionItems_Status;
            viewMainDisposed.ViewGroupStoredValue = FieldDefinition_Reference.ReferencedTableRowIdToStoredValue(SampleDatabaseBuilder.ThirdRowId);
            viewMainDisposed.Name = KitBase.Resources.DatabaseTemplateString_View_Disposed;
            viewMainDisposed.AddColumn(new ViewColumn(tableCollectionItems.GetTableField(FieldId_CollectionItems_DisposedDate), false));
            foreach (Guid guid in standardFieldsOnDisposedViews)
            {
                viewMainDisposed.AddColumn(new ViewColumn(tableCollectionItems.GetTableField(guid), true));
            }
            viewMainDisposed.AddColumn(new ViewColumn(tableCollectionItems.GetTableField(FieldId_CollectionItems_AmountReceived), true));
            viewMainDisposed.AddColumn(new ViewColumn(tableCollectionItems.GetTableField(FieldId_CollectionItems_ShippingPaidDisposal), true));
            viewMainDisposed.AddColumn(new ViewColumn(tableCollectionItems.GetTableField(FieldId_CollectionItems_NetReceived), true));
            viewMainDisposed.AddColumn(new ViewColumn(tableCollectionItems.GetTableField(FieldId_CollectionItems_DisposedToTrader), true));
            tableCollectionItems.AssociatedStorage.WriteView(viewMainDisposed);
            // This registers the view under the third row's key. The by-trader view that follows
            // filters on the same row but gets no name.
            tableCollectionItems.AssociatedStorage.SetIdByName(GetStatusViewKey(SampleDatabaseBuilder.ThirdRowId), viewMainDisposed.Id);

            // This view shares the third row's group value and the ByTrader name with the fourth
            // row's trader view. It is written without SetIdByName, so no GetStatusViewKey name
            // leads to it. Its first column is the trader, created with true, unlike the first
            // column of the main views.
            View viewDisposedByTrader = new View(tableCollectionItems);
            viewDisposedByTrader.ViewGroupFieldId = FieldId_CollectionItems_Status;
            viewDisposedByTrader.ViewGroupStoredValue = FieldDefinition_Reference.ReferencedTableRowIdToStoredValue(SampleDatabaseBuilder.ThirdRowId);
            viewDisposedByTrader.Name = KitBase.Resources.DatabaseTemplateString_View_ByTrader;
            viewDisposedByTrader.AddColumn(new ViewColumn(tableCollectionItems.GetTableField(FieldId_CollectionItems_DisposedToTrader), true));
            foreach (Guid guid in standardFieldsOnDisposedViews)
            {
                viewDisposedByTrader.AddColumn(new ViewColumn(tableCollectionItems.GetTableField(guid), true));
            }
            viewDisposedByTrader.AddColumn(new ViewColumn(tableCollectionItems.GetTableField(FieldId_CollectionItems_DisposedDate), true));
            viewDisposedByTrader.AddColumn(new ViewColumn(tableCollectionItems.GetTableField(FieldId_CollectionItems_AmountReceived), true));
            viewDisposedByTrader.AddColumn(new ViewColumn(tableCollectionItems.GetTableField(FieldId_CollectionItems_ShippingPaidDisposal), true));
            viewDisposedByTrader.AddColumn(new ViewColumn(tableCollectionItems.GetTableField(FieldId_CollectionItems_NetReceived), true));
            tableCollectionItems.AssociatedStorage.WriteView(viewDisposedByTrader);

            // The fourth and fifth rows get the same main-view columns: DisposedDate, the caller's
            // fields, then DisposedToTrader, with no cash columns.
            View viewMainFourthStatus = new View(tableCollectionItems);
            viewMainFourthStatus.ViewGroupFieldId = FieldId_CollectionItems_Status;
            viewMainFourthStatus.ViewGroupStoredValue = FieldDefinition_Reference.ReferencedTableRowIdToStoredValue(SampleDatabaseBuilder.FourthRowId);
            viewMainFourthStatus.Name = KitBase.Resources.DatabaseTemplateString_View_FourthStatus;
            viewMainFourthStatus.AddColumn(new ViewColumn(tableCollectionItems.GetTableField(FieldId_CollectionItems_DisposedDate), false));
            foreach (Guid guid in standardFieldsOnDisposedViews)
            {
                viewMainFourthStatus.AddColumn(new ViewColumn(tableCollectionItems.GetTableField(guid), true));
            }
            viewMainFourthStatus.AddColumn(new ViewColumn(tableCollectionItems.GetTableField(FieldId_CollectionItems_DisposedToTrader), true));
            tableCollectionItems.AssociatedStorage.WriteView(viewMainFourthStatus);
            tableCollectionItems.AssociatedStorage.SetIdByName(GetStatusViewKey(SampleDatabaseBuilder.FourthRowId), viewMainFourthStatus.Id);

            // This repeats the third row's by-trader layout without the cash columns, and like
            // that view it is written but not registered by name.
            View viewFourthStatusByTrader = new View(tableCollectionItems);
            viewFourthStatusByTrader.ViewGroupFieldId = FieldId_CollectionItems_Status;
            viewFourthStatusByTrader.ViewGroupStoredValue = FieldDefinition_Reference.ReferencedTableRowIdToStoredValue(SampleDatabaseBuilder.FourthRowId);
            viewFourthStatusByTrader.Name = KitBase.Resources.DatabaseTemplateString_View_ByTrader;
            viewFourthStatusByTrader.AddColumn(new ViewColumn(tableCollectionItems.GetTableField(FieldId_CollectionItems_DisposedToTrader), true));
            foreach (Guid guid in standardFieldsOnDisposedViews)
            {
                viewFourthStatusByTrader.AddColumn(new ViewColumn(tableCollectionItems.GetTableField(guid), true));
            }
            viewFourthStatusByTrader.AddColumn(new ViewColumn(tableCollectionItems.GetTableField(FieldId_CollectionItems_DisposedDate), true));
            tableCollectionItems.AssociatedStorage.WriteView(viewFourthStatusByTrader);

            View viewMainFifthStatus = new View(tableCollectionItems);
            viewMainFifthStatus.ViewGroupFieldId = FieldId_CollectionItems_Status;
            viewMainFifthStatus.ViewGroupStoredValue = FieldDefinition_Reference.ReferencedTableRowIdToStoredValue(SampleDatabaseBuilder.FifthRowId);
            viewMainFifthStatus.Name = KitBase.Resources.DatabaseTemplateString_View_FifthStatus;
            viewMainFifthStatus.AddColumn(new ViewColumn(tableCollectionItems.GetTableField(FieldId_CollectionItems_DisposedDate), false));
            foreach (Guid guid in standardFieldsOnDisposedViews)
            {
                viewMainFifthStatus.AddColumn(new ViewColumn(tableCollectionItems.GetTableField(guid), true));
            }
            viewMainFifthStatus.AddColumn(new ViewColumn(tableCollectionItems.GetTableField(FieldId_CollectionItems_DisposedToTrader), true));
            tableCollectionItems.AssociatedStorage.WriteView(viewMainFifthStatus);
            tableCollectionItems.AssociatedStorage.SetIdByName(GetStatusViewKey(SampleDatabaseBuilder.FifthRowId), viewMainFifthStatus.Id);

            // The sixth row's view holds only DisposedDate and the caller's columns.
            View viewMainSixthStatus = new View(tableCollectionItems);
            viewMainSixthStatus.ViewGroupFieldId = FieldId_CollectionItems_Status;
            viewMainSixthStatus.ViewGroupStoredValue = FieldDefinition_Reference.ReferencedTableRowIdToStoredValue(SampleDatabaseBuilder.SixthRowId);
            viewMainSixthStatus.Name = KitBase.Resources.DatabaseTemplateString_View_SixthStatus;
            viewMainSixthStatus.AddColumn(new ViewColumn(tableCollectionItems.GetTableField(FieldId_CollectionItems_DisposedDate), false));
            foreach (Guid guid in standardFieldsOnDisposedViews)
            {
                viewMainSixthStatus.AddColumn(new ViewColumn(tableCollectionItems.GetTableField(guid), true));
            }
            tableCollectionItems.AssociatedStorage.WriteView(viewMainSixthStatus);
            tableCollectionItems.AssociatedStorage.SetIdByName(GetStatusViewKey(SampleDatabaseBuilder.SixthRowId), viewMainSixthStatus.Id);

            // Set after all six views exist. Group takes the key under which the second status
            // row's view was registered, whereas the Traders table's Group is the bare separator
            // string.
            tableCollectionItems.AssociatedStorage.Group = GetStatusViewKey(SampleDatabaseBuilder.SecondRowId);

        }

        /// <summary>
        /// Adds an acquisition group and a disposal group to the given form, naming each field by
        /// its reserved id. Most of the fields placed here are ones that AddStandardFormRules later
        /// enables, disables or defaults. The exceptions are the issue date and the two value
        /// fields at the top of the acquisition group.
        /// </summary>
        protected void AddStandardFormGroups(Form f)
        {
            FormGroup formGroupAcquisition = f.AddGroup(KitBase.Resources.DatabaseTemplateString_View_Acquisitions);
            // These first three fields are the only ones in this method that pass true as the
            // fourth argument.
            formGroupAcquisition.AddField(FieldId_CollectionItems_DateProductIssued, 3, false, true);
            formGroupAcquisition.AddField(FieldId_CollectionItems_OriginalRetailValue, 3, false, true);
            formGroupAcquisition.AddField(FieldId_CollectionItems_CurrentMarketValue, 3, false, true);
            // AcquisitionType, AmountPaid and, in the disposal group, AmountReceived pass true as
            // the third argument where their neighbours pass false.
            formGroupAcquisition.AddField(FieldId_CollectionItems_AcquisitionType, 3, true, false);
            formGroupAcquisition.AddField(FieldId_CollectionItems_DateAcquired, 3, false, false);
            formGroupAcquisition.AddField(FieldId_CollectionItems_AcquiredFromTrader, 6, false, false);
            formGroupAcquisition.AddField(FieldId_CollectionItems_AmountPaid, 3, true, false);
            formGroupAcquisition.AddField(FieldId_CollectionItems_ShippingPaidAcquisition, 3, false, false);
            formGroupAcquisition.AddField(FieldId_CollectionItems_TotalPaid, 3, false, false);

            FormGroup formGroupDisposal = f.AddGroup(KitBase.Resources.DatabaseTemplateString_View_Disposals);
            // DisposedDate and DisposedToTrader go through CreateField with a fifth argument,
            // true, while the other disposal fields use AddField.
            formGroupDisposal.CreateField(FieldId_CollectionItems_DisposedDate, 3, false, false, true);
            formGroupDisposal.CreateField(FieldId_CollectionItems_DisposedToTrader, 6, false, false, true);
            formGroupDisposal.AddField(FieldId_CollectionItems_AmountReceived, 3, true, false);
            formGroupDisposal.AddField(FieldId_CollectionItems_ShippingPaidDisposal, 3, false, false);
            formGroupDisposal.AddField(FieldId_CollectionItems_NetReceived, 3, false, false);
        }

        /// <summary>
        /// Attaches availability and default rules to the form. Each availability rule is keyed by
        /// a field id and controlled by one calculated lookup field: the location's "with" flag, a
        /// status flag, or the acquisition type's cash flag. The controlling fields come from
        /// AddStandardDatabaseComponents, so it must have run on the same database first.
        /// </summary>
        protected void AddStandardFormRules(Form f)
        {
            // The form's table must belong to a database. FindField below searches that database,
            // which is how a field is found whatever table it sits on.
            DatabaseContext databaseCurrent = f.AssociatedTable.ParentDatabase;

            // With or Individual Item
            Field fieldLocationLookup = databaseCurrent.FindField(FieldId_CollectionItems_LocationLookupWithCollectionItem);
            // Location number and the self-reference are controlled by the same location lookup
            // with opposite values, false here and true in the next rule. They use the Removed
            // style, where all other rules here use Disabled.
            f.FieldAvailabilityRules.Register(FieldId_CollectionItems_LocationNumber,
                new FieldAvailabilityRule(fieldLocationLookup, false, UnavailableStyle.Removed, true));
            f.FieldAvailabilityRules.Register(FieldId_CollectionItems_WithCollectionItemId,
                new FieldAvailabilityRule(fieldLocationLookup, true, UnavailableStyle.Removed, true));

            // Acquisition Type Available
            Field fieldAcquisitionTypeLookupAllowAcquisitionFields = databaseCurrent.FindField(FieldId_CollectionItems_StatusLookupAllowAcquisitionFields);
            // The controlling field is the status lookup for acquisition fields. So acquisition
            // type, date acquired and acquired-from trader depend on the item's status row.
            f.FieldAvailabilityRules.Register(FieldId_CollectionItems_AcquisitionType,
                new FieldAvailabilityRule(fieldAcquisitionTypeLookupAllowAcquisitionFields, true, UnavailableStyle.Disabled, true));
            f.FieldAvailabilityRules.Register(FieldId_CollectionItems_DateAcquired,
                new FieldAvailabilityRule(fieldAcquisitionTypeLookupAllowAcquisitionFields, true, UnavailableStyle.Disabled, true));
            f.FieldAvailabilityRules.Register(FieldId_CollectionItems_AcquiredFromTrader,
                new FieldAvailabilityRule(fieldAcquisitionTypeLookupAllowAcquisitionFields, true, UnavailableStyle.Disabled, true));


            // The acquisition cash fields depend instead on the acquisition type's own flag,
            // copied through the calculated lookup. So amount paid, its shipping and the
            // calculated TotalPaid follow the chosen acquisition type and not the status.
            Field fieldAcquisitionCostLookupAllowCashFields = databaseCurrent.FindField(FieldId_CollectionItems_AcquisitionTypeLookupAllowCashValueFields);
            f.FieldAvailabilityRules.Register(FieldId_CollectionItems_AmountPaid,
                new FieldAvailabilityRule(fieldAcquisitionCostLookupAllowCashFields, true, UnavailableStyle.Disabled, true));
            f.FieldAvailabilityRules.Register(FieldId_CollectionItems_ShippingPaidAcquisition,
                new FieldAvailabilityRule(fieldAcquisitionCostLookupAllowCashFields, true, UnavailableStyle.Disabled, true));
            f.FieldAvailabilityRules.Register(FieldId_CollectionItems_TotalPaid,
                new FieldAvailabilityRule(fieldAcquisitionCostLookupAllowCashFields, true, UnavailableStyle.Disabled, true));

            // Status Lookup fields
            Field fieldStatusLookupAllowDisposalField = databaseCurrent.FindField(FieldId_CollectionItems_StatusLookupAllowDisposalFields);
            // Disposal fields are split across three status flags: the date on one, the trader on
            // a second, and the three cash fields on a third. A status row can therefore allow a
            // disposal date without a trader or cash values.
            f.FieldAvailabilityRules.Register(FieldId_CollectionItems_DisposedDate,
                new FieldAvailabilityRule(fieldStatusLookupAllowDisposalField, true, UnavailableStyle.Disabled, true));

            Field fieldStatusLookupAllowDisposalTraderField = databaseCurrent.FindField(FieldId_CollectionItems_StatusLookupAllowDisposalTraderFields);
            f.FieldAvailabilityRules.Register(FieldId_CollectionItems_DisposedToTrader,
                new FieldAvailabilityRule(fieldStatusLookupAllowDisposalTraderField, true, UnavailableStyle.Disabled, true));

            Field fieldStatusLookupAllowDisposalCashValueField = databaseCurrent.FindField(FieldId_CollectionItems_StatusLookupAllowDisposalCashValueFields);
            f.FieldAvailabilityRules.Register(FieldId_CollectionItems_AmountReceived,
                new FieldAvailabilityRule(fieldStatusLookupAllowDisposalCashValueField, true, UnavailableStyle.Disabled, true));
            f.FieldAvailabilityRules.Register(FieldId_CollectionItems_ShippingPaidDisposal,
                new FieldAvailabilityRule(fieldStatusLookupAllowDisposalCashValueField, true, UnavailableStyle.Disabled, true));
            f.FieldAvailabilityRules.Register(FieldId_CollectionItems_NetReceived,
                 new FieldAvailabilityRule(fieldStatusLookupAllowDisposalCashValueField, true, UnavailableStyle.Disabled, true));

            // Default Rules
            Field fieldLocationDefaultHidden = databaseCurrent.FindField(FieldId_CollectionItems_LocationDefault_Hidden);
            // The Location default comes from the hidden conditional reference built from the
            // not-blank indicator on the self-reference, the Location field and
            // RowId_Location_WithCollectionItem. That row id is added to Locations only by
            // AddSpecialRows.
            f.FieldDefaultRules.Register(FieldId_CollectionItems_Location, new DefaultValueSource(fieldLocationDefaultHidden));
        }

        /// <summary>
        /// Adds the special Locations row with the fixed RowId_Location_WithCollectionItem id,
        /// describes it after the self-reference field, and sets its "with" checkbox. It reads the
        /// Locations table, that checkbox field and the self-reference field created by
        /// AddStandardDatabaseComponents, so that method must have run on this database first.
        /// GetOrAddRow makes a repeat call reuse the same row and add further value updates to it.
        /// </summary>
        public void AddSpecialRows(DatabaseContext database)
        {
            // Add With XXXXX in Locations
            Table tableLocation = database.GetTable(TableId_Locations);
            Field fieldWithCollectionItem = tableLocation.GetTableField(FieldId_Location_WithCollectionItem);
            // This is the name the self-reference field carries now. AddStandardDatabaseComponents
            // passed withCollectionItemTerm as its name, so reading it back keeps the row's
            // description in step with the field.
            string xxxxx = database.FindField(FieldId_CollectionItems_WithCollectionItemId).Name;

            // Add "With xxxxx" location
            Row locationRow = tableLocation.GetOrAddRow(RowId_Location_WithCollectionItem);
            // The description is the WithRecord resource, the field name and the WithRecordSuffix
            // resource joined with no extra separator. A field named X gives prefix, X, suffix.
            // Each update reads DateTime.UtcNow on its own, so the two timestamps can differ
            // slightly.
            locationRow.AddValueUpdate(tableLocation.GetTableField(FieldId_Location_Description),
                DateTime.UtcNow, KitBase.Resources.DatabaseTemplateString_Field_Locations__WithRecord + xxxxx + KitBase.Resources.DatabaseTemplateString_Field_Locations__WithRecordSuffix);
            // The checkbox is written as the TrueText resource string. This flag is what
            // LocationLookupWithCollectionItem copies through an item's Location reference, and
            // the form rules then test that value to choose between location number and the
            // self-reference.
            locationRow.AddValueUpdate(fieldWithCollectionItem,
                    DateTime.UtcNow, KitBase.Resources.DatabaseTemplateString_Value__TrueText);


        }

    }

}
