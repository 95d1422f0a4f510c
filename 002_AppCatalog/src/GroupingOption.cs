/*
 * One grouping choice: a field paired with a raw value, or, when the field is null, a standalone
 * entry shown through a fallback text. Display text, a labelled name, a unique key and a
 * one-character initial are all computed on demand from the field's conversion of the value.
 * Options sort by field name, then by the field's own value comparison, then by display text.
 * ContainsKey spots duplicates by unique key.
 */
using System;
using System.Collections.Generic;

namespace App.Catalog
{
    internal class GroupingOption : IComparable<GroupingOption>
    {
        private string fallbackDisplay;

        private FieldRecord field;

        private string value;

        public FieldRecord Field
        {
            get
            {
                return field;
            }

            private set
            {
                field = value;
            }
        }

        public string Value
        {
            get
            {
                return value;
            }

            private set
            {
                this.value = value;
            }
        }

        public string DisplayValue
        {
            get
            {
                if (Field == null)
                {
                    return fallbackDisplay;
                }

                return Field.ConvertToDisplay(Value);
            }
        }

        public string DisplayName
        {
            get
            {
                if (Field == null)
                {
                    return DisplayValue;
                }

                // A blank display value gives "<field> is blank" instead of a name with a trailing
                // space.
                if (DisplayValue == "")
                {
                    return Field.DisplayName + " is blank";
                }

                return Field.DisplayName + " " + DisplayValue;
            }
        }

        /// <summary>
        /// The field id in 32-digit "N" form, a separator and the raw value, so equal values under
        /// different fields stay distinct. Without a field the key is just the separator and the
        /// value.
        /// </summary>
        public string UniqueKey
        {
            get
            {
                if (Field == null)
                {
                    return "#" + Value;
                }

                return Field.ItemId.ToString("N") + "#" + Value;
            }
        }

        public string Initial
        {
            get
            {
                if (Field == null)
                {
                    return "";
                }

                if (DisplayValue.Length == 0)
                {
                    return "";
                }

                return DisplayValue.Substring(0, 1);
            }
        }

        public GroupingOption(FieldRecord field, string value): this(field, value, "")
        {
        }

        public GroupingOption(FieldRecord field, string value, string fallbackDisplay)
        {
            Field = field;
            Value = value;
            this.fallbackDisplay = fallbackDisplay;
        }

        private string FieldName
        {
            get
            {
                if (Field == null)
                {
                    return "";
                }

                return Field.DisplayName;
            }
        }

        /// <summary>
        /// A field-less option has an empty field name, so it sorts before named ones. It skips the
        /// field comparison and falls straight through to the display text comparison.
        /// </summary>
        public int CompareTo(GroupingOption other)
        {
            int num = FieldName.CompareTo(other.FieldName);
            if (num == 0)
            {
                int num2 = 0;
                if (Field != null)
                {
                    num2 = Field.Compare(Value, other.Value);
                }

                if (num2 == 0)
                {
                    return DisplayValue.CompareTo(other.DisplayValue);
                }

                return num2;
            }

            return num;
        }

        public static bool ContainsKey(IEnumerable<GroupingOption> options, GroupingOption option)
        {
            foreach (GroupingOption current in options)
            {
                if (current.UniqueKey == option.UniqueKey)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
