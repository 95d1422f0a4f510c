/*
 * Defines a calculated floating-point field equal to float field A minus float field B. The float
 * base class supplies the operands. This class decides how a missing operand is handled and which
 * field's definition formats the result.
 */
using System;
using System.Collections.Generic;

using CymeNex.Database;
using CymeNex.Database.FieldDefinitions.Calculated.Base;
using Support;

namespace CymeNex.Database.FieldDefinitions.Calculated
{
    public class FieldDefinitionCalculated_FloatSubtract
        : FieldDefinitionCalculated_BASE_Float
    {
        internal static readonly Guid FloatSubtractTypeId = new Guid("8729E577-731C-4b27-BBE1-6A6171B706B5");
        internal static readonly Guid FloatFieldAParameterId = new Guid("a33ca166-16ef-4afd-aff2-a994c11f1e7a");
        internal static readonly Guid FloatFieldBParameterId = new Guid("99c35d76-158b-4a3d-aafb-967ec7a28811");

        public override Guid FieldDefinitionTypeId
        {
            get { return FloatSubtractTypeId; }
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

        public FieldDefinitionCalculated_FloatSubtract(Field floatFieldA, Field floatFieldB)
            : base(floatFieldA, floatFieldB)
        {
        }

        internal FieldDefinitionCalculated_FloatSubtract(
            DatabaseContext parentDatabase, IEnumerable<IdPair> parameters, bool create = false)
            : base(parentDatabase, parameters, create)
        {
        }

        /// <summary>
        /// A missing operand counts as absent rather than as a failure. Both missing gives blank.
        /// Only A missing gives the negated B, formatted by B's definition, so B = 3 gives -3. Only
        /// B missing gives A unchanged. With both present, A = 10 and B = 3 give 7, formatted by
        /// A's definition.
        /// </summary>
        protected override string CalculateStoredValue(Nullable<double> valueA, Nullable<double> valueB)
        {
            if ((valueA.HasValue == false) && (valueB.HasValue == false))
            {
                return "";
            }
            else if (valueA.HasValue == false)
            {
                // Negating the nullable keeps it nullable, so FormatDouble receives a
                // Nullable<double> here, as in the next branch.
                return FloatFieldB.FieldDefinition.FormatDouble(-valueB);
            }
            else if (valueB.HasValue == false)
            {
                return FloatFieldA.FieldDefinition.FormatDouble(valueA);
            }
            else
            {
                return FloatFieldA.FieldDefinition.FormatDouble(valueA.Value - valueB.Value);
            }
        }

        public override string Description
        {
            get { return "Float - Float"; }
        }

        public override string Guide
        {
            get { return "Subtracts the contents of one floating point field from another."; }
        }

        /// <summary>
        /// The field is additive when either operand is this field, or when both are additive.
        /// </summary>
        internal override bool IsAdditive
        {
            get
            {
                // Both self checks come before the recursive calls, so a field used as its own
                // operand answers without calling itself endlessly.
                if (FloatFieldA.FieldDefinition == this)
                {
                    return true;
                }

                if (FloatFieldB.FieldDefinition == this)
                {
                    return true;
                }

                // Both operands must be additive, unlike the multiply types, which look only at A.
                return (FloatFieldA.FieldDefinition.IsAdditive &&
                        FloatFieldB.FieldDefinition.IsAdditive);
            }
        }
    }
}
