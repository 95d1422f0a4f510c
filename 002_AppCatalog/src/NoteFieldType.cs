/*
 * Defines a hidden, read-only variant of DateFieldDefinition that has its own type id, name and
 * description and takes everything else from the base class. IsEditable is false, and
 * TryParseValue does not parse at all. Any call to it throws ApplicationException carrying
 * EmptyText, rather than reporting failure through its out values, so input must not reach it.
 */
namespace App.Catalog
{

    using System;
    using CymeNex.Database.FieldDefinitions;

    internal class NoteFieldType : DateFieldDefinition
    {
        /// <summary>
        /// Read from resources at class initialisation. It is the key FieldTypeRegistry uses for
        /// CreateNoteField and must not equal the base date definition's id.
        /// </summary>
        internal static readonly Guid NoteTypeId = new Guid(ResourceStrings.Get(57811));

        public override Guid TypeId
        {
            get
            {
                return NoteTypeId;
            }
        }

        public NoteFieldType() : this(FieldDefinitionOptions.None)
        {
        }
        public NoteFieldType(FieldDefinitionOptions optionFlags) : base(optionFlags)
        {
        }
        internal NoteFieldType(System.Collections.Generic.IEnumerable<GuidPair> options) : base(options)
        {
        }

        public override string TypeName
        {
            get
            {
                return ResourceStrings.Get(58940);
            }
        }

        internal override bool IsHidden
        {
            get
            {
                return true;
            }
        }

        public override string TypeDescription
        {
            get
            {
                return ResourceStrings.Get(58970);
            }
        }

        internal override bool IsEditable
        {
            get
            {
                return false;
            }
        }

        internal override bool TryParseValue(string input, out string formatted, out string error, bool strict)
        {
            throw new ApplicationException(EmptyText);
        }
    }
}
