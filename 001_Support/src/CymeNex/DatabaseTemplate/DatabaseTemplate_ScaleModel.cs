/*
 * Builds the schema of a kit-collection database into a DatabaseContext: lookup tables with
 * optional starter rows, helper tables, a main items table, a references table and a paints table,
 * each with its fields, calculated fields, views and data-entry form. ApplyTo drives the run, so
 * lookup and helper tables exist before the three table builders that point lookup fields at them,
 * and AddSpecialRows runs last. Two instance flags set in the constructor are the only state, and
 * every builder reads them to decide whether starter rows, per-status views, extra statuses and
 * legacy fields are created. All table and field ids are static Guids shared between the code that
 * creates a field and the code that later places it in views, forms and rules.
 */
using System;
using CymeNex.Database;
using CymeNex.Database.FieldDefinitions;
using CymeNex.DataEntry;
using CymeNex.Design.Form;
using CymeNex.Design.View;
using CymeNex.DatabaseTemplate.Base;
using Support;

namespace CymeNex.DatabaseTemplate
{
    /// <summary>
    /// Fills a DatabaseContext with the tables of a kit collection, building on the collection-item
    /// fields and helpers of DatabaseTemplate_Collection_Base and handing it
    /// TableId_KitsAndAccessories as the main table. An instance holds just the two option flags
    /// below and every id is static, so any two instances write the same table and field ids and
    /// differ only in which optional tables, rows, fields and views they create.
    /// </summary>
    public class DatabaseTemplate_ScaleModel : DatabaseTemplate_Collection_Base
    {
        /// <summary>
        /// When true, every lookup table gets its starter rows, the six per-status views with their
        /// two SetIdByName links are built and two extra completed statuses reach
        /// AddStandardDatabaseComponents. When false, only the lookup tables called with
        /// forcePatchIfMissing set get rows, and the status list argument is null. Read by
        /// AddLookupTable, CreateDatabaseTable_KitsAndAccessories and
        /// CreateViews_KitsAndAccessoriesByStatus.
        /// </summary>
        private bool withSampleDataAndViews;
        /// <summary>
        /// When true, the items table gains the auto-number record field, three memo note fields
        /// with their indicator flags and the ImportStarted field; the form and the four grouped
        /// views gain matching parts, and ApplyTo skips AddSpecialRows. When false, one
        /// ReferenceNotes memo with a string-table caption stands in for the three memo fields and
        /// AddSpecialRows runs at the end.
        /// </summary>
        private bool withLegacyFields;

        /// <summary>
        /// Default set-up: sample rows and views on, legacy fields off. With it, AddLookupTable
        /// fills every lookup table, the per-status views are built and ApplyTo finishes with
        /// AddSpecialRows.
        /// </summary>
        public DatabaseTemplate_ScaleModel() : this(true, false)
        {
        }

        /// <summary>
        /// Only stores the two flags; nothing is built until ApplyTo runs.
        /// TableId_KitsAndAccessories is a static readonly field, so it is initialised before any
        /// instance exists and the base constructor receives the fixed id declared further down,
        /// even though the declaration comes later in the class text.
        /// </summary>
        public DatabaseTemplate_ScaleModel(bool createSampleDataAndViews, bool includeLegacyFields) : base(TableId_KitsAndAccessories)
        {
            withSampleDataAndViews = createSampleDataAndViews;
            withLegacyFields = includeLegacyFields;
        }
        
        /// <summary>
        /// Ids of the lookup tables built in CreateDatabaseTable_ProductManufacturers. The same
        /// constant is passed again as the target table of AddLookupField in the items and
        /// references tables, so creation and lookup stay matched only while both places name the
        /// same field here.
        /// </summary>
        public static readonly Guid TableId_ProductManufacturers = new Guid("C33B5CDF-B4B1-4d82-9E27-99A0028A6E2D");
        public static readonly Guid TableId_ProductMedia = new Guid("87A41261-CE55-4baf-94E9-9CFE2178BE9C");
        public static readonly Guid TableId_KitTypes = new Guid("669BB7B8-E537-4645-8C4B-548C246FCFBD");
        public static readonly Guid TableId_Nations = new Guid("0EB47C6B-B6E5-4122-AB62-BAF94C2B7B82");
        public static readonly Guid TableId_RealManufacturers = new Guid("D34A6B30-9B8E-4BA2-8A4F-816751F92201");
        public static readonly Guid TableId_Scales = new Guid("60B30AD9-8E19-4EEE-AF74-DBDC5604ADE0");

        /// <summary>
        /// Ids of the four paint lookup tables. Each is built with forcePatchIfMissing set, so
        /// these tables get their rows even when sample data is off, and the paints table's lookup
        /// fields point at them.
        /// </summary>
        public static readonly Guid TableId_PaintTypes = new Guid("B9A819DF-702E-4722-9FAE-FAC6AD0ACA8F");
        public static readonly Guid TableId_PaintManufacturers = new Guid("91BEC558-FB1E-402C-A982-6E750740A1C0");
        public static readonly Guid TableId_PaintContainerTypes = new Guid("0B999107-7C52-46b1-9F1C-82A1EF729882");
        public static readonly Guid TableId_PaintLocations = new Guid("436C2AB8-3A7A-4Ac7-A7E8-974493612DE2");

        /// <summary>
        /// Description field of each lookup table. AddLookupTable creates the field under this id,
        /// and AddLookupField passes the same id as the field a reference shows, so each
        /// description id must stay paired with the table id it was created with.
        /// </summary>
        public static readonly Guid FieldId_ProductManufacturer_Description = new Guid("DFE7C3C1-93DB-45af-BC33-43F68C249B17");
        public static readonly Guid FieldId_ProductMedia_Description = new Guid("1BDD2CC0-630F-49ef-BB80-ECF181428142");
        public static readonly Guid FieldId_KitType_Description = new Guid("06DCE759-5F2F-459f-9DF4-1A0E3EB87E3A");
        public static readonly Guid FieldId_Nation_Description = new Guid("55287A10-9A45-4f7b-AD9C-107F9116DCFD");
        public static readonly Guid FieldId_RealManufacturer_Description = new Guid("4E9C53F5-857C-4e4c-ADE6-387B76BC235C");
        public static readonly Guid FieldId_Scale_Description = new Guid("51C548AF-335A-4664-8C25-C2E7ED70F9AA");
        public static readonly Guid FieldId_PaintType_Description = new Guid("07E4DA70-535B-4046-BFB9-B7F580A3B0FB");
        public static readonly Guid FieldId_PaintManufacturer_Description = new Guid("41460CA1-BDD1-4ee3-A785-5B0A3D1BC651");
        public static readonly Guid FieldId_PaintContainerType_Description = new Guid("2C7EB7F2-CA12-464c-B307-3D3827B5AB2E");
        public static readonly Guid FieldId_PaintLocation_Description = new Guid("35CB09DF-C6BB-44d6-A933-E08008599BB6");

        /// <summary>
        /// Main items table id: the base constructor receives it, and
        /// CreateDatabaseTable_KitsAndAccessories obtains its table through GetOrAddTable with it.
        /// </summary>
        public static readonly Guid TableId_KitsAndAccessories = new Guid("00000001-32C6-41c5-BF0D-35EC5C1C566F");

        /// <summary>
        /// Both ids are touched only inside withLegacyFields branches: LegacyRecNo as an
        /// auto-number field, form field and grouped-view column, ImportStarted through
        /// ConfigureField.
        /// </summary>
        public static readonly Guid FieldId_KitsAndAccessories_LegacyRecNo = new Guid("3C76687D-5DA6-43c2-81E5-F6240E3B3CF6");
        public static readonly Guid FieldId_KitsAndAccessories_ImportStarted = new Guid("144C2D87-FFB6-48d0-90D5-B4E81A6358A2");

        /// <summary>
        /// Kit type lookup field; it is Mandatory, and the calculated KitTypeAccessorySuffix field
        /// reads it as one of its two inputs.
        /// </summary>
        public static readonly Guid FieldId_KitsAndAccessories_KitType = new Guid("66666606-32C6-41c5-BF0D-35EC5C1C566F");

        public static readonly Guid FieldId_KitsAndAccessories_Nation = new Guid("66666624-32C6-41c5-BF0D-35EC5C1C566F");
        public static readonly Guid FieldId_KitsAndAccessories_RealManufacturer = new Guid("7ABAE7A8-1DD6-4b24-824B-D3E8475EFE6E");

        public static readonly Guid FieldId_KitsAndAccessories_TypeNo = new Guid("DC8BEC0E-3144-4345-BC58-01E69B203DC6");
        public static readonly Guid FieldId_KitsAndAccessories_Name = new Guid("66666703-32C6-41c5-BF0D-35EC5C1C566F");

        /// <summary>
        /// Product manufacturer lookup on the items table; the same lookup table also backs
        /// FieldId_References_SubjectProductManufacturer, so both show values from one shared list.
        /// </summary>
        public static readonly Guid FieldId_KitsAndAccessories_ProductManufacturer = new Guid("99999901-32C6-41c5-BF0D-35EC5C1C566F");
        public static readonly Guid FieldId_KitsAndAccessories_ProductNo = new Guid("66666724-32C6-41c5-BF0D-35EC5C1C566F");

        public static readonly Guid FieldId_KitsAndAccessories_ProductMedia = new Guid("CC160AD5-7A77-4bcc-834D-876704661E30");
        public static readonly Guid FieldId_KitsAndAccessories_Scale = new Guid("66666631-32C6-41c5-BF0D-35EC5C1C566F");

        /// <summary>
        /// Memo note fields. All three exist only with legacy fields; without them ReferenceNotes
        /// alone is added, under a string-table caption, so every use of AccessoryNotes or
        /// PaintReferenceNotes sits behind a withLegacyFields check.
        /// </summary>
        public static readonly Guid FieldId_KitsAndAccessories_AccessoryNotes = new Guid("66666710-32C6-41c5-BF0D-35EC5C1C566F");
        public static readonly Guid FieldId_KitsAndAccessories_ReferenceNotes = new Guid("5C4F15D8-E16E-46dc-A601-47DA3197C73C");
        public static readonly Guid FieldId_KitsAndAccessories_PaintReferenceNotes = new Guid("48E5F4DC-DF3A-4e02-8322-DA7FA719937E");

        /// <summary>
        /// Calculated indicator fields. AccessoryFlag is computed from the accessory type field,
        /// then feeds KitTypeAccessorySuffix and serves as the hidden filter column of the grouped
        /// views; the three notes flags each watch one memo field.
        /// </summary>
        public static readonly Guid FieldId_KitsAndAccessories_AccessoryFlag = new Guid("48E5F4DC-DF3A-4e02-8322-DA7FA7199371");
        public static readonly Guid FieldId_KitsAndAccessories_KitTypeAccessorySuffix = new Guid("7F1B4F92-D64C-43e7-BE90-09A813D8C67F");
        public static readonly Guid FieldId_KitsAndAccessories_AccessoryNotesFlag = new Guid("98F146D5-7262-4959-A1EA-A32303B9F8D3");
        public static readonly Guid FieldId_KitsAndAccessories_ReferenceNotesFlag = new Guid("A6C7BAEC-4A8E-464c-8CF0-738B945F4AE3");
        public static readonly Guid FieldId_KitsAndAccessories_PaintReferenceNotesFlag = new Guid("5EE7CA85-781A-436a-8354-A1956E6FD550");

