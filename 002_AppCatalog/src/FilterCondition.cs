/*
 * Abstract base for a condition on one field. Each subtype supplies a type id, string arguments,
 * query clauses, an in-memory exclusion test, a clone and a description. IsSameAs compares
 * conditions using only the type id and the arguments.
 */
using System;
using System.Collections.Generic;
using CymeNex;
using CymeNex.Design.View.Filters;

namespace App.Catalog
{
    internal abstract class FilterCondition
    {
        public abstract Guid TypeId
        {
            get;
        }

        public abstract IReadOnlyList<FieldBase> BuildClauses(FieldRecord field, IQueryBuilder builder);

        internal abstract bool ExcludesValue(FieldRecord field, string value);

        internal abstract FilterCondition Clone();

        internal abstract IReadOnlyList<string> Arguments
        {
            get;
        }

        internal abstract bool HasValue
        {
            get;
        }

        internal abstract string Describe(FieldRecord field);

        /// <summary>
        /// Equal only when the type ids match and both argument lists have the same length and the
        /// same string at each position. The != operator compares strings ordinally, so ["a"] and
        /// ["A"] differ.
        /// </summary>
        public bool IsSameAs(FilterCondition other)
        {
            if (this.TypeId != other.TypeId)
            {
                return false;
            }

            if (this.Arguments.Count != other.Arguments.Count)
            {
                return false;
            }

            for (int i = 0; i < this.Arguments.Count; i++)
            {
                if (this.Arguments[i] != other.Arguments[i])
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Shared text that subtypes return from Describe when they hold no value.
        /// </summary>
        protected string EmptyText
        {
            get
            {
                return "(None)";
            }
        }
    }
}
