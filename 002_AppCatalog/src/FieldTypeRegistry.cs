/*
 * Maps each field type id to a factory delegate and builds field type instances on request. The
 * private constructor registers one factory per type, reusing delegates cached in static
 * FactoryCache fields. It then calls every factory once with a null session, no options and
 * isTemplate true, to collect each type's id and name into FieldTypeInfos. Create,
 * CreateWithOptions and CreateFromPairs all go through GetFactory, which throws for an unknown id.
 * They differ only in the session, options and template flag they pass.
 */
namespace App.Catalog
{

    using System;
    using System.Collections.Generic;
    using CymeNex.Database.FieldDefinitions;
    using CymeNex.Database;

    internal class FieldTypeRegistry
    {
        /// <summary>
        /// Created on the first read of Instance and returned unchanged on later reads.
        /// </summary>
        private static FieldTypeRegistry instance;

        /// <summary>
        /// Keyed by each type's static id. The constructor fills it with Add, which throws
        /// ArgumentException on a repeated key, so every registered id must be distinct.
        /// </summary>
        private Dictionary<Guid, FieldFactory> factoriesByType;

        /// <summary>
        /// Id and name pairs gathered once in the constructor from throwaway instances.
        /// </summary>
        private List<IdentifiedName> typeInfos;

        public static FieldTypeRegistry Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new FieldTypeRegistry();
                }
                return instance;
            }
        }

        /// <summary>
        /// Registers the factories and builds the id and name list, so the list reflects exactly
        /// the types added here.
        /// </summary>
        private FieldTypeRegistry()
        {
            this.factoriesByType = new Dictionary<Guid, FieldFactory>();
            // Each entry reuses the delegate already stored in its FactoryCache field, or creates
            // one and stores it when the field is null, so each delegate is built only while its
            // field is still null. The factory under BooleanField's id is CreateTextField, which
            // returns a BooleanField.
            this.factoriesByType.Add(BooleanField.BooleanFieldId, FactoryCache.CachedFactory01 ?? (FactoryCache.CachedFactory01 = new FieldFactory(FactoryCache.Factories.CreateTextField)));
            this.factoriesByType.Add(CashFieldType.CashTypeId, FactoryCache.CachedFactory02 ?? (FactoryCache.CachedFactory02 = new FieldFactory(FactoryCache.Factories.CreateCashField)));
            this.factoriesByType.Add(DateFieldType.DateTypeId, FactoryCache.CachedFactory03 ?? (FactoryCache.CachedFactory03 = new FieldFactory(FactoryCache.Factories.CreateDateField)));
            this.factoriesByType.Add(DateFieldDefinition.DateFieldId, FactoryCache.CachedFactory04 ?? (FactoryCache.CachedFactory04 = new FieldFactory(FactoryCache.Factories.CreateDateDefinitionField)));
            this.factoriesByType.Add(DecimalTotalFieldDefinition.TotalFieldId, FactoryCache.CachedFactory05 ?? (FactoryCache.CachedFactory05 = new FieldFactory(FactoryCache.Factories.CreateDecimalTotalField)));
            this.factoriesByType.Add(DecimalFieldDefinition.DecimalFieldId, FactoryCache.CachedFactory06 ?? (FactoryCache.CachedFactory06 = new FieldFactory(FactoryCache.Factories.CreateDecimalField)));
            this.factoriesByType.Add(IntegerTotalFieldDefinition.IntegerTotalFieldId, FactoryCache.CachedFactory07 ?? (FactoryCache.CachedFactory07 = new FieldFactory(FactoryCache.Factories.CreateIntegerTotalField)));
            this.factoriesByType.Add(IntegerFieldDefinition.IntegerFieldId, FactoryCache.CachedFactory08 ?? (FactoryCache.CachedFactory08 = new FieldFactory(FactoryCache.Factories.CreateIntegerField)));
            this.factoriesByType.Add(AutoNumberFieldDefinition.AutoNumberFieldId, FactoryCache.CachedFactory09 ?? (FactoryCache.CachedFactory09 = new FieldFactory(FactoryCache.Factories.CreateAutoNumberField)));
            this.factoriesByType.Add(LongTextField.LongTextFieldId, FactoryCache.CachedFactory10 ?? (FactoryCache.CachedFactory10 = new FieldFactory(FactoryCache.Factories.CreateLongTextField)));
            this.factoriesByType.Add(ListReferenceField.ListFieldId, FactoryCache.CachedFactory11 ?? (FactoryCache.CachedFactory11 = new FieldFactory(FactoryCache.Factories.CreateListReferenceField)));
            this.factoriesByType.Add(ShortTextField.TextFieldId, FactoryCache.CachedFactory12 ?? (FactoryCache.CachedFactory12 = new FieldFactory(FactoryCache.Factories.CreateShortTextField)));
            this.factoriesByType.Add(DecimalSumField.DecimalSumTypeId, FactoryCache.CachedFactory13 ?? (FactoryCache.CachedFactory13 = new FieldFactory(FactoryCache.Factories.CreateDecimalSumField)));
            this.factoriesByType.Add(DecimalDifference.DecimalDifferenceTypeId, FactoryCache.CachedFactory14 ?? (FactoryCache.CachedFactory14 = new FieldFactory(FactoryCache.Factories.CreateDecimalDifferenceField)));
            this.factoriesByType.Add(DoubleField.DoubleFieldId, FactoryCache.CachedFactory15 ?? (FactoryCache.CachedFactory15 = new FieldFactory(FactoryCache.Factories.CreateDoubleField)));
            this.factoriesByType.Add(YearField.YearTypeId, FactoryCache.CachedFactory16 ?? (FactoryCache.CachedFactory16 = new FieldFactory(FactoryCache.Factories.CreateYearField)));
            this.factoriesByType.Add(DateOffsetField.DateOffsetTypeId, FactoryCache.CachedFactory17 ?? (FactoryCache.CachedFactory17 = new FieldFactory(FactoryCache.Factories.CreateDateOffsetField)));
            this.factoriesByType.Add(DoubleSumField.DoubleSumTypeId, FactoryCache.CachedFactory18 ?? (FactoryCache.CachedFactory18 = new FieldFactory(FactoryCache.Factories.CreateDoubleSumField)));
            this.factoriesByType.Add(DoubleDifferenceField.DoubleDifferenceTypeId, FactoryCache.CachedFactory19 ?? (FactoryCache.CachedFactory19 = new FieldFactory(FactoryCache.Factories.CreateDoubleDifferenceField)));
            this.factoriesByType.Add(DoubleProductField.DoubleProductTypeId, FactoryCache.CachedFactory20 ?? (FactoryCache.CachedFactory20 = new FieldFactory(FactoryCache.Factories.CreateDoubleProductField)));
            this.factoriesByType.Add(RequiredField.RequiredTypeId, FactoryCache.CachedFactory21 ?? (FactoryCache.CachedFactory21 = new FieldFactory(FactoryCache.Factories.CreateRequiredField)));
            this.factoriesByType.Add(EmptyField.EmptyTypeId, FactoryCache.CachedFactory22 ?? (FactoryCache.CachedFactory22 = new FieldFactory(FactoryCache.Factories.CreateEmptyField)));
            this.factoriesByType.Add(ReferenceField.ReferenceTypeId, FactoryCache.CachedFactory23 ?? (FactoryCache.CachedFactory23 = new FieldFactory(FactoryCache.Factories.CreateReferenceField)));
            this.factoriesByType.Add(RecordNumberField.ValueTypeId, FactoryCache.CachedFactory24 ?? (FactoryCache.CachedFactory24 = new FieldFactory(FactoryCache.Factories.CreateRecordNumberField)));
            this.factoriesByType.Add(PassThroughField.PassThroughTypeId, FactoryCache.CachedFactory25 ?? (FactoryCache.CachedFactory25 = new FieldFactory(FactoryCache.Factories.CreatePassThroughField)));
            this.factoriesByType.Add(TimestampField.TimestampTypeId, FactoryCache.CachedFactory26 ?? (FactoryCache.CachedFactory26 = new FieldFactory(FactoryCache.Factories.CreateTimestampField)));
            this.factoriesByType.Add(ReferenceField2.ReferenceField2TypeId, FactoryCache.CachedFactory27 ?? (FactoryCache.CachedFactory27 = new FieldFactory(FactoryCache.Factories.CreateReferenceField2)));
            this.factoriesByType.Add(AppendFlagField.AppendFlagTypeId, FactoryCache.CachedFactory28 ?? (FactoryCache.CachedFactory28 = new FieldFactory(FactoryCache.Factories.CreateAppendFlagField)));
            this.factoriesByType.Add(ConditionalValueField.ConditionalTypeId, FactoryCache.CachedFactory29 ?? (FactoryCache.CachedFactory29 = new FieldFactory(FactoryCache.Factories.CreateConditionalValueField)));
            this.factoriesByType.Add(SourceField.SourceTypeId, FactoryCache.CachedFactory30 ?? (FactoryCache.CachedFactory30 = new FieldFactory(FactoryCache.Factories.CreateSourceField)));
            this.factoriesByType.Add(NoteFieldType.NoteTypeId, FactoryCache.CachedFactory31 ?? (FactoryCache.CachedFactory31 = new FieldFactory(FactoryCache.Factories.CreateNoteField)));
            // Every factory is called here with this empty array, a null session and isTemplate
            // true. Building the list therefore requires each factory to produce an instance
            // without a session or options.
            GuidPair[] parameters = new GuidPair[0];
            this.typeInfos = new List<IdentifiedName>();
            foreach (KeyValuePair<Guid, FieldFactory> pair in this.factoriesByType)
            {
                // Records the instance's own TypeId and TypeName rather than the dictionary key,
                // in the order the dictionary enumerates its entries. NoteFieldType, for example,
                // reports the id it overrides.
                FieldType def2 = pair.Value(null, parameters, true);
                this.typeInfos.Add(new IdentifiedName(def2.TypeId, def2.TypeName));
            }
        }

        /// <summary>
        /// Returns the list built in the constructor; nothing in the registry changes it
        /// afterwards.
        /// </summary>
        public IReadOnlyList<IdentifiedName> FieldTypeInfos
        {
            get
            {
                return this.typeInfos;
            }
        }

        /// <summary>
        /// Builds a bare instance with a null session, an empty option list and isTemplate true,
        /// the same arguments used to build FieldTypeInfos.
        /// </summary>
        public FieldType Create(Guid typeId)
        {
            return this.GetFactory(typeId)(null, new List<GuidPair>(), true);
        }

        /// <summary>
        /// Keeps only descriptors whose ValueId is set, in their original order. Given three
        /// descriptors, one with ValueId Guid.Empty, the factory receives two pairs. Descriptors
        /// from AppendOptionDescriptors always carry EnabledId or DisabledId, so all of them pass.
        /// ApplyOption treats the disabled ones as no change.
        /// </summary>
        public FieldType CreateWithOptions(DataSession session, Guid typeId, IEnumerable<FieldOptionDescriptor> descriptors, bool isTemplate = false)
        {
            FieldFactory fdf = this.GetFactory(typeId);
            List<GuidPair> pairs = new List<GuidPair>();
            foreach (FieldOptionDescriptor pair in descriptors)
            {
                if (pair.ValueId != Guid.Empty)
                {
                    pairs.Add(new GuidPair(pair.OptionId, pair.ValueId));
                }
            }
            return fdf(session, pairs, isTemplate);
        }

        /// <summary>
        /// For stored option pairs. Unlike Create, it passes the caller's session and isTemplate
        /// false, and hands the options over without filtering.
        /// </summary>
        internal FieldType CreateFromPairs(DataSession session, Guid typeId, IEnumerable<GuidPair> options)
        {
            return this.GetFactory(typeId)(session, options, false);
        }

        /// <summary>
        /// An unknown id throws ApplicationException, whose message is a resource prefix followed
        /// by the id's text; the method never returns null.
        /// </summary>
        private FieldFactory GetFactory(Guid typeId)
        {
            if (!this.factoriesByType.ContainsKey(typeId))
            {
                throw new ApplicationException(ResourceStrings.Get(58490) + typeId.ToString());
            }
            return this.factoriesByType[typeId];
        }

        /// <summary>
        /// Holds one static delegate field per factory plus one shared instance, Factories, whose
        /// instance methods the delegates are bound to. Each method ignores whichever of session,
        /// options and isTemplate its type's constructor does not take.
        /// </summary>
        [Serializable]
        private sealed class FactoryCache
        {
            // Fields
            public static FieldTypeRegistry.FieldFactory CachedFactory01;
            public static FieldTypeRegistry.FieldFactory CachedFactory02;
            public static FieldTypeRegistry.FieldFactory CachedFactory03;
            public static FieldTypeRegistry.FieldFactory CachedFactory04;
            public static FieldTypeRegistry.FieldFactory CachedFactory05;
            public static FieldTypeRegistry.FieldFactory CachedFactory06;
            public static FieldTypeRegistry.FieldFactory CachedFactory07;
            public static FieldTypeRegistry.FieldFactory CachedFactory08;
            public static FieldTypeRegistry.FieldFactory CachedFactory09;
            public static FieldTypeRegistry.FieldFactory CachedFactory10;
            public static FieldTypeRegistry.FieldFactory CachedFactory11;
            public static FieldTypeRegistry.FieldFactory CachedFactory12;
            public static FieldTypeRegistry.FieldFactory CachedFactory13;
            public static FieldTypeRegistry.FieldFactory CachedFactory14;
            public static FieldTypeRegistry.FieldFactory CachedFactory15;
            public static FieldTypeRegistry.FieldFactory CachedFactory16;
            public static FieldTypeRegistry.FieldFactory CachedFactory17;
            public static FieldTypeRegistry.FieldFactory CachedFactory18;
            public static FieldTypeRegistry.FieldFactory CachedFactory19;
            public static FieldTypeRegistry.FieldFactory CachedFactory20;
            public static FieldTypeRegistry.FieldFactory CachedFactory21;
            public static FieldTypeRegistry.FieldFactory CachedFactory22;
            public static FieldTypeRegistry.FieldFactory CachedFactory23;
            public static FieldTypeRegistry.FieldFactory CachedFactory24;
            public static FieldTypeRegistry.FieldFactory CachedFactory25;
            public static FieldTypeRegistry.FieldFactory CachedFactory26;
            public static FieldTypeRegistry.FieldFactory CachedFactory27;
            public static FieldTypeRegistry.FieldFactory CachedFactory28;
            public static FieldTypeRegistry.FieldFactory CachedFactory29;
            public static FieldTypeRegistry.FieldFactory CachedFactory30;
            public static FieldTypeRegistry.FieldFactory CachedFactory31;
            /// <summary>
            /// Created at class initialisation; every cached delegate targets this single object.
            /// </summary>
            public static readonly FieldTypeRegistry.FactoryCache Factories = new FieldTypeRegistry.FactoryCache();

            // Methods
            public FactoryCache()
            {
            }

            /// <summary>
            /// Registered under BooleanField's id. It returns a new BooleanField and ignores all
            /// three arguments, so options cannot alter it.
            /// </summary>
            internal FieldType CreateTextField(DataSession session, IEnumerable<GuidPair> options, bool isTemplate)
            {
                return new BooleanField();
            }

            /// <summary>
            /// This factory and the date, date definition, decimal, integer, auto number and text
            /// factories pass only the option pairs. Session and isTemplate are unused for them.
            /// </summary>
            internal FieldType CreateCashField(DataSession session, IEnumerable<GuidPair> options, bool isTemplate)
            {
                return new CashFieldType(options);
            }

            internal FieldType CreateDateField(DataSession session, IEnumerable<GuidPair> options, bool isTemplate)
            {
                return new DateFieldType(options);
            }

            internal FieldType CreateDateDefinitionField(DataSession session, IEnumerable<GuidPair> options, bool isTemplate)
            {
                return new DateFieldDefinition(options);
            }

            internal FieldType CreateDecimalTotalField(DataSession session, IEnumerable<GuidPair> options, bool isTemplate)
            {
                return new DecimalTotalFieldDefinition(options);
            }

            internal FieldType CreateDecimalField(DataSession session, IEnumerable<GuidPair> options, bool isTemplate)
            {
                return new DecimalFieldDefinition(options);
            }

            internal FieldType CreateIntegerTotalField(DataSession session, IEnumerable<GuidPair> options, bool isTemplate)
            {
                return new IntegerTotalFieldDefinition(options);
            }

            internal FieldType CreateIntegerField(DataSession session, IEnumerable<GuidPair> options, bool isTemplate)
            {
                return new IntegerFieldDefinition(options);
            }

            internal FieldType CreateAutoNumberField(DataSession session, IEnumerable<GuidPair> options, bool isTemplate)
            {
                return new AutoNumberFieldDefinition(options);
            }

            internal FieldType CreateLongTextField(DataSession session, IEnumerable<GuidPair> options, bool isTemplate)
            {
                return new LongTextField(options);
            }

            /// <summary>
            /// Here and in most factories below, session, options and isTemplate all go to the
            /// constructor. These types therefore also receive the null session used while
            /// FieldTypeInfos is built.
            /// </summary>
            internal FieldType CreateListReferenceField(DataSession session, IEnumerable<GuidPair> options, bool isTemplate)
            {
                return new ListReferenceField(session, options, isTemplate);
            }

            internal FieldType CreateShortTextField(DataSession session, IEnumerable<GuidPair> options, bool isTemplate)
            {
                return new ShortTextField(options);
            }

            internal FieldType CreateDecimalSumField(DataSession session, IEnumerable<GuidPair> options, bool isTemplate)
            {
                return new DecimalSumField(session, options, isTemplate);
            }

            internal FieldType CreateDecimalDifferenceField(DataSession session, IEnumerable<GuidPair> options, bool isTemplate)
            {
                return new DecimalDifference(session, options, isTemplate);
            }

            internal FieldType CreateDoubleField(DataSession session, IEnumerable<GuidPair> options, bool isTemplate)
            {
                return new DoubleField(session, options, isTemplate);
            }

            internal FieldType CreateYearField(DataSession session, IEnumerable<GuidPair> options, bool isTemplate)
            {
                return new YearField(session, options, isTemplate);
            }

            internal FieldType CreateDateOffsetField(DataSession session, IEnumerable<GuidPair> options, bool isTemplate)
            {
                return new DateOffsetField(session, options, isTemplate);
            }

            internal FieldType CreateDoubleSumField(DataSession session, IEnumerable<GuidPair> options, bool isTemplate)
            {
                return new DoubleSumField(session, options, isTemplate);
            }

            internal FieldType CreateDoubleDifferenceField(DataSession session, IEnumerable<GuidPair> options, bool isTemplate)
            {
                return new DoubleDifferenceField(session, options, isTemplate);
            }

            internal FieldType CreateDoubleProductField(DataSession session, IEnumerable<GuidPair> options, bool isTemplate)
            {
                return new DoubleProductField(session, options, isTemplate);
            }

            internal FieldType CreateRequiredField(DataSession session, IEnumerable<GuidPair> options, bool isTemplate)
            {
                return new RequiredField(session, options, isTemplate);
            }

            internal FieldType CreateEmptyField(DataSession session, IEnumerable<GuidPair> options, bool isTemplate)
            {
                return new EmptyField(session, options, isTemplate);
            }

            internal FieldType CreateReferenceField(DataSession session, IEnumerable<GuidPair> options, bool isTemplate)
            {
                return new ReferenceField(session, options, isTemplate);
            }

            /// <summary>
            /// Ignores every argument, so option pairs given through CreateWithOptions or
            /// CreateFromPairs have no effect on this type.
            /// </summary>
            internal FieldType CreateRecordNumberField(DataSession session, IEnumerable<GuidPair> options, bool isTemplate)
            {
                return new RecordNumberField();
            }

            internal FieldType CreatePassThroughField(DataSession session, IEnumerable<GuidPair> options, bool isTemplate)
            {
                return new PassThroughField(session, options, isTemplate);
            }

            internal FieldType CreateTimestampField(DataSession session, IEnumerable<GuidPair> options, bool isTemplate)
            {
                return new TimestampField(session, options, isTemplate);
            }

            internal FieldType CreateReferenceField2(DataSession session, IEnumerable<GuidPair> options, bool isTemplate)
            {
                return new ReferenceField2(session, options, isTemplate);
            }

            internal FieldType CreateAppendFlagField(DataSession session, IEnumerable<GuidPair> options, bool isTemplate)
            {
                return new AppendFlagField(session, options, isTemplate);
            }

            internal FieldType CreateConditionalValueField(DataSession session, IEnumerable<GuidPair> options, bool isTemplate)
            {
                return new ConditionalValueField(session, options, isTemplate);
            }

            internal FieldType CreateSourceField(DataSession session, IEnumerable<GuidPair> options, bool isTemplate)
            {
                return new SourceField(session, options, isTemplate);
            }

            internal FieldType CreateNoteField(DataSession session, IEnumerable<GuidPair> options, bool isTemplate)
            {
                // Passes only options, like the other option-only factories, although the type
                // derives from DateFieldDefinition with its own id.
                return new NoteFieldType(options);
            }
        }

        /// <summary>
        /// The isTemplate default is not relied on, since every call in the registry passes all
        /// three arguments.
        /// </summary>
        private delegate FieldType FieldFactory(DataSession session, IEnumerable<GuidPair> options, bool isTemplate = false);
    }
}