        /// <summary>
        /// References table and its own field ids; this table links to the checkbox and linked
        /// helper tables as well as to the shared lookup tables.
        /// </summary>
        public static readonly Guid TableId_References = new Guid("66666745-32C6-41c5-BF0D-35EC5C1C566F");

        public static readonly Guid FieldId_References_ReferenceType = new Guid("66666751-32C6-41c5-BF0D-35EC5C1C566F");
        public static readonly Guid FieldId_References_Weblink = new Guid("66666614-32C6-41c5-BF0D-35EC5C1C566F");
        public static readonly Guid FieldId_References_Description = new Guid("6B5E8BE0-13E1-475c-8C79-121CE7F91A4A");
        public static readonly Guid FieldId_References_Publisher = new Guid("66666804-32C6-41c5-BF0D-35EC5C1C566F");
        public static readonly Guid FieldId_References_Publication = new Guid("666666B4-32C6-41c5-BF0D-35EC5C1C566F");
        public static readonly Guid FieldId_References_PublicationDate = new Guid("666666E6-32C6-41c5-BF0D-35EC5C1C566F");
        public static readonly Guid FieldId_References_IssueNumber = new Guid("66666670-32C6-41c5-BF0D-35EC5C1C566F");
        public static readonly Guid FieldId_References_PageNumber = new Guid("49AFEE10-896E-4516-8AB9-23F02AFBCBD2");
        public static readonly Guid FieldId_References_PublicationLocation = new Guid("66666678-32C6-41c5-BF0D-35EC5C1C566F");
        /// <summary>
        /// Calculated copies of the three flag fields of the chosen reference type; the references
        /// form uses them as the source of its availability rules, so they decide which publication
        /// and link fields stay on screen.
        /// </summary>
        public static readonly Guid FieldId_References_ReferenceTypeLookupShowWebLink = new Guid("66666602-32C6-41c5-BF0D-35EC5C1C566F");
        public static readonly Guid FieldId_References_ReferenceTypeLookupShowPublicationFields = new Guid("66666632-32C6-41c5-BF0D-35EC5C1C566F");
        public static readonly Guid FieldId_References_ReferenceTypeLookupShowIssueNumber = new Guid("66666648-32C6-41c5-BF0D-35EC5C1C566F");

        /// <summary>
        /// Subject fields that describe what a reference is about. They repeat the descriptive
        /// fields of the items table and point at the same lookup tables, so a reference can be
        /// matched to items through shared values.
        /// </summary>
        public static readonly Guid FieldId_References_SubjectKitType = new Guid("66666739-32C6-41c5-BF0D-35EC5C1C566F");
        public static readonly Guid FieldId_References_SubjectNation = new Guid("66666832-32C6-41c5-BF0D-35EC5C1C566F");
        public static readonly Guid FieldId_References_SubjectRealManufacturer = new Guid("66666812-32C6-41c5-BF0D-35EC5C1C566F");
        public static readonly Guid FieldId_References_SubjectTypeNo = new Guid("66666820-32C6-41c5-BF0D-35EC5C1C566F");
        public static readonly Guid FieldId_References_SubjectName = new Guid("66666830-32C6-41c5-BF0D-35EC5C1C566F");
        public static readonly Guid FieldId_References_SubjectProductManufacturer = new Guid("66666824-32C6-41c5-BF0D-35EC5C1C566F");
        public static readonly Guid FieldId_References_SubjectProductNo = new Guid("66666828-32C6-41c5-BF0D-35EC5C1C566F");
        public static readonly Guid FieldId_References_SubjectProductMedia = new Guid("66666729-32C6-41c5-BF0D-35EC5C1C566F");
        public static readonly Guid FieldId_References_SubjectScale = new Guid("66666734-32C6-41c5-BF0D-35EC5C1C566F");

        /// <summary>
        /// Paints table and its fields: four lookups, two text fields, four integer counts and five
        /// equivalent-number texts.
        /// </summary>
        public static readonly Guid TableId_Paints = new Guid("66666369-32C6-41c5-BF0D-35EC5C1C566F");

        public static readonly Guid FieldId_Paints_PaintType = new Guid("66666388-32C6-41c5-BF0D-35EC5C1C566F");
        public static readonly Guid FieldId_Paints_PaintManufacturer = new Guid("66666377-32C6-41c5-BF0D-35EC5C1C566F");
        public static readonly Guid FieldId_Paints_PaintNumber = new Guid("66666367-32C6-41c5-BF0D-35EC5C1C566F");
        public static readonly Guid FieldId_Paints_PaintName = new Guid("66666384-32C6-41c5-BF0D-35EC5C1C566F");
        public static readonly Guid FieldId_Paints_PaintContainerType = new Guid("66666391-32C6-41c5-BF0D-35EC5C1C566F");
        public static readonly Guid FieldId_Paints_PaintLocation = new Guid("66666386-32C6-41c5-BF0D-35EC5C1C566F");
        public static readonly Guid FieldId_Paints_ContainerSize = new Guid("66666397-32C6-41c5-BF0D-35EC5C1C566F");
        /// <summary>
        /// Stock counts stored as FieldDefinition_IntegerNonAdditive, as are ContainerSize,
        /// IssueNumber and PageNumber elsewhere in this class.
        /// </summary>
        public static readonly Guid FieldId_Paints_InStockFull = new Guid("66666342-32C6-41c5-BF0D-35EC5C1C566F");
        public static readonly Guid FieldId_Paints_InStockHalfUsed = new Guid("66666344-32C6-41c5-BF0D-35EC5C1C566F");
        public static readonly Guid FieldId_Paints_Wanted = new Guid("66666339-32C6-41c5-BF0D-35EC5C1C566F");

        /// <summary>
        /// Free-text equivalent numbers in other paint ranges; each leads one or more of the paint
        /// views and sits in the form's equivalent paints group.
        /// </summary>
        public static readonly Guid FieldId_Paints_EquivalentFSNumber = new Guid("66666364-32C6-41c5-BF0D-35EC5C1C566F");
        public static readonly Guid FieldId_Paints_EquivalentHumbrolNumber = new Guid("66666365-32C6-41c5-BF0D-35EC5C1C566F");
        public static readonly Guid FieldId_Paints_EquivalentTamiyaNumber = new Guid("66666359-32C6-41c5-BF0D-35EC5C1C566F");
        public static readonly Guid FieldId_Paints_EquivalentMrColorNumber = new Guid("66666361-32C6-41c5-BF0D-35EC5C1C566F");
        public static readonly Guid FieldId_Paints_EquivalentGsiCreosNumber = new Guid("66666372-32C6-41c5-BF0D-35EC5C1C566F");

        public override string Name { get { return "Scale Model"; } }

        /// <summary>
        /// ApplyTo copies this text into r.Settings.Description, so the saved database carries the
        /// same description as the template.
        /// </summary>
        public override string Description { get { return "Database for a collection of scale model kits and related products."; } }

        public override string DefaultNewDatabaseFilename { get { return "KitsAndAccessoriesCollection"; } }

        /// <summary>
        /// Runs the whole build in a fixed order. The lookup and helper tables come first because
        /// the items, references and paints tables create lookup fields pointing at them, and the
        /// references table reads helper-table fields through r.GetTable and r.FindField.
        /// AddSpecialRows runs after all four table builders, and only when legacy fields are off.
        /// </summary>
        internal override void ApplyTo(DatabaseContext r, Int32 progressValue, Int32 progressMaximum)
        {
            r.Settings.Description = this.Description;
            // Stores a fixed guide address string in the database settings, next to the
            // description set on the line before.
            r.Settings.DatabaseGuide = "https://guide.example/kit-database/scale-model";

            // Despite its name, this step builds every lookup table of the template plus the
            // checkbox and linked helper tables, not just the product manufacturers; the three
            // table builders below depend on all of them existing.
            CreateDatabaseTable_ProductManufacturers(r);

            // Items table, with its calculated fields, standard collection components, views and
            // form; it reuses lookup tables built in the step above.
            CreateDatabaseTable_KitsAndAccessories(r);

            // Follows the step above because its subject lookup fields reuse the kit type, nation,
            // manufacturer, media and scale tables, and its type and publication fields reuse the
            // helper tables.
            CreateDatabaseTable_References(r);

            CreateDatabaseTable_Paints(r);

            // Comparing with false means this runs for the default constructor and for any
            // instance built with includeLegacyFields off; placed last so every table created
            // above exists when it runs.
            if (withLegacyFields == false)
                this.AddSpecialRows(r);
        }

