/*
 * Maps Guid keys to formatter objects and keeps any one instance under at most one key.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace App.Catalog
{
    internal class KeyedRegistry<T> where T : class, IQueryFormatter
    {
        private System.Collections.Generic.Dictionary<System.Guid, T> items = new System.Collections.Generic.Dictionary<System.Guid, T>();

        public T Find(System.Guid key) {
            if (this.items.ContainsKey(key))
                return this.items[key];
            return null;
        }

        /// <summary>
        /// Example: with item A under k1, registering A under k2 throws, while registering A or
        /// another item under k1 replaces the value. The check scans every key, so its cost grows
        /// with the size of the registry.
        /// </summary>
        public void Register(System.Guid key, T item) {
            foreach (System.Guid existing in this.items.Keys) {
                if (object.ReferenceEquals(this.items[existing], item) && existing != key)
                    throw new System.ApplicationException(ResourceStrings.GetString(53754));
            }
            if (!this.items.ContainsKey(key))
                this.items.Add(key, item);
            else
                this.items[key] = item;
        }

        /// <summary>
        /// A missing key is ignored.
        /// </summary>
        public void Unregister(System.Guid key) {
            this.items.Remove(key);
        }

        /// <summary>
        /// Hands out the internal dictionary itself, so later Register and Unregister calls show
        /// through it.
        /// </summary>
        internal System.Collections.Generic.IReadOnlyDictionary<System.Guid, T> Items
        {
            get
            {
                return this.items;
            }
        }
    }
}
