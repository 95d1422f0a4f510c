/*
 * Implements a multi-line free-text field whose stored value is exactly the entered text, capped
 * at maxCharacters. Its only option is whether the field is mandatory. That option is read from
 * parameter pairs, reported back through ParameterIdPairs and FieldDefinitionProperties, and
 * enforced by both entry paths: TryConvertToStorage for typed objects and TryParseValue for raw
 * text. Sorting ignores case, queries receive upper-cased text, and GenerateRandomValue builds
 * filler text of a requested length.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using CymeNex.DataEntry;
using Support;

namespace CymeNex.Database.FieldDefinitions
{
    public class FieldDefinition_Memo : FieldDefinitionStored
    {
        internal static readonly Guid MemoTypeId = new Guid("0DC5EF51-DCE0-4812-AC83-3C4213BCCB82");
        /// <summary>
        /// Both entry paths check Length against this limit, so 65536 characters pass and 65537 are
        /// rejected.
        /// </summary>
        int maxCharacters = 65536;

        public FieldDefinition_Memo()
            : this(FieldDefinitionOptions.None)
        {
        }

        public FieldDefinition_Memo(FieldDefinitionOptions options)
            : base(options)
        {
        }

        /// <summary>
        /// Each pair must be an option this type recognises. The first pair that is not makes the
        /// constructor throw.
        /// </summary>
        internal FieldDefinition_Memo(IEnumerable<IdPair> parameters)
            : this(FieldDefinitionOptions.None)
        {
            foreach (IdPair idPair in parameters)
            {
                if (!ApplyFieldDefinitionOptionInParameter(idPair.FirstId, idPair.SecondId))
                {
                    throw new ApplicationException(UnrecognisedConstructionParameterMessage);
                }
            }
        }

        public override Guid FieldDefinitionTypeId
        {
            get { return MemoTypeId; }
        }

        public override string Description
        {
            get { return "Memo\u2026"; }
        }

        /// <summary>
        /// Import hints mention only the mandatory rule, so an optional memo has no hint.
        /// </summary>
        public override string DescriptionForImport
        {
            get
            {
                if (IsMandatory)
                {
                    return MustNotBeBlankForImport;
                }

                return "";
            }
        }

        public override string Guide
        {
            get { return "Text that can span multiple lines."; }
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
                // Only the mandatory option is collected, unlike ParsedFieldDefinition, which also
                // offers Unique.
                CollectOptionProperties(results, FieldDefinitionOptions.Mandatory);
                return results;
            }
        }

        public override TextAlignment FieldTextAlignment
        {
            get { return TextAlignment.Left; }
        }

        public override bool FieldFillsRemainingSpace
        {
            get { return true; }
        }

        public override IReadOnlyList<IdentifierListItem> GetParameterValueList(
            Table table, IEnumerable<FieldDefinitionProperty> properties, Guid parameterId, Guid currentParameterValue)
        {
            // This matches FieldDefinitionProperties: the mandatory id is the only parameter with
            // a value list, and any other id throws.
            if (parameterId == FieldDefinitionStored.MandatoryId)
            {
                return ParameterValueList_YesNo;
            }
            else
            {
                throw new ApplicationException("Parameter not available.");
            }
        }

        /// <summary>
        /// Text is shown unchanged and is never reported invalid.
        /// </summary>
        internal override string FormatValue(string storedValue_IdentifyingDataObjectValue, out bool isValid, uint callDepth = 0)
        {
            isValid = true;
            return storedValue_IdentifyingDataObjectValue;
        }

        /// <summary>
        /// Empty text becomes null. Anything else, even whitespace, is upper-cased, so "Abc"
        /// reaches a query as "ABC".
        /// </summary>
        internal override object ParseObject(string storedValue, uint callDepth = 0)
        {
            if (storedValue == "")
            {
                return null;
            }
            else
            {
                return storedValue.ToUpper();
            }
        }

        internal override string TestValue(Field field)
        {
            return "";
        }

        /// <summary>
        /// About one call in ten returns blank. Otherwise the result has exactly index characters,
        /// so an index of 0 also gives blank, and a negative index throws from the StringBuilder
        /// constructor.
        /// </summary>
        internal override string GenerateRandomValue(Random rng, int index)
        {
            if (rng.Next(10) == 0)
            {
                return "";
            }

            StringBuilder results = new StringBuilder(index);

            for (int cnt = 0; cnt < index; cnt++)
            {
                results.Append(GetRandomUsableCharacter(rng));
            }

            return results.ToString();
        }

        internal override int CompareValues(
            string storedValueA, string storedValueB, uint callDepth = 0)
        {
            // The comparison ignores case, so "abc" and "ABC" compare equal and sort together.
            return string.Compare(storedValueA, storedValueB, true);
        }

        internal override bool SupportsSearch(uint callDepth = 0)
        {
            return true;
        }

        char GetRandomUsableCharacter(Random rng)
        {
            // Each position of the literal is equally likely, so characters that occur in it more
            // than once, such as the space, come up more often.
            return "ABCDEabcdeFGHIJfghijKLMNOklmnoPQRSTUVpqrstuvWXYZwxyz          01234556789        ;,'/[]!@#$%^&()_+_-?-=.\\~`"[rng.Next("ABCDEabcdeFGHIJfghijKLMNOklmnoPQRSTUVpqrstuvWXYZwxyz          01234556789        ;,'/[]!@#$%^&()_+_-?-=.\\~`".Length)];
        }

        internal override IDataEntryControl CreateControl(
            IControlContainer controlContainer, string description, string controlValue_AKA_FieldValueAsString, uint callDepth = 0)
        {
            // The displayed value goes through FormatChecked, and IsMandatory is passed on to the
            // control.
            return controlContainer.CreateTextControl(
                description, FormatChecked(controlValue_AKA_FieldValueAsString), FieldTextAlignment, true, IsMandatory, false);
        }

        internal override bool TryConvertToStorage(object dataObjectValue, out string storedValue, out string errorMessage, uint callDepth = 0)
        {
            // Only a string is accepted. Null and every other type fail with an empty stored
            // value.
            if ((dataObjectValue == null) || (dataObjectValue.GetType() != typeof(string)))
            {
                storedValue = "";
                errorMessage = "Invalid value. Expected text.";
                return false;
            }
            else
            {
                // The mandatory check trims first, so whitespace-only text counts as blank. It
                // runs before the length check, so a mandatory field given too much whitespace
                // reports the blank message, not the length message.
                if (IsMandatory)
                {
                    if (((string)dataObjectValue).Trim() == "")
                    {
                        storedValue = "";
                        errorMessage = CannotBeBlankMessage;
                        return false;
                    }
                }

                if (((string)dataObjectValue).Length > maxCharacters)
                {
                    storedValue = "";
                    errorMessage = "Memo cannot contain more than " + maxCharacters.ToString() + " characters.";
                    return false;
                }
                else
                {
                    storedValue = (string)dataObjectValue;
                    errorMessage = "";
                    return true;
                }
            }
        }

        internal override bool IsStoredAsText
        {
            get { return true; }
        }

        internal override bool TryParseValue(
            string dataObjectValueAsInputText_MAY_BE_EMPTY, out string storedValue, out string errorMessage, bool doConversion)
        {
            // The rules match TryConvertToStorage, but the argument must not be null: Length is
            // read on every call, and Trim is called when the field is mandatory.
            if (IsMandatory)
            {
                if (dataObjectValueAsInputText_MAY_BE_EMPTY.Trim() == "")
                {
                    storedValue = "";
                    errorMessage = CannotBeBlankMessage;
                    return false;
                }
            }

            if (dataObjectValueAsInputText_MAY_BE_EMPTY.Length > maxCharacters)
            {
                // When the value is too long, the first maxCharacters characters are still handed
                // back in storedValue even though the call returns false. For example, 70000
                // characters give a 65536-character storedValue plus the error message.
                storedValue = dataObjectValueAsInputText_MAY_BE_EMPTY.Substring(0, maxCharacters);
                errorMessage = "Memo cannot contain more than " + maxCharacters.ToString() + " characters.";
                return false;
            }

            storedValue = dataObjectValueAsInputText_MAY_BE_EMPTY;
            errorMessage = "";
            return true;
        }
    }
}