        /// <summary>
        /// Creates eleven lookup tables through AddLookupTable, then the checkbox and linked helper
        /// tables. The first seven depend on the sample-data flag for their rows; the four paint
        /// tables pass forcePatchIfMissing and get rows either way.
        /// </summary>
        private void CreateDatabaseTable_ProductManufacturers(DatabaseContext r)
        {
            // The accessory types table and its description field use ids from the base class, not
            // this one; its seven starter rows are written only when sample data is on, since the
            // other branch of AddLookupTable never receives the options array.
            AddLookupTable(r, DatabaseTemplate_Collection_Base.TableId_AccessoryTypes, "Accessory Types", FieldId_AccessoryType_Description, StringTable.GetString(72811), "Detailed list of accessory types",
                new String[] { "Airbrush", "Armor", "Aviation", "Equipment", "Figures", "Masking", "Vehicles" });

            // With sample data off, none of these eight names reach the database: AddLookupTable
            // then calls TableBuilder.CreateTable, which takes no options argument, and this table
            // is not forced.
            AddLookupTable(r, TableId_ProductManufacturers, "Product Manufacturers", FieldId_ProductManufacturer_Description, StringTable.GetString(49274), "Product manufacturers as shown on the kit packaging",
                new String[] { "Airfix", "Hasegawa", "Hobbycraft", "ICM", "MiniArt", "Revell", "Tamiya", "Unknown" });

            AddLookupTable(r, TableId_ProductMedia, "Product Media", FieldId_ProductMedia_Description, "Product Media", "All the available media types that kits can be packaged in and sold as",
                new String[] { "Injection plastic", "Resin" });

            // Four kit type rows, each text taken from the string table; the lookup field built on
            // this table is Mandatory, so with sample data off a user must add rows before any
            // item can be saved with a kit type.
            AddLookupTable(r, TableId_KitTypes, "Kit Types", FieldId_KitType_Description, "Kit Type", "The standard kit types as defined by the International Plastic Modellers' Society",
                new String[] { StringTable.GetString(49572), StringTable.GetString(72220), StringTable.GetString(49577), StringTable.GetString(72192) });

            // Caption, description and nine starter rows all come from string-table entries; only
            // the table name is a literal here.
            AddLookupTable(r, TableId_Nations, "Nations", FieldId_Nation_Description, "Nation", StringTable.GetString(72247),
                new String[] { StringTable.GetString(81757), StringTable.GetString(81731), StringTable.GetString(81740), StringTable.GetString(81781), StringTable.GetString(81789), StringTable.GetString(81767), StringTable.GetString(81771), StringTable.GetString(81684), StringTable.GetString(81669) });

            AddLookupTable(r, TableId_RealManufacturers, "Real Manufacturers", FieldId_RealManufacturer_Description, StringTable.GetString(81700), "Real manufacturers as shown on the kit instructions",
                new String[] { "Badger", "Boeing", "Bristol", "Consolidated", "Commer", "De Havilland", "Dodge", "Fairchild", "General Electric", "Heinkel", "Lockheed", "Pratt & Whitney", "Rover", "Rolls-Royce", "Supermarine", "Valvoline"});

            // Seven scale rows from the string table. Like kit type, the scale field on the items
            // table is Mandatory, so this list must hold at least one row before an item can be
            // completed.
            AddLookupTable(r, TableId_Scales, "Scales", FieldId_Scale_Description, "Scale", "Standard kit scales and any non-standard scales",
                new String[] { StringTable.GetString(71846), StringTable.GetString(71840), StringTable.GetString(71851), StringTable.GetString(72022), StringTable.GetString(72016), StringTable.GetString(72027), StringTable.GetString(72005) });

            // The trailing true is forcePatchIfMissing. Example: new
            // DatabaseTemplate_ScaleModel(false, false) leaves Product Media empty through
            // CreateTable, yet Paint Types still receives its four rows through
            // CreateTableWithRows, as do the three paint tables after it.
            AddLookupTable(r, TableId_PaintTypes, "Paint Types", FieldId_PaintType_Description, StringTable.GetString(72052), "Higher level classification",
                new String[] { "Acrylic", "Enamel", "Lacquer", "Oil"}, true);
            // Mixes string-table entries with one literal entry; all four rows are written
            // regardless of the sample flag because forcePatchIfMissing is true.
            AddLookupTable(r, TableId_PaintManufacturers, "Paint Manufacturers", FieldId_PaintManufacturer_Description, StringTable.GetString(72173), "Paint manufacturers as shown on the paint bottle",
                new String[] { StringTable.GetString(71237), "Tamiya", StringTable.GetString(71245), StringTable.GetString(71283) }, true);
            AddLookupTable(r, TableId_PaintContainerTypes, "Paint Container Types", FieldId_PaintContainerType_Description, StringTable.GetString(71188), "Higher level classification",
                new String[] { StringTable.GetString(71183), StringTable.GetString(71176), StringTable.GetString(71220) }, true);
            AddLookupTable(r, TableId_PaintLocations, "Paint Locations", FieldId_PaintLocation_Description, StringTable.GetString(71214), StringTable.GetString(71391),
                new String[] { "Lockup Cupboard", "Other Room", "Paint Cupboard"}, true);

            // Builds the table that the references table later reaches through
            // CheckBoxTableBuilder.CheckTableId: its title field backs the ReferenceType lookup
            // and its three flag fields feed the Show calculated fields.
            new CheckBoxTableBuilder().BuildCheckBoxTable(r);

            // Builds the table the Publication lookup points at; the references table then derives
            // Publisher and PublicationLocation from its parent and child fields, read with
            // r.FindField.
            new LinkedTablesBuilder().BuildLinkedTables(r);
        }


        /// <summary>
        /// Builds the main items table in order: table settings, plain and lookup fields,
        /// calculated fields that read those fields, standard collection components, the accessory
        /// status settings, views, and finally the form with its availability rules. Each
        /// calculated field, view and rule looks fields up by id, so the order of these steps
        /// matters.
        /// </summary>
        private void CreateDatabaseTable_KitsAndAccessories(DatabaseContext r)
        {
            // Uses the same id the constructor gave the base class, so base helpers called later
            // with t work on this same table.
            Table t = r.GetOrAddTable(TableId_KitsAndAccessories);

            t.AddNameUpdate("KitsAndAccessories");
            // Marks the table's storage active before the storage is used for settings, views and
            // the form below.
            t.AssociatedStorage.IsActive = true;

            // A get, edit, set sequence on the storage's ViewSettings; the same sequence runs
            // again after AddStandardDatabaseComponents further down, so any change between the
            // two reads happens in that call.
            ViewSettings upgradeNote = t.AssociatedStorage.Storage.GetSyncContext();
            upgradeNote.Layout = "This field was added during an automatic database upgrade procedure";
            t.AssociatedStorage.Storage.SetSyncContext(upgradeNote);

            // Auto-number, Mandatory and Unique, and added before all other fields declared here;
            // it exists only with legacy fields, so every later use of LegacyRecNo is guarded the
            // same way.
            if (withLegacyFields)
                TableBuilder.AddField2(t, FieldId_KitsAndAccessories_LegacyRecNo, new FieldDefinition_IntegerAutoNumber(FieldDefinitionOptions.Mandatory | FieldDefinitionOptions.Unique), "Rec No.", "Identifies the record number imported from the v1 database, which might be referenced by legacy support plugins.");

            // Uses the base field id FieldId_CollectionItems_AccessoryType and points at the
            // accessory types table. It is FieldDefinitionOptions.None, so it may stay blank,
            // which is the case the AccessoryFlag indicator reads.
            TableBuilder.AddLookupField(r, t, FieldId_CollectionItems_AccessoryType, TableId_AccessoryTypes, FieldId_AccessoryType_Description, StringTable.GetString(72811), "Certain properties can be auto-generated by selecting a kit type.", FieldDefinitionOptions.None);
            // Mandatory, unlike the other lookups here except Scale; the descriptions of both are
            // literals, while several others come from the string table.
            TableBuilder.AddLookupField(r, t, FieldId_KitsAndAccessories_KitType, TableId_KitTypes, FieldId_KitType_Description, "Kit Type", "Standard kit types as defined by the International Plastic Modellers' Society", FieldDefinitionOptions.Mandatory);
            TableBuilder.AddLookupField(r, t, FieldId_KitsAndAccessories_Nation, TableId_Nations, FieldId_Nation_Description, "Nation", StringTable.GetString(70531), FieldDefinitionOptions.None);
            TableBuilder.AddLookupField(r, t, FieldId_KitsAndAccessories_RealManufacturer, TableId_RealManufacturers, FieldId_RealManufacturer_Description, StringTable.GetString(81700), "Real manufacturer of the mode", FieldDefinitionOptions.None);
            // Plain text fields; TypeNo and Name appear in almost every view of this table and are
            // mirrored by the subject fields of the references table.
            TableBuilder.AddField2(t, FieldId_KitsAndAccessories_TypeNo, new FieldDefinition_Text(), "Type No.", "Product-specific description for the model or accessory");
            TableBuilder.AddField2(t, FieldId_KitsAndAccessories_Name, new FieldDefinition_Text(), "Name", "The 'name' of the specific variant of the kit or accessory");
            TableBuilder.AddLookupField(r, t, FieldId_KitsAndAccessories_ProductManufacturer, TableId_ProductManufacturers, FieldId_ProductManufacturer_Description, StringTable.GetString(49274), "Manufacturer of this product as stated on the packaging", FieldDefinitionOptions.None);
            TableBuilder.AddField2(t, FieldId_KitsAndAccessories_ProductNo, new FieldDefinition_Text(), "Product No.", "Manufacturer specific product number");
            TableBuilder.AddLookupField(r, t, FieldId_KitsAndAccessories_ProductMedia, TableId_ProductMedia, FieldId_ProductMedia_Description, "Product Media", StringTable.GetString(69995), FieldDefinitionOptions.None);
            // Mandatory like kit type; the description tells users to pick a non-standard entry
            // rather than leave it blank.
            TableBuilder.AddLookupField(r, t, FieldId_KitsAndAccessories_Scale, TableId_Scales, FieldId_Scale_Description, "Scale", "Kit scale, or 'NS' if it's a non-standard scale", FieldDefinitionOptions.Mandatory);
            // DateStarted, Built and DateFinished form the build-progress trio; Built is read
            // later by r.FindField to drive the availability rule on DateFinished, so it has to be
            // added here first.
            TableBuilder.AddField2(t, FieldId_CollectionItems_DateStarted, new FieldDefinition_Date(), "Date Started", StringTable.GetString(70090));
            TableBuilder.AddField2(t, FieldId_CollectionItems_Built, new FieldDefinition_CheckBox(), "Built", "Completed model");
            TableBuilder.AddField2(t, FieldId_CollectionItems_DateFinished, new FieldDefinition_Date(), "Date Finished", StringTable.GetString(70061));

            // Legacy branch adds three separate memo fields; the else branch adds just
            // ReferenceNotes, so later code can rely on ReferenceNotes existing in both cases but
            // on the other two only when this flag is set.
            if (withLegacyFields)
            {
                TableBuilder.AddField2(t, FieldId_KitsAndAccessories_AccessoryNotes, new FieldDefinition_Memo(), "Accessory Notes", "Gluing instructions, detailing notes etc.");
                TableBuilder.AddField2(t, FieldId_KitsAndAccessories_ReferenceNotes, new FieldDefinition_Memo(), "Reference Notes", "Build-specific reference notes, used for painting notes as well as build notes.");
                TableBuilder.AddField2(t, FieldId_KitsAndAccessories_PaintReferenceNotes, new FieldDefinition_Memo(), "Paint Reference Notes", "Build-specific reference notes.");
            }
            else
            {
                // Same field id as the legacy ReferenceNotes, but the caption comes from the
                // string table and the description is different, so views and flags that use the
                // id work in both layouts.
                TableBuilder.AddField2(t, FieldId_KitsAndAccessories_ReferenceNotes, new FieldDefinition_Memo(), StringTable.GetString(55628), "Box-specific notes that does not directly relate to the kit build or kit box contents.");
            }
            // Calculated from the accessory type field added above; GetTableField reads an already
            // added field, so this line must stay after the AccessoryType lookup. The grouped
            // views hide this column and filter on it.
            TableBuilder.AddField2(t, FieldId_KitsAndAccessories_AccessoryFlag, new CalculatedNotBlankIndicator(t.GetTableField(FieldId_CollectionItems_AccessoryType)), "Flag", "Adds a prefix which makes this item visually identifiable in legacy lists of data.");
            // Combines the kit type field with the flag from the line before; swapping these two
            // lines would ask GetTableField for AccessoryFlag before it exists.
            TableBuilder.AddField2(t, FieldId_KitsAndAccessories_KitTypeAccessorySuffix, new CalculatedReferenceFlagAppend(t.GetTableField(FieldId_KitsAndAccessories_KitType), t.GetTableField(FieldId_KitsAndAccessories_AccessoryFlag)), "Kit Type Suffix", "Created by concatenating the Accessory Type flag and the normal kit type field.");
            // Each legacy notes flag is guarded by the same withLegacyFields test as its memo
            // field, so the field passed to CalculatedNotBlankIndicator exists whenever this line
            // runs.
            if (withLegacyFields) 
                TableBuilder.AddField2(t, FieldId_KitsAndAccessories_AccessoryNotesFlag, new CalculatedNotBlankIndicator(t.GetTableField(FieldId_KitsAndAccessories_AccessoryNotes)), "Acc Notes", StringTable.GetString(69520));
            // Added in both branches because ReferenceNotes exists in both; only the caption and
            // description change, the legacy pair being a literal plus a string-table entry and
            // the other pair both string-table entries.
            if (withLegacyFields) 
                TableBuilder.AddField2(t, FieldId_KitsAndAccessories_ReferenceNotesFlag, new CalculatedNotBlankIndicator(t.GetTableField(FieldId_KitsAndAccessories_ReferenceNotes)), "Ref Notes", StringTable.GetString(68678));
            else
                TableBuilder.AddField2(t, FieldId_KitsAndAccessories_ReferenceNotesFlag, new CalculatedNotBlankIndicator(t.GetTableField(FieldId_KitsAndAccessories_ReferenceNotes)), StringTable.GetString(80043), StringTable.GetString(80209));
            if (withLegacyFields) 
                TableBuilder.AddField2(t, FieldId_KitsAndAccessories_PaintReferenceNotesFlag, new CalculatedNotBlankIndicator(t.GetTableField(FieldId_KitsAndAccessories_PaintReferenceNotes)), "Paint Notes", StringTable.GetString(68620));
            // ConfigureField is the only place the ImportStarted id is used here, reached through
            // Base.DatabaseTemplate and only when legacy fields are on.
            if (withLegacyFields) Base.DatabaseTemplate.ConfigureField(t, FieldId_KitsAndAccessories_ImportStarted);

            // Stays null unless sample data is on. Example: the default constructor sets it to a
            // two-entry array, while new DatabaseTemplate_ScaleModel(false, true) passes null to
            // AddStandardDatabaseComponents.
            String[] appendCompletedStatuses = null;
            if (withSampleDataAndViews)
            {
                appendCompletedStatuses = new String[] {
                    "Gifted",
                    "Lost"
                    };
            }
            // Adds the standard collection components for this table, with a literal status text
            // and the optional extra completed statuses; later steps read collection-item fields
            // such as Status, Location and the value fields, which none of the field calls above
            // add.
            this.AddStandardDatabaseComponents(t, "For sale", appendCompletedStatuses);

            // These table settings mark the table as holding items and accessories, show the
            // accessory type as radio buttons, and show the gallery with its all-attachments group.
            // They list the statuses that carry the accessory warning text, and their Id ties them
            // to the accessory type field.
            ViewSettings accessoryStatusAlert = t.AssociatedStorage.Storage.GetSyncContext();
            // Turns these settings on; they are written back at the end of this block, so any edit
            // placed after that write would be lost unless written again.
            accessoryStatusAlert.IsEnabled = true;
            accessoryStatusAlert.Id = FieldId_CollectionItems_AccessoryType;
            accessoryStatusAlert.Name = "Normal statuses are not used for accessories. Recommendations:\r\n\r\n• The status can be indicated in the Reference Notes, and ideally by changing the kit accessory type; or\r\n\r\n• If the part has been replaced with a different one from the same set, consider creating another Kit & Accessory that holds the replacement part.";
            accessoryStatusAlert.Caption = "Incomplete Statuses for Accessories";
            accessoryStatusAlert.ShowChoicesAsRadioButtons = true;
            accessoryStatusAlert.ShowGallery = true;
            // Six status texts; together with the Id set above, these are the values the accessory
            // warning applies to.
            accessoryStatusAlert.FieldNames = new String[] { "Missing", "Broken", "Fixed", "Replaced", "Rebuilt", "Not with box!" };
            accessoryStatusAlert.ShowAllAttachmentsGroup = true;
            // Writes the edited settings back; this comes after AddStandardDatabaseComponents, so
            // the read above sees the storage as that call left it.
            t.AssociatedStorage.Storage.SetSyncContext(accessoryStatusAlert);

            // Built after the standard components and settings because the views read
            // collection-item fields that only become available through the steps above; both
            // calls take t and write views into its storage.
            CreateViews_KitsAndAccessoriesByStatus(t);
            CreateViews_KitsAndAccessoriesGrouped(t);

            // The form lists fields by id with a width and flags. Widths appear to follow a
            // twelve-wide row: the memo fields use 12, and each group of fields before a new true
            // in the third argument adds up to 12.
            Form kitsForm = new Form(t);
            // First row: accessory type 6, kit type 3 and status 3 total 12 without legacy fields;
            // with them, status shrinks to 2 and the record number takes 1, giving 6 + 3 + 2 + 1 =
            // 12.
            kitsForm.AddField(FieldId_CollectionItems_AccessoryType, 6, false, true);
            kitsForm.CreateField(FieldId_KitsAndAccessories_KitType, 3, false, true, true);
            if (withLegacyFields)
            {
                kitsForm.CreateField(FieldId_CollectionItems_Status, 2, false, true, true);
                kitsForm.AddField(FieldId_KitsAndAccessories_LegacyRecNo, 1, false, false);
            }
            else
            {
                kitsForm.CreateField(FieldId_CollectionItems_Status, 3, false, true, true);
            }
            // The true third argument falls on Nation, ProductManufacturer and Location, each
            // following a set whose widths total 12: 6+3+3, then 3+3+3+3 for nation to name.
            kitsForm.CreateField(FieldId_KitsAndAccessories_Nation, 3, true, true, true);
            kitsForm.CreateField(FieldId_KitsAndAccessories_RealManufacturer, 3, false, true, true);
            kitsForm.CreateField(FieldId_KitsAndAccessories_TypeNo, 3, false, true, true);
            kitsForm.CreateField(FieldId_KitsAndAccessories_Name, 3, false, true, true);
            kitsForm.AddField(FieldId_KitsAndAccessories_ProductManufacturer, 3, true, true);
            kitsForm.AddField(FieldId_KitsAndAccessories_ProductNo, 3, false, true);
            kitsForm.AddField(FieldId_KitsAndAccessories_ProductMedia, 3, false, true);
            kitsForm.CreateField(FieldId_KitsAndAccessories_Scale, 3, false, true, true);
            // Location, the item it is kept with and the location number come from the base class
            // and use false in the fourth argument, as the three date fields below do, unlike the
            // descriptive fields above.
            kitsForm.AddField(FieldId_CollectionItems_Location, 3, true, false);
            kitsForm.AddField(FieldId_CollectionItems_WithCollectionItemId, 3, false, false);
            kitsForm.AddField(FieldId_CollectionItems_LocationNumber, 3, false, false);
            // Three fields of width 2 follow the 3+3+3 location fields, totalling 15, so these do
            // not close a row of 12 the way the groups above do.
            kitsForm.CreateField(FieldId_CollectionItems_DateStarted, 2, false, false, true);
            kitsForm.CreateField(FieldId_CollectionItems_Built, 2, false, false, true);
            kitsForm.CreateField(FieldId_CollectionItems_DateFinished, 2, false, false, true);
            // Standard groups are added before the note groups, so the note groups built below
            // follow them in the calls to AddGroup.
            AddStandardFormGroups(kitsForm);
            if (withLegacyFields)
                kitsForm.AddGroup("Accessory Notes").AddField(FieldId_KitsAndAccessories_AccessoryNotes, 12, true, false);
            // The notes group is always created, but its caption comes from a different
            // string-table entry in each mode; the field it holds is ReferenceNotes in both.
            FormGroup notesGroup;
            if (withLegacyFields)
                notesGroup = kitsForm.AddGroup(StringTable.GetString(68792));
            else
                notesGroup = kitsForm.AddGroup(StringTable.GetString(55628));
            notesGroup.AddField(FieldId_KitsAndAccessories_ReferenceNotes, 12, true, false);
            if (withLegacyFields)
                kitsForm.AddGroup(StringTable.GetString(68782)).AddField(FieldId_KitsAndAccessories_PaintReferenceNotes, 12, true, false);

            // Found through the context by id after the Built field was added above; the rule
            // makes DateFinished depend on Built, shown with UnavailableStyle.Disabled, whereas
            // the references form uses Removed.
            Field builtField = r.FindField(FieldId_CollectionItems_Built);
            kitsForm.FieldAvailabilityRules.Register(FieldId_CollectionItems_DateFinished, new FieldAvailabilityRule(builtField, true, UnavailableStyle.Disabled, true));
            // Standard rules are registered after the DateFinished rule and before SaveForm, so
            // every rule is in place when the form is stored.
            AddStandardFormRules(kitsForm);
            // Saves the finished form; any field or rule added to kitsForm after this line would
            // not be part of the stored form.
            t.AssociatedStorage.SaveForm(kitsForm);
        }


