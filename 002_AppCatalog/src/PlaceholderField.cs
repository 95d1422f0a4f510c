/*
 * A calculated field type whose rendered value is the same resource string for every record. Text
 * passes through parsing and raw-value lookup unchanged and sorts by culture-sensitive string
 * comparison. Query conversion and formatting go to a ShortTextField created in the constructor.
 */
using System;

namespace App.Catalog
{
    /// <summary>
    /// A calculated field that always shows a fixed placeholder text
    /// </summary>
    internal class PlaceholderField : CalculatedFieldBase
    {
        /// <summary>
        /// The type id of this field definition
        /// </summary>
        internal static readonly Guid PlaceholderTypeId = new Guid(ResourceStrings.Get(9892));

        /// <summary>
        /// The text field used for conversion and formatting
        /// </summary>
        private ShortTextField textField;

        /// <summary>
        /// Every instance reports one type id, parsed from a resource string once when the static
        /// field is initialized.
        /// </summary>
        public override Guid TypeId
        {
            get
            {
                return PlaceholderTypeId;
            }
        }

        /// <summary>
        /// Initializes this <see cref="PlaceholderField" /> object.
        /// </summary>
        public PlaceholderField()
        {
            textField = new ShortTextField();
        }

        public override string TypeName
        {
            get
            {
                return ResourceStrings.Get(10172);
            }
        }

        public override string TypeDescription
        {
            get
            {
                return ResourceStrings.Get(10215);
            }
        }

        public override SortDirection ValueFormat
        {
            get
            {
                return SortDirection.Descending;
            }
        }

        internal override string RenderValue(IRecordMeta record, uint depth)
        {
            // Only the depth check runs before the fixed text is returned; the record is never
            // read.
            FieldType.CheckDepth(ref depth);
            return ResourceStrings.Get(10105);
        }

        internal override string ParseText(string text, out bool valid, uint depth)
        {
            // Any input, empty included, is valid and returned as is, with no depth check.
            valid = true;
            return text;
        }

        internal override object GetRawValue(string text, uint depth)
        {
            return text;
        }

        internal override int Compare2(string first, string second, uint depth)
        {
            // string.CompareTo uses the current culture; a null first argument throws
            // NullReferenceException, while a null second sorts before any string.
            return first.CompareTo(second);
        }

        internal override IBindableView ConvertValue(IQueryBuilder builder, string value, string original, uint depth)
        {
            return textField.ConvertTo(builder, value, original);
        }

        internal override bool TryFormat(object value, out string text, out string message, uint depth)
        {
            return textField.TryFormat(value, out text, out message, depth);
        }
    }
}
