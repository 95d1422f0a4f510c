/*
 * A filter condition holding a lower and an upper bound as strings, where an empty string leaves
 * that side open. It is made blank, from exactly two string values, or from exactly two saved
 * clauses whose contexts are formatted through the field type. It turns back into two bound
 * clauses for a query, and Describe and ExcludesValue both treat an empty bound as no limit.
 */
using System;
using System.Collections.Generic;

namespace App.Catalog
{
    internal class RangeCriterion : FilterCondition
    {
        private string m_lower;
        private string m_upper;

        public override Guid TypeId
        {
            get
            {
                return RangeTypeId;
            }
        }

        public RangeCriterion()
        {
            m_lower = "";
            m_upper = "";
        }

        public RangeCriterion(IReadOnlyList<string> values)
        {
            // values[0] is the lower bound and values[1] the upper; any other count throws.
            if (values.Count != 2)
            {
                throw new ApplicationException(ResourceStrings.GetString(56118));
            }
            m_lower = values[0];
            m_upper = values[1];
        }

        public RangeCriterion(FieldRecord field, IReadOnlyList<FieldBase> clauses)
        {
            if (clauses.Count != 2)
            {
                throw new ApplicationException(ResourceStrings.GetString(56129));
            }
            // A clause whose formatting throws EmptyReportException leaves its bound empty, so
            // that side becomes open.
            ReadValue(field, clauses[0].Context, out m_lower);
            ReadValue(field, clauses[1].Context, out m_upper);
        }

        internal override IReadOnlyList<string> Arguments
        {
            get
            {
                return new List<string>() { m_lower, m_upper };
            }
        }

        /// <summary>
        /// Both clauses bind to the same field id and owner. The first carries the lower bound and
        /// the second the upper, the same order the clause constructor reads back.
        /// </summary>
        public override IReadOnlyList<FieldBase> BuildClauses(FieldRecord field, IQueryBuilder builder)
        {
            List<BoundField> clauses = new List<BoundField>();
            IBindableView lowerView = field.CurrentLink.ConvertTo(builder, ResourceStrings.GetString(56161), m_lower);
            IBindableView upperView = field.CurrentLink.ConvertTo(builder, ResourceStrings.GetString(56172), m_upper);
            BoundField lowerClause = new BoundField(field.Owner, field.ItemId);
            lowerClause.Attach(lowerView);
            BoundField upperClause = new BoundField(field.Owner, field.ItemId);
            upperClause.Attach(upperView);
            clauses.Add(lowerClause);
            clauses.Add(upperClause);
            return clauses;
        }

        internal override bool HasValue
        {
            get
            {
                return m_lower != "" || m_upper != "";
            }
        }

        internal override string Describe(FieldRecord field)
        {
            // Four cases: both bounds, lower only, upper only, or neither, which falls back to
            // EmptyText.
            if (m_lower != "")
            {
                if (m_upper != "")
                {
                    return ResourceStrings.GetString(36327) + field.CurrentLink.GetText(m_lower) + ResourceStrings.GetString(56169) + field.CurrentLink.GetText(m_upper) + ResourceStrings.GetString(36327);
                }
                return ResourceStrings.GetString(56178) + field.CurrentLink.GetText(m_lower) + ResourceStrings.GetString(36327);
            }
            if (m_upper != "")
            {
                return ResourceStrings.GetString(56187) + field.CurrentLink.GetText(m_upper) + ResourceStrings.GetString(36327);
            }
            return EmptyText;
        }

        /// <summary>
        /// Bounds are inclusive: a value is excluded only when TryCompare puts it strictly before
        /// the lower bound or strictly after the upper. With lower "10" and an empty upper, a value
        /// comparing below "10" is excluded and one equal to it is kept.
        /// </summary>
        internal override bool ExcludesValue(FieldRecord field, string value)
        {
            FieldType fieldType = field.CurrentLink;
            if (m_lower != "" && fieldType.TryCompare(value, m_lower) < 0)
            {
                return true;
            }
            if (m_upper != "" && fieldType.TryCompare(value, m_upper) > 0)
            {
                return true;
            }
            return false;
        }

        internal override FilterCondition Clone()
        {
            return new RangeCriterion() { m_lower = m_lower, m_upper = m_upper };
        }

        /// <summary>
        /// The success flag and error from TryFormatValue are not checked, so the bound is whatever
        /// value it wrote.
        /// </summary>
        private void ReadValue(FieldRecord field, object context, out string value)
        {
            try
            {
                string error;
                field.CurrentLink.TryFormatValue(context, out value, out error);
            }
            catch (EmptyReportException)
            {
                value = "";
            }
        }

        internal static readonly Guid RangeTypeId = new Guid(ResourceStrings.GetString(55942));
    }
}