        /// <summary>
        /// With sample data on, adds the standard views and six status-bound views, three for each
        /// of two status rows, and links the third of each set to its status with SetIdByName. One
        /// further view and its SetMappedId link are created in every case.
        /// </summary>
        private void CreateViews_KitsAndAccessoriesByStatus(Table t)
        {
            if (withSampleDataAndViews)
            {
                // Passes eight field ids to the base helper AddStandardViews; the order of the
                // array is the order the ids are given in.
                AddStandardViews(t, new Guid[] { FieldId_CollectionItems_AccessoryType, FieldId_KitsAndAccessories_ProductManufacturer, FieldId_KitsAndAccessories_RealManufacturer, FieldId_KitsAndAccessories_TypeNo, FieldId_KitsAndAccessories_Name, FieldId_KitsAndAccessories_Nation, FieldId_KitsAndAccessories_ProductNo, FieldId_KitsAndAccessories_Scale });

                // Bound to the status field: ViewGroupStoredValue is the stored form of
                // SampleDatabaseBuilder.FirstRowId, so this view belongs to the status row with
                // that id.
                View firstStatusByType = new View(t);
                firstStatusByType.ViewGroupFieldId = FieldId_CollectionItems_Status;
                firstStatusByType.ViewGroupStoredValue = FieldDefinition_Reference.ReferencedTableRowIdToStoredValue(SampleDatabaseBuilder.FirstRowId);
                // Three name entries (80184, 80174, 80326) are each used twice, once per status
                // row; what tells the views apart is the ViewGroupStoredValue, not the name.
                firstStatusByType.Name = StringTable.GetString(80184);
                firstStatusByType.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_CollectionItems_AccessoryType), true));
                firstStatusByType.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_KitsAndAccessories_Nation), true));
                firstStatusByType.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_KitsAndAccessories_RealManufacturer), true));
                firstStatusByType.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_KitsAndAccessories_TypeNo), true));
                firstStatusByType.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_KitsAndAccessories_Name), true));
                firstStatusByType.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_KitsAndAccessories_ProductManufacturer), true));
                firstStatusByType.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_KitsAndAccessories_ProductNo), true));
                firstStatusByType.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_KitsAndAccessories_Scale), true));
                // The first-status views end with the two value columns, while the second-status
                // views end with the location columns instead.
                firstStatusByType.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_CollectionItems_CurrentMarketValue), true));
                firstStatusByType.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_CollectionItems_OriginalRetailValue), true));
                // Writes the view once all columns are added; columns added after WriteView would
                // not be part of the written view.
                t.AssociatedStorage.WriteView(firstStatusByType);

                View firstStatusByProductManufacturer = new View(t);
                firstStatusByProductManufacturer.ViewGroupFieldId = FieldId_CollectionItems_Status;
                firstStatusByProductManufacturer.ViewGroupStoredValue = FieldDefinition_Reference.ReferencedTableRowIdToStoredValue(SampleDatabaseBuilder.FirstRowId);
                firstStatusByProductManufacturer.Name = StringTable.GetString(80174);
                firstStatusByProductManufacturer.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_KitsAndAccessories_ProductManufacturer), true));
                firstStatusByProductManufacturer.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_CollectionItems_AccessoryType), true));
                firstStatusByProductManufacturer.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_KitsAndAccessories_KitType), true));
                firstStatusByProductManufacturer.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_KitsAndAccessories_RealManufacturer), true));
                firstStatusByProductManufacturer.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_KitsAndAccessories_TypeNo), true));
                firstStatusByProductManufacturer.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_KitsAndAccessories_Name), true));
                firstStatusByProductManufacturer.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_KitsAndAccessories_Nation), true));
                firstStatusByProductManufacturer.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_KitsAndAccessories_ProductNo), true));
                firstStatusByProductManufacturer.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_KitsAndAccessories_Scale), true));
                firstStatusByProductManufacturer.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_KitsAndAccessories_ProductMedia), true));
                firstStatusByProductManufacturer.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_CollectionItems_CurrentMarketValue), true));
                firstStatusByProductManufacturer.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_CollectionItems_OriginalRetailValue), true));
                t.AssociatedStorage.WriteView(firstStatusByProductManufacturer);

                View firstStatusByKitType = new View(t);
                firstStatusByKitType.ViewGroupFieldId = FieldId_CollectionItems_Status;
                firstStatusByKitType.ViewGroupStoredValue = FieldDefinition_Reference.ReferencedTableRowIdToStoredValue(SampleDatabaseBuilder.FirstRowId);
                firstStatusByKitType.Name = StringTable.GetString(80326);
                firstStatusByKitType.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_CollectionItems_AccessoryType), true));
                firstStatusByKitType.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_KitsAndAccessories_KitType), true));
                firstStatusByKitType.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_KitsAndAccessories_RealManufacturer), true));
                firstStatusByKitType.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_KitsAndAccessories_TypeNo), true));
                firstStatusByKitType.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_KitsAndAccessories_Name), true));
                firstStatusByKitType.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_KitsAndAccessories_Nation), true));
                firstStatusByKitType.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_KitsAndAccessories_ProductManufacturer), true));
                firstStatusByKitType.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_KitsAndAccessories_ProductNo), true));
                firstStatusByKitType.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_KitsAndAccessories_Scale), true));
                firstStatusByKitType.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_CollectionItems_CurrentMarketValue), true));
                firstStatusByKitType.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_CollectionItems_OriginalRetailValue), true));
                t.AssociatedStorage.WriteView(firstStatusByKitType);

                // Builds a key from the status field id formatted with a string-table format, then
                // another string-table entry, then the stored value of FirstRowId, and maps it to
                // the third first-status view; the block at 422 repeats this for SecondRowId.
                t.AssociatedStorage.SetIdByName(FieldId_CollectionItems_Status.ToString(StringTable.GetString(8457)) + StringTable.GetString(9954) +
                        FieldDefinition_Reference.ReferencedTableRowIdToStoredValue(SampleDatabaseBuilder.FirstRowId), firstStatusByKitType.Id);

                // Second set of status views: same three names and leading columns as the first
                // set, but bound to SampleDatabaseBuilder.SecondRowId and ending with location,
                // location number and the kept-with item instead of value columns.
                View secondStatusByType = new View(t);
                secondStatusByType.ViewGroupFieldId = FieldId_CollectionItems_Status;
                secondStatusByType.ViewGroupStoredValue = FieldDefinition_Reference.ReferencedTableRowIdToStoredValue(SampleDatabaseBuilder.SecondRowId);
                secondStatusByType.Name = StringTable.GetString(80184);
                secondStatusByType.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_CollectionItems_AccessoryType), true));
                secondStatusByType.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_KitsAndAccessories_Nation), true));
                secondStatusByType.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_KitsAndAccessories_RealManufacturer), true));
                secondStatusByType.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_KitsAndAccessories_TypeNo), true));
                secondStatusByType.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_KitsAndAccessories_Name), true));
                secondStatusByType.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_KitsAndAccessories_ProductManufacturer), true));
                secondStatusByType.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_KitsAndAccessories_ProductNo), true));
                secondStatusByType.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_KitsAndAccessories_Scale), true));
                secondStatusByType.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_CollectionItems_Location), true));
                secondStatusByType.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_CollectionItems_LocationNumber), true));
                secondStatusByType.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_CollectionItems_WithCollectionItemId), true));
                t.AssociatedStorage.WriteView(secondStatusByType);

                View secondStatusByProductManufacturer = new View(t);
                secondStatusByProductManufacturer.ViewGroupFieldId = FieldId_CollectionItems_Status;
                secondStatusByProductManufacturer.ViewGroupStoredValue = FieldDefinition_Reference.ReferencedTableRowIdToStoredValue(SampleDatabaseBuilder.SecondRowId);
                secondStatusByProductManufacturer.Name = StringTable.GetString(80174);
                secondStatusByProductManufacturer.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_KitsAndAccessories_ProductManufacturer), true));
                secondStatusByProductManufacturer.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_CollectionItems_AccessoryType), true));
                secondStatusByProductManufacturer.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_KitsAndAccessories_KitType), true));
                secondStatusByProductManufacturer.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_KitsAndAccessories_RealManufacturer), true));
                secondStatusByProductManufacturer.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_KitsAndAccessories_TypeNo), true));
                secondStatusByProductManufacturer.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_KitsAndAccessories_Name), true));
                secondStatusByProductManufacturer.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_KitsAndAccessories_Nation), true));
                secondStatusByProductManufacturer.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_KitsAndAccessories_ProductNo), true));
                secondStatusByProductManufacturer.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_KitsAndAccessories_Scale), true));
                secondStatusByProductManufacturer.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_KitsAndAccessories_ProductMedia), true));
                secondStatusByProductManufacturer.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_CollectionItems_Location), true));
                secondStatusByProductManufacturer.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_CollectionItems_LocationNumber), true));
                secondStatusByProductManufacturer.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_CollectionItems_WithCollectionItemId), true));
                t.AssociatedStorage.WriteView(secondStatusByProductManufacturer);

                View secondStatusByKitType = new View(t);
                secondStatusByKitType.ViewGroupFieldId = FieldId_CollectionItems_Status;
                secondStatusByKitType.ViewGroupStoredValue = FieldDefinition_Reference.ReferencedTableRowIdToStoredValue(SampleDatabaseBuilder.SecondRowId);
                secondStatusByKitType.Name = StringTable.GetString(80326);
                secondStatusByKitType.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_CollectionItems_AccessoryType), true));
                secondStatusByKitType.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_KitsAndAccessories_KitType), true));
                secondStatusByKitType.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_KitsAndAccessories_RealManufacturer), true));
                secondStatusByKitType.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_KitsAndAccessories_TypeNo), true));
                secondStatusByKitType.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_KitsAndAccessories_Name), true));
                secondStatusByKitType.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_KitsAndAccessories_Nation), true));
                secondStatusByKitType.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_KitsAndAccessories_ProductManufacturer), true));
                secondStatusByKitType.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_KitsAndAccessories_ProductNo), true));
                secondStatusByKitType.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_KitsAndAccessories_Scale), true));
                secondStatusByKitType.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_CollectionItems_Location), true));
                secondStatusByKitType.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_CollectionItems_LocationNumber), true));
                secondStatusByKitType.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_CollectionItems_WithCollectionItemId), true));
                t.AssociatedStorage.WriteView(secondStatusByKitType);

                t.AssociatedStorage.SetIdByName(FieldId_CollectionItems_Status.ToString(StringTable.GetString(8457)) + StringTable.GetString(9954) +
                        FieldDefinition_Reference.ReferencedTableRowIdToStoredValue(SampleDatabaseBuilder.SecondRowId), secondStatusByKitType.Id);
            }

            // Built whether or not sample data is on; it sets no ViewGroupFieldId, so it is not
            // bound to a status row, and it shows AccessoryFlag as a visible column.
            View v = new View(t);
            v.Name = "Further Purchases (Merged Unaligned)";
            v.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_CollectionItems_Status), true));
            v.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_KitsAndAccessories_KitType), true));
            v.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_KitsAndAccessories_AccessoryFlag), true));
            v.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_CollectionItems_AccessoryType), true));
            v.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_CollectionItems_Built), true));
            v.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_CollectionItems_AmountPaid), true));
            v.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_CollectionItems_DisposedToTrader), true));
            v.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_CollectionItems_AmountReceived), true));
            v.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_KitsAndAccessories_ProductManufacturer), true));
            v.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_KitsAndAccessories_RealManufacturer), true));
            v.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_KitsAndAccessories_TypeNo), true));
            v.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_KitsAndAccessories_Name), true));
            t.AssociatedStorage.WriteView(v);
            
            // Links the kept-with field to the view just written by its Id, so this must follow
            // WriteView; the view exists in both modes, so the link is made in both.
            t.AssociatedStorage.SetMappedId(FieldId_CollectionItems_WithCollectionItemId, v.Id);
        }


        /// <summary>
        /// Builds four status-bound views on every call, two per status row; each pair splits items
        /// by the hidden AccessoryFlag filter, one view grouped by product manufacturer and one by
        /// accessory type.
        /// </summary>
        private void CreateViews_KitsAndAccessoriesGrouped(Table t)
        {
            View firstGroupedByManufacturer = new View(t);
            firstGroupedByManufacturer.ViewGroupFieldId = FieldId_CollectionItems_Status;
            firstGroupedByManufacturer.ViewGroupStoredValue = FieldDefinition_Reference.ReferencedTableRowIdToStoredValue(SampleDatabaseBuilder.FirstRowId);
            firstGroupedByManufacturer.Name = StringTable.GetString(68991);
            // GroupByFirstViewField is set, and the first column added is the product
            // manufacturer, so the order of the AddColumn calls below fixes the grouping field.
            firstGroupedByManufacturer.GroupByFirstViewField = true;
            firstGroupedByManufacturer.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_KitsAndAccessories_ProductManufacturer), true));
            firstGroupedByManufacturer.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_KitsAndAccessories_RealManufacturer), true));
            firstGroupedByManufacturer.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_KitsAndAccessories_TypeNo), true));
            firstGroupedByManufacturer.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_KitsAndAccessories_Name), true));
            firstGroupedByManufacturer.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_KitsAndAccessories_ProductNo), true));
            firstGroupedByManufacturer.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_KitsAndAccessories_ProductMedia), true));
            firstGroupedByManufacturer.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_KitsAndAccessories_Scale), true));
            firstGroupedByManufacturer.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_CollectionItems_OriginalRetailValue), true));
            firstGroupedByManufacturer.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_CollectionItems_CurrentMarketValue), true));
            // Only with legacy fields does LegacyRecNo join these views, matching the guard under
            // which that field is created.
            if (withLegacyFields)
                firstGroupedByManufacturer.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_KitsAndAccessories_LegacyRecNo), true));
            // The flag column is kept out of reports and given the empty string as its filter
            // value; the accessory-type view beside it filters the same column on a string-table
            // entry, so the two views of one status differ in this filter.
            CymeNex.Design.View.ViewColumn firstManufacturerFlagColumn = new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_KitsAndAccessories_AccessoryFlag), true);
            firstManufacturerFlagColumn.ShowOnReport = false;
            firstManufacturerFlagColumn.AddFilterValue("");
            firstGroupedByManufacturer.AddColumn(firstManufacturerFlagColumn);
            t.AssociatedStorage.WriteView(firstGroupedByManufacturer);

            View firstGroupedByAccessoryType = new View(t);
            firstGroupedByAccessoryType.ViewGroupFieldId = FieldId_CollectionItems_Status;
            firstGroupedByAccessoryType.ViewGroupStoredValue = FieldDefinition_Reference.ReferencedTableRowIdToStoredValue(SampleDatabaseBuilder.FirstRowId);
            firstGroupedByAccessoryType.Name = StringTable.GetString(68917);
            firstGroupedByAccessoryType.GroupByFirstViewField = true;
            firstGroupedByAccessoryType.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_CollectionItems_AccessoryType), true));
            firstGroupedByAccessoryType.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_KitsAndAccessories_RealManufacturer), true));
            firstGroupedByAccessoryType.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_KitsAndAccessories_TypeNo), true));
            firstGroupedByAccessoryType.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_KitsAndAccessories_Name), true));
            firstGroupedByAccessoryType.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_KitsAndAccessories_Nation), true));
            firstGroupedByAccessoryType.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_KitsAndAccessories_ProductManufacturer), true));
            firstGroupedByAccessoryType.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_KitsAndAccessories_Scale), true));
            firstGroupedByAccessoryType.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_CollectionItems_OriginalRetailValue), true));
            firstGroupedByAccessoryType.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_CollectionItems_CurrentMarketValue), true));
            if (withLegacyFields)
                firstGroupedByAccessoryType.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_KitsAndAccessories_LegacyRecNo), true));
            // Same flag column, hidden from reports, but filtered on string-table entry 2762
            // rather than the empty string used by the manufacturer view above.
            CymeNex.Design.View.ViewColumn firstAccessoryFlagColumn = new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_KitsAndAccessories_AccessoryFlag), true);
            firstAccessoryFlagColumn.ShowOnReport = false;
            firstAccessoryFlagColumn.AddFilterValue(StringTable.GetString(2762));
            firstGroupedByAccessoryType.AddColumn(firstAccessoryFlagColumn);
            t.AssociatedStorage.WriteView(firstGroupedByAccessoryType);

            // Repeats the two views above for the second status row; only the name entries and the
            // ViewGroupStoredValue derived from SecondRowId differ.
            View secondGroupedByManufacturer = new View(t);
            secondGroupedByManufacturer.ViewGroupFieldId = FieldId_CollectionItems_Status;
            secondGroupedByManufacturer.ViewGroupStoredValue = FieldDefinition_Reference.ReferencedTableRowIdToStoredValue(SampleDatabaseBuilder.SecondRowId);
            secondGroupedByManufacturer.Name = StringTable.GetString(69060);
            secondGroupedByManufacturer.GroupByFirstViewField = true;
            secondGroupedByManufacturer.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_KitsAndAccessories_ProductManufacturer), true));
            secondGroupedByManufacturer.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_KitsAndAccessories_RealManufacturer), true));
            secondGroupedByManufacturer.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_KitsAndAccessories_TypeNo), true));
            secondGroupedByManufacturer.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_KitsAndAccessories_Name), true));
            secondGroupedByManufacturer.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_KitsAndAccessories_ProductNo), true));
            secondGroupedByManufacturer.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_KitsAndAccessories_ProductMedia), true));
            secondGroupedByManufacturer.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_KitsAndAccessories_Scale), true));
            secondGroupedByManufacturer.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_CollectionItems_OriginalRetailValue), true));
            secondGroupedByManufacturer.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_CollectionItems_CurrentMarketValue), true));
            if (withLegacyFields)
                secondGroupedByManufacturer.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_KitsAndAccessories_LegacyRecNo), true));
            CymeNex.Design.View.ViewColumn secondManufacturerFlagColumn = new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_KitsAndAccessories_AccessoryFlag), true);
            secondManufacturerFlagColumn.ShowOnReport = false;
            secondManufacturerFlagColumn.AddFilterValue("");
            secondGroupedByManufacturer.AddColumn(secondManufacturerFlagColumn);
            t.AssociatedStorage.WriteView(secondGroupedByManufacturer);

            View secondGroupedByAccessoryType = new View(t);
            secondGroupedByAccessoryType.ViewGroupFieldId = FieldId_CollectionItems_Status;
            secondGroupedByAccessoryType.ViewGroupStoredValue = FieldDefinition_Reference.ReferencedTableRowIdToStoredValue(SampleDatabaseBuilder.SecondRowId);
            secondGroupedByAccessoryType.Name = StringTable.GetString(69019);
            secondGroupedByAccessoryType.GroupByFirstViewField = true;
            secondGroupedByAccessoryType.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_CollectionItems_AccessoryType), true));
            secondGroupedByAccessoryType.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_KitsAndAccessories_RealManufacturer), true));
            secondGroupedByAccessoryType.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_KitsAndAccessories_TypeNo), true));
            secondGroupedByAccessoryType.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_KitsAndAccessories_Name), true));
            secondGroupedByAccessoryType.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_KitsAndAccessories_Nation), true));
            secondGroupedByAccessoryType.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_KitsAndAccessories_ProductManufacturer), true));
            secondGroupedByAccessoryType.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_KitsAndAccessories_Scale), true));
            secondGroupedByAccessoryType.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_CollectionItems_OriginalRetailValue), true));
            secondGroupedByAccessoryType.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_CollectionItems_CurrentMarketValue), true));
            if (withLegacyFields)
                secondGroupedByAccessoryType.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_KitsAndAccessories_LegacyRecNo), true));
            CymeNex.Design.View.ViewColumn secondAccessoryFlagColumn = new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_KitsAndAccessories_AccessoryFlag), true);
            secondAccessoryFlagColumn.ShowOnReport = false;
            secondAccessoryFlagColumn.AddFilterValue(StringTable.GetString(2762));
            secondGroupedByAccessoryType.AddColumn(secondAccessoryFlagColumn);
            t.AssociatedStorage.WriteView(secondGroupedByAccessoryType);
        }


        /// <summary>
        /// Builds the references table: a type lookup on the checkbox table, a publication lookup
        /// on the linked table, calculated fields derived from both, subject fields sharing the
        /// lookup tables, three views and a form whose fields show or hide by reference type.
        /// </summary>
        private void CreateDatabaseTable_References(DatabaseContext r)
        {
            Table t = r.GetOrAddTable(TableId_References);

            // Table name and the layout text below come from the string table, where the items and
            // paints tables use literal names.
            t.AddNameUpdate(StringTable.GetString(8488));
            t.AssociatedStorage.IsActive = true;

            ViewSettings settings = t.AssociatedStorage.Storage.GetSyncContext();
            settings.Layout = StringTable.GetString(69035);
            t.AssociatedStorage.Storage.SetSyncContext(settings);

            // The returned Field is kept because the three Show calculated fields below take it as
            // their source, rather than looking it up again with GetTableField.
            Field referenceTypeField = TableBuilder.AddLookupField(r, t, FieldId_References_ReferenceType, CheckBoxTableBuilder.CheckTableId, CheckBoxTableBuilder.TitleFieldId, StringTable.GetString(54846), StringTable.GetString(54831), FieldDefinitionOptions.Mandatory);
            // The web link is a text field with the Hyperlink option; the form's availability
            // rules tie it to the ShowWebLink calculated field.
            TableBuilder.AddField2(t, FieldId_References_Weblink, new FieldDefinition_Text(FieldDefinitionOptions.Hyperlink), StringTable.GetString(54987), StringTable.GetString(55026));
            TableBuilder.AddField2(t, FieldId_References_Description, new FieldDefinition_Text(), StringTable.GetString(12943), StringTable.GetString(54935));
            // Mandatory lookup into the linked helper table; PublicationLocation and Publisher
            // below read through this field, so it must be added before them.
            TableBuilder.AddLookupField(r, t, FieldId_References_Publication, LinkedTablesBuilder.LinkTableId, LinkedTablesBuilder.LinkNameFieldId, StringTable.GetString(54967), StringTable.GetString(54971), FieldDefinitionOptions.Mandatory);
            TableBuilder.AddField2(t, FieldId_References_PublicationDate, new FieldDefinition_Date(), StringTable.GetString(55129), StringTable.GetString(55112));
            // Issue and page numbers use FieldDefinition_IntegerNonAdditive, the same definition
            // as the paint stock counts.
            TableBuilder.AddField2(t, FieldId_References_IssueNumber, new FieldDefinition_IntegerNonAdditive(), StringTable.GetString(55071), StringTable.GetString(55042));
            TableBuilder.AddField2(t, FieldId_References_PageNumber, new FieldDefinition_IntegerNonAdditive(), StringTable.GetString(55080), StringTable.GetString(55260));
            // Follows the chosen publication into the linked table and shows the child field found
            // by r.FindField; the Publisher field below does the same with the parent field.
            TableBuilder.AddField2(t, FieldId_References_PublicationLocation, new CalculatedReferenceField(t.GetTableField(FieldId_References_Publication), r.FindField(LinkedTablesBuilder.LinkChildFieldId)), StringTable.GetString(55278), StringTable.GetString(55193));
            // Each Show field reads one flag field of the checkbox table through the chosen
            // reference type: first flag for the web link, second for publication fields, third
            // for the issue number.
            TableBuilder.AddField2(t, FieldId_References_ReferenceTypeLookupShowWebLink, new CalculatedReferenceField(referenceTypeField, r.GetTable(CheckBoxTableBuilder.CheckTableId).GetTableField(CheckBoxTableBuilder.FirstFlagFieldId)), StringTable.GetString(54352), StringTable.GetString(54382));
            TableBuilder.AddField2(t, FieldId_References_ReferenceTypeLookupShowPublicationFields, new CalculatedReferenceField(referenceTypeField, r.GetTable(CheckBoxTableBuilder.CheckTableId).GetTableField(CheckBoxTableBuilder.SecondFlagFieldId)), StringTable.GetString(54491), StringTable.GetString(54431));
            TableBuilder.AddField2(t, FieldId_References_ReferenceTypeLookupShowIssueNumber, new CalculatedReferenceField(referenceTypeField, r.GetTable(CheckBoxTableBuilder.CheckTableId).GetTableField(CheckBoxTableBuilder.ThirdFlagFieldId)), StringTable.GetString(54604), StringTable.GetString(54534));
            TableBuilder.AddField2(t, FieldId_References_Publisher, new CalculatedReferenceField(t.GetTableField(FieldId_References_Publication), r.FindField(LinkedTablesBuilder.LinkParentFieldId)), StringTable.GetString(54771), StringTable.GetString(54777));
            // Subject lookups point at the same lookup tables as the items table fields, all
            // FieldDefinitionOptions.None, so a reference may leave any subject blank.
            TableBuilder.AddLookupField(r, t, FieldId_References_SubjectKitType, TableId_KitTypes, FieldId_KitType_Description, "Kit Type", StringTable.GetString(68258), FieldDefinitionOptions.None);
            TableBuilder.AddLookupField(r, t, FieldId_References_SubjectNation, TableId_Nations, FieldId_Nation_Description, "Nation", StringTable.GetString(79740), FieldDefinitionOptions.None);
            TableBuilder.AddLookupField(r, t, FieldId_References_SubjectRealManufacturer, TableId_RealManufacturers, FieldId_RealManufacturer_Description, StringTable.GetString(81700), StringTable.GetString(68475), FieldDefinitionOptions.None);
            TableBuilder.AddField2(t, FieldId_References_SubjectTypeNo, new FieldDefinition_Text(), "Type No.", StringTable.GetString(79648));
            TableBuilder.AddField2(t, FieldId_References_SubjectName, new FieldDefinition_Text(), "Name", StringTable.GetString(79808));
            TableBuilder.AddLookupField(r, t, FieldId_References_SubjectProductManufacturer, TableId_ProductManufacturers, FieldId_ProductManufacturer_Description, StringTable.GetString(49274), StringTable.GetString(68405), FieldDefinitionOptions.None);
            TableBuilder.AddField2(t, FieldId_References_SubjectProductNo, new FieldDefinition_Text(), "Product No.", StringTable.GetString(79752));
            TableBuilder.AddLookupField(r, t, FieldId_References_SubjectProductMedia, TableId_ProductMedia, FieldId_ProductMedia_Description, "Product Media", StringTable.GetString(68568), FieldDefinitionOptions.None);
            TableBuilder.AddLookupField(r, t, FieldId_References_SubjectScale, TableId_Scales, FieldId_Scale_Description, "Scale", StringTable.GetString(68499), FieldDefinitionOptions.None);

            // Lists every stored and calculated field except the three Show fields, with the
            // reference type first and the subject fields last.
            View viewAllReferences = new View(t);
            viewAllReferences.Name = StringTable.GetString(53866);
            viewAllReferences.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_References_ReferenceType), true));
            viewAllReferences.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_References_Weblink), true));
            viewAllReferences.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_References_Description), true));
            viewAllReferences.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_References_Publisher), true));
            viewAllReferences.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_References_Publication), true));
            viewAllReferences.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_References_PublicationDate), true));
            viewAllReferences.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_References_IssueNumber), true));
            viewAllReferences.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_References_PageNumber), true));
            viewAllReferences.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_References_PublicationLocation), true));
            viewAllReferences.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_References_SubjectKitType), true));
            viewAllReferences.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_References_SubjectNation), true));
            viewAllReferences.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_References_SubjectRealManufacturer), true));
            viewAllReferences.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_References_SubjectTypeNo), true));
            viewAllReferences.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_References_SubjectName), true));
            viewAllReferences.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_References_SubjectProductManufacturer), true));
            viewAllReferences.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_References_SubjectProductNo), true));
            viewAllReferences.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_References_SubjectProductMedia), true));
            viewAllReferences.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_References_SubjectScale), true));
            t.AssociatedStorage.WriteView(viewAllReferences);

            // Same columns as the view above, reordered to lead with the subject product
            // manufacturer and move the reference details to the end.
            View viewByProductManufacturer = new View(t);
            viewByProductManufacturer.Name = StringTable.GetString(80174);
            viewByProductManufacturer.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_References_SubjectProductManufacturer), true));
            viewByProductManufacturer.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_References_SubjectKitType), true));
            viewByProductManufacturer.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_References_SubjectRealManufacturer), true));
            viewByProductManufacturer.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_References_SubjectTypeNo), true));
            viewByProductManufacturer.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_References_SubjectName), true));
            viewByProductManufacturer.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_References_SubjectNation), true));
            viewByProductManufacturer.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_References_SubjectProductNo), true));
            viewByProductManufacturer.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_References_SubjectProductMedia), true));
            viewByProductManufacturer.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_References_SubjectScale), true));
            viewByProductManufacturer.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_References_ReferenceType), true));
            viewByProductManufacturer.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_References_Weblink), true));
            viewByProductManufacturer.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_References_Description), true));
            viewByProductManufacturer.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_References_Publisher), true));
            viewByProductManufacturer.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_References_Publication), true));
            viewByProductManufacturer.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_References_PublicationDate), true));
            viewByProductManufacturer.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_References_IssueNumber), true));
            viewByProductManufacturer.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_References_PageNumber), true));
            viewByProductManufacturer.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_References_PublicationLocation), true));
            t.AssociatedStorage.WriteView(viewByProductManufacturer);

            // Leads with the subject kit type; this is the view registered by SetIdByName below.
            View viewByKitType = new View(t);
            viewByKitType.Name = StringTable.GetString(80326);
            viewByKitType.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_References_SubjectKitType), true));
            viewByKitType.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_References_SubjectRealManufacturer), true));
            viewByKitType.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_References_SubjectTypeNo), true));
            viewByKitType.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_References_SubjectName), true));
            viewByKitType.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_References_SubjectNation), true));
            viewByKitType.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_References_SubjectProductManufacturer), true));
            viewByKitType.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_References_SubjectProductNo), true));
            viewByKitType.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_References_SubjectProductMedia), true));
            viewByKitType.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_References_SubjectScale), true));
            viewByKitType.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_References_ReferenceType), true));
            viewByKitType.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_References_Weblink), true));
            viewByKitType.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_References_Description), true));
            viewByKitType.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_References_Publisher), true));
            viewByKitType.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_References_Publication), true));
            viewByKitType.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_References_PublicationDate), true));
            viewByKitType.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_References_IssueNumber), true));
            viewByKitType.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_References_PageNumber), true));
            viewByKitType.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_References_PublicationLocation), true));
            t.AssociatedStorage.WriteView(viewByKitType);

            // Maps string-table entry 9954 to the kit type view, then uses the same entry as the
            // table's Group; the paints table uses this entry for both calls too, and the items
            // table uses it inside its status keys.
            t.AssociatedStorage.SetIdByName(StringTable.GetString(9954), viewByKitType.Id);
            t.AssociatedStorage.Group = StringTable.GetString(9954);

            // Widths add up to 12 in the first three rows: type 4 plus web link 8, description 12,
            // publication 8 plus date 4; issue and page then take 4 each.
            Form referencesForm = new Form(t);
            referencesForm.AddField(FieldId_References_ReferenceType, 4, false, true);
            referencesForm.AddField(FieldId_References_Weblink, 8, false, true);
            referencesForm.AddField(FieldId_References_Description, 12, false, true);
            referencesForm.AddField(FieldId_References_Publication, 8, false, true);
            referencesForm.AddField(FieldId_References_PublicationDate, 4, false, true);
            referencesForm.AddField(FieldId_References_IssueNumber, 4, false, true);
            referencesForm.AddField(FieldId_References_PageNumber, 4, false, false);
            // Nine subject fields of width 3; the true third argument on SubjectNation follows kit
            // type, which starts the group alone.
            FormGroup subjectGroup = referencesForm.AddGroup(StringTable.GetString(53789));
            subjectGroup.AddField(FieldId_References_SubjectKitType, 3, false, false);
            subjectGroup.AddField(FieldId_References_SubjectNation, 3, true, false);
            subjectGroup.AddField(FieldId_References_SubjectRealManufacturer, 3, false, false);
            subjectGroup.AddField(FieldId_References_SubjectTypeNo, 3, false, false);
            subjectGroup.AddField(FieldId_References_SubjectName, 3, false, false);
            subjectGroup.AddField(FieldId_References_SubjectProductManufacturer, 3, false, false);
            subjectGroup.AddField(FieldId_References_SubjectProductNo, 3, false, false);
            subjectGroup.AddField(FieldId_References_SubjectProductMedia, 3, false, false);
            subjectGroup.AddField(FieldId_References_SubjectScale, 3, false, false);
            // Each rule makes one field depend on a Show calculated field with
            // UnavailableStyle.Removed: web link and description on the first flag, publication
            // fields on the second, issue number on the third.
            referencesForm.FieldAvailabilityRules.Register(FieldId_References_Weblink, new FieldAvailabilityRule(t.GetTableField(FieldId_References_ReferenceTypeLookupShowWebLink), true, UnavailableStyle.Removed, true));
            referencesForm.FieldAvailabilityRules.Register(FieldId_References_Description, new FieldAvailabilityRule(t.GetTableField(FieldId_References_ReferenceTypeLookupShowWebLink), true, UnavailableStyle.Removed, true));
            referencesForm.FieldAvailabilityRules.Register(FieldId_References_Publisher, new FieldAvailabilityRule(t.GetTableField(FieldId_References_ReferenceTypeLookupShowPublicationFields), true, UnavailableStyle.Removed, true));
            referencesForm.FieldAvailabilityRules.Register(FieldId_References_Publication, new FieldAvailabilityRule(t.GetTableField(FieldId_References_ReferenceTypeLookupShowPublicationFields), true, UnavailableStyle.Removed, true));
            referencesForm.FieldAvailabilityRules.Register(FieldId_References_PublicationDate, new FieldAvailabilityRule(t.GetTableField(FieldId_References_ReferenceTypeLookupShowPublicationFields), true, UnavailableStyle.Removed, true));
            referencesForm.FieldAvailabilityRules.Register(FieldId_References_PageNumber, new FieldAvailabilityRule(t.GetTableField(FieldId_References_ReferenceTypeLookupShowPublicationFields), true, UnavailableStyle.Removed, true));
            // IssueNumber has its own flag, so a reference type can show the publication fields
            // while leaving the issue number off.
            referencesForm.FieldAvailabilityRules.Register(FieldId_References_IssueNumber, new FieldAvailabilityRule(t.GetTableField(FieldId_References_ReferenceTypeLookupShowIssueNumber), true, UnavailableStyle.Removed, true));
            // Saves the form after all rules are registered, as the items table does.
            t.AssociatedStorage.SaveForm(referencesForm);
        }


        /// <summary>
        /// Builds the paints table: four lookups on the paint tables, which always have rows, text,
        /// count and equivalent-number fields, five views, a Group setting and a form with an
        /// equivalent paints group.
        /// </summary>
        private void CreateDatabaseTable_Paints(DatabaseContext r)
        {
            Table t = r.GetOrAddTable(TableId_Paints);

            t.AddNameUpdate("Paints");
            t.AssociatedStorage.IsActive = true;

            ViewSettings settings = t.AssociatedStorage.Storage.GetSyncContext();
            settings.Layout = StringTable.GetString(67670);
            t.AssociatedStorage.Storage.SetSyncContext(settings);

            // Type, manufacturer and container type are Mandatory; because their tables are always
            // filled through forcePatchIfMissing, a value can be chosen in either mode.
            TableBuilder.AddLookupField(r, t, FieldId_Paints_PaintType, TableId_PaintTypes, FieldId_PaintType_Description, StringTable.GetString(72052), StringTable.GetString(67769), FieldDefinitionOptions.Mandatory);
            TableBuilder.AddLookupField(r, t, FieldId_Paints_PaintManufacturer, TableId_PaintManufacturers, FieldId_PaintManufacturer_Description, StringTable.GetString(72173), StringTable.GetString(67906), FieldDefinitionOptions.Mandatory);
            TableBuilder.AddField2(t, FieldId_Paints_PaintNumber, new FieldDefinition_Text(), "Paint Number", StringTable.GetString(67869));
            TableBuilder.AddField2(t, FieldId_Paints_PaintName, new FieldDefinition_Text(), "Paint Name", StringTable.GetString(67873));
            TableBuilder.AddLookupField(r, t, FieldId_Paints_PaintContainerType, TableId_PaintContainerTypes, FieldId_PaintContainerType_Description, StringTable.GetString(71188), StringTable.GetString(68058), FieldDefinitionOptions.Mandatory);
            // Container size is a whole number, in millilitres according to the description.
            TableBuilder.AddField2(t, FieldId_Paints_ContainerSize, new FieldDefinition_IntegerNonAdditive(), "Container Size", "Size of container in mL");
            // Location is optional (FieldDefinitionOptions.None), unlike the three Mandatory paint
            // lookups.
            TableBuilder.AddLookupField(r, t, FieldId_Paints_PaintLocation, TableId_PaintLocations, FieldId_PaintLocation_Description, StringTable.GetString(71214), "Where the paint here is stored.", FieldDefinitionOptions.None);
            TableBuilder.AddField2(t, FieldId_Paints_InStockFull, new FieldDefinition_IntegerNonAdditive(), "In Stock - Total", "Number of 'full' containers in stock");
            TableBuilder.AddField2(t, FieldId_Paints_InStockHalfUsed, new FieldDefinition_IntegerNonAdditive(), "In Stock - Half Used", "Number of containers that are half-used in stock");
            TableBuilder.AddField2(t, FieldId_Paints_Wanted, new FieldDefinition_IntegerNonAdditive(), "Wanted", "Number that should be in stock");
            TableBuilder.AddField2(t, FieldId_Paints_EquivalentFSNumber, new FieldDefinition_Text(), "Eq. FS Number", "The FS number that is equivalent to this paint (if applicable)");
            TableBuilder.AddField2(t, FieldId_Paints_EquivalentHumbrolNumber, new FieldDefinition_Text(), "Eq. Humbrol Number", "The Humbrol number that is equivalent to this paint (if applicable)");
            TableBuilder.AddField2(t, FieldId_Paints_EquivalentTamiyaNumber, new FieldDefinition_Text(), "Eq. Tamiya Number", "The Tamiya number that is equivalent to this paint (if applicable)");
            TableBuilder.AddField2(t, FieldId_Paints_EquivalentMrColorNumber, new FieldDefinition_Text(), "Eq. Mr Color Number", "The Mr Color number that is equivalent to this paint (if applicable)");
            TableBuilder.AddField2(t, FieldId_Paints_EquivalentGsiCreosNumber, new FieldDefinition_Text(), "Eq. GSI Creos (Aqueous) Number", "The GSI (Aqueous) number that is equivalent to this paint (if applicable)");


            // Full column list led by paint type; the next two views hold the same fifteen columns
            // in a different order.
            View viewPaintsInStock = new View(t);
            viewPaintsInStock.Name = "By Type and Location";
            viewPaintsInStock.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_Paints_PaintType), true));
            viewPaintsInStock.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_Paints_PaintManufacturer), true));
            viewPaintsInStock.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_Paints_PaintNumber), true));
            viewPaintsInStock.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_Paints_PaintName), true));
            viewPaintsInStock.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_Paints_PaintContainerType), true));
            viewPaintsInStock.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_Paints_ContainerSize), true));
            viewPaintsInStock.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_Paints_PaintLocation), true));
            viewPaintsInStock.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_Paints_InStockFull), true));
            viewPaintsInStock.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_Paints_InStockHalfUsed), true));
            viewPaintsInStock.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_Paints_Wanted), true));
            viewPaintsInStock.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_Paints_EquivalentFSNumber), true));
            viewPaintsInStock.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_Paints_EquivalentHumbrolNumber), true));
            viewPaintsInStock.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_Paints_EquivalentTamiyaNumber), true));
            viewPaintsInStock.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_Paints_EquivalentMrColorNumber), true));
            viewPaintsInStock.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_Paints_EquivalentGsiCreosNumber), true));
            t.AssociatedStorage.WriteView(viewPaintsInStock);
            // Registers this first view under string-table entry 9954, the same key the references
            // table uses for its kit type view.
            t.AssociatedStorage.SetIdByName(StringTable.GetString(9954), viewPaintsInStock.Id);

            // Same fifteen columns as the view above, led by manufacturer and then type.
            View viewPaintsInStock2 = new View(t);
            viewPaintsInStock2.Name = "By Brand and Product Number";
            viewPaintsInStock2.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_Paints_PaintManufacturer), true));
            viewPaintsInStock2.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_Paints_PaintType), true));
            viewPaintsInStock2.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_Paints_PaintNumber), true));
            viewPaintsInStock2.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_Paints_PaintName), true));
            viewPaintsInStock2.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_Paints_PaintContainerType), true));
            viewPaintsInStock2.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_Paints_ContainerSize), true));
            viewPaintsInStock2.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_Paints_PaintLocation), true));
            viewPaintsInStock2.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_Paints_InStockFull), true));
            viewPaintsInStock2.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_Paints_InStockHalfUsed), true));
            viewPaintsInStock2.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_Paints_Wanted), true));
            viewPaintsInStock2.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_Paints_EquivalentFSNumber), true));
            viewPaintsInStock2.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_Paints_EquivalentHumbrolNumber), true));
            viewPaintsInStock2.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_Paints_EquivalentTamiyaNumber), true));
            viewPaintsInStock2.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_Paints_EquivalentMrColorNumber), true));
            viewPaintsInStock2.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_Paints_EquivalentGsiCreosNumber), true));
            t.AssociatedStorage.WriteView(viewPaintsInStock2);

            // Led by paint name; name comes from the string table, unlike the literal names of the
            // other paint views.
            View viewPaintsByName = new View(t);
            viewPaintsByName.Name = StringTable.GetString(66684);
            viewPaintsByName.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_Paints_PaintName), true));
            viewPaintsByName.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_Paints_PaintType), true));
            viewPaintsByName.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_Paints_PaintManufacturer), true));
            viewPaintsByName.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_Paints_PaintNumber), true));
            viewPaintsByName.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_Paints_PaintContainerType), true));
            viewPaintsByName.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_Paints_ContainerSize), true));
            viewPaintsByName.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_Paints_PaintLocation), true));
            viewPaintsByName.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_Paints_InStockFull), true));
            viewPaintsByName.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_Paints_InStockHalfUsed), true));
            viewPaintsByName.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_Paints_Wanted), true));
            viewPaintsByName.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_Paints_EquivalentFSNumber), true));
            viewPaintsByName.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_Paints_EquivalentHumbrolNumber), true));
            viewPaintsByName.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_Paints_EquivalentTamiyaNumber), true));
            viewPaintsByName.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_Paints_EquivalentMrColorNumber), true));
            viewPaintsByName.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_Paints_EquivalentGsiCreosNumber), true));
            t.AssociatedStorage.WriteView(viewPaintsByName);

            // Narrow view of nine columns led by the EquivalentMrColorNumber field; it drops type
            // and container type.
            View viewPaintsInStock3 = new View(t);
            viewPaintsInStock3.Name = "Equivalent Paints for Gunze";
            viewPaintsInStock3.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_Paints_EquivalentMrColorNumber), true));
            viewPaintsInStock3.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_Paints_PaintManufacturer), true));
            viewPaintsInStock3.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_Paints_PaintNumber), true));
            viewPaintsInStock3.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_Paints_PaintName), true));
            viewPaintsInStock3.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_Paints_ContainerSize), true));
            viewPaintsInStock3.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_Paints_PaintLocation), true));
            viewPaintsInStock3.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_Paints_InStockFull), true));
            viewPaintsInStock3.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_Paints_InStockHalfUsed), true));
            viewPaintsInStock3.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_Paints_Wanted), true));
            t.AssociatedStorage.WriteView(viewPaintsInStock3);

            // Same nine-column layout as the view above, led by EquivalentGsiCreosNumber instead.
            View viewPaintsInStock4 = new View(t);
            viewPaintsInStock4.Name = "Equivalent Paints for GSI Creos";
            viewPaintsInStock4.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_Paints_EquivalentGsiCreosNumber), true));
            viewPaintsInStock4.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_Paints_PaintManufacturer), true));
            viewPaintsInStock4.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_Paints_PaintNumber), true));
            viewPaintsInStock4.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_Paints_PaintName), true));
            viewPaintsInStock4.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_Paints_ContainerSize), true));
            viewPaintsInStock4.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_Paints_PaintLocation), true));
            viewPaintsInStock4.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_Paints_InStockFull), true));
            viewPaintsInStock4.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_Paints_InStockHalfUsed), true));
            viewPaintsInStock4.AddColumn(new CymeNex.Design.View.ViewColumn(t.GetTableField(FieldId_Paints_Wanted), true));
            t.AssociatedStorage.WriteView(viewPaintsInStock4);

            // Sets the Group to string-table entry 9954, the same value the references table gets.
            t.AssociatedStorage.Group = StringTable.GetString(9954);

            // First row is type, manufacturer, name and number at 3 each, totalling 12;
            // InStockFull carries the true third argument after three fields totalling 9.
            Form paintsForm = new Form(t);
            paintsForm.AddField(FieldId_Paints_PaintType, 3, false, true);
            paintsForm.AddField(FieldId_Paints_PaintManufacturer, 3, false, true);
            paintsForm.AddField(FieldId_Paints_PaintName, 3, false, true);
            paintsForm.AddField(FieldId_Paints_PaintNumber, 3, false, true);
            paintsForm.AddField(FieldId_Paints_PaintContainerType, 3, false, true);
            paintsForm.AddField(FieldId_Paints_ContainerSize, 3, false, true);
            paintsForm.AddField(FieldId_Paints_PaintLocation, 3, false, false);
            paintsForm.AddField(FieldId_Paints_InStockFull, 3, true, false);
            paintsForm.AddField(FieldId_Paints_InStockHalfUsed, 3, false, false);
            paintsForm.AddField(FieldId_Paints_Wanted, 3, false, false);
            // Five equivalent-number fields of width 3 in their own group, each with true as the
            // last argument like the first six fields.
            FormGroup paintsFormGroup = paintsForm.AddGroup("Equivalent Paints");
            paintsFormGroup.AddField(FieldId_Paints_EquivalentFSNumber, 3, false, true);
            paintsFormGroup.AddField(FieldId_Paints_EquivalentHumbrolNumber, 3, false, true);
            paintsFormGroup.AddField(FieldId_Paints_EquivalentTamiyaNumber, 3, false, true);
            paintsFormGroup.AddField(FieldId_Paints_EquivalentMrColorNumber, 3, false, true);
            paintsFormGroup.AddField(FieldId_Paints_EquivalentGsiCreosNumber, 3, false, true);
            t.AssociatedStorage.SaveForm(paintsForm);
        }

        /// <summary>
        /// Fills the table with options when sample data is on or forcePatchIfMissing is true;
        /// otherwise TableBuilder.CreateTable runs and options is ignored. Example: sample off,
        /// force off gives an empty table; sample off, force on gives rows. Callers here ignore the
        /// returned Table.
        /// </summary>
        private Table AddLookupTable(DatabaseContext r, Guid tableId, String name, Guid fieldId, String fieldName, String fieldDesc, String[] options, bool forcePatchIfMissing = false)
        {
            if ((withSampleDataAndViews == true) || (forcePatchIfMissing == true))
                return TableBuilder.CreateTableWithRows(r, tableId, name, fieldId, fieldName, fieldDesc, options);
            else
                return TableBuilder.CreateTable(r, tableId, name, fieldId, fieldName, fieldDesc);
        }
    }
}
