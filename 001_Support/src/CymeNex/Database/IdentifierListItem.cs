/*
 * Pairs an id with a display name and orders items by name, then id. List.Sort therefore gives a
 * repeatable order even when names repeat.
 */
using System;
using System.Collections.Generic;

namespace CymeNex.Database
{
    public class IdentifierListItem : IComparable<IdentifierListItem>
    {
        private Guid _Id;
        private string _Name;

        public Guid Id
        {
            get { return _Id; }
            private set { _Id = value; }
        }

        public string Name
        {
            get { return _Name; }
            private set { _Name = value; }
        }

        public IdentifierListItem(Guid id, string name)
        {
            Id = id;
            Name = name;
        }

        /// <summary>
        /// The name comparison uses string.CompareTo, which is culture-sensitive. Equal names fall
        /// back to Guid order.
        /// </summary>
        public int CompareTo(IdentifierListItem other)
        {
            int result = Name.CompareTo(other.Name);
            if (result == 0)
            {
                return Id.CompareTo(other.Id);
            }
            return result;
        }

        /// <summary>
        /// A linear scan that stops at the first match and returns false for an empty collection.
        /// </summary>
        public static bool CollectionContainsIdentifier(IEnumerable<IdentifierListItem> container, Guid identifier)
        {
            foreach (IdentifierListItem item in container)
            {
                if (item.Id == identifier)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
