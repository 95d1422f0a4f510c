/*
 * A filter condition that keeps a value only when its formatted text contains a stored string,
 * ignoring case under the current culture. The string comes from exactly one argument or from
 * exactly one field's context. It is handed back as the single entry of Arguments, so IsSameAs can
 * compare two instances. BuildClauses turns it into a query clause, and ExcludesValue checks
 * values in memory.
 */
using System;
using System.Collections.Generic;
using CymeNex;
using CymeNex.Design.View.Filters;

namespace App.Catalog
{
    internal class ContainsCondition : FilterCondition
    {
        private string text;

        /// <summary>
        /// Fixed identifier returned by TypeId; IsSameAs compares it before the arguments, so only
        /// conditions with this id can match a ContainsCondition.
        /// </summary>
        internal static readonly Guid ContainsTypeId = new Guid("{0E22BA38-16B2-46AB-8F86-96A69BA68081}");

        public override Guid TypeId
        {
            get
            {
                return ContainsCondition.ContainsTypeId;
            }
        }

        public ContainsCondition()
        {
            this.text = "";
        }

        public ContainsCondition(IReadOnlyList<string> arguments)
        {
            // Any other count, including zero, throws instead of picking one element.
            if (arguments.Count != 1)
            {
                throw new ApplicationException("Expected only one item for IULIKE");
            }

            this.text = arguments[0];
        }

        public ContainsCondition(IReadOnlyList<FieldBase> fields)
        {
            if (fields.Count != 1)
            {
                throw new ApplicationException("Expected only one item for IULIKE");
            }

            // The field's Context is cast directly to string, so a non-string context throws
            // InvalidCastException.
            this.text = (string)fields[0].Context;
        }

        internal override IReadOnlyList<string> Arguments
        {
            get
            {
                var list = new List<string>();
                list.Add(this.text);
                return list;
            }
        }

        /// <summary>
        /// Builds a filter view from a fresh ShortTextField with the "*=" operator and the stored
        /// text, then attaches it to a NullField, which is the only clause returned.
        /// </summary>
        public override IReadOnlyList<FieldBase> BuildClauses(FieldRecord field, IQueryBuilder builder)
        {
            var textField = new ShortTextField();
            var view = textField.CreateFilter(builder, "*=", this.text);
            var nullField = new NullField();
            nullField.Attach(view);
            var list = new List<FieldBase>();
            list.Add(nullField);
            return list;
        }

        internal override bool HasValue
        {
            get
            {
                return !(this.text == "");
            }
        }

        internal override string Describe(FieldRecord field)
        {
            if (this.HasValue)
            {
                return "LIKE " + this.text + ".";
            }

            return this.EmptyText;
        }

        /// <summary>
        /// The raw value is formatted through the field's current link, then searched for the text.
        /// For example, text "ab" in "XABY" is found at index 1, so the value is kept. Empty text
        /// is found at index 0 and never excludes. An EmptyReportException during formatting also
        /// keeps the value.
        /// </summary>
        internal override bool ExcludesValue(FieldRecord field, string value)
        {
            bool result;
            try
            {
                result = (field.CurrentLink.FormatValue(value).IndexOf(this.text, StringComparison.CurrentCultureIgnoreCase) < 0);
            }
            catch (EmptyReportException)
            {
                result = false;
            }

            return result;
        }

        internal override FilterCondition Clone()
        {
            // Copies only the text, so the clone has the same TypeId and argument and IsSameAs
            // treats it as equal.
            return new ContainsCondition
            {
                text = this.text
            };
        }
    }
}
