/*
 * A decimal field type whose Combine adds two stored values together. A blank side is treated as
 * absent and an unreadable side is dropped. The field reports itself as countable, and all parsing
 * and formatting come unchanged from DecimalFieldDefinition.
 */
using System;
using CymeNex.Database.FieldDefinitions;

namespace App.Catalog
{
    class DecimalTotalFieldDefinition : DecimalFieldDefinition
    {

        /// <summary>
        /// The GUID associated with this field type.
        /// </summary>
        internal readonly static Guid TotalFieldId = new Guid("{B6C3693C-3E63-4B36-8ADC-819FE04CF4B4}");

        /// <summary>
        /// Gets this field defintion's type identifier.
        /// </summary>
        public override Guid TypeId
        {
            get
            {
                return TotalFieldId;
            }
        }

        public DecimalTotalFieldDefinition()
            : this(FieldDefinitionOptions.None)
        { }

        public DecimalTotalFieldDefinition(FieldDefinitionOptions options)
            : base(options)
        { }

        internal DecimalTotalFieldDefinition(System.Collections.Generic.IEnumerable<GuidPair> pairs)
            : base(pairs)
        { }

        public override string TypeName
        {
            get
            {
                return "Sum of decimal columns";
            }
        }

        public override string TypeDescription
        {
            get
            {
                return "";
            }
        }

        internal override bool IsCountable
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Both sides are read with ParseDouble, so blank is a valid null and bad text is invalid.
        /// For example, "1.5" and "2.25" give "3.75", "" and "2" give "2", "x" and "2" give "2",
        /// and "1.5" and "x" give "1.5". Two blanks give "" because FormatDouble maps null to an
        /// empty string.
        /// </summary>
        internal override string Combine(string left, string right)
        {
            bool leftValid;
            bool rightValid;

            double? leftValue = ParseDouble(left, out leftValid);
            double? rightValue = ParseDouble(right, out rightValid);

            if (leftValid)
            {
                if (rightValid)
                {
                    if (leftValue == null)
                    {
                        return FormatDouble(rightValue);
                    }
                    else if (rightValue == null)
                    {
                        return FormatDouble(leftValue);
                    }
                    else
                    {
                        return FormatDouble((double)leftValue + (double)rightValue);
                    }
                }
                else
                {
                    return FormatDouble(leftValue);
                }
            }
            else
            {
                return FormatDouble(rightValue);
            }
        }
    }
}
