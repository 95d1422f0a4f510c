/*
 * Base type for fields whose stored text parses into a typed key T0. Subclasses supply TryParse
 * and Compare3. Compare2 parses both strings and calls Compare3 only when both parse; it orders
 * every other case itself. Of the base options it offers Mandatory and Unique, and it stores only
 * the base option pairs unless a subclass overrides Pairs.
 */
using System;
using System.Collections.Generic;
using CymeNex.Database.FieldDefinitions;

namespace App.Catalog
    {
    internal abstract class TypedField<T0> : OptionedFieldType
        {
        /// <summary>
        /// Must return false for text that is not a key, since Compare2 uses the result to choose
        /// an ordering.
        /// </summary>
        protected abstract bool TryParse(string _str, out T0 _output);

        protected abstract int Compare3(T0 key1, T0 key2, uint filter_bits);

        //  Constructors
        public TypedField(FieldDefinitionOptions options)
            :
            base(options)
            {
            //  Empty.
            }

        /// <summary>
        /// Interface for serialization.
        /// </summary>
        /// <param name="raw_options"></param>
        internal TypedField(IEnumerable<GuidPair> raw_options)
            :
            this(FieldDefinitionOptions.None)
            {
            // Every pair must be a base option; an unknown id throws with FallbackText.
            foreach(var curr_option in raw_options)
                if (TryApplyOption(curr_option.First, curr_option.Second) == false)
                    throw new ApplicationException(FallbackText);
            }

        internal override IReadOnlyList<GuidPair> Pairs
            {
            get
                {
                //  Create and add base options.
                List<GuidPair> _raw_options = new List<GuidPair>(3);
                AppendOptionPairs(_raw_options);

                return _raw_options;
                }
            }

        public
        override
        IReadOnlyList<FieldOptionDescriptor> Arguments
            {
            get
                {
                //  Create options.
                List<FieldOptionDescriptor> _options = new List<FieldOptionDescriptor>();
                AppendOptionDescriptors(_options, FieldDefinitionOptions.Mandatory | FieldDefinitionOptions.Unique);

                return _options;
                }
            }


        public
        override
        IReadOnlyList<IdentifiedName>
        GetLinkedItems(Record record, IEnumerable<FieldOptionDescriptor> options, Guid option_id, Guid parent_id)
            {
            // Only the two offered option ids have choices; any other id throws.
            if (option_id == OptionedFieldType.MandatoryId)
                return OptionChoices;
            if (option_id == OptionedFieldType.UniqueId)
                return OptionChoices;

            throw new ApplicationException(ResourceStrings.dgw(58595));
            }

        /// <summary>
        /// Compares the supplied keys and returns the relative order.
        /// </summary>
        /// <param name="key1"></param>
        /// <param name="key2"></param>
        internal
        override
        int Compare2(string key1, string key2, uint filter_bits)
            {
            FieldType.CheckDepth(ref filter_bits);

            // The order is as follows. Two parsed keys use Compare3, and a parsed key sorts after
            // an unparsed one. Among unparsed texts, a blank one sorts after a non-blank one, two
            // blanks are equal, and the rest use string.CompareTo.
            T0 _1;
            bool _key1_got = TryParse(key1, out _1);

            T0 _2;
            bool _key2_got = TryParse(key2, out _2);

            //	If (key1 valid) && (key2 valid), compare keys, otherwise if (key1 valid)..
            if (_key1_got && _key2_got)
                return Compare3(_1, _2, filter_bits);
            else if (_key1_got)
                return 1;

            else if (_key2_got)
                return -1;

            else if (key1.Trim() == "")
                {
                // For example, "" against "x", where neither parses, gives 1, so blanks go last;
                // "" against "  " gives 0.
                if (key2.Trim() == "")
                    return 0;
                return 1;
                }
            else if (key2.Trim() == "")
                return -1;


            else
                return key1.CompareTo(key2);
            }
        }
    }
