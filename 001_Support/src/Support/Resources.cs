// Resource class written for this build: the sources name it but do not hold it (README, "Resources written for this build").
namespace KitBase
{
    /// <summary>
    /// Texts of the built-in database templates. Each value is read off its key's own name: the
    /// part after the table name, split into words (a table's plural gives its name, a singular
    /// its singular). An icon name points at no image here and is left blank. Three keys hold
    /// values the code parses rather than shows: the GUID format, the view key separator, and
    /// the stored true value of a check box.
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// Worked split: after CollectionItems__ comes AcquiredFromTrader__Description. Each
        /// capital starts a word and each underscore run becomes one space, giving "Acquired From
        /// Trader Description".
        /// </summary>
        internal const string DatabaseTemplateString_Field_CollectionItems__AcquiredFromTrader__Description = "Acquired From Trader Description";
        internal const string DatabaseTemplateString_Field_CollectionItems__AmountPaid = "Amount Paid";
        internal const string DatabaseTemplateString_Field_CollectionItems__AmountPaid__Description = "Amount Paid Description";
        internal const string DatabaseTemplateString_Field_CollectionItems__AmountReceived = "Amount Received";
        internal const string DatabaseTemplateString_Field_CollectionItems__AmountReceived__Description = "Amount Received Description";
        internal const string DatabaseTemplateString_Field_CollectionItems__CurrentMarketValue = "Current Market Value";
        /// <summary>
        /// A single underscore splits the same way as a double one, so "With" becomes its own word
        /// before "Description".
        /// </summary>
        internal const string DatabaseTemplateString_Field_CollectionItems__CurrentMarketValue_With__Description = "Current Market Value With Description";
        internal const string DatabaseTemplateString_Field_CollectionItems__CurrentMarketValue__Description = "Current Market Value Description";
        /// <summary>
        /// Digits stay joined to the letter before them, so N3 remains "N3". In the TotalPaid N3A
        /// keys, the capital after the digit starts a new word, giving "N3 A".
        /// </summary>
        internal const string DatabaseTemplateString_Field_CollectionItems__CurrentMarketValue__N3 = "Current Market Value N3";
        internal const string DatabaseTemplateString_Field_CollectionItems__CurrentMarketValue__N3_Description = "Current Market Value N3 Description";
        internal const string DatabaseTemplateString_Field_CollectionItems__CurrentMarketValue__N3_Suffix = "Current Market Value N3 Suffix";
        /// <summary>
        /// A trailing Name or Description part becomes the last word. Because of this, a field's
        /// name key and its description key never share a value.
        /// </summary>
        internal const string DatabaseTemplateString_Field_CollectionItems__CurrentMarketValue__Name = "Current Market Value Name";
        internal const string DatabaseTemplateString_Field_CollectionItems__DateAcquired = "Date Acquired";
        internal const string DatabaseTemplateString_Field_CollectionItems__DateAcquired__Description = "Date Acquired Description";
        internal const string DatabaseTemplateString_Field_CollectionItems__DateProductIssued = "Date Product Issued";
        internal const string DatabaseTemplateString_Field_CollectionItems__DateProductIssued__Description = "Date Product Issued Description";
        internal const string DatabaseTemplateString_Field_CollectionItems__DisposedDate = "Disposed Date";
        internal const string DatabaseTemplateString_Field_CollectionItems__DisposedDate__Description = "Disposed Date Description";
        internal const string DatabaseTemplateString_Field_CollectionItems__DisposedToTrader__Description = "Disposed To Trader Description";
        internal const string DatabaseTemplateString_Field_CollectionItems__LocationLookupAcquisitionCost__Description = "Location Lookup Acquisition Cost Description";
        internal const string DatabaseTemplateString_Field_CollectionItems__LocationLookupAcquisitionCost__Name = "Location Lookup Acquisition Cost Name";
        internal const string DatabaseTemplateString_Field_CollectionItems__LocationLookupWithCollectionItem__Description = "Location Lookup With Collection Item Description";
        internal const string DatabaseTemplateString_Field_CollectionItems__LocationLookupWithCollectionItem__Name = "Location Lookup With Collection Item Name";
        internal const string DatabaseTemplateString_Field_CollectionItems__LocationNumber = "Location Number";
        internal const string DatabaseTemplateString_Field_CollectionItems__LocationNumber__Description = "Location Number Description";
        /// <summary>
        /// Qualifiers stack in order: Description_Suffix adds both words, giving "Location Number
        /// Description Suffix".
        /// </summary>
        internal const string DatabaseTemplateString_Field_CollectionItems__LocationNumber__Description_Suffix = "Location Number Description Suffix";
        /// <summary>
        /// Location_Default splits at its underscore into "Location Default". The same rule turns
        /// Location_WithItemIsFilled into "Location With Item Is Filled".
        /// </summary>
        internal const string DatabaseTemplateString_Field_CollectionItems__Location_Default__Description = "Location Default Description";
        internal const string DatabaseTemplateString_Field_CollectionItems__Location_Default__Name = "Location Default Name";
        internal const string DatabaseTemplateString_Field_CollectionItems__Location_WithItemIsFilled__Description = "Location With Item Is Filled Description";
        /// <summary>
        /// The number stays on the last word, "Part1" to "Part4", so the four pieces have distinct
        /// values.
        /// </summary>
        internal const string DatabaseTemplateString_Field_CollectionItems__Location__Description_Part1 = "Location Description Part1";
        internal const string DatabaseTemplateString_Field_CollectionItems__Location__Description_Part2 = "Location Description Part2";
        internal const string DatabaseTemplateString_Field_CollectionItems__Location__Description_Part3 = "Location Description Part3";
        internal const string DatabaseTemplateString_Field_CollectionItems__Location__Description_Part4 = "Location Description Part4";
        internal const string DatabaseTemplateString_Field_CollectionItems__NetReceived = "Net Received";
        internal const string DatabaseTemplateString_Field_CollectionItems__NetReceived__Description = "Net Received Description";
        internal const string DatabaseTemplateString_Field_CollectionItems__OriginalRetailValue = "Original Retail Value";
        internal const string DatabaseTemplateString_Field_CollectionItems__OriginalRetailValue__Description = "Original Retail Value Description";
        internal const string DatabaseTemplateString_Field_CollectionItems__ShippingPaidAcquisition = "Shipping Paid Acquisition";
        internal const string DatabaseTemplateString_Field_CollectionItems__ShippingPaidAcquisition__Description = "Shipping Paid Acquisition Description";
        internal const string DatabaseTemplateString_Field_CollectionItems__ShippingPaidDisposal = "Shipping Paid Disposal";
        internal const string DatabaseTemplateString_Field_CollectionItems__ShippingPaidDisposal__Description = "Shipping Paid Disposal Description";
        /// <summary>
        /// A compound name splits at every capital: StatusAllowDisposalCashValueFields gives six
        /// words before "Description".
        /// </summary>
        internal const string DatabaseTemplateString_Field_CollectionItems__StatusAllowDisposalCashValueFields__Description = "Status Allow Disposal Cash Value Fields Description";
        internal const string DatabaseTemplateString_Field_CollectionItems__StatusAllowDisposalCashValueFields__Name = "Status Allow Disposal Cash Value Fields Name";
        internal const string DatabaseTemplateString_Field_CollectionItems__StatusAllowDisposalFields__Description = "Status Allow Disposal Fields Description";
        internal const string DatabaseTemplateString_Field_CollectionItems__StatusAllowDisposalFields__Name = "Status Allow Disposal Fields Name";
        internal const string DatabaseTemplateString_Field_CollectionItems__StatusAllowDisposalTraderFields__Description = "Status Allow Disposal Trader Fields Description";
        internal const string DatabaseTemplateString_Field_CollectionItems__StatusAllowDisposalTraderFields__Name = "Status Allow Disposal Trader Fields Name";
        internal const string DatabaseTemplateString_Field_CollectionItems__StatusLookupAllowAcquisitionFields__Description = "Status Lookup Allow Acquisition Fields Description";
        internal const string DatabaseTemplateString_Field_CollectionItems__StatusLookupAllowAcquisitionFields__Name = "Status Lookup Allow Acquisition Fields Name";
        internal const string DatabaseTemplateString_Field_CollectionItems__Status__Description = "Status Description";
        internal const string DatabaseTemplateString_Field_CollectionItems__TotalPaid = "Total Paid";
        internal const string DatabaseTemplateString_Field_CollectionItems__TotalPaid__Description = "Total Paid Description";
        internal const string DatabaseTemplateString_Field_CollectionItems__TotalPaid__N3 = "Total Paid N3";
        internal const string DatabaseTemplateString_Field_CollectionItems__TotalPaid__N3A = "Total Paid N3 A";
        internal const string DatabaseTemplateString_Field_CollectionItems__TotalPaid__N3A_Description = "Total Paid N3 A Description";
        internal const string DatabaseTemplateString_Field_CollectionItems__TotalPaid__N3A_Suffix = "Total Paid N3 A Suffix";
        internal const string DatabaseTemplateString_Field_CollectionItems__TotalPaid__N3_Desription = "Total Paid N3 Desription";
        /// <summary>
        /// Prefix and Suffix are part of the key, not separators, so they appear in the value as
        /// final words.
        /// </summary>
        internal const string DatabaseTemplateString_Field_CollectionItems__WithCollectionItem__Description_Prefix = "With Collection Item Description Prefix";
        internal const string DatabaseTemplateString_Field_CollectionItems__WithCollectionItem__Description_Suffix = "With Collection Item Description Suffix";
        internal const string DatabaseTemplateString_Field_CollectionItems__YearIssued = "Year Issued";
        internal const string DatabaseTemplateString_Field_CollectionItems__YearIssued__Description = "Year Issued Description";
        /// <summary>
        /// When only one word follows the table part, the value is just that word. This gives
        /// "Description" here and again for TraderTypes.
        /// </summary>
        internal const string DatabaseTemplateString_Field_Locations__Description = "Description";
        /// <summary>
        /// With and WithRecord give "With" and "With Record". With_Suffix splits at its underscore
        /// into "With Suffix".
        /// </summary>
        internal const string DatabaseTemplateString_Field_Locations__With = "With";
        internal const string DatabaseTemplateString_Field_Locations__WithCollectionItem__Description = "With Collection Item Description";
        internal const string DatabaseTemplateString_Field_Locations__WithRecord = "With Record";
        internal const string DatabaseTemplateString_Field_Locations__WithRecordSuffix = "With Record Suffix";
        internal const string DatabaseTemplateString_Field_Locations__With_Suffix = "With Suffix";
        internal const string DatabaseTemplateString_Field_Locations__With__Description = "With Description";
        internal const string DatabaseTemplateString_Field_Locations__With__Description_Suffix = "With Description Suffix";
        internal const string DatabaseTemplateString_Field_TraderTypes__Description = "Description";
        /// <summary>
        /// The Traders fields come in pairs from Address to WebSite: a plain key for the name and a
        /// Description key for the description.
        /// </summary>
        internal const string DatabaseTemplateString_Field_Traders__Address = "Address";
        internal const string DatabaseTemplateString_Field_Traders__Address__Description = "Address Description";
        internal const string DatabaseTemplateString_Field_Traders__Email = "Email";
        internal const string DatabaseTemplateString_Field_Traders__Email__Description = "Email Description";
        internal const string DatabaseTemplateString_Field_Traders__Fax = "Fax";
        internal const string DatabaseTemplateString_Field_Traders__Fax__Description = "Fax Description";
        internal const string DatabaseTemplateString_Field_Traders__Name = "Name";
        internal const string DatabaseTemplateString_Field_Traders__Name__Description = "Name Description";
        internal const string DatabaseTemplateString_Field_Traders__Phone = "Phone";
        internal const string DatabaseTemplateString_Field_Traders__Phone__Description = "Phone Description";
        /// <summary>
        /// WebSite splits at its inner capital into "Web Site".
        /// </summary>
        internal const string DatabaseTemplateString_Field_Traders__WebSite = "Web Site";
        internal const string DatabaseTemplateString_Field_Traders__WebSite__Description = "Web Site Description";
        /// <summary>
        /// Table values come from the table name alone. The singular of AcquisitionTypes is
        /// "Acquisition Type", while Status, which keeps its form, gives "Status".
        /// </summary>
        internal const string DatabaseTemplateString_Table_AcquisitionTypes__Singular = "Acquisition Type";
        internal const string DatabaseTemplateString_Table_Locations__IconResourceName = "";
        internal const string DatabaseTemplateString_Table_Locations__Plural = "Locations";
        internal const string DatabaseTemplateString_Table_Status__Singular = "Status";
        internal const string DatabaseTemplateString_Table_TraderTypes__IconResourceName = "";
        /// <summary>
        /// The plural of TraderTypes splits into "Trader Types".
        /// </summary>
        internal const string DatabaseTemplateString_Table_TraderTypes__Plural = "Trader Types";
        /// <summary>
        /// The value is the word after SampleData_, giving "Retailer" and "Trader".
        /// </summary>
        internal const string DatabaseTemplateString_Table_TraderTypes__SampleData_Retailer = "Retailer";
        internal const string DatabaseTemplateString_Table_TraderTypes__SampleData_Trader = "Trader";
        internal const string DatabaseTemplateString_Table_Traders__IconResourceName = "";
        internal const string DatabaseTemplateString_Table_Traders__Plural = "Traders";
        /// <summary>
        /// This equals the Trader sample value of TraderTypes, but the keys differ, so each value
        /// can be changed without the other.
        /// </summary>
        internal const string DatabaseTemplateString_Table_Traders__Singular = "Trader";
        /// <summary>
        /// This value is compared rather than shown: stored check-box text means true only if it
        /// matches "1" exactly.
        /// </summary>
        internal const string DatabaseTemplateString_Value__TrueText = "1";
        /// <summary>
        /// Passed to Guid.ToString, "B" gives the 32 hexadecimal digits in hyphen-separated groups
        /// inside braces.
        /// </summary>
        internal const string DatabaseTemplateString_ViewKey_GuidFormat = "B";
        /// <summary>
        /// A colon and a space join the parts of a view key. Any code that splits such a key must
        /// use the same two characters.
        /// </summary>
        internal const string DatabaseTemplateString_ViewKey_Separator = ": ";
        /// <summary>
        /// View names are the part after View_, split at capitals: ByTrader gives "By Trader" and
        /// FifthStatus gives "Fifth Status".
        /// </summary>
        internal const string DatabaseTemplateString_View_Acquired = "Acquired";
        internal const string DatabaseTemplateString_View_Acquisitions = "Acquisitions";
        internal const string DatabaseTemplateString_View_ByTrader = "By Trader";
        internal const string DatabaseTemplateString_View_Disposals = "Disposals";
        internal const string DatabaseTemplateString_View_Disposed = "Disposed";
        internal const string DatabaseTemplateString_View_FifthStatus = "Fifth Status";
        internal const string DatabaseTemplateString_View_FourthStatus = "Fourth Status";
        internal const string DatabaseTemplateString_View_Main = "Main";
        internal const string DatabaseTemplateString_View_SixthStatus = "Sixth Status";
    }

    /// <summary>
    /// Texts meant for translation. Each value is its whole key, after the prefix, split into
    /// words, so that it stays apart from the same key in <see cref="Resources"/>.
    /// </summary>
    internal static class LocalizableResources
    {
        /// <summary>
        /// The value keeps the table part as words, "Field Collection Items Acquisition Type",
        /// whereas Resources drops the table part from its values.
        /// </summary>
        internal const string DatabaseTemplateLocalizableString_Field_CollectionItems__AcquisitionType = "Field Collection Items Acquisition Type";
        /// <summary>
        /// This has the same name as Resources.DatabaseTemplateString_Table_Traders__Singular but
        /// holds "Table Traders Singular" rather than "Trader". The class a caller names decides
        /// which text it gets.
        /// </summary>
        internal const string DatabaseTemplateString_Table_Traders__Singular = "Table Traders Singular";
    }
}
