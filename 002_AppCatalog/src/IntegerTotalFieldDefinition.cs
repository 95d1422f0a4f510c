/*
 * An integer field type whose Combine adds two stored values together. A blank side is treated as
 * absent and an unreadable side is dropped. The field reports itself as countable, and parsing and
 * formatting come from IntegerFieldDefinition.
 */
using System;
using CymeNex.Database.FieldDefinitions;

namespace App.Catalog
{
    class IntegerTotalFieldDefinition : IntegerFieldDefinition
    {

        /// <summary>
        /// The GUID associated with this field type.
        /// </summary>
        internal readonly static Guid IntegerTotalFieldId = new Guid("{B52E2E33-AAF4-4560-BA34-BFFA69C54FBA}");

        /// <summary>
        /// Gets this field defintion's type identifier.
        /// </summary>
        public override Guid TypeId
        {
            get
            {
                return IntegerTotalFieldId;
            }
        }

        public IntegerTotalFieldDefinition()
            : this(FieldDefinitionOptions.None)
        { }

        public IntegerTotalFieldDefinition(FieldDefinitionOptions options)
            : base(options)
        { }

        internal IntegerTotalFieldDefinition(System.Collections.Generic.IEnumerable<GuidPair> pairs)
            : base(pairs)
        { }

        public override string TypeName
        {
            get
            {
                return "Sum of integer columns";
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
        /// Both sides are read with ParseInt. For example, "2" and "3" give "5", "" and "4" give
        /// "4", "x" and "4" give "4", and "2" and "x" give "2". Two blanks, or two unreadable
        /// values, give "" because FormatInt maps null to an empty string.
        /// </summary>
        internal override string Combine(string left, string right)
        {
            bool leftValid;
            bool rightValid;

            int? leftValue = ParseInt(left, out leftValid);
            int? rightValue = ParseInt(right, out rightValid);

            if (leftValid)
            {
                if (rightValid)
                {
                    if (leftValue == null)
                    {
                        return FormatInt(rightValue);
                    }
                    else if (rightValue == null)
                    {
                        return FormatInt(leftValue);
                    }
                    else
                    {
                        return FormatInt((int)leftValue + (int)rightValue);
                    }
                }
                else
                {
                    return FormatInt(leftValue);
                }
            }
            else
            {
                return FormatInt(rightValue);
            }
        }
    }
}
