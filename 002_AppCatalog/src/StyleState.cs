/*
 * Tracks whether something is marked unavailable and reports each mark or reset to the subclass,
 * optionally with a style. States can be chained through Parent.
 */
using System;
using System.Windows;

namespace App.Catalog
{
    internal abstract class StyleState
    {
        protected StyleState()
        {
        }

        private bool isUnavailable = false;

        /// <summary>
        /// Reset, MarkUnavailable and MarkUnavailableWith all set the flag before calling
        /// OnStateChanged, so the subclass sees the new value. Only MarkUnavailableWith passes a
        /// style.
        /// </summary>
        public void Reset() {
            this.isUnavailable = false;
            this.OnStateChanged(null);
        }

        public bool IsUnavailable
        {
            get
            {
                return this.isUnavailable;
            }
        }

        public void MarkUnavailable() {
            this.isUnavailable = true;
            this.OnStateChanged(null);
        }

        public void MarkUnavailableWith(CymeNex.DataEntry.UnavailableStyle style) {
            this.isUnavailable = true;
            this.OnStateChanged(style);
        }

        private StyleState parent;

        protected abstract bool IsSupported
        {
            get;
        }

        /// <summary>
        /// A state is effective only when it and every ancestor report IsSupported; the unavailable
        /// flag plays no part. Example: a supported state whose parent is unsupported is not
        /// effective.
        /// </summary>
        public bool IsEffective
        {
            get
            {
                if (!this.IsSupported)
                    return false;
                if (this.Parent == null)
                    return true;
                return this.Parent.IsEffective;
            }
        }

        public StyleState Parent
        {
            get
            {
                return this.parent;
            }
            set
            {
                this.parent = value;
            }
        }

        protected abstract void OnStateChanged(System.Nullable<CymeNex.DataEntry.UnavailableStyle> style);
    }
}
