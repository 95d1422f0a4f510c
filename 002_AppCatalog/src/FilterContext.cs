/*
 * A value type carrying the options ViewFilterSet applies while deciding which records pass. It
 * holds a ShowAll flag that each record's own flag must equal, and an optional parent reference
 * given as a field id and value id pair. It also holds an optional RowScorer, which excludes the
 * records it matches and supplies the final sort order. The public constructors all pass through
 * one private constructor.
 */
using System;
using CymeNex;
using CymeNex.Interfaces;

namespace App.Catalog
{
    internal struct FilterContext
    {
        private bool showAll;

        private Guid referenceFieldId;

        private Guid referenceValueId;

        private RowScorer sorter;

        public FilterContext(bool showAll) : this(showAll, Guid.Empty, Guid.Empty, null)
        {
        }

        public FilterContext(bool showAll, Guid referenceFieldId, Guid referenceValueId) : this(showAll, referenceFieldId, referenceValueId, null)
        {
        }

        public FilterContext(bool showAll, RowScorer sorter) : this(showAll, Guid.Empty, Guid.Empty, sorter)
        {
        }

        /// <summary>
        /// Chaining to the parameterless constructor assigns every field first, which the struct
        /// needs before its property setters can be called.
        /// </summary>
        private FilterContext(bool showAll, Guid referenceFieldId, Guid referenceValueId, RowScorer sorter) : this()
        {
            this.ShowAll = showAll;
            // The reference is kept only when both ids are non-empty; otherwise both are cleared.
            // ReferenceFieldId alone therefore tells whether a parent filter is active.
            if (referenceFieldId != Guid.Empty && referenceValueId != Guid.Empty)
            {
                this.ReferenceFieldId = referenceFieldId;
                this.ReferenceValueId = referenceValueId;
            }
            else
            {
                this.ReferenceFieldId = Guid.Empty;
                this.ReferenceValueId = Guid.Empty;
            }

            this.Sorter = sorter;
        }

        public bool ShowAll
        {
            get
            {
                return this.showAll;
            }

            set
            {
                this.showAll = value;
            }
        }

        public Guid ReferenceFieldId
        {
            get
            {
                return this.referenceFieldId;
            }

            set
            {
                this.referenceFieldId = value;
            }
        }

        public Guid ReferenceValueId
        {
            get
            {
                return this.referenceValueId;
            }

            set
            {
                this.referenceValueId = value;
            }
        }

        public RowScorer Sorter
        {
            get
            {
                return this.sorter;
            }

            set
            {
                this.sorter = value;
            }
        }
    }
}
