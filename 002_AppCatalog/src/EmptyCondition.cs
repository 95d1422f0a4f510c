/*
 * A filter condition with no arguments and no value. It adds no query clauses, never excludes a
 * value, and describes itself with the shared empty text. Because its argument list is always
 * empty, IsSameAs treats any two instances as equal.
 */
using System;
using System.Collections.Generic;
using CymeNex;
using CymeNex.Design.View.Filters;

namespace App.Catalog
{
    internal class EmptyCondition : FilterCondition
    {
        internal static readonly Guid EmptyTypeId = new Guid("{193269ac-883c-481a-aa90-5dfb614e511d}");

        public override Guid TypeId
        {
            get
            {
                return EmptyCondition.EmptyTypeId;
            }
        }

        internal override IReadOnlyList<string> Arguments
        {
            get
            {
                return new List<string>();
            }
        }

        public override IReadOnlyList<FieldBase> BuildClauses(FieldRecord field, IQueryBuilder builder)
        {
            // An empty list of BoundField is returned; IReadOnlyList is covariant, so it stands in
            // for a list of FieldBase.
            return new List<BoundField>();
        }

        internal override bool HasValue
        {
            get
            {
                return false;
            }
        }

        internal override string Describe(FieldRecord field)
        {
            return this.EmptyText;
        }

        internal override FilterCondition Clone()
        {
            return new EmptyCondition();
        }

        internal override bool ExcludesValue(FieldRecord field, string value)
        {
            return false;
        }
    }
}
