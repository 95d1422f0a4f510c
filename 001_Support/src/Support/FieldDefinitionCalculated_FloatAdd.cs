/*
 * Defines a calculated floating-point field equal to float field A plus float field B. Its type
 * id, parameter ids, description and guide all come from string-table entries. The float base
 * class supplies the operands, and this class handles missing operands and picks the formatting
 * definition.
 */
using System;
using System.Collections.Generic;

using CymeNex.Database;
using CymeNex.Database.FieldDefinitions.Calculated.Base;

namespace Support
{
    internal class FieldDefinitionCalculated_FloatAdd
        : FieldDefinitionCalculated_BASE_Float
    {
        /// <summary>
        /// Each id is parsed from a string-table entry when the type initialises, so an entry that
        /// is not a Guid makes the first use of the type fail.
        /// </summary>
        internal static readonly Guid FloatAddTypeId = new Guid(StringTable.GetString(38378));
        internal static readonly Guid FloatFieldAParameterId = new Guid(StringTable.GetString(38325));
        internal static readonly Guid FloatFieldBParameterId = new Guid(StringTable.GetString(37456));

        public override Guid FieldDefinitionTypeId
        {
            get { return FloatAddTypeId; }
        }

        protected override string FloatFieldA_Name
        {
            get { return "Float Field A"; }
        }

        protected override string FloatFieldB_Name
        {
            get { return "Float Field B"; }
        }

        protected override Guid ParameterId_FloatFieldA
        {
            get { return FloatFieldAParameterId; }
        }

        protected override Guid ParameterId_FloatFieldB
        {
            get { return FloatFieldBParameterId; }
        }

        public override string Description
        {
            get { return StringTable.GetString(37929); }
        }

        public override string Guide
        {
            get { return StringTable.GetString(38082); }
        }

        public FieldDefinitionCalculated_FloatAdd(Field floatFieldA, Field floatFieldB)
            : base(floatFieldA, floatFieldB)
        {
        }

        internal FieldDefinitionCalculated_FloatAdd(
            DatabaseContext parentDatabase, IEnumerable<IdPair> parameters, bool create = false)
            : base(parentDatabase, parameters, create)
        {
        }

        protected override string CalculateStoredValue(Nullable<double> valueA, Nullable<double> valueB)
        {
            // Missing operands are skipped. None present gives blank, and one present passes
            // through, formatted by its own field's definition. With both present, 2.5 + 0.25
            // gives 2.75, formatted by A's definition. Double addition never throws, so a sum
            // beyond the double range reaches FormatDouble as infinity.
            if ((valueA.HasValue == false) && (valueB.HasValue == false))
            {
                return "";
            }
            else if (valueA.HasValue == false)
            {
                return FloatFieldB.FieldDefinition.FormatDouble(valueB);
            }
            else if (valueB.HasValue == false)
            {
                return FloatFieldA.FieldDefinition.FormatDouble(valueA);
            }
            else
            {
                return FloatFieldA.FieldDefinition.FormatDouble(valueA.Value + valueB.Value);
            }
        }

        /// <summary>
        /// The field is additive when it refers to itself through either operand, or when both
        /// operands are additive.
        /// </summary>
        internal override bool IsAdditive
        {
            get
            {
                // The self checks run before recursion, so a field that is its own operand does
                // not call its own IsAdditive endlessly.
                if (FloatFieldA.FieldDefinition == this)
                {
                    return true;
                }

                if (FloatFieldB.FieldDefinition == this)
                {
                    return true;
                }

                return (FloatFieldA.FieldDefinition.IsAdditive &&
                         FloatFieldB.FieldDefinition.IsAdditive);
            }
        }
    }
}
