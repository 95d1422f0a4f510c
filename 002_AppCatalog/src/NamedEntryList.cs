/*
 * An entry list with a trimmed name that forwards change notifications to its form host.
 */
using System;

namespace App.Catalog
{
    internal class NamedEntryList : EntryListBase
    {
        private FormRoot host;
        internal override void NotifyChanged() {
            if (this.host != null)
                this.host.NotifyChanged();
        }

        private string name;

        public string Name
        {
            get
            {
                return this.name;
            }
            set {
                // A null name throws here, because Trim is called on it.
                string trimmed = value.Trim();
                if (this.name != trimmed) {
                    this.name = trimmed;
                    this.NotifyChanged();
                }
            }
        }

        internal NamedEntryList(FormRoot host, string name) {
            // Name is set before host, so the setter's notification finds no host and construction
            // raises no change.
            this.Name = name;
            this.host = host;
        }

        protected internal override FormRoot Host
        {
            get
            {
                return this.host;
            }
        }
    }
}
