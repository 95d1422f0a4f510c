/*
 * Serves as the base for stored field types whose text parses into a value of type T. Subclasses
 * supply TryParseStoredValue and CompareParsedValues. This class reads and reports the mandatory
 * and unique options, offers yes/no lists for them, and builds a CompareValues ordering that sorts
 * unparsable text, blanks and parsed values into three groups.
 */
using System;
using System.Collections.Generic;

using CymeNex.Database;
using CymeNex.Database.FieldDefinitions;

namespace Support
{
    public abstract class ParsedFieldDefinition<T> : FieldDefinitionStored
    {
        /// <summary>
        /// This is called for every stored value, blanks included, so a subclass that parses "" as
        /// valid moves blanks into the parsed group.
        /// </summary>
        protected abstract bool TryParseStoredValue(string value, out T iOut);
        protected abstract int CompareParsedValues(T x, T y, uint callDepth);

        public ParsedFieldDefinition(FieldDefinitionOptions fieldDefinitionOptions)
            : base(fieldDefinitionOptions)
        {
        }

        internal ParsedFieldDefinition(IEnumerable<IdPair> parameters)
            : this(FieldDefinitionOptions.None)
        {
            foreach (IdPair idPair
                in parameters)
            {
                // Every pair must be an option this class recognises. The first pair that is not
                // makes construction throw.
                if (!ApplyFieldDefinitionOptionInParameter(
                       idPair.FirstId, idPair.SecondId))
                {
                    throw new ApplicationException(UnrecognisedConstructionParameterMessage);
                }
            }
        }

        internal override IReadOnlyList<IdPair> ParameterIdPairs
        {
            get
            {
                List<IdPair> results = new List<IdPair>(3);

                AddOptionParameters(results);

                return results;
            }
        }

        public override IReadOnlyList<FieldDefinitionProperty> FieldDefinitionProperties
        {
            get
            {
                List<FieldDefinitionProperty> results = new List<FieldDefinitionProperty>();

                // Both the mandatory and the unique options are offered, and each is answered by a
                // yes/no list below.
                CollectOptionProperties(
                    results, FieldDefinitionOptions.Mandatory | FieldDefinitionOptions.Unique);

                return results;
            }
        }

        public override IReadOnlyList<IdentifierListItem> GetParameterValueList(
            Table table, IEnumerable<FieldDefinitionProperty> properties, Guid parameterId, Guid currentParameterValue)
        {
            if (parameterId == FieldDefinitionStored.MandatoryId)
            {
                return ParameterValueList_YesNo;
            }
            else if (parameterId == FieldDefinitionStored.UniqueId)
            {
                return ParameterValueList_YesNo;
            }
            else
            {
                throw new ApplicationException("Parameter not available.");
            }
        }

        /// <summary>
        /// The order is: unparsable non-blank text first, by CompareTo; then blanks; then valid parsed
        /// values last, by CompareParsedValues. For example, "abc" &lt; "" &lt; "5".
        /// </summary>
        internal override int CompareValues(
            string storedValueA, string storedValueB, uint callDepth = 0)
        {
            // The depth is incremented through ref, so CompareParsedValues receives the raised
            // depth.
            IncrementAndCheckCallDepth(ref callDepth);
            T tA;
            bool tAValid = TryParseStoredValue(storedValueA, out tA);
            T tB;
            bool tBValid = TryParseStoredValue(storedValueB, out tB);

            if (tAValid)
            {
                if (tBValid)
                {
                    return CompareParsedValues(tA, tB, callDepth);
                }
                else
                {
                    return 1;
                }
            }
            else
            {
                if (tBValid)
                {
                    return -1;
                }
                else
                {
                    // Blank means empty after Trim, so "  " equals "". These Trim calls run only
                    // when neither side parses, and a null value throws here.
                    if (storedValueA.Trim() == "")
                    {
                        if (storedValueB.Trim() == "")
                        {
                            return 0;
                        }
                        else
                        {
                            return 1;
                        }
                    }

                    if (storedValueB.Trim() == "")
                    {
                        return -1;
                    }

                    // Two unparsable non-blank values fall back to string.CompareTo, which uses
                    // the current culture, so "abc" sorts before "abd".
                    return storedValueA.CompareTo(storedValueB);
                }
            }
        }
    }
}
