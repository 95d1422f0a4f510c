/*
 * Maps a condition type id to one of three filter conditions (empty, contains or range) and builds
 * it in one of three ways: restored from saved clauses, created blank, or built from plain string
 * values. It also chooses a default kind for a field from its type's IsNullable and HasTrueValue
 * tests, and lists the kinds a user may pick. Each builder throws ApplicationException for an id
 * that matches none of the three static type ids. One shared instance is reached through Instance.
 */
using System;
using System.Collections.Generic;

namespace App.Catalog
{
    internal class CriterionFactory
    {
        /// <summary>
        /// Created on the first read of Instance, with no locking around the null check.
        /// </summary>
        private static CriterionFactory s_instance;

        public static CriterionFactory Instance
        {
            get
            {
                if (s_instance == null)
                {
                    s_instance = new CriterionFactory();
                }
                return s_instance;
            }
        }

        /// <summary>
        /// Only the range kind receives the field, which it needs to format the two clause
        /// contexts; the contains kind takes the clauses alone.
        /// </summary>
        public FilterCondition Restore(FieldRecord field, Guid typeId, IReadOnlyList<FieldBase> clauses)
        {
            if (typeId == EmptyCondition.EmptyTypeId)
            {
                return new EmptyCondition();
            }
            if (typeId == ContainsCondition.ContainsTypeId)
            {
                return new ContainsCondition(clauses);
            }
            if (typeId == RangeCriterion.RangeTypeId)
            {
                return new RangeCriterion(field, clauses);
            }
            throw new ApplicationException(ResourceStrings.GetString(55969));
        }

        public FilterCondition CreateEmpty(Guid typeId)
        {
            if (typeId == EmptyCondition.EmptyTypeId)
            {
                return new EmptyCondition();
            }
            if (typeId == ContainsCondition.ContainsTypeId)
            {
                return new ContainsCondition();
            }
            if (typeId == RangeCriterion.RangeTypeId)
            {
                return new RangeCriterion();
            }
            throw new ApplicationException(ResourceStrings.GetString(55969));
        }

        public FilterCondition CreateFromValues(Guid typeId, IReadOnlyList<string> values)
        {
            if (typeId == EmptyCondition.EmptyTypeId)
            {
                return new EmptyCondition();
            }
            if (typeId == ContainsCondition.ContainsTypeId)
            {
                return new ContainsCondition(values);
            }
            if (typeId == RangeCriterion.RangeTypeId)
            {
                return new RangeCriterion(values);
            }
            throw new ApplicationException(ResourceStrings.GetString(55969));
        }

        /// <summary>
        /// Nullable types are checked first, so a type that is both nullable and has a true value
        /// defaults to a contains condition, not a range.
        /// </summary>
        public FilterCondition CreateDefault(FieldRecord field)
        {
            if (field.CurrentLink.IsNullable())
            {
                return new ContainsCondition();
            }
            if (field.CurrentLink.HasTrueValue())
            {
                return new RangeCriterion();
            }
            return new EmptyCondition();
        }

        /// <summary>
        /// Lists the kinds the field type allows, and also keeps the current kind even when the
        /// type would not allow it, so an existing choice still appears. Example: a nullable type
        /// with no true value and current kind range gives contains, then range. The empty entry
        /// appears only when the type allows neither other kind or when it is already current.
        /// </summary>
        public IReadOnlyList<IdentifiedName> GetOptions(FieldRecord field, Guid currentTypeId)
        {
            List<IdentifiedName> options = new List<IdentifiedName>();
            FieldType fieldType = field.CurrentLink;
            if (!fieldType.IsNullable() && !fieldType.HasTrueValue() || currentTypeId == EmptyCondition.EmptyTypeId)
            {
                options.Add(new IdentifiedName(EmptyCondition.EmptyTypeId, ""));
            }
            if (fieldType.IsNullable() || currentTypeId == ContainsCondition.ContainsTypeId)
            {
                options.Add(new IdentifiedName(ContainsCondition.ContainsTypeId, ResourceStrings.GetString(56006)));
            }
            if (fieldType.HasTrueValue() || currentTypeId == RangeCriterion.RangeTypeId)
            {
                options.Add(new IdentifiedName(RangeCriterion.RangeTypeId, ResourceStrings.GetString(56013)));
            }
            if (options.Count == 0)
            {
                options.Add(new IdentifiedName(EmptyCondition.EmptyTypeId, ""));
            }
            return options;
        }

        public CriterionFactory()
        {
        }
    }
}
