/*
 * A mutable name paired with a fixed id. Instances are ordered by name, and the id breaks ties, so
 * distinct entries with the same name still sort in a stable order.
 */
using System;

namespace App.Catalog
{
    internal class NamedReference : IComparable<NamedReference>
    {
        private Guid id;

        private string name;

        public Guid Id
        {
            get
            {
                return id;
            }

            private set
            {
                id = value;
            }
        }

        public string Name
        {
            get
            {
                return name;
            }

            set
            {
                name = value;
            }
        }

        public NamedReference(Guid id, string name)
        {
            Id = id;
            Name = name;
        }

        public int CompareTo(NamedReference other)
        {
            // Names use culture-sensitive comparison; the Guid order decides only on an exact tie.
            int num = Name.CompareTo(other.Name);
            if (num == 0)
            {
                return Id.CompareTo(other.Id);
            }

            return num;
        }
    }
}
