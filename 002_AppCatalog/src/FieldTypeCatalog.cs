using System.Collections.Generic;

namespace App.Catalog
{
    /// <summary>
    /// Holds the ordered list of setup steps
    /// </summary>
    internal class FieldTypeCatalog
    {
        /// <summary>
        /// The steps, built on first use
        /// </summary>
        private List<ImportStepBase> fieldTypes;

        /// <summary>
        /// Gets the setup steps
        /// </summary>
        public IReadOnlyList<ImportStepBase> FieldTypes
        {
            get
            {
                // The list is built on first read and reused afterwards; this is not guarded for
                // use from several threads.
                if (fieldTypes == null)
                {
                    fieldTypes = new List<ImportStepBase>();
                    // Order matters: the core schema goes first, then the schema, then the item
                    // steps.
                    fieldTypes.Add(new CoreSchemaInstaller());
                    fieldTypes.Add(new SchemaInstaller());
                    ItemCatalog.RegisterItems(fieldTypes);
                }
                return fieldTypes;
            }
        }
    }
}
