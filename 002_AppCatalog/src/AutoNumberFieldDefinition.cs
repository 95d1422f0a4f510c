/*
 * An integer field whose values are filled in automatically rather than typed in. For a new
 * record, the default is one more than the largest value already held in this field by the owner's
 * entries whose Flag is false. Parsing and formatting are inherited from IntegerFieldDefinition.
 * The field reports itself as not editable, and its TryParseValue throws instead of accepting
 * input.
 */
using System;

namespace App.Catalog
{
    class AutoNumberFieldDefinition : IntegerFieldDefinition
    {

        /// <summary>
        /// The GUID associated with this field type.
        /// </summary>
        internal readonly static Guid AutoNumberFieldId = new Guid("{6E059E18-BBAA-4D11-AF0D-2038F2744668}");

        /// <summary>
        /// Gets this field defintion's type identifier.
        /// </summary>
        public override Guid TypeId
        {
            get
            {
                return AutoNumberFieldId;
            }
        }

        public AutoNumberFieldDefinition()
            : this(CymeNex.Database.FieldDefinitions.FieldDefinitionOptions.None)
        { }

        public AutoNumberFieldDefinition(CymeNex.Database.FieldDefinitions.FieldDefinitionOptions options)
            : base(options)
        { }

        internal AutoNumberFieldDefinition(System.Collections.Generic.IEnumerable<GuidPair> pairs)
            : base(pairs)
        { }

        public override string TypeName
        {
            get
            {
                return "Automatically assigns a consecutive number (1, 2, 3 etc)";
            }
        }

        public override string TypeDisplayName
        {
            get
            {
                return TrueText;
            }
        }

        public override string TypeDescription
        {
            get
            {
                return "Assigns Item IDs";
            }
        }

        /// <summary>
        /// Scans every entry of record.Owner.Items and reads the latest stored value under
        /// record.ItemId. Values that fail the inherited int parse, such as blanks, are ignored.
        /// For example, stored values "3", "7" and "" give a highest of 7 and a result of "8". When
        /// nothing parses, the result is "1".
        /// </summary>
        internal override string GetDefaultValue(FieldRecord record)
        {
            int? highestRepositoryItemID = null;

            foreach (RecordEntry entry in record.Owner.Items)
            {
                // Entries with Flag set do not count towards the highest value.
                if (!entry.Flag)
                {
                    string storedValue = entry.Values[record.ItemId].StoredValueLatest;
                    int itemId;

                    if (TryParse(storedValue, out itemId))
                    {
                        // The nullable tracks "nothing seen yet", so the first parsed value is
                        // taken as the highest whatever its sign.
                        if (highestRepositoryItemID != null)
                        {
                            if (itemId > (int)highestRepositoryItemID)
                            {
                                highestRepositoryItemID = itemId;
                            }
                        }
                        else
                        {
                            highestRepositoryItemID = itemId;
                        }
                    }
                }
            }

            if (highestRepositoryItemID == null)
            {
                return "1";
            }
            else
            {
                return IntegerFieldDefinition.FormatInteger((int)highestRepositoryItemID + 1);
            }
        }

        internal override bool IsEditable
        {
            get
            {
                return false;
            }
        }

        internal override bool TryParseValue(string input, out string stored, out string error, bool strict)
        {
            // Any attempt to parse user input ends in an exception, which matches IsEditable being
            // false.
            throw new ApplicationException("kfj74590jfj_FTC_IID");
        }
    }
}
