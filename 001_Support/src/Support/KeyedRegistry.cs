using System;
using System.Collections.Generic;
using System.Text;

namespace Support
{
    /// <summary>
    /// A more manual tracking system than using collection items.
    /// </summary>
    /// <typeparam name="TValue">Generic typde argument is deliberately constrained.</typeparam>
    public class KeyedRegistry<TValue> where TValue : class, IFieldCaptionProvider
    {
        /// <summary>
        /// Each value may sit under at most one key, while one key maps to one value.
        /// </summary>
        private Dictionary<Guid, TValue> _Entries = new Dictionary<Guid, TValue>();
        
        public TValue Find(Guid key)
        {
            if (_Entries.ContainsKey(key))
            {
                return _Entries[key];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Register a control
        /// </summary>
        /// <exception cref="ApplicationException">Thrown if value already exists with another key.</exception>
        public void Register(Guid key, TValue value)
        {
            foreach (Guid registeredKey in _Entries.Keys)
            {
                if ( _Entries[registeredKey] == value && registeredKey != key )
                {
                    throw new ApplicationException(StringTable.GetString(48333));
                }
            }

            if (!_Entries.ContainsKey(key))
            {
                _Entries.Add(key, value);
            }
            else
            {
                _Entries[key] = value;
            }
        }

        /// <summary>
        /// Removing a key that is not present does nothing.
        /// </summary>
        public void Unregister(Guid key)
        {
            _Entries.Remove(key);
        }

        internal IReadOnlyDictionary<Guid, TValue> Entries
        {
            get { return _Entries; }
        }
    }
}
